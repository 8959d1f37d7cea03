using System.Collections.Generic;

namespace Converters
{
    /// <summary>
    ///     The numbers that the obfuscator moved out of the code, by id, each the value its call sites
    ///     need (indices, flags as 0/1, enum values, sizes, offsets). The ids of the ints are those of one table
    ///     of distinct constants: the paper-size map of PaperSizeExtensions (paper kinds in their order, each
    ///     with its media size) fixes most of them; the others are the sizes and times their call sites read.
    /// </summary>
    internal static class ValueTable
    {
        private static readonly Dictionary<int, int> Ints = new Dictionary<int, int>
        {
            { 1, 0 },     // false, first index, FlowDirection.LeftToRight, PaperKind.Custom, PageMediaSizeName.Unknown
            { 3, 2 },     // Visibility.Collapsed, UriKind.Relative, third index, PaperKind.LetterSmall
            { 4, 1 },     // true, second index, PaperKind.Letter
            { 5, 3 },
            { 6, 8 },     // bits per byte; sample-rate offset in a WAV fmt chunk; PaperKind.A3
            { 7, 28 },
            { 8, 9 },
            { 9, 19 },
            { 10, 120 },
            { 11, 31 },
            { 12, 40 },
            { 13, 4 },     // bytes per Bgra32 pixel, normal corner radius; PaperKind.Ledger
            { 15, 10 },
            { 16, 32 },
            { 17, 55 },
            { 18, 11 },
            { 19, 7 },
            { 20, 6 },     // channel-count offset in a WAV fmt chunk, large corner radius; PaperKind.Statement
            { 21, 13 },
            { 22, 16 },
            { 23, 85 },
            { 24, 90 },     // corner radius of a circle
            { 25, 18 },     // bits-per-sample offset in a WAV fmt chunk; PaperKind.Note
            { 26, 58 },
            { 27, 150 },     // options panel animation, ms
            { 28, 5 },
            { 29, 62 },
            { 31, 38 },
            { 32, 25 },
            { 33, 300 },     // touch start timeout, ms
            { 36, 15 },
            { 37, 30 },
            { 38, 130 },
            { 40, 128 },
            { 41, 200 },
            { 43, -20 },     // GWL_EXSTYLE
            { 44, 80 },
            { 45, 48 },     // SPI_GETWORKAREA
            { 46, 52 },
            { 47, 64 },
            { 48, 93 },
            { 49, 54 },
            { 50, 22 },
            { 51, 20 },
            { 52, 44 },
            { 53, 75 },
            { 54, 160 },
            { 55, 360 },
            { 56, 280 },
            { 57, 140 },
            { 58, 170 },
            { 59, 300 },
            { 60, 250 },
            { 61, 260 },
            { 62, 420 },
            { 63, 380 },
            { 64, 118 },
            { 65, 94 },
            { 66, 137 },
            { 67, 180 },
            { 68, 200 },
            { 70, 100 },
            { 71, 23 },
            { 72, 12 },
            { 73, 14 },
            { 75, 50 },
            { 76, 136 },
            { 77, 138 },
            { 83, 51 },
            { 84, 86 },
            { 89, 112 },
            { 90, 113 },
            { 91, 110 },
            { 92, 91 },
            { 93, 107 },
            { 94, 88 },
            { 95, 24 },
            { 96, 27 },
            { 97, 114 },
            { 98, 106 },
            { 99, 77 },
            { 100, 17 },
            { 101, 98 },
            { 102, 101 },
            { 103, 99 },
            { 104, 21 },
            { 105, 102 },
            { 106, 103 },
            { 107, 104 },
            { 108, 26 },
            { 109, 87 },
            { 110, 47 },
            { 111, 29 },
            { 112, 36 },
            { 113, 42 },
            { 114, 43 },
            { 115, 33 },
            { 116, 34 },
            { 117, 35 },
            { 118, 116 },
            { 119, 37 },
            { 120, 97 },
            { 121, 105 },
            { 122, 39 },
            { 123, 90 },
            { 124, 41 },
            { 125, 89 },
            { 126, 69 },
            { 127, 45 },
            { 128, 46 },
            { 129, 115 },
            { 130, 95 },
            { 131, 92 },
            { 132, 111 },
            { 133, 53 },
            { 134, 56 },
            { 135, 57 },
            { 136, 59 },
            { 137, 96 },
            { 138, 60 },
            { 139, 61 },
            { 140, 63 },
            { 141, 65 },
            { 142, 66 },
            { 143, 67 },
            { 144, 68 },
            { 145, 153 },
            { 146, 70 },
            { 147, 71 },
            { 148, 72 },
            { 149, 73 },
            { 150, 74 },
            { 151, 76 },
            { 152, 78 },
            { 153, 79 },
            { 154, 81 },
            { 155, 82 },
            { 156, 83 },
            { 157, 84 },
            { 158, 160 },
            { 159, 121 },
            { 160, 125 },
            { 161, 127 },
            { 162, 117 },
            { 163, 123 },
            { 164, 132 },
            { 165, 134 },
            { 166, 119 },
            { 167, 122 },
            { 168, 126 },
            { 169, 108 },
            { 170, 109 },
            { 171, 124 },
            { 172, 129 },
            { 173, 131 },
            { 174, 133 },
            { 175, 135 },
            { 176, 139 },
            { 177, 141 },
            { 179, 500 },     // double-tap time, ms
            { 187, 1100 },     // width below which toolbar labels hide
        };

        private static readonly Dictionary<int, double> Doubles = new Dictionary<int, double>
        {
            { 1, 96.0 },     // dots per inch
            { 2, 0.0 },
            { 3, 1.0 },
            { 4, 0.5 },
            { 5, 8.0 },
            { 7, 2.0 },
            { 8, 4.0 },
            { 9, 16.0 },
            { 10, 40.0 },
            { 11, 0.5 },
            { 12, 16.0 },
            { 13, 200.0 },
            { 14, 300.0 },
            { 15, 50.0 },
            { 16, 3.0 },
            { 17, 0.5 },
            { 18, 8.0 },
            { 20, 10.0 },
            { 22, 1000.0 },     // milliseconds per second
            { 24, 30.0 },
            { 25, 200.0 },
            { 26, -1.0 },     // not yet measured
            { 28, 100.0 },
            { 29, 0.5 },
            { 30, 320.0 },
            { 31, 4.0 },
            { 32, 0.5 },
            { 33, 24.0 },
            { 36, 3.0 },
            { 41, 1.0 },
            { 42, 2.0 },
            { 43, 1.0 },
            { 44, 120.0 },
            { 45, 40.0 },
            { 46, 60.0 },
            { 47, 180.0 },
            { 48, 90.0 },
            { 49, -1.0 },     // not yet measured
            { 50, 30.0 },
            { 51, 10.0 },
            { 52, 1.0 },
            { 53, 4.0 },
            { 54, 4.0 },
            { 55, 2.0 },
            { 59, 20.0 },
            { 61, 1.0 },
            { 67, 34.0 },
            { 81, 100.0 },
            { 82, 0.5 },
            { 83, 300.0 },
        };

        private static readonly Dictionary<int, float> Floats = new Dictionary<int, float>
        {
            { 0, 0.0f },
            { 2, 8.0f },
            { 3, 40.0f },
            { 4, 100000.0f },
            { 5, 10.0f },
            { 6, 4.0f },
        };

        public static int GetInt(int id) => Ints.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"ValueTable has no int {id}");

        public static double GetDouble(int id) => Doubles.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"ValueTable has no double {id}");

        public static float GetFloat(int id) => Floats.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"ValueTable has no float {id}");
    }
}
