using System;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Velbebex.Numerics;
using static System.Math;

namespace QuavoRix;

/// <summary>
/// Defines extension methods that extend the <see cref="T:System.Array" /> type with useful behaviors.
/// </summary>
/// <remarks>Methods in this class are intended to simplify common array operations such as resizing and
/// memory management. This class cannot be instantiated.</remarks>
public static class ArrayExtensions
{
	/// <summary>
	///     Expands the current array instance to a new length while preserving existing elements, if the array is not
	///     already large enough.
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array.</typeparam>
	/// <param name="array">The initial array.</param>
	/// <param name="minimumRequiredLength">The minimum required length.</param>
	/// <returns>
	///     The source array if the array length is greater than or equal to <paramref name="minimumRequiredLength" />;
	///     otherwise a new resized array with with a length greater or equal to the specified
	///     <paramref name="minimumRequiredLength" />.
	/// </returns>
	/// <exception cref="T:System.ArgumentNullException"><paramref name="array" /> is <see langword="null" />.</exception>
	/// <exception cref="T:System.ArgumentOutOfRangeException">
	///     <paramref name="minimumRequiredLength" /> is not a non-negative
	///     number.
	/// </exception>
	/// <remarks>
	///     If the array does not have the required minimum the array is resized up to the supplied
	///     <paramref name="minimumRequiredLength" />.
	/// </remarks>
	public static T[] ExpandToNewLength<T>(this T[] array, int minimumRequiredLength)
	{
		ArgumentNullException.ThrowIfNull(array);
		ArgumentOutOfRangeException.ThrowIfNegative(minimumRequiredLength);

		// Taking the larger length means the array never shrinks. A minimum of 0, or one below the
		// current length, keeps the current size.
		int requiredLength = Max(array.Length, minimumRequiredLength);
		// With the flag false and the length unchanged, Array.Resize leaves the reference as it
		// is, so the same instance comes back and nothing is copied.
		return array.Resize(requiredLength, false);
	}

	/// <summary>
	///     Resizes the specified source array to match the required size.
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array.</typeparam>
	/// <param name="sourceArray">The initial array.</param>
	/// <param name="requiredSize">The required size of the new array.</param>
	/// <param name="alwaysReturnANewInstance">
	///     A value indicating whether to always return new instance of an array regardless
	///     of whether the length of the source array matches the new required array size exactly.
	/// </param>
	/// <exception cref="T:System.ArgumentNullException"><paramref name="sourceArray" /> is <see langword="null" />.</exception>
	/// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="requiredSize" /> is not a non-negative value.</exception>
	public static T[] Resize<T>(this T[] sourceArray, int requiredSize, bool alwaysReturnANewInstance)
	{
		ArgumentNullException.ThrowIfNull(sourceArray);
		ArgumentOutOfRangeException.ThrowIfNegative(requiredSize);

		switch (alwaysReturnANewInstance)
		{
			// Array.Resize only allocates when the length changes, so the equal-length case is the
			// one where a new instance has to be made here.
			case true when sourceArray.Length == requiredSize:
				var newArray = new T[requiredSize];
				Array.Copy(sourceArray, newArray, sourceArray.Length);
				return newArray;
			default:
				// Reached for every differing length, or when the flag is false. Array.Resize
				// copies into a new array, truncating when requiredSize is smaller and padding
				// with default values when larger.
				Array.Resize(ref sourceArray, requiredSize);
				return sourceArray;
		}
	}

	/// <summary>
	///     Fills the elements of an array with a specified value.
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array.</typeparam>
	/// <param name="array">The array to be filled.</param>
	/// <param name="value">The value to assign to each element of the array.</param>
	/// <remarks>Forwards the call to <see cref="M:System.Array.Fill``1(``0[],``0)" /></remarks>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void Fill<T>(this T[] array, T value)
	{
		// AsSpan on a null array yields an empty span, so filling a null array does nothing rather
		// than throwing.
		array.AsSpan().Fill(value);
	}

	/// <summary>
	///     Clears the current array by setting all elements to their default value.
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array.</typeparam>
	/// <param name="array">The array to clear.</param>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void Clear<T>(this T[] array)
	{
		Array.Clear(array, 0, array.Length);
	}

