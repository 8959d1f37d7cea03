using System.Collections.Generic;

// The constant and string tables the driver files read by number. One numbering for all the number
// tables: the same id gives the same value in ConstantProvider and IntegerLookup.

/// <summary>
/// Numbers by id.
/// </summary>
internal static class ConstantProvider
{
    private static readonly Dictionary<int, int> integers = new Dictionary<int, int>
    {
        [0] = 0,
        [1] = 1,
        [2] = 5,
        [3] = 2,
        [4] = 3,
        [5] = 5,
        [6] = 4,
        [9] = 14,             // driver path information / invalid time base status
        [11] = 0,
        [21] = 6,
        [23] = 0x4E5648,      // NVH licence fix number
        [24] = 0xFFFF,        // asks for the licence state
        [25] = 1,             // enables the licence
        [108] = 1,            // smallest overview buffer
        [111] = 10,           // default input range: 20 V
        [114] = 7,
        [115] = 8,
        [116] = 9,
        [117] = 11,
        [121] = 12,
        [1071] = 32 * 1024 * 1024, // sample memory
        [1072] = 80_000_000,  // ps4000a fastest block sampling rate (S/s)
        [1073] = 0x44,        // bandwidth filter not supported
        [1074] = 256,         // trigger hysteresis (ADC counts)
        [1079] = 40,          // first microphone range code
        [1080] = 44,          // last microphone range code
        [1081] = 18,          // offset of the ranges behind a built-in sensor
        [1083] = -32767,      // lowest ADC count
        [1084] = 32767,       // highest ADC count
        [1085] = 13,          // number of voltage ranges
        [1208] = 80_000_000,  // ps4000 fastest block sampling rate (S/s)
        [1209] = 4223,        // ps4000 model with a built-in optical sensor input
    };

    private static readonly Dictionary<int, double> doubles = new Dictionary<int, double>
    {
        [0] = 100,
        [1] = 0,
        [2] = 1,
        [3] = 1,
        [4] = 65534,          // ADC counts over a full range
        [5] = 32767,          // highest ADC count
        [6] = 1000,
        [7] = -100,
        [8] = -0.02,
        [9] = 0.02,
        [10] = -0.05,
        [11] = 0.05,
        [12] = -0.1,
        [13] = 0.1,
        [14] = -0.2,
        [15] = 0.2,
        [16] = -0.5,
        [17] = 0.5,
        [18] = -1,
        [19] = -2,
        [20] = 2,
        [21] = -5,
        [22] = 5,
        [23] = -10,
        [24] = 10,
        [25] = -20,
        [26] = 20,
        [27] = -50,
        [28] = 50,
        [30] = 8,
        [31] = -0.01,
        [32] = 0.01,
    };

    private static readonly Dictionary<int, long> longs = new Dictionary<int, long>
    {
        [0] = uint.MaxValue,  // end of the time base search
    };

    public static int GetInt32(int id) => integers[id];

    public static double GetDouble(int id) => doubles[id];

    public static double GetScale(int id) => doubles[id];

    public static long GetInt64(int id) => longs[id];
}

/// <summary>
/// Numbers by id (same ids as <see cref="ConstantProvider"/>).
/// </summary>
internal static class IntegerLookup
{
    public static int GetInt(int id) => ConstantProvider.GetInt32(id);

    public static double GetDouble(int id) => ConstantProvider.GetDouble(id);

    public static int aao(int id) => ConstantProvider.GetInt32(id);

    public static double aar(int id) => ConstantProvider.GetDouble(id);

    public static float aaq(int id) => ConstantProvider.GetInt32(id);
}

/// <summary>
/// Texts by id.
/// </summary>
internal static class LocalizedStrings
{
    private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
    {
        [33570] = "Sampling rate ",
        [33595] = " is not supported for streaming",
        [33724] = "D",
        [37068] = "D",
        [37381] = ")",
        [37458] = "PS4000A.PS4000AChannel.ConvertThresholdDirection() - Does not support ",
        [37521] = "ps4000",
        [37572] = "ps4000a",
        [37625] = " (",
        [37761] = ", required ",
        [37764] = " version ",
        [37812] = "Driver ",
        [37844] = "Unable to open the driver ",
        [38041] = ", frequency ",
        [38164] = "The frequency must be above zero.",
        [38197] = ", interval ",
        [38268] = "query",
        [38302] = " failed: ",
        [38338] = "The interval must be above zero.",
        [38388] = "Time base ",
        [38500] = "Time base ",
        [38592] = "QueryCached",
        [38627] = ".",
        [38646] = "TimebaseResolver",
        [39001] = "_",
        [39138] = ")",
        [39953] = "Disable channels not valid in this state.",
        [39988] = "result",
        [39999] = "Wait for operation to complete before calling EndOpen.",
        [40006] = "4227IEPE",
        [40014] = "Incorrect result passed.",
        [40040] = "4224IEPE",
        [40049] = "4424IEPE",
        [40059] = "4226IEPE",
        [40060] = "4262IEPE",
        [40119] = "Invalid in this state.",
        [40157] = "Invalid in this state.",
        [40258] = "No channels are enabled.",
        [40461] = "Invalid capture mode.",
        [40590] = "Invalid CaptureMode ",
        [40718] = "_",
        [40776] = "PS4000 (",
        [48135] = "Model Information corrupted, get device current information manually",
        [48153] = ", analogue offset ",
        [48169] = "4425",
        [48175] = "4225A",
        [48179] = "4425A",
        [48189] = "4824",
        [48192] = "4225",
        [48202] = "GarraRio",
        [48216] = "GarraRio ",
        [48221] = "D",
        [48270] = "Setting Trigger Channel Properties Failed.",
        [48289] = " failed with status ",
        [48311] = "Setting Timebase Failed.",
        [48367] = ", range ",
        [48372] = "Setting channel ",
        [48405] = "ps4000a.dll",
        [48413] = "dataMax and dataMin must have same length",
        [48433] = "Setting Trigger Delay Failed.",
        [48476] = "Setting Trigger Channel Conditions Failed.",
        [48503] = "Setting Channel Trigger Level Failed.",
    };

    public static string GetString(int id) => strings[id];
}

/// <summary>
/// Texts by id (same ids as <see cref="LocalizedStrings"/>).
/// </summary>
internal static class StringLookup
{
    public static string aai(int id) => LocalizedStrings.GetString(id);
}
