using System.Collections.Generic;

/// <summary>
/// The numbers the compression plug-in reads by id: each id holds the value its call sites need
/// (plain table in place of the obfuscated one that decoded an encrypted resource).
/// Times are in seconds, voltages in volts.
/// </summary>
internal static class EmbeddedData
{
    private static readonly Dictionary<int, int> Int32Values = new Dictionary<int, int>
    {
        { 0, 0 },            // false
        { 1, 1 },            // true: compensate for the sensor volume
        { 2, 3 },            // shortest repeat (in events) taken as a shorted cylinder
        { 3, 4 },            // default cylinder count
        { 4, 4 },            // arguments version written on save (firing order, sensor cylinder, OEM engine)
        { 5, 5 },            // intervals in the running median; layout
        { 7, 10 },           // cylinder button 6
        { 8, 12 },           // cylinder button 7, most cylinders; fewest turning points
        { 10, 2 },           // turning points per event (a maximum and a minimum)
        { 13, 255 },         // bar colour: alpha
        { 14, 192 },         // bar colour: green
        { 22, 11 },          // tab indices
        { 23, 12 },
        { 27, 64 },          // MessageBoxIcon.Information; button width
        { 28, 575 },         // tracer line numbers
        { 29, 16 },          // MessageBoxIcon.Error; ContentAlignment.MiddleLeft
        { 31, 644 },
        { 32, 709 },
        { 33, 825 },
        { 34, 95 },          // layout from here on
        { 36, 180 },
        { 37, 22 },
        { 38, 160 },
        { 39, 150 },
        { 40, 48 },
        { 41, 149 },
        { 42, 15 },          // AnchorStyles: all four sides
        { 43, 800 },
        { 44, 600 },
        { 45, 40 },
        { 46, 794 },
        { 47, 480 },
        { 48, 240 },
        { 49, 519 },
        { 52, 24 },
        { 54, 21 },
        { 55, 143 },
        { 56, 2 },
        { 57, 213 },
        { 58, 3 },
        { 59, 249 },
        { 60, 4 },
        { 61, 285 },
        { 62, 35 },
        { 63, 321 },
        { 64, 357 },
        { 65, 393 },
        { 66, 9 },
        { 67, 429 },
        { 68, 10 },
        { 69, 39 },
        { 70, 13 },
        { 71, 44 },
        { 72, 150 },
        { 74, 229 },
        { 76, 310 },
        { 77, 120 },
        { 78, 3 },
        { 79, 94 },
        { 80, 70 },
        { 81, 100 },
        { 82, 22 },
        { 83, 240 },
        { 95, 180 },
        { 96, 157 },
        { 97, 37 },
        { 98, 127 },
        { 99, 200 },
        { 100, 155 },
        { 101, 100 },
        { 102, 65 },
        { 103, 67 },
        { 104, 262144 },     // decimal scale 4: increment 0.0001
        { 105, 125 },
        { 106, 10 },         // engine displacement increment (cc)
        { 107, 20000 },      // largest engine displacement (cc)
        { 108, 2000 },       // default engine displacement (cc)
        { 109, 97 },
        { 110, 196608 },     // decimal scale 3: increment 0.001
        { 111, 320 },
        { 112, 190 },
    };

    private static readonly Dictionary<int, float> SingleValues = new Dictionary<int, float>
    {
        { 0, 0F },           // row height of the split button in split view
        { 1, 100F },         // percent
        { 2, 100F },
        { 3, 78F },
        { 4, 14.25F },       // font sizes
        { 5, 8.25F },
        { 6, 6F },           // AutoScaleDimensions
        { 7, 13F },
        { 8, 8F },           // fudge factor that leaves absolute values as they are
        { 9, 6F },
        { 10, 13F },
    };

    private static readonly Dictionary<int, double> DoubleValues = new Dictionary<int, double>
    {
        { 0, 0.65 },         // base threshold (relative)
        { 1, 0.85 },         // low threshold (relative): below it a cylinder fails
        { 2, 0.5 },          // very low threshold (relative); weight of the median; start of the pressure peak search
        { 3, 100.0 },        // percent; pressure low-pass corner (Hz)
        { 4, 10.0 },         // capture length after cranking starts (s): the slow battery drop filter (1 Hz) needs 4 s of it; slope (V/s)
        { 5, 0.0 },
        { 6, 1.0 },
        { 7, 0.95 },         // at or above: good
        { 9, 0.4 },          // default cylinder displacement (l); search window (s); ratio
        { 10, 9.5 },         // default compression ratio; percent of an interval
        { 11, 0.005 },       // default sensor volume (l)
        { 17, 0.5 },         // time before the battery drop (s); smoothing of the slope (s)
        { 18, 0.2 },         // below this mean voltage no lead is connected
        { 19, 8.0 },         // below this mean voltage the level is being checked
        { 20, 2.0 },         // drop that shows cranking (V); square; half
        { 21, 5.0 },         // widening of a flat pressure axis
        { 22, -1000.0 },     // open low end of a range
        { 23, 1000.0 },      // open high end of a range
        { 24, -10.0 },       // pressure axis
        { 25, 200.0 },
        { 26, 0.001 },       // shortest sample interval analysed (s)
        { 27, 0.1 },         // marker height (V)
        { 28, 1000.0 },      // litres to cc
        { 29, 0.05 },        // samples left out at the start (s)
        { 30, 10.0 },        // heavy low-pass corner per cylinder (Hz): passes the events up to the highest cranking speed
        { 31, 150.0 },       // light low-pass corner (Hz)
        { 32, 5.0 },         // lowest battery voltage a capture can peak at (V)
        { 33, 0.05 },        // hysteresis of the slope maxima
        { 34, 0.25 },        // battery drop below the rest voltage (V); weight of the average
        { 35, 120.0 },       // seconds per minute x strokes per cycle / 2
        { 36, 1000.0 },      // highest cranking speed (rpm)
        { 37, 0.01 },        // shortest gap between events (s); lowest relative value
        { 38, 125.0 },       // psi per volt of a 125 psi sensor
        { 39, 0.6 },         // end of the pressure peak search: the events end 4 s (the slow battery drop filter) before the capture
        { 40, 0.05 },        // margin around the events (s)
        { 41, 0.5 },         // share of the strongest cylinders that sets 100 %
        { 42, 1.05 },
        { 43, -1.0 },        // a capture lower than this was taken with the leads reversed
        { 44, 0.25 },        // tolerance of an interval against the running median
        { 45, 1.5 },         // an interval this much longer misses an event
        { 46, 3.0 },         // two intervals that hold three events
        { 47, 0.2 },
    };

    public static int GetInt32(int k)
    {
        return Int32Values[k];
    }

    public static float GetSingle(int k)
    {
        return SingleValues[k];
    }

    public static double GetDouble(int k)
    {
        return DoubleValues[k];
    }
}
