/*
 * Holds the constant tables and helpers for Deflate-style Huffman coding: the fixed literal/length
 * and distance codes, the base and extra-bit tables that map match lengths and distances to
 * symbols, and run-length encoding of code-length lists. Frequencies become code lengths through
 * CalculateLengths or CalculateLengthsLimited, lengths become canonical codes through BuildCodes,
 * and codes become decoding trees through BuildTree or CreateTrees. Every IntRange here carries a
 * code's bit pattern in Minimum and its bit length in Maximum. The static constructor fills
 * LiteralCodes and DistanceCodes and then builds FixedTrees from them, so all three are ready
 * before any member runs.
 */
using System;

internal sealed class DeflateTables
{
    /// <summary>
    /// Order in which the lengths of the 19 code-length symbols appear in a dynamic block header,
    /// with 16, 17, 18 and 0 first.
    /// </summary>
    internal static readonly int[] CodeLengthOrder = new int[19]
    {
        16 /*0x10*/,
        17,
        18,
        0,
        8,
        7,
        9,
        6,
        10,
        5,
        11,
        4,
        12 /*0x0C*/,
        3,
        13,
        2,
        14,
        1,
        15
    };

    /// <summary>
    /// Smallest match length for each length symbol 257–285, indexed by symbol − 257; a base plus
    /// its extra bits covers the lengths up to the next base.
    /// </summary>
    internal static readonly int[] LengthBase = new int[29]
    {
        3,
        4,
        5,
        6,
        7,
        8,
        9,
        10,
        11,
        13,
        15,
        17,
        19,
        23,
        27,
        31,
        35,
        43,
        51,
        59,
        67,
        83,
        99,
        115,
        131,
        163,
        195,
        227,
        258
    };

    /// <summary>
    /// Parallel to LengthBase: for example, base 11 with 1 extra bit covers lengths 11–12, and the
    /// last symbol, 258, needs no extra bits.
    /// </summary>
    internal static readonly int[] LengthExtraBits = new int[29]
    {
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        1,
        1,
        1,
        1,
        2,
        2,
        2,
        2,
        3,
        3,
        3,
        3,
        4,
        4,
        4,
        4,
        5,
        5,
        5,
        5,
        0
    };

    /// <summary>
    /// Smallest distance for each distance symbol 0–29; for example, symbol 4 is 5 with 1 extra
    /// bit, covering distances 5–6.
    /// </summary>
    internal static readonly int[] DistanceBase = new int[30]
    {
        1,
        2,
        3,
        4,
        5,
        7,
        9,
        13,
        17,
        25,
        33,
        49,
        65,
        97,
        129,
        193,
        257,
        385,
        513,
        769,
        1025,
        1537,
        2049,
        3073,
        4097,
        6145,
        8193,
        12289,
        16385,
        24577
    };

    /// <summary>
    /// Parallel to DistanceBase, two symbols per bit count, so the last symbol (24577 with 13 bits)
    /// reaches 32768.
    /// </summary>
    internal static readonly int[] DistanceExtraBits = new int[30]
    {
        0,
        0,
        0,
        0,
        1,
        1,
        2,
        2,
        3,
        3,
        4,
        4,
        5,
        5,
        6,
        6,
        7,
        7,
        8,
        8,
        9,
        9,
        10,
        10,
        11,
        11,
        12,
        12,
        13,
        13
    };

    /// <summary>
    /// Fixed literal/length codes for symbols 0–287; ComputeCost reads their bit lengths from
    /// Maximum.
    /// </summary>
    internal static IntRange[] LiteralCodes;
    internal static IntRange[] DistanceCodes;
    /// <summary>
    /// Decoding trees for the fixed codes, built once from the two arrays above.
    /// </summary>
    internal static FixedTrees FixedTrees;

