using System;
using System.Collections.Generic;

// The number tables the NVH files read by id, one table per accessor: sizes, units, limits, enum values and
// conversion factors. Ids without a comment are form layout (pixels, tab order, table rows).

/// <summary>
/// Numbers by id.
/// </summary>
internal static class ConstantProvider
{
    private static readonly Dictionary<int, int> ithValues = new Dictionary<int, int>
    {
        [0] = 0,
        [1] = 1,
        [3] = -1521134295, // hash multiplier
        [4] = 4,
        [5] = 2, // ContentAlignment.TopCenter; halves
        [6] = 3, // GraphicsUnit.Point
        [11] = 100, // export sampling interval (ms); marquee speed
        [12] = 13, // AnchorStyles.Top | Left | Right; grid lines
        [13] = 4,
        [14] = 32, // ' '; WS_EX_TRANSPARENT; lift button image size
        [17] = 100, // narrower tire widths are in inches
        [20] = 20,
        [22] = 22,
        [24] = 24,
        [25] = 25,
        [27] = 20, // largest gear ratio; margin
        [29] = 29,
        [31] = 10, // signal marker count
        [32] = 32,
        [33] = 44,
        [34] = 34,
        [35] = 35,
        [41] = 16, // ContentAlignment.MiddleLeft
        [42] = 42,
        [45] = 45,
        [46] = 46,
        [47] = 5, // mouse hit tolerance (pixels)
        [48] = 1000, // rate sampling interval (ms)
        [53] = 53,
        [54] = 8, // RegexOptions.Compiled; most gears
        [61] = 61,
        [71] = 125, // '}'
        [73] = 73,
        [74] = 74,
        [81] = 77, // Keys.M: place a signal mark
        [82] = 83, // Keys.S: save
        [83] = 112, // Keys.F1: help
        [85] = 85,
        [91] = 91,
        [92] = 15, // AnchorStyles: all sides
        [103] = 103,
        [105] = 80, // 'P': call site indicator of playback
        [106] = 106,
        [107] = 107,
        [108] = 108,
        [109] = 109,
        [115] = 115,
        [116] = 116,
        [117] = 117,
        [118] = 118,
        [119] = 119,
        [120] = 120,
        [121] = 220,
        [122] = 122,
        [123] = 123,
        [124] = 124,
        [125] = 125,
        [126] = 126,
        [127] = 127,
        [128] = 128,
        [129] = 129,
        [130] = 130,
        [131] = 13, // AnchorStyles.Top | Left | Right
        [132] = 132,
        [133] = 133,
        [134] = 134,
        [135] = 135,
        [136] = 136,
        [137] = 137,
        [138] = 138,
        [139] = 139,
        [141] = 141,
        [143] = 143,
        [145] = 145,
        [149] = 149,
        [150] = 150,
        [152] = 152,
        [153] = 153,
        [154] = 154,
        [155] = 155,
        [156] = 156,
        [157] = 157,
        [158] = 158,
        [159] = 159,
        [160] = 20, // table rows
        [161] = 161,
        [162] = 162,
        [163] = 163,
        [164] = 164,
        [165] = 165,
        [166] = 166,
        [167] = 167,
        [168] = 190,
        [169] = 169,
        [170] = 170,
        [171] = 171,
        [172] = 172,
        [173] = 60,
        [174] = 174,
        [175] = 175,
        [176] = 176,
        [177] = 177,
        [178] = 178,
        [179] = 179,
        [180] = 131072, // decimal flags: two decimal places (scale 2 in bits 16-23)
        [181] = 181,
        [182] = 182,
        [183] = 183,
        [184] = 184,
        [185] = 185,
        [186] = 186,
        [187] = 187,
        [188] = 188,
        [189] = 189,
        [190] = 190,
        [191] = 191,
        [192] = 192,
        [193] = 193,
        [194] = 194,
        [195] = 195,
        [196] = 196,
        [197] = 40, // default tire profile (%)
        [198] = 198,
        [199] = 199,
        [200] = 200,
        [201] = 201,
        [202] = 202,
        [203] = 203,
        [204] = 204,
        [205] = 205,
        [206] = 206,
        [207] = 207,
        [208] = 208,
        [209] = 209,
        [210] = 210,
        [211] = 211,
        [212] = 212,
        [213] = 213,
        [214] = 214,
        [215] = 215,
        [216] = 216,
        [217] = 217,
        [218] = 500, // largest pulley diameter
        [219] = 219,
        [220] = 220,
        [221] = 221,
        [222] = 222,
        [223] = 223,
        [224] = 224,
        [225] = 225,
        [226] = 226,
        [227] = 227,
        [228] = 228,
        [229] = 229,
        [230] = 230,
        [231] = 231,
        [232] = 232,
        [233] = 233,
        [234] = 234,
        [235] = 235,
        [236] = 236,
        [237] = 237,
        [238] = 238,
        [239] = 239,
        [240] = 240,
        [241] = 241,
        [242] = 242,
        [243] = 243,
        [244] = 244,
        [245] = 245,
        [246] = 2100, // latest model year
        [247] = 1900, // earliest model year
        [248] = 2000, // default model year
        [249] = 249,
        [250] = 250,
        [268] = 268,
        [280] = 280,
        [283] = 283,
        [296] = 296,
        [301] = 301,
        [304] = 39,
        [311] = 311,
        [312] = 312,
        [313] = 313,
        [314] = 314,
        [315] = 315,
        [316] = 316,
        [317] = 317,
        [318] = 40, // default tire profile (%)
        [319] = 319,
        [320] = 320,
        [335] = 160,
        [354] = 225, // default tire width (mm)
        [377] = 20000, // highest filter threshold (Hz)
        [381] = 10, // ChannelRange.Range_20V
        [382] = 9, // ChannelRange.Range_10V
        [383] = 8, // ChannelRange.Range_5V
        [384] = 7, // ChannelRange.Range_2V
        [385] = 6, // ChannelRange.Range_1V
        [386] = 7, // ChannelRange.Range_2V
        [387] = 8, // ChannelRange.Range_5V: the NVH box range
        [388] = 50, // sampling interval (ms)
        [396] = 44100, // playback sample rate (Hz)
        [418] = 418,
        [420] = 1048576, // MouseButtons.Left
        [433] = 433,
        [443] = 214,
        [454] = 250, // refresh interval (ms)
        [456] = 200,
        [465] = 465,
        [466] = 466,
        [467] = 467,
        [468] = 44,
        [474] = 474,
        [475] = 475,
        [481] = 481,
        [482] = 482,
        [505] = 505,
        [506] = 23,
        [507] = 207,
    };

