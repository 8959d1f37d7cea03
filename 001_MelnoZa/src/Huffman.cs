/*
 * Provides the static tables and routines for DEFLATE prefix codes. The static constructor fills
 * the length and distance base and extra-bit tables and the fixed literal and distance codes, then
 * builds the fixed decoding trees from them. Code lengths flow from frequencies through
 * BuildLimitedLengths, which sorts and hands nonzero counts to the package-merge in LengthLimiter.
 * From there they go into CreateSymbols and AssignCodes for canonical codes, and into BuildTree
 * for a bit-by-bit decoding tree. RunLengthEncode and GetRepeatBits handle the packed form of a
 * code-length sequence, while DecodeLength and DecodeDistance map a match length or distance onto
 * its symbol and extra bits.
 */
using System;

// Huffman coding per RFC 1951 (DEFLATE). Builds the fixed tables, canonical
// codes, decoding trees and length-limited code lengths.
internal sealed class HuffmanCodec
{
    /// <summary>
    /// Fixed-code literal/length table of 288 entries indexed by symbol; it is filled in the static
    /// constructor before FixedTrees is built from it.
    /// </summary>
    internal static PrefixCodeInfo[] FixedLiteralSymbols;
    internal static PrefixCodeInfo[] FixedDistanceSymbols;
    /// <summary>
    /// Decoding trees for the fixed codes; they are built last in the static constructor, because
    /// BuildTree reads the finished Code and Length values.
    /// </summary>
    internal static HuffmanTrees FixedTrees;

    // Code length ordering for the code-length alphabet (RFC 1951 Table 8).
    internal static readonly int[] CodeLengthOrder;

    // Code 257..285 from RFC 1951 Table 5.
    internal static readonly int[] LengthBase;
    /// <summary>
    /// Extra bits per length code, indexed like LengthBase. Entries 0..7 and 28 stay 0, and from
    /// index 8 the count rises by one every four codes, giving 1 for 8..11 up to 5 for 24..27.
    /// </summary>
    internal static readonly int[] LengthExtraBits;

    // From RFC 1951 Table 6 (codes 0..29).
    internal static readonly int[] DistanceBase;
    /// <summary>
    /// Extra bits per distance code, indexed like DistanceBase. Entries 0..3 stay 0, and from index
    /// 4 the count rises by one every two codes, so codes 28 and 29 get 13.
    /// </summary>
    internal static readonly int[] DistanceExtraBits;

    static HuffmanCodec()
    {
        FixedLiteralSymbols = new PrefixCodeInfo[288];
        FixedDistanceSymbols = new PrefixCodeInfo[32];

        CodeLengthOrder = new[]
        {
            16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15
        };

        LengthBase = new[]
        {
            3, 4, 5, 6, 7, 8, 9, 10, 11, 13,
            15, 17, 19, 23, 27, 31, 35, 43, 51, 59,
            67, 83, 99, 115, 131, 163, 195, 227, 258
        };

        LengthExtraBits = new int[29];
        int extraBits = 0;
        for (int i = 8; i < 28; i++)
        {
            if (i % 4 == 0)
            {
                extraBits++;
            }

            LengthExtraBits[i] = extraBits;
        }

        DistanceBase = new[]
        {
            1, 2, 3, 4, 5, 7, 9, 13, 17, 25,
            33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
            1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
        };

        DistanceExtraBits = new int[30];
        extraBits = 0;
        for (int i = 4; i < 30; i++)
        {
            if (i % 2 == 0)
            {
                extraBits++;
            }

            DistanceExtraBits[i] = extraBits;
        }

        // Literal/length alphabet: 0..287
        // 0..143: 8 bits, 144..255: 9 bits, 256..279: 7 bits, 280..287: 8 bits
        for (int i = 0; i <= 143; i++)
        {
            // Canonical order puts the 7-bit codes 0..23 first; they cover the 8-bit prefixes
            // 0..47, so the 8-bit codes here start at 48 and reach 191.
            FixedLiteralSymbols[i].Code = 48 + i;
            FixedLiteralSymbols[i].Length = 8;
        }

        for (int i = 144; i <= 255; i++)
        {
            // Symbols 280..287 continue the 8-bit codes at 192..199, so the first 9-bit code is
            // (199+1)*2 = 400.
            FixedLiteralSymbols[i].Code = 400 + i - 144;
            FixedLiteralSymbols[i].Length = 9;
        }

        for (int i = 256; i <= 279; i++)
        {
            FixedLiteralSymbols[i].Code = i - 256;
            FixedLiteralSymbols[i].Length = 7;
        }

        for (int i = 280; i <= 287; i++)
        {
            FixedLiteralSymbols[i].Code = 192 + i - 280;
            FixedLiteralSymbols[i].Length = 8;
        }

        // Distance alphabet is 5 bits for all 32 codes.
        for (int i = 0; i <= 31; i++)
        {
            FixedDistanceSymbols[i].Code = i;
            FixedDistanceSymbols[i].Length = 5;
        }

        FixedTrees = BuildTrees(FixedLiteralSymbols, FixedDistanceSymbols);
    }