    static DeflateTables()
    {
        DeflateTables.LiteralCodes = new IntRange[288];
        // Literals 0–143 get the 8-bit codes 0x30–0xBF; their 7-bit prefixes start at 24, above
        // the 7-bit codes 0–23 given to 256–279, which keeps the set prefix-free.
        for (int index = 0; index <= 143; ++index)
        {
            DeflateTables.LiteralCodes[index].Minimum = 48 /*0x30*/ + index;
            DeflateTables.LiteralCodes[index].Maximum = (ushort)8;
        }
        // 144–255 get the 9-bit codes 400–511, whose 8-bit prefixes start at 200, just above 0xC7,
        // the last 8-bit code.
        for (int index = 144; index <= (int)byte.MaxValue; ++index)
        {
            DeflateTables.LiteralCodes[index].Minimum = 400 + index - 144;
            DeflateTables.LiteralCodes[index].Maximum = (ushort)9;
        }
        for (int index = 256 /*0x0100*/; index <= 279; ++index)
        {
            DeflateTables.LiteralCodes[index].Minimum = index - 256;
            DeflateTables.LiteralCodes[index].Maximum = (ushort)7;
        }
        // 280–287 get the 8-bit codes 0xC0–0xC7.
        for (int index = 280; index <= 287; ++index)
        {
            DeflateTables.LiteralCodes[index].Minimum = 192 /*0xC0*/ + index - 280;
            DeflateTables.LiteralCodes[index].Maximum = (ushort)8;
        }
        // All 32 distance codes are 5 bits, with the code equal to the symbol; only 0–29 have
        // entries in DistanceBase.
        DeflateTables.DistanceCodes = new IntRange[32 /*0x20*/];
        for (int index = 0; index <= 31 /*0x1F*/; ++index)
        {
            DeflateTables.DistanceCodes[index].Minimum = index;
            DeflateTables.DistanceCodes[index].Maximum = (ushort)5;
        }
        // Must come after both arrays are filled, because the trees are built from their codes.
        DeflateTables.FixedTrees = DeflateTables.CreateTrees(DeflateTables.LiteralCodes, DeflateTables.DistanceCodes);
    }

    /// <summary>
    /// Sums x[i]·y[i] over the length of x, so y must be at least as long as x.
    /// </summary>
    internal static int DotProduct(int[] x, int[] y)
    {
        int length = x.Length;
        int sum = 0;
        for (int index = 0; index < length; ++index)
            sum += x[index] * y[index];
        return sum;
    }

    /// <summary>
    /// Counts the bits that literal/length counts x and distance counts y would take under the
    /// fixed codes, without extra bits: 10 occurrences of byte 65 (8 bits) cost 80. x may hold at
    /// most 288 entries and y at most 32.
    /// </summary>
    internal static int ComputeCost(int[] x, int[] y)
    {
        int length1 = x.Length;
        int sum = 0;
        for (int index = 0; index < length1; ++index)
            sum += x[index] * DeflateTables.LiteralCodes[index].Maximum;
        int length2 = y.Length;
        for (int index = 0; index < length2; ++index)
            sum += y[index] * DeflateTables.DistanceCodes[index].Maximum;
        return sum;
    }

    /// <summary>
    /// Makes one entry per length in x and gives it a canonical code; a length of 0 gets no code,
    /// and its Minimum stays 0.
    /// </summary>
    internal static IntRange[] BuildCodes(int[] x)
    {
        int length = x.Length;
        IntRange[] y = new IntRange[length];
        for (int index = 0; index < length; ++index)
            y[index].Maximum = x[index];
        DeflateTables.AssignCanonicalCodes(y);
        return y;
    }

    /// <summary>
    /// Needs a non-empty array, since x[0] seeds the maximum. Example: lengths {2,1,3,3} give first
    /// codes 0, 2 and 6 for lengths 1, 2 and 3, so symbol 0 gets 10, symbol 1 gets 0, and symbols 2
    /// and 3 get 110 and 111.
    /// </summary>
    internal static void AssignCanonicalCodes(IntRange[] x)
    {
        int maxLength = x[0].Maximum;
        int length = x.Length;
        for (int index = 1; index < length; ++index)
        {
            if (x[index].Maximum > maxLength)
                maxLength = x[index].Maximum;
        }
        int[] lengthCounts = new int[maxLength + 1];
        for (int index = 0; index < length; ++index)
            ++lengthCounts[x[index].Maximum];
        int[] nextCodes = new int[maxLength + 1];
        int code = 0;
        // Zero-length entries are counted at index 0, but they must not take code space, so that
        // count is cleared before the first codes are computed.
        lengthCounts[0] = 0;
        for (int bits = 1; bits <= maxLength; ++bits)
        {
            // The first code of each length is the previous first code plus the number of codes of
            // the previous length, shifted left one bit.
            code = (code + lengthCounts[bits - 1]) << 1;
            nextCodes[bits] = code;
        }
        for (int index = 0; index < length; ++index)
        {
            int codeLength = x[index].Maximum;
            if (codeLength != 0)
            {
                x[index].Minimum = nextCodes[codeLength];
                // Symbols of the same length get consecutive codes in increasing symbol order.
                ++nextCodes[codeLength];
            }
        }
    }

