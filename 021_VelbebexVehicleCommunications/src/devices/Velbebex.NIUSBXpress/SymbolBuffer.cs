/*
 * A growable list of ints that starts with room for 16 and doubles its storage when full;
 * RunLengthEncode fills it and reads the result with ToArray.
 */
using System;

[System.Reflection.DefaultMember("Item")]
internal sealed class SymbolBuffer
{
    private int[] items;
    private int count;

    public int GetCount()
    {
        return this.count;
    }

    public int GetAt(int x)
    {
        return this.items[x];
    }

    public SymbolBuffer()
    {
        this.items = new int[16 /*0x10*/];
    }

    /// <summary>
    /// Appends x and returns the index where it was stored.
    /// </summary>
    public int Add(int x)
    {
        if (this.count == this.items.Length)
        {
            int[] destinationArray = new int[this.count * 2];
            Array.Copy((Array)this.items, 0, (Array)destinationArray, 0, this.count);
            this.items = destinationArray;
        }
        this.items[this.count] = x;
        return this.count++;
    }

    public int[] ToArray()
    {
        // Copies only the first count items, leaving out spare capacity.
        int[] destinationArray = new int[this.count];
        Array.Copy((Array)this.items, 0, (Array)destinationArray, 0, this.count);
        return destinationArray;
    }
}
