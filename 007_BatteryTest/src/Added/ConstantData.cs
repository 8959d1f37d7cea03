using System.Collections.Generic;
using MelnoZa.Common.License;
using Velbebex.Interfaces.DalDefinitions;

/// <summary>
/// The battery test's numeric constants, by id (doubles, ints and floats are separate tables).
/// </summary>
internal static class ConstantData
{
    private static readonly Dictionary<int, double> doubles = new()
    {
        [0] = 5.0,          // shortest capture worth analysing and default minimum span after the drop, s
        [1] = -20.0,        // current axis low while the voltage is flat, A
        [2] = 20.0,         // current axis head room, A
        [8] = 0.0,
        [9] = 2.0,          // halves (mid range); volts per cell (system voltage / 2 = cells); capture margin, s and V
        [10] = 10.0,        // segments of the charging part; shortest capture window, s; flat current range, A
        [11] = 0.3,         // window of the realtime level, s
        [12] = 4.0,         // fourth power; a battery's level is above this, V; time to wait after the peak, s
        [13] = 3.5,         // a cranking drop stays above this, V
        [14] = 1.0,         // one second (filter rates, windows); voltage threshold, V; ripple fail level, V
        [15] = 0.2,         // cell voltage span from "charging" to "fully charging", V; shortest cranking drop, s
        [16] = -1.0,
        [17] = 50.0,        // the voltage moved less than this: fixed current axis
        [18] = -40.0,       // lowest ambient temperature, degrees C
        [19] = 100.0,       // percent; corner of the signals' low-pass, Hz; highest ambient temperature, degrees C
        [20] = 1.25,        // voltage axis top per system volt
        [21] = 1.2,         // axis head room factor
        [22] = 25.0,        // corner of the cranking ripple low-pass, Hz; current axis foot room, A
        [23] = -50.0,       // current axis low at least, A
        [24] = 200.0,       // current axis high at least, A
        [25] = 2.2,         // cell voltage of a charging battery, V; current axis factor
        [26] = 60.0,        // longest minimum span, s
        [27] = 1.1,         // charging level after the crank, per system volt
        [37] = 0.4,         // ripple warning level, V
        [45] = -10.0,       // a current clamp the wrong way round reads below this, A
        [46] = 0.1,         // cranking pulses start after; ripple segment, s
        [47] = 0.02,        // diff-product half width, s
        [48] = 0.05,        // smallest cranking pulse (diff product); motor resistance good up to, ohm
        [49] = 7.2,         // CCA end voltage, V
        [54] = 0.5,         // motor resistance window after the crank start, s
        [55] = 0.15,        // motor resistance marginal up to, ohm
        [56] = 0.005,       // motor resistance below this: short, ohm
        [57] = 0.1,         // motor resistance above this: fail, ohm
        [58] = -0.5,        // a battery voltage the wrong way round reads below this, V
        [59] = 3.0,         // third power; corner of the slow current low-pass, Hz
        [60] = 0.25,        // path resistance window after the crank start, from .. s
        [61] = 0.75,        // .. to, s
        [62] = 2.5e-8,      // highest cell charging voltage over temperature (degrees C):
        [63] = 2.0e-6,      //   a*T^4 - b*T^3 + c*T^2 - d*T + e, V
        [64] = 6.0e-5,
        [65] = 0.0035,
        [66] = 2.5,
    };

    private static readonly Dictionary<int, int> ints = new()
    {
        [0] = 0,
        [1] = 1,
        [2] = 2,
        [3] = 3,
        [4] = (int)VelbebexConnectProbe.P438i500A,      // the current clamp on channel B
        [9] = 100,
        [11] = 5,
        [13] = 16,                                      // ContentAlignment.MiddleLeft
        [14] = 64,                                      // ContentAlignment.MiddleRight
        [15] = 15,                                      // channels of the signal view
        [16] = 6,
        [17] = 7,
        [18] = 8,
        [19] = 9,
        [20] = 10,
        [21] = 11,
        [22] = 12,
        [23] = 13,
        [24] = 14,
        [26] = (int)LicenseState.Licensed,
        [27] = 300,                                     // reference CCA when none is set
        [28] = -40,                                     // lowest ambient temperature, degrees C
        [29] = 692,                                     // trace line of the completed analysis
        [30] = -2,                                      // column width: fill the list
        [31] = 22,                                      // ambient temperature, degrees C
        [32] = int.MinValue,                            // sign bit of a decimal
        [33] = 2000,                                    // highest reference CCA
        [34] = 20,                                      // menu image size, pixels
    };

    private static readonly Dictionary<int, float> floats = new()
    {
        [6] = 0f,
    };

    public static double GetDouble(int id) => doubles[id];

    public static int GetInt(int id) => ints[id];

    public static float GetFloat(int id) => floats[id];
}
