/*
 * Builds the DEFLATE (RFC 1951) code tables and the Huffman helpers around them. The static
 * constructor fills the length and distance base and extra-bit tables and the fixed literal and
 * distance codes, then builds decoding trees from them. For dynamic codes, frequencies go through
 * LimitLengths (package-merge, capped at maxBits), then CreateSymbols assigns canonical codes and
 * BuildTrees turns the symbols into binary trees walked one bit at a time. FindLengthCode and
 * FindDistanceCode map a match length or distance to a code plus extra bits, and RunLengthEncode
 * packs code-length sequences using the repeat symbols 16, 17 and 18.
 */
using System;

internal sealed class DeflateTables
{
    internal static HuffmanSymbol[] FixedLiteralSymbols;
    internal static HuffmanSymbol[] FixedDistanceSymbols;
    internal static HuffmanTrees FixedTrees;

    /// <summary>
    /// Order in which the code-length alphabet's own lengths are stored in a dynamic block header.
    /// </summary>
    internal static readonly int[] CodeLengthOrder;
    /// <summary>
    /// Indexed by length code minus 257, so entry 28 (length 258) belongs to code 285.
    /// </summary>
    internal static readonly int[] LengthBase;
    internal static readonly int[] LengthExtraBits;
    internal static readonly int[] DistanceBase;
    internal static readonly int[] DistanceExtraBits;