    internal static FixedTrees CreateTrees(IntRange[] x, IntRange[] y)
    {
        return new FixedTrees()
        {
            LiteralTree = DeflateTables.BuildTree(x),
            DistanceTree = DeflateTables.BuildTree(y)
        };
    }

    /// <summary>
    /// Keeps only symbols with a non-zero length, storing each one's array index as its symbol, and
    /// splits them bit by bit from the root; with none, the root is an inner node with no children.
    /// </summary>
    internal static HuffmanNode BuildTree(IntRange[] x)
    {
        DeflateTables.CodeEntry[] entries = new DeflateTables.CodeEntry[x.Length];
        int count = 0;
        int length = entries.Length;
        for (int index = 0; index < length; ++index)
        {
            if (x[index].Maximum > (ushort)0)
            {
                entries[count].Code = x[index];
                entries[count].Symbol = (ushort)index;
                ++count;
            }
        }
        return DeflateTables.BuildSubtree(entries, count, 0, 0);
    }

    /// <summary>
    /// Builds the node reached by the first depth bits, which equal prefix, for the first y entries
    /// of x. An entry whose whole code equals that path becomes this leaf; each other entry goes
    /// left or right by its next bit, read from the most significant end. Example: code 110 of
    /// length 3 goes right at depths 0 and 1, left at depth 2, and is a leaf at depth 3.
    /// </summary>
    private static HuffmanNode BuildSubtree(DeflateTables.CodeEntry[] x, int y, int prefix, int depth)
    {
        DeflateTables.CodeEntry[] leftEntries = new DeflateTables.CodeEntry[y];
        DeflateTables.CodeEntry[] rightEntries = new DeflateTables.CodeEntry[y];
        HuffmanNode node = new HuffmanNode();
        node.IsLeaf = false;
        int leftCount = 0;
        int rightCount = 0;
        for (int index = 0; index < y; ++index)
        {
            DeflateTables.CodeEntry entry = x[index];
            if (entry.Code.Maximum == depth && entry.Code.Minimum == prefix)
            {
                node.IsLeaf = true;
                node.Value = entry.Symbol;
            }
            else if (((entry.Code.Minimum >> (entry.Code.Maximum - depth - 1)) & 1) == 0)
            {
                leftEntries[leftCount++] = entry;
            }
            else
            {
                rightEntries[rightCount++] = entry;
            }
        }
        // When a leaf is found, the other entries are not placed under it, which presumes
        // prefix-free codes; a side with no entries stays null.
        if (!node.IsLeaf)
        {
            if (leftCount > 0)
                node.Left = DeflateTables.BuildSubtree(leftEntries, leftCount, prefix << 1, depth + 1);
            if (rightCount > 0)
                node.Right = DeflateTables.BuildSubtree(rightEntries, rightCount, (prefix << 1) | 1, depth + 1);
        }
        return node;
    }

    /// <summary>
    /// For a length symbol 257–285, returns its base length and extra-bit count: 269 gives 19 and
    /// 2.
    /// </summary>
    internal static void GetLengthCode(int x, out int y, out int extraBits)
    {
        y = DeflateTables.LengthBase[x - 257];
        extraBits = DeflateTables.LengthExtraBits[x - 257];
    }

