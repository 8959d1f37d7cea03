using System.Runtime.CompilerServices;


namespace Velbebex.Collections.Generic;
#pragma warning disable CS0162 // Unreachable code detected


/// <summary>
/// Every method here returns a new array or the array's own lookup result; the source array is not
/// modified.
/// </summary>
public static class ArrayExtensions
{
    /// <summary>
    /// Creates and returns a subarray containing length elements of an existing array
    /// starting with the element at the specified startIndex within the existing array.
    /// </summary>
    /// <param name="sourceArray">The existing array where an array is retrieved</param>
    /// <param name="startIndex">The start index of the array to copy from</param>
    /// <param name="length">The number of elements to copy</param>
    public static T[] Subarray<T>(this T[] sourceArray, Index startIndex, int length)
    {
        // A negative length is rejected before any offset arithmetic.
        ArgumentOutOfRangeException.ThrowIfLessThan(length, 0);

        // A from-end index resolves against the array length: ^2 on a 10-element array gives 8.
        var startIdx = startIndex.GetOffset(sourceArray.Length);
        var newEnd = startIdx + length;

        // A range running past the end is truncated rather than rejected. With length 10, start 8
        // and length 5, newEnd is 13, so only elements 8 and 9 are returned. In that branch the
        // start is clamped into 0..Length, so a start beyond the end yields an empty array.
        return newEnd > sourceArray.Length ?

            sourceArray.AsSpan(Range.StartAt(startIdx < 0 ? 0 : Math.Min(startIdx, sourceArray.Length)))
                       .ToArray() :

            sourceArray.AsSpan(startIdx..newEnd).ToArray();
    }

    /// <summary>
    /// Returns a new array with combined values from an existing array and arrays passed through
    /// <paramref name="arraysToAppend"/>
    /// </summary>
    /// <typeparam name="T">The type of element within the array.</typeparam>
    /// <param name="array">The array to extend.</param>
    /// <param name="arraysToAppend">Other arrays to append to the extended array.</param>
    /// <returns>A new array with contents from extended array and appended arrays.</returns>
    public static T[] Append<T>(this T[] array, params T[][] arraysToAppend)
    {
        ArgumentNullException.ThrowIfNull(array);

        var combinedLength = array is not null ? array.Length : 0;

        // Null entries in arraysToAppend are skipped here and again in the copy pass, so they add
        // nothing.
        foreach (var arrayToAppend in arraysToAppend)
        {
            if (arrayToAppend is not null)
            {
                combinedLength += arrayToAppend.Length;
            }
        }

        // The first pass sizes the result exactly, so each copy fits. For example, [1,2] with [3]
        // and null gives length 3.
        var combinedArray = new T[combinedLength];
        var offset = 0;

        if (array is not null)
        {
            Array.Copy(array, 0, combinedArray, offset, array.Length);

            offset += array.Length;
        }

        // Appended arrays follow the source in argument order.
        foreach (var curArray in arraysToAppend)
        {
            if (curArray is not null)
            {
                Array.Copy(curArray, 0, combinedArray, offset, curArray.Length);

                offset += curArray.Length;
            }
        }

        return combinedArray;
    }

    /// <summary>
    /// Searches for the specified object and returns the zero-based index of the first
    /// occurrence within the range of elements in the System.Array that extends from the
    /// specified index to the last element/
    /// </summary>
    /// <typeparam name="T">The type of element within the array.</typeparam>
    /// <param name="array">The array to search.</param>
    /// <param name="value">The value to locate.</param>
    /// <param name="startIndex">The starting index of the search</param>
    /// <returns>
    /// The zero-based index of the first occurrence of value within the range of elements in
    /// array that extends from startIndex to the last element, if found; otherwise, -1.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int IndexOf<T>(this T[] array, T value, int startIndex) => Array.IndexOf(array, value, startIndex);

    /// <summary>
    /// Searches for the specified object and returns the zero-based index of the first
    /// occurrence within the range of elements in the System.Array that starts at the
    /// specified index and contains the specified number of elements.
    /// </summary>
    /// <typeparam name="T">The type of element within the array.</typeparam>
    /// <param name="array">The array to search.</param>
    /// <param name="value">The value to locate.</param>
    /// <param name="startIndex">The starting index of the search</param>
    /// <param name="count">The length of the subarray to search within the original array.</param>
    /// <returns>
    /// The zero-based index of the first occurrence of value within the range of elements in
    /// array that starts at startIndex and contains count number of elements, if found; otherwise, -1.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int IndexOf<T>(this T[] array, T value, int startIndex, int count) =>
        Array.IndexOf(array, value, startIndex, count);

