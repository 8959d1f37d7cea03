using System.Collections.Generic;

/// <summary>
/// The numbers the cylinder balance plug-in reads by id: each id holds the value its call sites need
/// (plain table in place of the obfuscated one).
/// </summary>
internal static class ConstantTables
{
    private static readonly Dictionary<int, int> Ints = new Dictionary<int, int>
    {
        { 0, 0 },            // zero, false; first index
        { 1, 1 },            // one, true; step; second index
        { 2, 3 },            // wizard: index of the capture step; fourth metric
        { 3, 2 },            // wizard: index of the cylinder step; third metric; taps of the edge vector
        { 4, 1 },            // ripple times left out at the end
        { 7, 100 },          // capture update interval (ms)
        { 8, 336 },          // tracer line numbers
        { 9, 0x200000 },     // MouseButtons.Right
        { 10, 4 },           // wizard step count; decimation ratio
        { 15, 1245 },
        { 16, 250 },         // replay: pause between cycles (ms)
        { 17, 1261 },
        { 18, 1360 },
        { 19, 1367 },
        { 20, 594 },         // layout: width of the views
        { 21, 150 },         // layout: signal view height, splitter distance
        { 22, 153 },         // layout: context menu 1
        { 23, 48 },
        { 24, 152 },         // layout: context menu 1 items
        { 25, 22 },          // layout: menu item height
        { 27, 180 },         // layout: slot items
        { 28, 325 },         // layout: cylinder selector top
        { 29, 66 },          // layout: cylinder selector height
        { 31, 316 },         // layout: split container height
        { 32, 162 },         // layout: bar graph height
        { 33, 205 },         // layout: context menu 2
        { 34, 70 },
        { 35, 204 },         // layout: context menu 2 items
        { 36, 600 },         // layout: plug-in size
        { 37, 400 },
        { 38, 'A' },         // first cylinder letter when no trigger names the cylinders
        { 39, 12 },          // most cylinders; length of the ripple spacing window
        { 41, 72 },
        { 42, 173 },
        { 43, 20 },          // fewest ripple times; print inset (width / n)
        { 44, 597 },
        { 45, 666 },
        { 46, 680 },
        { 47, 101 },         // points of the coefficient curve
        { 48, 10 },          // width (Hz) of the spectrum bands
        { 49, 1024 },        // smallest transform size
        { 50, 1095 },
        { 59, 25 },
        { 60, 172 },
        { 61, 44 },
        { 63, 286 },
    };

    private static readonly Dictionary<int, double> Doubles = new Dictionary<int, double>
    {
        { 0, 3.0 },          // capture time (s); lowest live voltage (V); lowest cycle frequency (Hz)
        { 2, 0.9 },          // contribution colours: dark green above
        { 3, 0.8 },          // green above
        { 4, 0.6 },          // yellow above, else red
        { 5, 0.5 },          // misfire colours: dark red above; half; shortest signal (s); noise factor limit
        { 6, 0.25 },         // red above; ripple peak offset (periods); spacing tolerance
        { 7, 0.1 },          // orange red above; smallest signal range; lowest balance score; tolerance
        { 8, 100.0 },        // percent; highest cycle frequency (Hz)
        { 9, 0.0 },
        { 10, 1.0 },
        { 11, 1.2 },         // extended bar graph range
        { 12, 0.4 },         // bar width; spacing quantile
        { 13, 2.0 },         // wizard capture time (s); means averaged in the score; smallest trigger range
        { 14, 1.0 },         // noise: below this contribution and misfire part; trigger range margin (to the smallest range, 2)
        { 15, 200.0 },       // first guess of the cranking speed (rpm)
        { 16, 120.0 },       // seconds per minute x revolutions per cycle (4-stroke)
        { 17, 10.0 },        // rpm tolerance; spacing variation (%); spectrum band (Hz)
        { 18, 250.0 },       // cranking speed the events are searched at (rpm); glitch factor
        { 19, 0.5 },         // valid engine speed range below 4 cylinders
        { 20, 1.5 },
        { 21, 600.0 },       // highest speed a cycle period can give (rpm)
        { 22, 2.0 },         // parts of a firing interval in the event filter
        { 23, System.Math.PI },
        { 24, 0.01 },        // smallest contribution
        { 25, 0.2 },         // start transient (V)
        { 26, 200.0 },       // ripple frequency when none is found (Hz)
        { 27, 0.005 },       // smallest ripple (V)
        { 28, 0.3 },         // ripple spacing tolerance
        { 29, 60.0 },        // seconds per minute
        { 30, 1.5 },         // event gap: missed event
        { 31, 2.5 },
        { 32, 0.7 },
        { 33, 3.0 },
        { 34, 1.8 },
        { 35, 0.6 },         // event gap: extra event
        { 36, 1.6 },
        { 37, -1.0 },        // event gap: an extra event within one period
        { 38, 0.01 },        // step of the coefficient curve
        { 39, double.MaxValue },
        { 40, 50.0 },        // ripple search band (Hz)
        { 41, 1000.0 },
        { 42, 50.0 },        // engine speed range (rpm)
        { 43, 6000.0 },
        { 44, 1.7 },         // ripple gap: missed ripple
        { 45, 20000.0 },     // sample rate (Hz)
    };

    private static readonly Dictionary<int, float> Floats = new Dictionary<int, float>
    {
        { 0, 100f },         // layout percent
        { 1, 50f },
        { 2, 6f },           // auto-scale dimensions
        { 3, 13f },
        { 4, 0f },
        { 5, 3f },           // valid engine speed range: deviations (more than 4 cylinders)
        { 6, 1f },
        { 7, 2f },           // valid engine speed range: deviations (4 cylinders)
        { 8, 3f },
        { 9, 60f },          // seconds per minute
        { 10, 2f },          // half
        { 11, 1.5f },        // normalised range
        { 12, -0.5f },
        { 13, 0.5f },        // misfire: event below this part of the average
        { 14, -1f },
    };

    public static int GetInt(int id)
    {
        return Ints[id];
    }

    public static double GetDouble(int id)
    {
        return Doubles[id];
    }

    public static float GetFloat(int id)
    {
        return Floats[id];
    }
}