    /// <summary>
    /// Maps a match length 3–258 to its symbol by finding the last base not above x. For 20 the
    /// search misses and returns ~13, so the index is 12 (base 19): symbol 269, extra value 1 in 2
    /// bits. 258 matches exactly and gives 285 with no extra bits; a length below 3 gives index −1
    /// and throws.
    /// </summary>
    internal static void GetLengthInfo(int x, out int y, out int extraValue, out int extraBits)
    {
        int index = Array.BinarySearch<int>(DeflateTables.LengthBase, x);
        if (index < 0)
            index = ~index - 1;
        y = index + 257;
        extraValue = x - DeflateTables.LengthBase[index];
        extraBits = DeflateTables.LengthExtraBits[index];
    }

    /// <summary>
    /// Maps a distance of at least 1 to its symbol in the same way: 100 lands on index 13 (base
    /// 97), giving extra value 3 in 5 bits.
    /// </summary>
    internal static void GetDistanceInfo(int x, out int y, out int extraValue, out int extraBits)
    {
        int index = Array.BinarySearch<int>(DeflateTables.DistanceBase, x);
        if (index < 0)
            index = ~index - 1;
        y = index;
        extraValue = x - DeflateTables.DistanceBase[index];
        extraBits = DeflateTables.DistanceExtraBits[index];
    }

    /// <summary>
    /// Code lengths for the symbol frequencies in x, none above y; zero frequencies get length 0.
    /// </summary>
    internal static int[] CalculateLengthsLimited(int[] x, int y)
    {
        return DeflateTables.LengthCalculator.ComputeLengths(x, y);
    }

    /// <summary>
    /// Uses 15 bits, the Deflate limit for literal/length and distance codes.
    /// </summary>
    internal static int[] CalculateLengths(int[] x)
    {
        return DeflateTables.LengthCalculator.ComputeLengths(x, 15);
    }