    /// <summary>
    /// Creates a new array with the given length, and copies as many
    /// elements from the original array into the new one as fit.
    /// </summary>
    /// <param name="array">The array to create a copy of.</param>
    /// <param name="newArrayLength">The size of the array to create.</param>
    /// <returns>The new array.</returns>
    public static T[] CopyToNewArrayOfLength<T>(this T[] array, long newArrayLength)
    {
        ArgumentNullException.ThrowIfNull(array);

        // A shorter length truncates and a longer one pads with default(T). For int, [1,2,3] to 2
        // gives [1,2], and to 5 gives [1,2,3,0,0].
        var newArray = new T[newArrayLength];
        // Copying the smaller of the two lengths keeps the copy within both arrays.
        var countedBytes = Math.Min(array.Length, newArrayLength);

        Array.Copy(array, 0, newArray, 0, countedBytes);

        return newArray;
    }

    /// <summary>
    /// Creates a new array containing the values from the sourceArray parameter.
    /// </summary>
    /// <typeparam name="T">The type of element within the array.</typeparam>
    /// <param name="sourceArray">The array to copy from.</param>
    /// <returns>A new array containing the values from the sourceArray parameter.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T[] Copy<T>(this T[] sourceArray)
    {
        ArgumentNullException.ThrowIfNull(sourceArray);

        // Elements are copied as values, so reference-type elements are shared with the source.
        var newArray = new T[sourceArray.Length];

        Array.Copy(sourceArray, 0, newArray, 0, sourceArray.Length);

        return newArray;
    }

    /// <summary>
    /// Returns a new 2D array instance with the values copied from the source array
    /// parameter. Its dimensions are the same as the source array.
    /// </summary>
    /// <typeparam name="T">The type of element within the array.</typeparam>
    /// <param name="sourceArray">The source array to copy from.</param>
    /// <returns>The new array with the values copied from the source.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T[,] Copy<T>(this T[,] sourceArray)
    {
        ArgumentNullException.ThrowIfNull(sourceArray);

        // Clone keeps every dimension's length and is shallow, like the one-dimensional copy.
        return (T[,])sourceArray.Clone();
    }

    /// <summary>
    /// Returns a new 3D array instance with the values copied from the source array
    /// parameter. Its dimensions are the same as the source array.
    /// </summary>
    /// <typeparam name="T">The type of element within the array.</typeparam>
    /// <param name="sourceArray">The source array to copy from.</param>
    /// <returns>The new array with the values copied from the source.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T[,,] Copy<T>(this T[,,] sourceArray)
    {
        ArgumentNullException.ThrowIfNull(sourceArray);

        return (T[,,])sourceArray.Clone();
    }

    /// <summary>
    /// Returns a new 4D array instance with the values copied from the source array
    /// parameter. Its dimensions are the same as the source array.
    /// </summary>
    /// <typeparam name="T">The type of element within the array.</typeparam>
    /// <param name="sourceArray">The source array to copy from.</param>
    /// <returns>The new array with the values copied from the source.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T[,,,] Copy<T>(this T[,,,] sourceArray)
    {
        ArgumentNullException.ThrowIfNull(sourceArray);

        return (T[,,,])sourceArray.Clone();
    }

    /// <summary>
    /// Returns a new array with a new element appended to the end of the <paramref name="array"/>.
    /// </summary>
    /// <typeparam name="T">The element type of the <paramref name="array"/>.</typeparam>
    /// <param name="array">The array to extend.</param>
    /// <param name="element">The element to append to <paramref name="array"/></param>
    /// <returns>A new array with a new element appended to the end of the <paramref name="array"/>.</returns>
    public static T[] Append<T>(this T[] array, T element)
    {
        // The new array is one longer than the source, so the last slot is the only one left
        // unset. Length 3 becomes 4, and element goes to index 3.
        var newArray = AddArrayElement(array);

        newArray[newArray.Length - 1] = element;

        return newArray;
    }

    public static T[] AddArrayElements<T>(this T[] array, long additionalElementCount)
    {
        // Negative counts act as zero, so the result is never shorter than the source, though
        // still a new array.
        additionalElementCount = Math.Max(0, additionalElementCount);

        // int plus long gives a long, matching CopyToNewArrayOfLength's parameter.
        var newLength = array.Length + additionalElementCount;

        return CopyToNewArrayOfLength(array, newLength)!;
    }

    public static T[] AddArrayElement<T>(this T[] array)
    {
        // The 1L keeps the sum in long arithmetic, as in AddArrayElements.
        var newLength = array.Length + 1L;

        return CopyToNewArrayOfLength(array, newLength)!;
    }

    /// <summary>
    /// Concatenates the elements of an <see cref="Array"/> of objects, using
    /// the specified separator between each member.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string Join(this object[] values, string separator) => string.Join(separator, values);
}