	/// <summary>
	///     Reverses the input array index.
	/// </summary>
	/// <typeparam name="T">The type of value stored in the array.</typeparam>
	/// <param name="array">This array.</param>
	/// <param name="arrayIndex">Index of the array.</param>
	/// <returns>A new index in the opposite order with zero starting from the end and increasing index equals decreasing array index.</returns>
	/// <exception cref="T:System.ArgumentNullException">When the array parameter is <see langword="null" />.</exception>
	/// <exception cref="T:System.ArgumentOutOfRangeException">
	///     When the <paramref name="arrayIndex" /> parameter is lower than zero or larger than
	///     <paramref name="array" /> array length.
	/// </exception>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int ReverseIndex<T>(this T[] array, int arrayIndex)
	{
		ArgumentNullException.ThrowIfNull(array);

		// Valid indexes are 0 through Length - 1, so an index equal to Length throws and an empty
		// array rejects every index. For length 5, index 0 maps to 4 and index 4 maps to 0.
		return arrayIndex switch
		{
			< 0 => throw new ArgumentOutOfRangeException(
				$"{nameof(arrayIndex)} must be within the bounds of the source array."),
			>= 0 when arrayIndex < array.Length => array.Length - arrayIndex - 1,
			_ => throw new ArgumentOutOfRangeException(
				$"{nameof(arrayIndex)} must be within the bounds of the source array.")
		};
	}

	/// <summary>
	///     Converts a subset bit on a byte-array into an <see cref="T:System.UInt64" /> type.
	/// </summary>
	/// <param name="array">The source array.</param>
	/// <param name="startBitIndex">Starting bit index inside the array.</param>
	/// <param name="bitCount">
	///     Number of bits to read from startingBitIndex.
	///     The maximum allowed value is the bit count of the result type.
	/// </param>
	/// <param name="arrayByteOrder">Byte order of the array.</param>
	/// <returns>An <see cref="T:System.UInt64" /> value constructed from the given bits.</returns>
	/// <exception cref="T:System.ArgumentNullException">
	///     The input parameter is the only array and can not be
	///     <value>null</value>
	/// </exception>
	/// <exception cref="T:System.ArgumentOutOfRangeException">
	///     The <paramref name="startBitIndex" />, or with
	///     <paramref name="bitCount" /> exceeds the bounds of the source array.
	/// </exception>
	public static ulong ConvertBitRangeToUInt64(this byte[] array, int startBitIndex, int bitCount,
		ByteOrder arrayByteOrder)
	{
		ArgumentNullException.ThrowIfNull(array);

		// Bit indexes are zero-based over the whole array, eight per byte.
		int arrayBits = array.Length * 8;
		ArgumentOutOfRangeException.ThrowIfLessThan(startBitIndex, 0);
		ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(startBitIndex, arrayBits);

		switch (bitCount)
		{
			// 64 is the upper limit because the result is a single ulong.
			case < 1 or > 64:
				throw new ArgumentOutOfRangeException(
					$"The {nameof(bitCount)} parameter must be contained within the range 1-64.");
			case var bitCountAccessVariable when startBitIndex + bitCount > arrayBits:
			{
				throw new ArgumentOutOfRangeException(
					$"""
					 The {nameof(bitCount)} parameter does not fit within
					 the bit range of the array. Requested bits to read were {bitCount} and
					 total bits in the array are {arrayBits}.
					 """);
			}
		}

		// The end index is inclusive: a start of 4 with 8 bits reads bits 4 through 11.
		int endBitIndex = startBitIndex + bitCount - 1;
		return arrayByteOrder == ByteOrder.LittleEndian
			? array.UnsignedLittleEndian(startBitIndex, endBitIndex)
			: array.UnsignedBigEndian(startBitIndex, endBitIndex);
	}

	/// <summary>
	///     Converts a subset bit on a byte-array into an <see cref="T:System.Int64" /> type.
	/// </summary>
	/// <param name="array">The source array.</param>
	/// <param name="startBitIndex">Starting bit index inside the array.</param>
	/// <param name="bitCount">
	///     Number of bits to read from startingBitIndex. The minimum allowed value is 1 and maximum allowed
	///     value is 64.
	/// </param>
	/// <param name="arrayByteOrder">Byte order of the array.</param>
	/// <returns>An <see cref="T:System.Int64" /> value constructed from the given bits.</returns>
	/// <exception cref="T:System.ArgumentNullException">
	///     The input parameter is the only array and can not be
	///     <value>null</value>
	/// </exception>
	/// <exception cref="T:System.ArgumentOutOfRangeException">
	///     The <paramref name="startBitIndex" />, or with
	///     <paramref name="bitCount" /> exceeds the bounds of the source array.
	/// </exception>
	public static long ConvertBitRangeToInt64(this byte[] array, int startBitIndex, int bitCount,
		ByteOrder arrayByteOrder)
	{
		ArgumentNullException.ThrowIfNull(array);

		int arrayBits = array.Length * 8;
		ArgumentOutOfRangeException.ThrowIfLessThan(startBitIndex, 0);
		ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(startBitIndex, arrayBits);
		if (bitCount is < 1 or > 64 || startBitIndex + bitCount > arrayBits)
		{
			throw new ArgumentOutOfRangeException();
		}

		int endingBitIndex = startBitIndex + bitCount - 1;
		// Only the lower bitCount - 1 bits are read here, because the top bit of the range is the
		// sign. With bitCount 1 the end falls before the start, so this yields 0 and the result is
		// either 0 or -1.
		ulong valueBitsWithoutSignInformation = arrayByteOrder == ByteOrder.LittleEndian
			? array.UnsignedLittleEndian(startBitIndex, endingBitIndex - 1)
			: array.UnsignedBigEndian(startBitIndex, endingBitIndex - 1);
		bool isNegative = !array.BitIsNotSet(endingBitIndex,
			arrayByteOrder == ByteOrder.LittleEndian ? BitOrder.LittleEndian : BitOrder.BigEndian);

		if (!isNegative)
		{
			return (long)valueBitsWithoutSignInformation;
		}

		// An n-bit two's complement value equals the lower bits minus 2^(n-1). For bitCount 4 and
		// bits 1011, the lower bits are 3, the mask is 7 and the inverted bits are 4, so the
		// result is -5, which equals 3 - 8.
		ulong mask = BinaryTools.GetUInt64WithLowerBitsSet(bitCount - 1);
		ulong invertedBits = valueBitsWithoutSignInformation ^ mask;
		// For bitCount 64 the inverted bits fit in 63 bits, so the smallest result is
		// long.MinValue and the negation does not overflow.
		long result = -(long)invertedBits - 1;
		return result;
	}