    static DeflateTables()
    {
        FixedLiteralSymbols = new HuffmanSymbol[288];
        FixedDistanceSymbols = new HuffmanSymbol[32];

        CodeLengthOrder = new int[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

        LengthBase = new int[]
        {
            3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
            35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
        };

        // Entries 0-7 stay 0, then the count rises by one every four entries to 5 at 24-27; entry
        // 28 (length 258) is never written and stays 0.
        LengthExtraBits = new int[29];
        int extra = 0;
        for (int i = 8; i < 28; i++)
        {
            if (i % 4 == 0)
            {
                extra++;
            }
            LengthExtraBits[i] = extra;
        }

        DistanceBase = new int[]
        {
            1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
            257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
        };

        // Entries 0-3 stay 0, then the count rises by one every two entries, reaching 13 at
        // entries 28 and 29.
        DistanceExtraBits = new int[30];
        int distanceExtra = 0;
        for (int i = 4; i < 30; i++)
        {
            if (i % 2 == 0)
            {
                distanceExtra++;
            }
            DistanceExtraBits[i] = distanceExtra;
        }

        // Fixed literal code: for example, symbol 0 gets the 8-bit code 48, and symbol 144 gets
        // the 9-bit code 400.
        for (int i = 0; i <= 143; i++)
        {
            FixedLiteralSymbols[i].Code = 48 + i;
            FixedLiteralSymbols[i].Length = 8;
        }
        for (int i = 144; i <= 255; i++)
        {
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
        for (int i = 0; i <= 31; i++)
        {
            FixedDistanceSymbols[i].Code = i;
            FixedDistanceSymbols[i].Length = 5;
        }

        // Runs last because BuildTrees reads the Code and Length values filled in above.
        FixedTrees = BuildTrees(FixedLiteralSymbols, FixedDistanceSymbols);
    }

    /// <summary>
    /// Loops over values.Length, so weights must be at least as long; for example, [2,3] with [4,5]
    /// gives 23.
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
    /// Counts only Huffman code bits under the fixed codes; extra bits are not included. The
    /// frequency arrays may be shorter than 288 and 32 but not longer.
    /// </summary>
    internal static int CalculateFixedCost(int[] literalFrequencies, int[] distanceFrequencies)
    {
        int cost = 0;
        for (int i = 0; i < literalFrequencies.Length; i++)
        {
            cost += literalFrequencies[i] * FixedLiteralSymbols[i].Length;
        }
        for (int i = 0; i < distanceFrequencies.Length; i++)
        {
            cost += distanceFrequencies[i] * FixedDistanceSymbols[i].Length;
        }
        return cost;
    }

    internal static HuffmanSymbol[] CreateSymbols(int[] lengths)
    {
        HuffmanSymbol[] symbols = new HuffmanSymbol[lengths.Length];
        for (int i = 0; i < lengths.Length; i++)
        {
            symbols[i].Length = lengths[i];
        }
        AssignCodes(symbols);
        return symbols;
    }

    /// <summary>
    /// Assigns canonical codes: shorter codes take smaller values, and within one length, codes
    /// follow symbol order. For lengths [2,1,3,3] this gives nextCode[1]=0, [2]=2, [3]=6, so symbol
    /// 1 gets 0, symbol 0 gets 10, and symbols 2 and 3 get 110 and 111.
    /// </summary>
    internal static void AssignCodes(HuffmanSymbol[] symbols)
    {
        int maxLength = symbols[0].Length;
        for (int i = 1; i < symbols.Length; i++)
        {
            if (maxLength < symbols[i].Length)
            {
                maxLength = symbols[i].Length;
            }
        }

        int[] lengthCounts = new int[maxLength + 1];
        for (int i = 0; i < symbols.Length; i++)
        {
            lengthCounts[symbols[i].Length]++;
        }

        int[] nextCode = new int[maxLength + 1];
        int code = 0;
        // Unused symbols (length 0) must not take up code space when the first code of each length
        // is computed.
        lengthCounts[0] = 0;
        for (int bits = 1; bits <= maxLength; bits++)
        {
            code = (code + lengthCounts[bits - 1]) << 1;
            nextCode[bits] = code;
        }

        for (int i = 0; i < symbols.Length; i++)
        {
            int length = symbols[i].Length;
            // Symbols with length 0 keep whatever Code they already held.
            if (length != 0)
            {
                symbols[i].Code = nextCode[length];
                nextCode[length]++;
            }
        }
    }

    internal static HuffmanTrees BuildTrees(HuffmanSymbol[] literalSymbols, HuffmanSymbol[] distanceSymbols)
    {
        return new HuffmanTrees
        {
            LiteralTree = BuildTree(literalSymbols),
            DistanceTree = BuildTree(distanceSymbols)
        };
    }

    /// <summary>
    /// Only symbols with nonzero length enter the tree, each tagged with its alphabet index, which
    /// becomes the leaf Value.
    /// </summary>
    internal static HuffmanNode BuildTree(HuffmanSymbol[] symbols)
    {
        TreeEntry[] entries = new TreeEntry[symbols.Length];
        int count = 0;
        for (int i = 0; i < symbols.Length; i++)
        {
            if (symbols[i].Length > 0)
            {
                TreeEntry entry = default(TreeEntry);
                entry.Symbol = symbols[i];
                entry.Index = (ushort)i;
                entries[count++] = entry;
            }
        }
        return BuildNode(entries, count, 0, 0);
    }

    /// <summary>
    /// The entry whose full code equals the bits taken so far becomes this node's leaf. Every other
    /// entry is split on its next bit, counted from the code's most significant bit. For example,
    /// the 3-bit code 110 at depth 1 tests (6 &gt;&gt; 1) &amp; 1 = 1 and goes Right.
    /// </summary>
    private static HuffmanNode BuildNode(TreeEntry[] entries, int count, int prefix, int depth)
    {
        TreeEntry[] zeros = new TreeEntry[count];
        TreeEntry[] ones = new TreeEntry[count];
        HuffmanNode node = new HuffmanNode();
        node.IsLeaf = false;
        int oneCount = 0;
        int zeroCount = 0;

        for (int i = 0; i < count; i++)
        {
            TreeEntry entry = entries[i];
            if (entry.Symbol.Length == depth && entry.Symbol.Code == prefix)
            {
                node.IsLeaf = true;
                node.Value = entry.Index;
                continue;
            }

            if (((entry.Symbol.Code >> (entry.Symbol.Length - depth - 1)) & 1) != 0)
            {
                ones[oneCount++] = entry;
            }
            else
            {
                zeros[zeroCount++] = entry;
            }
        }

        // A leaf gets no children, and an empty side gets no child node.
        if (!node.IsLeaf)
        {
            if (zeroCount > 0)
            {
                node.Left = BuildNode(zeros, zeroCount, prefix << 1, depth + 1);
            }
            if (oneCount > 0)
            {
                node.Right = BuildNode(ones, oneCount, (prefix << 1) | 1, depth + 1);
            }
        }
        return node;
    }

    /// <summary>
    /// Expects a length code from 257 to 285.
    /// </summary>
    internal static void GetLengthBaseAndBits(int code, out int baseLength, out int extraBits)
    {
        baseLength = LengthBase[code - 257];
        extraBits = LengthExtraBits[code - 257];
    }

    internal static void FindLengthCode(int length, out int code, out int extraValue, out int extraBits)
    {
        // On a miss, ~index is the first larger base, so minus one picks the bracketing smaller
        // base. For length 12, the search lands between 11 and 13, giving index 9, code 266, extra
        // value 1 and 1 extra bit.
        int index = Array.BinarySearch<int>(LengthBase, length);
        if (index < 0)
        {
            index = ~index - 1;
        }
        code = index + 257;
        extraValue = length - LengthBase[index];
        extraBits = LengthExtraBits[index];
    }

    internal static void FindDistanceCode(int distance, out int code, out int extraValue, out int extraBits)
    {
        // Distance 6 lies between bases 5 and 7, giving code 4, extra value 1 and 1 extra bit.
        int index = Array.BinarySearch<int>(DistanceBase, distance);
        if (index < 0)
        {
            index = ~index - 1;
        }
        code = index;
        extraValue = distance - DistanceBase[index];
        extraBits = DistanceExtraBits[index];
    }

    internal static int[] LimitLengths(int[] frequencies, int maxBits)
    {
        return CodeLengthLimiter.LimitLengths(frequencies, maxBits);
    }

    internal static int[] LimitLengthsTo15(int[] frequencies)
    {
        return CodeLengthLimiter.LimitLengths(frequencies, 15);
    }

    /// <summary>
    /// Symbol 16 repeats the previous length 3-6 times (2 bits), 17 writes 3-10 zeros (3 bits) and
    /// 18 writes 11-138 zeros (7 bits).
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
    /// Reads only lengths[offset] through lengths[offset+count-1]. Each 16, 17 or 18 in the output
    /// is followed by its raw extra value as the next int; other entries have no extra value, so a
    /// reader must use CodeLengthExtraBits to tell them apart.
    /// </summary>
    internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
    {
        IntList result = new IntList();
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

                // Runs of one or two zeros are written as literal zeros.
                if (run < 3)
                {
                    if (run >= 1)
                    {
                        result.Add(0);
                    }
                    if (run >= 2)
                    {
                        result.Add(0);
                    }
                }
                else if (run < 11)
                {
                    result.Add(17);
                    result.Add(run - 3);
                }
                else
                {
                    // For example, 20 zeros become 18 followed by 9.
                    result.Add(18);
                    result.Add(run - 11);
                }
                i += run;
            }
            else
            {
                int value = lengths[offset + i++];
                result.Add(value);

                // Counts up to six following copies, the range symbol 16 can express. Five 8s
                // become 8, 16, 1. With fewer than three copies, each copy is written on its own
                // later pass through the loop.
                int repeat = 0;
                while (i + repeat < count && repeat < 6 && lengths[offset + i + repeat] == value)
                {
                    repeat++;
                }

                if (repeat >= 3)
                {
                    result.Add(16);
                    result.Add(repeat - 3);
                    i += repeat;
                }
            }
        }
        return result.ToArray();
    }

