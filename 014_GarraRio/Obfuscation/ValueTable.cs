using System.Collections.Generic;

namespace Converters
{
    /// <summary>
    ///     The numbers that the obfuscator moved out of the code, by id, each the value its call sites
    ///     need (indices, flags as 0/1, enum values, sizes, offsets).
    /// </summary>
    internal static class ValueTable
    {
        private static readonly Dictionary<int, int> Ints = new Dictionary<int, int>
        {
            { 1, 0 },     // false, first index, FlowDirection.LeftToRight
            { 3, 2 },     // Visibility.Collapsed, UriKind.Relative, third index
            { 4, 1 },     // true, second index
            { 6, 8 },     // bits per byte; sample-rate offset in a WAV fmt chunk
            { 13, 4 },    // bytes per Bgra32 pixel, normal corner radius
            { 20, 6 },    // channel-count offset in a WAV fmt chunk, large corner radius
            { 25, 18 },   // bits-per-sample offset in a WAV fmt chunk
        };

        private static readonly Dictionary<int, double> Doubles = new Dictionary<int, double>
        {
            { 1, 96.0 },  // dots per inch
            { 2, 0.0 },
            { 3, 1.0 },
            { 22, 1000.0 }, // milliseconds per second
        };

        private static readonly Dictionary<int, float> Floats = new Dictionary<int, float>
        {
            { 0, 0f },
        };

        public static int GetInt(int id) => Ints.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"ValueTable has no int {id}");

        public static double GetDouble(int id) => Doubles.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"ValueTable has no double {id}");

        public static float GetFloat(int id) => Floats.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"ValueTable has no float {id}");
    }
}