    private static readonly Dictionary<int, float> itjValues = new Dictionary<int, float>
    {
        [0] = 1f,
        [1] = 1000f, // per second
        [2] = 0f,
        [3] = 1.609344f, // km per mile
        [4] = 8.25f, // font size
        [8] = 9.75f, // font size
        [9] = 13f, // font size; font height for autoscaling
        [10] = 13f,
        [11] = 6f, // font width for autoscaling
        [12] = 6f,
        [13] = 13f,
        [36] = 10f, // font size (pixels); border margin
        [38] = 6f,
        [39] = 13f,
        [54] = 2f, // line width
    };

    private static readonly Dictionary<int, double> itkValues = new Dictionary<int, double>
    {
        [0] = 1,
        [1] = 0,
        [4] = 1.609344, // km per mile
        [5] = 1,
        [7] = 1000, // ms per second; default frequency range (Hz)
        [8] = 30000, // connect timeout (ms)
        [12] = 2,
        [13] = 60, // seconds per minute
        [16] = 1e-6,
        [17] = 8000, // rpm axis
        [19] = 200, // road speed axis
        [20] = 10, // live display length (s)
        [21] = 100, // percent
        [22] = 18, // default rim diameter (inches)
        [23] = Math.PI,
        [24] = 12, // inches per foot
        [25] = 25.4, // mm per inch
        [27] = 0.5,
        [30] = -10,
        [31] = 10,
        [32] = -5,
        [33] = 5,
        [35] = -0.8,
        [36] = 0.8, // 2 V range limit; bar width share
        [37] = -2,
        [38] = 2,
        [39] = -5,
        [40] = 5,
        [41] = -10,
        [42] = 10,
        [45] = 1, // smallest acceleration range (m/s2)
        [50] = 2.5, // pulse threshold (V), 5 V range
        [51] = -4.5,
        [52] = 4.5,
        [53] = 1, // pulse threshold (V), 2 V range
        [54] = -1.8,
        [55] = 1.8,
        [56] = 1e-5, // rising edge (s)
        [57] = 5e-5, // sample row (s)
        [58] = 2e-4, // demultiplexed sample interval (s)
        [63] = 0.3,
        [64] = 120, // microphone axis (dB)
        [66] = 1000,
        [67] = 0,
        [68] = 1.1, // headroom
        [70] = 0.1, // slice length (s)
        [71] = 50, // largest slice count; largest g range
        [80] = 500, // largest acceleration range (m/s2)
        [81] = 0.1, // smallest g range
        [82] = -0.01,
        [83] = 0.01,
        [84] = 0.1,
    };

    private static readonly Dictionary<int, int> GetIntValues = new Dictionary<int, int>
    {
        [0] = 0,
        [1] = 1,
        [4] = 4, // transmission drive types
        [5] = 2, // TransmissionDriveType.FourWheelDrive
        [6] = 3,
        [12] = 5, // VibrationType.RearWheelVibration
        [44] = 256, // VibrationType.Unknown
        [54] = 8, // VibrationType.PropshaftVibration
        [73] = 60,
    };

    private static readonly Dictionary<int, int> GetInt32Values = new Dictionary<int, int>
    {
        [0] = 0,
        [1] = 1,
        [4] = 4,
        [5] = 2,
        [6] = 3,
        [12] = 5,
        [13] = 6,
        [31] = 8, // most gears
        [47] = 10,
        [53] = 7,
        [54] = 8, // most gears supported
        [61] = 9, // BNC+ probe count
        [62] = 2, // VelbebexConnectProbe.BncPlus
        [63] = 3, // BncPlusMicrophone
        [64] = 22, // VhmPlus
        [65] = 23, // Hs4Plus
        [66] = 25, // VelbebexBNC2TachProbe
        [67] = 26, // qdIepeBnc
        [68] = 27, // Microphone
        [69] = 28, // VelbebexMems
        [70] = 33, // Accelerometer (the set-up wizard asks for the channels that allow it)
        [71] = 100, // refresh interval (ms)
    };

    private static readonly Dictionary<int, double> GetDoubleValues = new Dictionary<int, double>
    {
        [1] = 0,
        [13] = 60, // seconds per minute
        [14] = 0,
        [15] = 5280, // feet per mile
        [16] = 1e-6,
        [78] = 0,
        [79] = 1,
    };

    private static readonly Dictionary<int, float> GetFloatValues = new Dictionary<int, float>
    {
        [0] = 1f,
        [5] = 2f,
        [28] = 2f,
    };

    public static int ith(int id) => ithValues[id];

    public static float itj(int id) => itjValues[id];

    public static double itk(int id) => itkValues[id];

    public static int GetInt(int id) => GetIntValues[id];

    public static int GetInt32(int id) => GetInt32Values[id];

    public static double GetDouble(int id) => GetDoubleValues[id];

    public static float GetFloat(int id) => GetFloatValues[id];
}
