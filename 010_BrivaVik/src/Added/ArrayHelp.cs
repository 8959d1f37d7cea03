using System;

namespace BrivaVik;

/// <summary>Helpers that build arrays.</summary>
public static class ArrayHelp
{
    /// <summary>Creates an array of <paramref name="length"/> elements, element i being <paramref name="create"/>(i).</summary>
    public static T[] Create<T>(int length, Func<int, T> create)
    {
        var result = new T[length];
        for (var i = 0; i < length; i++)
        {
            result[i] = create(i);
        }

        return result;
    }
}
