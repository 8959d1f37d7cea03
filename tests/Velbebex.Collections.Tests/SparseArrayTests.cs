using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;
using Xunit;

namespace Velbebex.Collections.Tests;

public class SparseArrayTests
{
    [Fact]
    public void ToSparseArray_StoresOnlyValuesOtherThanTheDefault_AndIndexesAllOfThem()
    {
        // Zeros equal the default and are not stored: two values are stored while Count stays 4.
        SparseArray<int> array = new[] { 0, 5, 0, 7 }.ToSparseArray(0);

        Assert.Equal(4, array.Count);
        Assert.Equal(2, array.SparseCount());
        Assert.Equal(new[] { 0, 5, 0, 7 }, array.ToArray());
        Assert.Equal(7, array[3]);
        Assert.Equal(3, array.IndexOf(7));
        Assert.Equal(-1, array.IndexOf(9));
    }

    [Fact]
    public void Indexer_ThrowsOutsideTheBounds_UnlessTheArrayExpandsOnWrite()
    {
        // The default is -1 and the length 3, so index 3 is already out of bounds.
        var fixedArray = new SparseArray<int>(-1, 3);
        Assert.Throws<IndexOutOfRangeException>(() => fixedArray[3]);
        Assert.Throws<IndexOutOfRangeException>(() => fixedArray[5] = 1);

        var growing = new SparseArray<int>(-1, 0) { ExpandOnWrite = true };
        // Reading past the end of an expanding array returns the default.
        Assert.Equal(-1, growing[10]);
        growing[10] = 4;
        // Writing at index 10 grows the length to 11.
        Assert.Equal(11, growing.Length);
        Assert.Equal(4, growing[10]);
        // Writing the default back drops the stored value.
        growing[10] = -1;
        Assert.Equal(0, growing.SparseCount());
    }

    [Fact]
    public void InsertAndRemoveAt_ShiftTheHigherIndexedValues()
    {
        var array = new[] { 1, 2, 3 }.ToSparseArray(0);

        array.Insert(1, 9);
        Assert.Equal(new[] { 1, 9, 2, 3 }, array.ToArray());

        array.RemoveAt(0, true);
        Assert.Equal(new[] { 9, 2, 3 }, array.ToArray());
    }

    [Fact]
    public void MoveItems_WithoutReplacement_LosesNoValueWhoseDestinationIsTaken()
    {
        var array = new[] { 1, 2, 0, 4 }.ToSparseArray(0);

        // Moves indexes 0 and 1 onto 2 and 3, where 3 already holds 4. Only the set of non-zero
        // values is checked, not where they end up.
        array.MoveItems(0, 2, 2, false, false);

        Assert.Equal(new[] { 1, 2, 4 }, array.ToArray().Where(v => v != 0).OrderBy(v => v));
    }

    [Fact]
    public void ForEachSparseValue_StopsWhenTheActionAsksToBreak()
    {
        var array = new[] { 0, 4, 0, 6, 8 }.ToSparseArray(0);
        var seen = new List<(int, int)>();

        array.ForEachSparseValue((int index, int value, ref bool breakEarly) =>
        {
            seen.Add((index, value));
            // Breaking on 6 means the 8 at index 4 is never visited. Default-valued entries are
            // not passed to the action.
            breakEarly = value == 6;
        });

        Assert.Equal(new[] { (1, 4), (3, 6) }, seen);
    }

    [Fact]
    public void MakeReadOnly_RefusesWrites()
    {
        var array = new[] { 1, 2 }.ToSparseArray(0).MakeReadOnly();

        Assert.ThrowsAny<Exception>(() => array[0] = 3);
        Assert.ThrowsAny<Exception>(() => array.Add(3));
    }
}