    private sealed class CodeLengthLimiter
    {
        internal static int[] LimitLengths(int[] frequencies, int maxBits)
        {
            int[] order = new int[frequencies.Length];
            int[] sorted = new int[frequencies.Length];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }
            Array.Copy(frequencies, sorted, frequencies.Length);
            // Sorts the frequencies ascending and moves order alongside, so order[k] is the
            // original index of the k-th smallest frequency.
            Array.Sort<int, int>(sorted, order);

            int skip = 0;
            while (skip < sorted.Length && sorted[skip] == 0)
            {
                skip++;
            }

            int[] nonZero = new int[sorted.Length - skip];
            Array.Copy(sorted, skip, nonZero, 0, nonZero.Length);

            int[] lengths;
            if (nonZero.Length == 0)
            {
                lengths = new int[0];
            }
            else if (nonZero.Length == 1)
            {
                lengths = new int[] { 1 };
            }
            else
            {
                lengths = PackageMerge(nonZero, maxBits);
            }

            int[] result = new int[frequencies.Length];
            for (int i = 0; i < lengths.Length; i++)
            {
                // Maps the lengths back to the original symbol positions; symbols with zero
                // frequency keep length 0.
                result[order[i + skip]] = lengths[i];
            }
            return result;
        }

        /// <summary>
        /// Expects at least two frequencies, all nonzero and sorted ascending. levels[l] holds the
        /// symbols merged with packages of level l-1's adjacent pairs. For [1,1,2] with maxBits 2,
        /// level 1 is [1,1,2,2]. The first four items there add one to every symbol and leave one
        /// package; the first two at level 0 then give lengths [2,2,1].
        /// </summary>
        private static int[] PackageMerge(int[] frequencies, int maxBits)
        {
            int symbolCount = frequencies.Length;
            int[][] levels = new int[maxBits][];
            levels[0] = frequencies;

            // Pairs adjacent items; with an odd count, the heaviest item is left out of packaging.
            int[] packages = new int[frequencies.Length / 2];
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

            int[] lengths = new int[symbolCount];
            // Selection starts with the 2n-2 lightest items of the top level. Each package chosen
            // at one level means two items taken at the level below.
            int itemCount = symbolCount - 1;
            for (int level = maxBits - 1; level >= 0; level--)
            {
                int[] items = levels[level];
                int packageCount = 0;
                int symbolIndex = 0;
                for (int j = 0; j < itemCount * 2; j++)
                {
                    // An item is treated as a symbol when it equals the next unused symbol
                    // frequency. This works because Merge places a symbol ahead of a package of
                    // equal weight.
                    if (symbolIndex < frequencies.Length && frequencies[symbolIndex] == items[j])
                    {
                        lengths[symbolIndex]++;
                        symbolIndex++;
                    }
                    else
                    {
                        packageCount++;
                    }
                }
                itemCount = packageCount;
            }
            return lengths;
        }

