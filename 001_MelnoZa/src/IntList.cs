/*
 * Keeps ints in an array that starts with 16 slots and doubles whenever it is full. Add returns
 * the index it wrote to, and ToArray copies out only the filled part.
 */
using System;

// Growable list of integers.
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
            var grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }

        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        var result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