    /// <summary>
    /// Sums values[i]*weights[i] over the length of values, so weights must be at least that long;
    /// values {2,3} with weights {4,5} give 23.
    /// </summary>
    internal static int DotProduct(int[] values, int[] weights)
    {
        int sum = 0;
        for (int i = 0; i < values.Length; i++)
        {
            sum += values[i] * weights[i];
        }

        return sum;
    }

    /// <summary>
    /// Counts the bits the fixed codes would take for the given symbol counts, leaving out the
    /// extra bits of length and distance codes; arrays longer than 288 or 32 entries run past the
    /// fixed tables.
    /// </summary>
    internal static int ComputeEncodedBits(int[] literalCounts, int[] distanceCounts)
    {
        int bits = 0;
        for (int i = 0; i < literalCounts.Length; i++)
        {
            bits += literalCounts[i] * FixedLiteralSymbols[i].Length;
        }

        for (int i = 0; i < distanceCounts.Length; i++)
        {
            bits += distanceCounts[i] * FixedDistanceSymbols[i].Length;
        }

        return bits;
    }

    /// <summary>
    /// Copies each length into a fresh symbol array and lets AssignCodes fill in canonical codes,
    /// so equal length arrays always yield equal codes.
    /// </summary>
    internal static PrefixCodeInfo[] CreateSymbols(int[] lengths)
    {
        var symbols = new PrefixCodeInfo[lengths.Length];
        for (int i = 0; i < lengths.Length; i++)
        {
            symbols[i].Length = lengths[i];
        }

        AssignCodes(symbols);
        return symbols;
    }

    /// <summary>
    /// Assigns canonical codes: shorter codes come first, and within one length the codes rise with
    /// symbol index. The array must not be empty, because its first entry seeds the maximum. For
    /// lengths {2,1,3,3} the counts per length are 1,1,2 and nextCode is 0, 2 and 6, so the codes
    /// are 10, 0, 110 and 111.
    /// </summary>
    internal static void AssignCodes(PrefixCodeInfo[] symbols)
    {
        int maxLen = symbols[0].Length;
        for (int i = 1; i < symbols.Length; i++)
        {
            if (maxLen < symbols[i].Length)
            {
                maxLen = symbols[i].Length;
            }
        }

        var blCount = new int[maxLen + 1];
        for (int i = 0; i < symbols.Length; i++)
        {
            blCount[symbols[i].Length]++;
        }

        var nextCode = new int[maxLen + 1];
        int code = 0;
        // Zero-length symbols are counted above but must take no code space, so their count is
        // cleared before it feeds the first step.
        blCount[0] = 0;
        for (int bits = 1; bits <= maxLen; bits++)
        {
            // Each length starts right after all codes of the previous length, doubled to add one
            // bit.
            code = (code + blCount[bits - 1]) << 1;
            nextCode[bits] = code;
        }

        for (int i = 0; i < symbols.Length; i++)
        {
            int len = symbols[i].Length;
            // Symbols of length 0 keep whatever Code they had and stay out of the code space.
            if (len != 0)
            {
                symbols[i].Code = nextCode[len];
                nextCode[len]++;
            }
        }
    }