        /// <summary>
        /// Merges two ascending arrays. On a tie, the element from second goes first; in
        /// PackageMerge, second holds the symbols.
        /// </summary>
        private static int[] Merge(int[] first, int[] second)
        {
            int i = 0;
            int j = 0;
            int k = 0;
            int[] result = new int[first.Length + second.Length];

            while (i < first.Length && j < second.Length)
            {
                if (first[i] < second[j])
                {
                    result[k++] = first[i++];
                }
                else
                {
                    result[k++] = second[j++];
                }
            }
            while (i < first.Length)
            {
                result[k++] = first[i++];
            }
            while (j < second.Length)
            {
                result[k++] = second[j++];
            }
            return result;
        }
    }

    /// <summary>
    /// Pairs a symbol's code and length with its position in the alphabet.
    /// </summary>
    private struct TreeEntry
    {
        internal HuffmanSymbol Symbol;
        internal ushort Index;
    }
}

/// <summary>
/// Growable int buffer that starts with 16 slots and doubles its array when full.
/// </summary>
internal sealed class IntList
{
    private int[] items;
    private int count;

    public IntList()
    {
        items = new int[16];
    }

    public int GetCount()
    {
        return count;
    }

    public int GetItem(int index)
    {
        return items[index];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        // Returns the index at which the value was stored.
        return count++;
    }

    public int[] ToArray()
    {
        int[] result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

/// <summary>
/// Value holds the symbol index and is meaningful only when IsLeaf is true; Left follows bit 0 and
/// Right follows bit 1.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Value;
    internal HuffmanNode Left;
    internal HuffmanNode Right;
}

/// <summary>
/// Holds the literal/length tree and the distance tree for one set of codes.
/// </summary>
internal sealed class HuffmanTrees
{
    internal HuffmanNode LiteralTree;
    internal HuffmanNode DistanceTree;
}
