using System.Runtime.InteropServices;

namespace QuavoRix;

/// <summary>
/// Extension methods for memory unmanaged memory structures
/// </summary>
public static class IntPtrExtensions
{
    /// <summary>
    /// Converts structure to pointer address
    /// </summary>
    /// <typeparam name="T">Value type of structure</typeparam>
    /// <param name="value">Input value</param>
    /// <returns>Pointer address to structure</returns>
    public static nint ToPtr<T>(this T value)
        where T : struct
    {
        // The caller owns this block and must free it with Marshal.FreeHGlobal. The memory is new
        // and uninitialized, so StructureToPtr must not free old contents.
        nint ptr = Marshal.AllocHGlobal(Marshal.SizeOf(value));
        Marshal.StructureToPtr(value, ptr, false);

        return ptr;
    }

    /// <summary>
    /// Converts structure array to pointer address with optional fixed array size constraint
    /// </summary>
    /// <typeparam name="T">Value type of structure</typeparam>
    /// <param name="values">Input array of values to be converted</param>
    /// <param name="fixedArraySize">
    /// Overridden size for fixed arrays;
    /// use values less than 0 or omit to set to <c>values.Length</c>
    /// </param>
    /// <returns>Pointer address to structure</returns>
    public static nint ToPtr<T>(this T[] values, int fixedArraySize = 0)
        where T : struct
    {
        ArgumentNullException.ThrowIfNull(values);

        if (fixedArraySize <= 0)
        {
            // An empty array with no size given allocates nothing and returns IntPtr.Zero.
            if (values.Length == 0)
                return IntPtr.Zero;

            fixedArraySize = values.Length;   
        }

        int size = Marshal.SizeOf<T>();
        // Slots beyond values.Length stay unwritten. With an 8-byte T, fixedArraySize 4 and 2
        // values, 32 bytes are allocated and only the first 16 are written.
        nint ptr = Marshal.AllocHGlobal(size * fixedArraySize);

        // The loop stops at the shorter of the two lengths, so a size below values.Length drops
        // the extra values.
        for (int x = 0; x < fixedArraySize && x < values.Length; x++)
        {
            nint item = ptr + x * size;
            Marshal.StructureToPtr(values[x], item, false);
        }

        return ptr;
    }

    /// <summary>
    /// Converts unmanaged memory to a structure
    /// </summary>
    /// <typeparam name="T">Value type of structure</typeparam>
    /// <param name="pStruct">Source unmanaged memory to convert to structure</param>
    /// <returns>Converted structure</returns>
    public static T ToStruct<T>(this nint pStruct)
        where T : struct
    {
        return Marshal.PtrToStructure<T>(pStruct);
    }

    /// <summary>
    /// Converts unmanaged memory pointed to by a <see cref="nint"/> to an array of structures
    /// </summary>
    /// <typeparam name="T">Value type of structure</typeparam>
    /// <param name="pData">Source unmanaged memory to convert to structure</param>
    /// <param name="length">Expected number of structures in array</param>
    /// <returns>Converted structures</returns>
    /// <exception cref="NullReferenceException">Underlying unmanaged array data is null.</exception>
    public static T[] ToArray<T>(this nint pData, uint length) where T : struct
    {
        int size = Marshal.SizeOf<T>();
        // A length of 0 returns an empty array without reading pData.
        T[] array = new T[length];

        for (long x = 0; x < length; x++)
        {
            // x is long, so x * size is computed in 64 bits before the cast.
            nint item = pData + (nint)(x * size);
            array[x] = Marshal.PtrToStructure<T>(item);
        }

        return array;
    }
}
