namespace Velbebex.Collections.Generic;
#pragma warning disable CS0162 // Unreachable code detected


/// <summary>
/// Provides utility methods for working with arrays, including concatenation of multiple arrays into a
/// single array.
/// </summary>
public class ArrayUtilities
{
    /// <summary>
    /// Concatenates an array of 1-dimensional arrays into a single 1-dimensional arrays of all arrays values.
    /// </summary>
    /// <typeparam name="T">The type of the arrays.</typeparam>
    /// <param name="arrays">The arrays to concatenate.</param>
    public static T[] Concatenate<T>(params T[][] arrays)
    {
        // Null entries are skipped in both passes, so the result has no gaps. [1], [2,3] and null
        // give [1,2,3]; no arrays give an empty array.
        var totalLength = 0;

        foreach (var array in arrays)
        {
            if (array is not null)
            {
                totalLength += array.Length;
            }
        }

        var joinedArray = new T[totalLength];
        var offset = 0;

        // Values keep argument order, each array's block following the previous one.
        foreach (var array in arrays)
        {
            if (array is not null)
            {
                Array.Copy(array, 0, joinedArray, offset, array.Length);

                offset += array.Length;
            }
        }

        return joinedArray;
    }
}