	/// <summary>
	///     Convert the supplied array into an immutable array in a 'best effort' manner.
	/// </summary>
	/// <typeparam name="T">The type of values in the array.</typeparam>
	/// <param name="sourceArray">The source array to convert from.</param>
	/// <returns>An immutable array representing the supplied sourceArray.</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static ImmutableArray<T> AsImmutableArray<T>(this T[] sourceArray)
	{
		// The array is wrapped without copying, so later writes to sourceArray are visible through
		// the returned value.
		return ImmutableCollectionsMarshal.AsImmutableArray(sourceArray);
	}

	/// <summary>
	/// Counts bytes from the end of the array, so bits 0-7 live in the last byte. For a 4-byte
	/// array, bit 9 is in byte 2. A bit beyond the array throws through ReverseIndex.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int Byte1Index(byte[] array, int bitIndex)
	{
		return array.ReverseIndex(ByteIndex(bitIndex));
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static int ByteIndex(int bitIndex)
	{
		return bitIndex / 8;
	}

	private static ulong UnsignedBigEndian(this byte[] array, int startBitIndex, int endBitIndex)
	{
		ulong result = 0;
		// An empty range returns 0. The signed overload relies on this for a 1-bit field.
		if (endBitIndex < startBitIndex)
		{
			return result;
		}

		// Byte indexes descend here, so the loop walks from the byte holding startBitIndex down to
		// the one holding endBitIndex.
		int startByteIndex = Byte1Index(array, startBitIndex);
		int endByteIndex = Byte1Index(array, endBitIndex);
		// Keeps only bits 0 through endBitIndex % 8 of the last byte. An end index of 11 gives 11
		// % 8 = 3 and a mask of 2^4 - 1 = 15.
		ulong mask = (ulong)Pow(2, endBitIndex % 8 + 1) - 1;
		// The shift starts at minus the offset of startBitIndex within its byte and grows by 8 per
		// byte. A start of 4 gives shifts of -4, 4, 12.
		int shift = -(startBitIndex % 8);

		for (int i = startByteIndex; i > endByteIndex; i--)
		{
			ulong nextByteInRange = ((ulong)array[i]).ShiftLeft(shift);
			shift += 8;
			result |= nextByteInRange;
		}

		// The last byte is added after the loop so that only it is masked. When start and end
		// share a byte, the loop does not run and this masked byte is the whole result.
		result |= (array[endByteIndex] & mask).ShiftLeft(shift);
		return result;
	}

	private static ulong UnsignedLittleEndian(this byte[] array, int startBitIndex, int endBitIndex)
	{
		ulong result = 0;
		if (endBitIndex < startBitIndex)
		{
			return result;
		}

		// Bit 0 is in the first byte, and bytes are read in ascending order.
		int startByteIndex = ByteIndex(startBitIndex);
		int endByteIndex = ByteIndex(endBitIndex);
		ulong mask = (ulong)Pow(2, endBitIndex % 8 + 1) - 1;
		int shift = -(startBitIndex % 8);

		for (int i = startByteIndex; i < endByteIndex; i++)
		{
			ulong nextByteInRange = ((ulong)array[i]).ShiftLeft(shift);
			shift += 8;
			result |= nextByteInRange;
		}

		result |= (array[endByteIndex] & mask).ShiftLeft(shift);
		return result;
	}
}