    internal static HuffmanTrees BuildTrees(PrefixCodeInfo[] literals, PrefixCodeInfo[] distances)
    {
        return new HuffmanTrees { LiteralTree = BuildTree(literals), DistanceTree = BuildTree(distances) };
    }

    /// <summary>
    /// Gathers only symbols with a nonzero length, keeping each symbol's index in Bits, and builds
    /// the tree from an empty prefix at depth 0.
    /// </summary>
    internal static HuffmanNode BuildTree(PrefixCodeInfo[] symbols)
    {
        var entries = new SymbolEntry[symbols.Length];
        int count = 0;
        for (int i = 0; i < symbols.Length; i++)
        {
            if (symbols[i].Length > 0)
            {
                var entry = default(SymbolEntry);
                entry.Symbol = symbols[i];
                entry.Bits = (ushort)i;
                entries[count++] = entry;
            }
        }

        return BuildNode(entries, count, 0, 0);
    }

    /// <summary>
    /// Builds the node reached by the first depth bits of prefix. An entry whose whole code equals
    /// that prefix makes this node a leaf, and the rest are split by their next bit into the Zero
    /// and One subtrees. A child is made only if some code goes that way, so for a code set that
    /// leaves space unused one child stays null. Each call allocates two arrays of the current
    /// entry count.
    /// </summary>
    private static HuffmanNode BuildNode(SymbolEntry[] entries, int count, int prefix, int depth)
    {
        var zeros = new SymbolEntry[count];
        var ones = new SymbolEntry[count];
        var node = new HuffmanNode();
        node.IsLeaf = false;
        int oneCount = 0;
        int zeroCount = 0;

        for (int i = 0; i < count; i++)
        {
            SymbolEntry entry = entries[i];
            // Codes are read high bit first, so a code of length depth matches exactly when its
            // value equals the prefix built so far.
            if (entry.Symbol.Length == depth && entry.Symbol.Code == prefix)
            {
                node.IsLeaf = true;
                node.Symbol = entry.Bits;
                continue;
            }

            // Shifting by Length - depth - 1 brings the bit at position depth, counted from the
            // top of the code, into the low bit.
            if (((entry.Symbol.Code >> (entry.Symbol.Length - depth - 1)) & 1) != 0)
            {
                ones[oneCount++] = entry;
            }
            else
            {
                zeros[zeroCount++] = entry;
            }
        }

        // A leaf ends a prefix-free code, so no children are built below it.
        if (!node.IsLeaf)
        {
            if (zeroCount > 0)
            {
                node.Zero = BuildNode(zeros, zeroCount, prefix << 1, depth + 1);
            }

            if (oneCount > 0)
            {
                node.One = BuildNode(ones, oneCount, (prefix << 1) | 1, depth + 1);
            }
        }

        return node;
    }

    /// <summary>
    /// Takes a length symbol in 257..285 and returns its base length and extra bit count, looked up
    /// at index symbol - 257.
    /// </summary>
    internal static void GetLengthCode(int symbol, out int baseLength, out int extraBits)
    {
        baseLength = LengthBase[symbol - 257];
        extraBits = LengthExtraBits[symbol - 257];
    }

    /// <summary>
    /// An exact hit in LengthBase gives its index; otherwise the complement of the negative result
    /// is the insertion point, and one less is the largest base below the length. For length 14 the
    /// insertion point is 10 (base 15), so the index is 9, giving symbol 266 and extra value 1 in 1
    /// bit. Length 258 hits index 28 directly, giving symbol 285 with no extra bits. Lengths below
    /// 3 have no base.
    /// </summary>
    internal static void DecodeLength(int length, out int symbol, out int extraValue, out int extraBits)
    {
        int index = Array.BinarySearch(LengthBase, length);
        if (index < 0)
        {
            index = ~index - 1;
        }

        symbol = index + 257;
        extraValue = length - LengthBase[index];
        extraBits = LengthExtraBits[index];
    }

