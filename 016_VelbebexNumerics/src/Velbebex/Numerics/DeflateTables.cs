/*
 * Static tables and helpers for DEFLATE-style Huffman coding. The static constructor fills the
 * fixed literal/length and distance entries and the base and extra-bit tables, then builds
 * FixedTrees from the fixed entries, so the fills must come first. AssignCanonicalCodes turns
 * per-symbol lengths held in eo into canonical en values, and BuildTree splits such entries bit by
 * bit into TreeNode trees. EncodeLength and EncodeDistance map a value to a symbol plus extra bits
 * by binary search over the base tables. CodeLengthBuilder derives length-limited lengths from
 * frequencies by package-merge, and RunLengthEncode packs a length sequence using symbols 16, 17
 * and 18.
 */
using System;

#nullable disable

internal sealed class DeflateTables
{
    /// <summary>
    /// 288 entries filled once by the static constructor; ComputeBitCost and FixedTrees both read
    /// them.
    /// </summary>
    internal static CodeEntry[] LiteralCodes;
    internal static CodeEntry[] DistanceCodes;
    internal static TreePair FixedTrees;
    /// <summary>
    /// Permutation of the 19 code-length symbols 0–18, with the repeat symbols 16, 17 and 18 first.
    /// </summary>
    internal static readonly int[] CodeLengthOrder;
    /// <summary>
    /// Index i belongs to length symbol 257 + i. The values rise strictly, which the BinarySearch
    /// in EncodeLength needs.
    /// </summary>
    internal static readonly int[] LengthBase;
    internal static readonly int[] LengthExtraBits;
    internal static readonly int[] DistanceBase;
    internal static readonly int[] DistanceExtraBits;