    /// <summary>
    /// Extra-bit counts after the code-length symbols 16 (repeat previous, 2 bits), 17 (short zero
    /// run, 3 bits) and 18 (long zero run, 7 bits); 0 for the plain lengths 0–15.
    /// </summary>
    internal static int GetRepeatBits(int x)
    {
        switch (x)
        {
            case 16 /*0x10*/:
                return 2;
            case 17:
                return 3;
            case 18:
                return 7;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Encodes count lengths of x, starting at offset y, as code-length symbols. Each 16, 17 or 18
    /// is followed in the output by its extra value as a separate entry, so a reader needs
    /// GetRepeatBits to tell symbols from extra values.
    /// </summary>
    internal static int[] RunLengthEncode(int[] x, int y, int count)
    {
        SymbolBuffer buffer = new SymbolBuffer();
        int index = 0;
        while (index < count)
        {
            if (x[y + index] == 0)
            {
                int run = 0;
                do
                {
                    ++run;
                }
                while (index + run < count && run < 138 && x[y + index + run] == 0);
                // Runs of 1–2 zeros stay plain zeros, 3–10 become 17 with run−3 (0–7), and 11–138
                // become 18 with run−11 (0–127); the cap of 138 keeps that value within 7 bits.
                if (run < 3)
                {
                    if (run >= 1)
                        buffer.Add(0);
                    if (run >= 2)
                        buffer.Add(0);
                }
                else if (run < 11)
                {
                    buffer.Add(17);
                    buffer.Add(run - 3);
                }
                else
                {
                    buffer.Add(18);
                    buffer.Add(run - 11);
                }
                index += run;
            }
            else
            {
                // A non-zero length is written once, then up to 6 following copies can become a 16
                // with repeat−3 (0–3); fewer than 3 copies are left for later passes. Example:
                // [5,5,5,5,5] becomes 5, 16, 1.
                int value = x[y + index++];
                buffer.Add(value);
                int repeat = 0;
                while (index + repeat < count && repeat < 6 && x[y + index + repeat] == value)
                    ++repeat;
                if (repeat >= 3)
                {
                    buffer.Add(16);
                    buffer.Add(repeat - 3);
                    index += repeat;
                }
            }
        }
        return buffer.ToArray();
    }

    public DeflateTables()
    {
    }

    private sealed class LengthCalculator
    {
        /// <summary>
        /// Sorts the frequencies ascending while carrying their indices, skips the zeros, computes
        /// lengths for the rest and writes them back by original index; a single used symbol gets
        /// length 1.
        /// </summary>
        internal static int[] ComputeLengths(int[] x, int y)
        {
            int[] indices = new int[x.Length];
            int[] sorted = new int[x.Length];
            for (int index = 0; index < indices.Length; ++index)
                indices[index] = index;
            Array.Copy((Array)x, (Array)sorted, x.Length);
            // Keys and indices move together, so indices[k] names the symbol at sorted[k].
            Array.Sort<int, int>(sorted, indices);
            int start = 0;
            while (start < sorted.Length && sorted[start] == 0)
                ++start;
            int[] nonZero = new int[sorted.Length - start];
            Array.Copy((Array)sorted, start, (Array)nonZero, 0, nonZero.Length);
            int[] lengths;
            if (nonZero.Length == 0)
                lengths = new int[0];
            else if (nonZero.Length == 1)
                lengths = new int[] { 1 };
            else
                lengths = LengthCalculator.PackageMerge(nonZero, y);
            int[] result = new int[x.Length];
            for (int index = 0; index < lengths.Length; ++index)
                result[indices[index + start]] = lengths[index];
            return result;
        }

        /// <summary>
        /// Needs x sorted ascending and 2^y of at least x.Length. Each level merges the pairwise
        /// sums of the level below with the symbols; 2(n−1) items are then taken from the top, each
        /// chosen symbol gains a bit, and the packages chosen set how many items the level below
        /// gives. Example x=[1,1,2,4], y=3: levels [1,1,2,4], [1,1,2,2,4,6], [1,1,2,2,4,4,10];
        /// taking 6, 4 and 2 items gives lengths [3,3,2,1].
        /// </summary>
        private static int[] PackageMerge(int[] x, int y)
        {
            int count = x.Length;
            int[][] levels = new int[y][];
            levels[0] = x;
            // Pairs adjacent items; an odd last item is left out.
            int[] packages = new int[x.Length / 2];
            for (int index = 0; index < packages.Length; ++index)
                packages[index] = x[index * 2] + x[index * 2 + 1];
            for (int level = 1; level < y; ++level)
            {
                int[] merged = LengthCalculator.MergeSorted(packages, x);
                levels[level] = merged;
                packages = new int[merged.Length / 2];
                for (int index = 0; index < packages.Length; ++index)
                    packages[index] = merged[index * 2] + merged[index * 2 + 1];
            }
            int[] lengths = new int[count];
            int take = count - 1;
            for (int level = y - 1; level >= 0; --level)
            {
                int[] current = levels[level];
                int packageCount = 0;
                int symbolIndex = 0;
                for (int index = 0; index < take * 2; ++index)
                {
                    // Symbols are told from packages by value, in order; this works because
                    // MergeSorted puts a symbol before a package of equal value.
                    if (symbolIndex < x.Length && x[symbolIndex] == current[index])
                    {
                        ++lengths[symbolIndex];
                        ++symbolIndex;
                    }
                    else
                    {
                        ++packageCount;
                    }
                }
                take = packageCount;
            }
            return lengths;
        }

        /// <summary>
        /// Merges two ascending arrays; on ties the element from y, the symbols, goes first, which
        /// PackageMerge depends on.
        /// </summary>
        private static int[] MergeSorted(int[] x, int[] y)
        {
            int[] result = new int[x.Length + y.Length];
            int i = 0;
            int j = 0;
            int k = 0;
            while (i < x.Length && j < y.Length)
            {
                if (x[i] < y[j])
                    result[k++] = x[i++];
                else
                    result[k++] = y[j++];
            }
            while (i < x.Length)
                result[k++] = x[i++];
            while (j < y.Length)
                result[k++] = y[j++];
            return result;
        }

        public LengthCalculator()
        {
        }
    }

    /// <summary>
    /// A symbol paired with its code while BuildSubtree splits entries by bit.
    /// </summary>
    private struct CodeEntry
    {
        internal IntRange Code;
        internal ushort Symbol;
    }
}