    /// <summary>
    /// Works like DecodeLength on DistanceBase, with the index being the symbol itself. Distance 6
    /// falls between bases 5 and 7, giving symbol 4 and extra value 1 in 1 bit.
    /// </summary>
    internal static void DecodeDistance(int distance, out int symbol, out int extraValue, out int extraBits)
    {
        int index = Array.BinarySearch(DistanceBase, distance);
        if (index < 0)
        {
            index = ~index - 1;
        }

        symbol = index;
        extraValue = distance - DistanceBase[index];
        extraBits = DistanceExtraBits[index];
    }

    internal static int[] BuildLimitedLengths(int[] frequencies, int maxBits)
    {
        return LengthLimiter.BuildLimitedLengths(frequencies, maxBits);
    }

    /// <summary>
    /// Same as BuildLimitedLengths with the limit set at 15 bits.
    /// </summary>
    internal static int[] BuildCodeLengths(int[] frequencies)
    {
        return LengthLimiter.BuildLimitedLengths(frequencies, 15);
    }

    /// <summary>
    /// Extra bits after a code-length repeat symbol: 16 repeats the previous length 3..6 times, 17
    /// repeats zero 3..10 times and 18 repeats zero 11..138 times. Other symbols take none.
    /// </summary>
    internal static int GetRepeatBits(int symbol)
    {
        switch (symbol)
        {
            case 16:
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
    /// Turns a slice of code lengths into one flat array in which 16, 17 and 18 are each followed
    /// by their repeat count minus its minimum, so a reader needs GetRepeatBits to tell a symbol
    /// from such a count. Twelve zeros give 18, 1, and {5,5,5,5,5} gives 5, 16, 1.
    /// </summary>
    internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
    {
        var output = new IntList();
        int i = 0;
        while (i < count)
        {
            if (lengths[offset + i] == 0)
            {
                int run = 0;
                do
                {
                    run++;
                }
                while (i + run < count && run < 138 && lengths[offset + i + run] == 0);

                // One or two zeros are sent as plain zeros, since a repeat code needs a run of at
                // least three.
                if (run < 3)
                {
                    if (run >= 1)
                    {
                        output.Add(0);
                    }

                    if (run >= 2)
                    {
                        output.Add(0);
                    }
                }
                else if (run < 11)
                {
                    output.Add(17);
                    output.Add(run - 3);
                }
                else
                {
                    output.Add(18);
                    output.Add(run - 11);
                }

                i += run;
            }
            else
            {
                int value = lengths[offset + i++];
                output.Add(value);
                int repeat = 0;
                // Looks at no more than 6 following copies, the most that symbol 16 can express;
                // the value itself is always sent once first, since 16 copies the previous length.
                while (i + repeat < count && repeat < 6 && lengths[offset + i + repeat] == value)
                {
                    repeat++;
                }

                // With fewer than 3 repeats nothing is skipped, so those copies go out one by one
                // on later passes.
                if (repeat >= 3)
                {
                    output.Add(16);
                    output.Add(repeat - 3);
                    i += repeat;
                }
            }
        }

        return output.ToArray();
    }

    private sealed class LengthLimiter
    {
        /// <summary>
        /// Sorts frequencies in ascending order with their symbol indices carried along, drops the
        /// zero counts at the front, and builds lengths for the rest. Results go back by the
        /// carried index, so zero-frequency symbols get length 0. One used symbol gets length 1,
        /// and an all-zero input gives all zeros. Ties may come out of the sort in any order.
        /// </summary>
        internal static int[] BuildLimitedLengths(int[] frequencies, int maxBits)
        {
            var indices = new int[frequencies.Length];
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i] = i;
            }

            var sorted = new int[frequencies.Length];
            Array.Copy(frequencies, sorted, frequencies.Length);
            Array.Sort(sorted, indices);

            int skip = 0;
            while (skip < sorted.Length && sorted[skip] == 0)
            {
                skip++;
            }

            var nonZero = new int[sorted.Length - skip];
            Array.Copy(sorted, skip, nonZero, 0, nonZero.Length);

            int[] lengths;
            if (nonZero.Length == 0)
            {
                lengths = new int[0];
            }
            else if (nonZero.Length == 1)
            {
                lengths = new[] { 1 };
            }
            else
            {
                lengths = PackageMerge(nonZero, maxBits);
            }

            var result = new int[frequencies.Length];
            for (int i = 0; i < lengths.Length; i++)
            {
                result[indices[i + skip]] = lengths[i];
            }

            return result;
        }

        /// <summary>
        /// Package-merge on ascending nonzero frequencies: each level pairs neighbours of the level
        /// below into packages and merges them with the original frequencies, for maxBits levels in
        /// all. The backward pass takes the first 2*(n-1) items of the top level, then at each
        /// lower level two items for every package taken above. Each time a symbol's own frequency
        /// is among the taken items, its length grows by one. Lengths come out in sorted input
        /// order.
        /// </summary>
        private static int[] PackageMerge(int[] frequencies, int maxBits)
        {
            int n = frequencies.Length;
            var levels = new int[maxBits][];
            levels[0] = frequencies;

            // An odd last item has no partner and is left out of the packages.
            var packages = new int[frequencies.Length / 2];
            for (int i = 0; i < packages.Length; i++)
            {
                packages[i] = frequencies[i * 2] + frequencies[i * 2 + 1];
            }

            for (int level = 1; level < maxBits; level++)
            {
                int[] merged = Merge(packages, frequencies);
                levels[level] = merged;
                packages = new int[merged.Length / 2];
                for (int i = 0; i < packages.Length; i++)
                {
                    packages[i] = merged[i * 2] + merged[i * 2 + 1];
                }
            }

            var lengths = new int[n];
            // A code of n symbols needs n - 1 packages at the top level.
            int active = n - 1;
            for (int level = maxBits - 1; level >= 0; level--)
            {
                int[] row = levels[level];
                int packageCount = 0;
                int symbol = 0;
                for (int j = 0; j < active * 2; j++)
                {
                    // Items are matched to symbols by value in ascending order, which relies on
                    // Merge placing a frequency before an equal package.
                    if (symbol < frequencies.Length && frequencies[symbol] == row[j])
                    {
                        lengths[symbol]++;
                        symbol++;
                    }
                    else
                    {
                        packageCount++;
                    }
                }

                active = packageCount;
            }

            return lengths;
        }

        /// <summary>
        /// Merges two ascending arrays into one ascending array; on equal values the entry from
        /// frequencies goes first.
        /// </summary>
        private static int[] Merge(int[] packages, int[] frequencies)
        {
            var result = new int[packages.Length + frequencies.Length];
            int p = 0;
            int f = 0;
            int k = 0;
            while (p < packages.Length && f < frequencies.Length)
            {
                if (packages[p] < frequencies[f])
                {
                    result[k++] = packages[p++];
                }
                else
                {
                    result[k++] = frequencies[f++];
                }
            }

            while (p < packages.Length)
            {
                result[k++] = packages[p++];
            }

            while (f < frequencies.Length)
            {
                result[k++] = frequencies[f++];
            }

            return result;
        }
    }

    /// <summary>
    /// Pairs a symbol's code with its index in the alphabet, which is kept in Bits.
    /// </summary>
    private struct SymbolEntry
    {
        internal PrefixCodeInfo Symbol;
        internal ushort Bits;
    }
}

/// <summary>
/// A node of a decoding tree built by BuildNode: a leaf holds the symbol index in Symbol, and an
/// inner node leads to Zero for bit 0 and One for bit 1, either of which may be null.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode? Zero;
    internal HuffmanNode? One;
}

internal sealed class HuffmanTrees
{
    internal HuffmanNode? LiteralTree;
    internal HuffmanNode? DistanceTree;
}