    static DeflateTables()
    {
        LiteralCodes = new CodeEntry[288];
        DistanceCodes = new CodeEntry[32];

        CodeLengthOrder = new int[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

        LengthBase = new int[]
        {
            3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
            35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
        };

        LengthExtraBits = new int[29];
        int extraBits = 0;
        // Indices 0–7 and 28 stay 0, and each block of four from 8 gets one more bit. For example,
        // index 9 (base 13) gets 1 bit and covers lengths 13–14.
        for (int i = 8; i < 28; i++)
        {
            if (i % 4 == 0)
                extraBits++;
            LengthExtraBits[i] = extraBits;
        }

        DistanceBase = new int[]
        {
            1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
            257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
        };

        DistanceExtraBits = new int[30];
        extraBits = 0;
        // Indices 0–3 stay 0, and each pair from 4 gets one more bit, up to 13 at 28–29. For
        // example, index 13 (base 97) gets 5 bits and covers 97–128.
        for (int i = 4; i < 30; i++)
        {
            if (i % 2 == 0)
                extraBits++;
            DistanceExtraBits[i] = extraBits;
        }

        // The start values equal what AssignCanonicalCodes would give for these eo values. The 24
        // sevens start at 0, the 152 eights at (0+24)<<1 = 48 (0–143, then 280–287 from 192), and
        // the 112 nines at (48+152)<<1 = 400.
        for (int i = 0; i <= 143; i++)
        {
            LiteralCodes[i].en = 48 + i;
            LiteralCodes[i].eo = 8;
        }
        for (int i = 144; i <= 255; i++)
        {
            LiteralCodes[i].en = 400 + i - 144;
            LiteralCodes[i].eo = 9;
        }
        for (int i = 256; i <= 279; i++)
        {
            LiteralCodes[i].en = i - 256;
            LiteralCodes[i].eo = 7;
        }
        for (int i = 280; i <= 287; i++)
        {
            LiteralCodes[i].en = 192 + i - 280;
            LiteralCodes[i].eo = 8;
        }
        // With 32 equal eo values of 5, canonical assignment gives each entry its own index.
        for (int i = 0; i <= 31; i++)
        {
            DistanceCodes[i].en = i;
            DistanceCodes[i].eo = 5;
        }

        FixedTrees = BuildTreePair(LiteralCodes, DistanceCodes);
    }

    /// <summary>
    /// Iterates over a's length, so b must be at least as long.
    /// </summary>
    internal static int DotProduct(int[] a, int[] b)
    {
        int sum = 0;
        for (int i = 0; i < a.Length; i++)
            sum += a[i] * b[i];
        return sum;
    }

    /// <summary>
    /// Sums each count times the eo of the fixed entry for that symbol. Extra bits are not added,
    /// and the arrays must be no longer than 288 and 32.
    /// </summary>
    internal static int ComputeBitCost(int[] literalCounts, int[] distanceCounts)
    {
        int bits = 0;
        for (int i = 0; i < literalCounts.Length; i++)
            bits += literalCounts[i] * LiteralCodes[i].eo;
        for (int i = 0; i < distanceCounts.Length; i++)
            bits += distanceCounts[i] * DistanceCodes[i].eo;
        return bits;
    }

    /// <summary>
    /// A zero length leaves en at 0, and BuildTree later skips that entry.
    /// </summary>
    internal static CodeEntry[] BuildCodeEntries(int[] lengths)
    {
        CodeEntry[] entries = new CodeEntry[lengths.Length];
        for (int i = 0; i < lengths.Length; i++)
            entries[i].eo = lengths[i];
        AssignCanonicalCodes(entries);
        return entries;
    }

    /// <summary>
    /// Needs at least one entry, because entries[0] is read. Example: eo values 2,1,3,3 give counts
    /// 1,1,2 for lengths 1–3. nextCode is then 0, 2 and 6, so en becomes 2, 0, 6, 7.
    /// </summary>
    internal static void AssignCanonicalCodes(CodeEntry[] entries)
    {
        int maxLength = entries[0].eo;
        for (int i = 1; i < entries.Length; i++)
        {
            if (maxLength < entries[i].eo)
                maxLength = entries[i].eo;
        }

        int[] lengthCounts = new int[maxLength + 1];
        for (int i = 0; i < entries.Length; i++)
            lengthCounts[entries[i].eo]++;

        int[] nextCode = new int[maxLength + 1];
        int code = 0;
        // Entries with eo 0 must not take up code space, or every longer code would shift.
        lengthCounts[0] = 0;
        for (int bits = 1; bits <= maxLength; bits++)
        {
            // Addition binds tighter than the shift, so this is (code + count) << 1.
            code = code + lengthCounts[bits - 1] << 1;
            nextCode[bits] = code;
        }

        // Entries of equal length get consecutive values in index order.
        for (int i = 0; i < entries.Length; i++)
        {
            int length = entries[i].eo;
            if (length != 0)
            {
                entries[i].en = nextCode[length];
                nextCode[length]++;
            }
        }
    }

    internal static TreePair BuildTreePair(CodeEntry[] literalCodes, CodeEntry[] distanceCodes)
    {
        return new TreePair()
        {
            LiteralTree = BuildTree(literalCodes),
            DistanceTree = BuildTree(distanceCodes)
        };
    }

    /// <summary>
    /// Keeps only entries with eo &gt; 0, storing each one's original index as a ushort, then
    /// recurses from the root with an empty path.
    /// </summary>
    internal static TreeNode BuildTree(CodeEntry[] codes)
    {
        int count = 0;
        SymbolNode[] symbols = new SymbolNode[codes.Length];
        for (int i = 0; i < codes.Length; i++)
        {
            if (codes[i].eo > 0)
            {
                SymbolNode symbol = default;
                symbol.Node = codes[i];
                symbol.Index = (ushort)i;
                symbols[count++] = symbol;
            }
        }
        return BuildSubtree(symbols, count, 0, 0);
    }

    /// <summary>
    /// Most significant bit first. An entry with en 6 and eo 3 (110) goes right at depth 0, right
    /// at depth 1 and left at depth 2, and becomes a leaf at depth 3 where the path equals 6.
    /// </summary>
    private static TreeNode BuildSubtree(SymbolNode[] symbols, int count, int code, int depth)
    {
        SymbolNode[] zeroBranch = new SymbolNode[count];
        SymbolNode[] oneBranch = new SymbolNode[count];
        TreeNode node = new TreeNode();
        node.IsLeaf = false;
        int oneCount = 0, zeroCount = 0;

        for (int i = 0; i < count; i++)
        {
            SymbolNode symbol = symbols[i];
            if (symbol.Node.eo == depth && symbol.Node.en == code)
            {
                node.IsLeaf = true;
                node.Symbol = symbol.Index;
                // The matched entry stops here and is not passed to either child.
                continue;
            }

            if ((symbol.Node.en >> symbol.Node.eo - depth - 1 & 1) != 0)
                oneBranch[oneCount++] = symbol;
            else
                zeroBranch[zeroCount++] = symbol;
        }

        // A child is created only for a side that received entries, so a leaf gets no children.
        if (!node.IsLeaf)
        {
            if (zeroCount > 0)
                node.Left = BuildSubtree(zeroBranch, zeroCount, code << 1, depth + 1);
            if (oneCount > 0)
                node.Right = BuildSubtree(oneBranch, oneCount, code << 1 | 1, depth + 1);
        }
        return node;
    }

    internal static void GetLengthRange(int code, out int baseLength, out int extraBits)
    {
        // Valid codes are 257–285, which map to indices 0–28.
        baseLength = LengthBase[code - 257];
        extraBits = LengthExtraBits[code - 257];
    }

    internal static void EncodeLength(int length, out int code, out int extraValue, out int extraBits)
    {
        // For length 12 the search misses with insertion point 9, so index 8 (base 11) gives code
        // 265, extra value 1 and 1 extra bit. Lengths below 3 have no valid index.
        int index = Array.BinarySearch(LengthBase, length);
        if (index < 0)
            index = ~index - 1;
        code = index + 257;
        extraValue = length - LengthBase[index];
        extraBits = LengthExtraBits[index];
    }

    internal static void EncodeDistance(int distance, out int code, out int extraValue, out int extraBits)
    {
        // For distance 100 the insertion point is 14, so index 13 (base 97) gives code 13, extra
        // value 3 and 5 extra bits.
        int index = Array.BinarySearch(DistanceBase, distance);
        if (index < 0)
            index = ~index - 1;
        code = index;
        extraValue = distance - DistanceBase[index];
        extraBits = DistanceExtraBits[index];
    }

    internal static int[] ComputeLimitedLengths(int[] frequencies, int maxLength)
    {
        return CodeLengthBuilder.ComputeLengths(frequencies, maxLength);
    }

    internal static int[] ComputeDefaultLengths(int[] frequencies)
    {
        // Caps every length at 15.
        return CodeLengthBuilder.ComputeLengths(frequencies, 15);
    }

    /// <summary>
    /// Symbols 16, 17 and 18 are followed by a 2-, 3- or 7-bit argument. All other symbols have
    /// none.
    /// </summary>
    internal static int CodeLengthExtraBits(int symbol)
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
    /// Output is a flat int stream in which each 16, 17 or 18 is followed by its argument as a
    /// separate int. For example, 0,0,0,0,0,5,5,5,5 becomes 17,2, 5, 16,0.
    /// </summary>
    internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
    {
        IntList output = new IntList();
        int position = 0;
        while (position < count)
        {
            if (lengths[offset + position] == 0)
            {
                int run = 0;
                do
                {
                    run++;
                }
                while (position + run < count && run < 138 && lengths[offset + position + run] == 0);

                // Runs of one or two zeros are cheaper as plain zeros.
                if (run < 3)
                {
                    if (run >= 1)
                        output.Add(0);
                    if (run >= 2)
                        output.Add(0);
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
                position += run;
            }
            else
            {
                int value = lengths[offset + position++];
                output.Add(value);

                int repeat = 0;
                // Capped at 6 (3 + a 2-bit argument). With fewer than 3 repeats, position stays
                // put, and those values are handled on later passes.
                while (position + repeat < count && repeat < 6 && lengths[offset + position + repeat] == value)
                    repeat++;

                if (repeat >= 3)
                {
                    output.Add(16);
                    output.Add(repeat - 3);
                    position += repeat;
                }
            }
        }
        return output.ToArray();
    }

    private sealed class CodeLengthBuilder
    {
        /// <summary>
        /// Symbols with zero frequency get length 0. The sorted nonzero weights are passed to
        /// PackageMerge, and the results are scattered back through order.
        /// </summary>
        internal static int[] ComputeLengths(int[] frequencies, int maxLength)
        {
            int[] order = new int[frequencies.Length];
            for (int i = 0; i < order.Length; i++)
                order[i] = i;

            int[] sorted = new int[frequencies.Length];
            Array.Copy(frequencies, sorted, frequencies.Length);
            // Sorts order alongside the keys, so order[k] is the original index of sorted[k].
            Array.Sort(sorted, order);

            int first = 0;
            while (first < sorted.Length && sorted[first] == 0)
                first++;

            int[] used = new int[sorted.Length - first];
            Array.Copy(sorted, first, used, 0, used.Length);

            int[] lengths;
            // A single used symbol still needs a 1-bit length, because PackageMerge expects at
            // least two.
            if (used.Length == 0)
                lengths = new int[0];
            else if (used.Length == 1)
                lengths = new int[] { 1 };
            else
                lengths = PackageMerge(used, maxLength);

            int[] result = new int[frequencies.Length];
            for (int i = 0; i < lengths.Length; i++)
                result[order[i + first]] = lengths[i];
            return result;
        }

        /// <summary>
        /// Assumes 2^maxLength is at least the number of weights. Example: weights 1,1,2,4 with
        /// maxLength 3 give lengths 3,3,2,1. The top list's first six items add 1 to all four
        /// symbols, the next list's first four add 1 to the first three, and the bottom list's
        /// first two add 1 to the first two.
        /// </summary>
        private static int[] PackageMerge(int[] weights, int maxLength)
        {
            int count = weights.Length;
            int[][] levels = new int[maxLength][];
            levels[0] = weights;

            int[] packages = new int[weights.Length / 2];
            for (int i = 0; i < packages.Length; i++)
                packages[i] = weights[i * 2] + weights[i * 2 + 1];

            for (int level = 1; level < maxLength; level++)
            {
                // Each level is the previous level's packages merged with the original weights.
                int[] merged = Merge(packages, weights);
                levels[level] = merged;
                packages = new int[merged.Length / 2];
                for (int i = 0; i < packages.Length; i++)
                    packages[i] = merged[i * 2] + merged[i * 2 + 1];
            }

            int[] lengths = new int[count];
            // Two times n minus one items, that is 2n − 2, are taken from the top list.
            int needed = count - 1;
            for (int level = maxLength - 1; level >= 0; level--)
            {
                int[] items = levels[level];
                int packaged = 0;
                int symbol = 0;
                for (int i = 0; i < needed * 2; i++)
                {
                    // A weight is recognised by matching the next sorted weight by value. This
                    // relies on Merge placing equal weights before packages.
                    if (symbol < weights.Length && weights[symbol] == items[i])
                    {
                        lengths[symbol]++;
                        symbol++;
                    }
                    else
                    {
                        packaged++;
                    }
                }
                // Each package used here stands for two items of the level below.
                needed = packaged;
            }
            return lengths;
        }

        /// <summary>
        /// On equal values it takes from b first.
        /// </summary>
        private static int[] Merge(int[] a, int[] b)
        {
            int[] result = new int[a.Length + b.Length];
            int i = 0, j = 0, k = 0;
            while (i < a.Length && j < b.Length)
            {
                if (a[i] < b[j])
                    result[k++] = a[i++];
                else
                    result[k++] = b[j++];
            }
            while (i < a.Length)
                result[k++] = a[i++];
            while (j < b.Length)
                result[k++] = b[j++];
            return result;
        }
    }

    /// <summary>
    /// Keeps each entry's original index after BuildTree filters out entries with eo 0.
    /// </summary>
    private struct SymbolNode
    {
        internal CodeEntry Node;
        internal ushort Index;
    }
}
