using System;
using System.Runtime.CompilerServices;
using Velbebex.Numerics;

namespace QuavoRix;

/// <summary>
/// Defines static helper methods for performing bitwise and binary manipulation operations on unsigned and signed integer
/// values.
/// </summary>
/// <remarks>The BinaryTools class contains extension methods and static utilities for working with binary data,
/// including operations such as bit inversion and bit masking. These methods are intended to
/// simplify common bitwise tasks for unsigned 64-bit integers, and are optimized for performance using aggressive method
/// inlining. This class is not intended to be instantiated.</remarks>
public static class BinaryTools
{
	/// <summary>
	/// Inverts the lower bits of the specified 64-bit unsigned integer.
	/// </summary>
	/// <param name="value">The 64-bit unsigned integer whose lower bits are to be inverted.</param>
	/// <param name="bitCount">The number of lower bits to invert. Must be between 0 and 64, inclusive.</param>
	/// <returns>A 64-bit unsigned integer with the specified number of lower bits inverted.</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static ulong InvertLowerBits(this ulong value, int bitCount)
	{
		// Counts below zero throw from GetUInt64WithLowerBitsSet, and a count of 64 inverts every
		// bit.
		ulong mask = GetUInt64WithLowerBitsSet(bitCount);
		return value ^ mask;
	}

	/// <summary>
	/// Gets the bits shifted as specified in a <see cref="T:System.UInt64" />.
	/// </summary>
	/// <param name="setBitCount">The setBitCount to use for setting the bits to shift from the mask.</param>
	/// <returns>
	/// The <see cref="T:System.UInt64" />.
	/// </returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static ulong GetUInt64WithLowerBitsSet(int setBitCount)
	{
		ulong result = 0;
		switch (setBitCount)
		{
			// Zero needs its own case: (64 - 0) & 63 is 0, and shifting by 0 would set all 64
			// bits.
			case 0: break;
			case > 0:
				setBitCount = setBitCount.ClampToMaximum(64);
				// Subtraction binds before &, so this is (64 - n) & 63. For n = 8 the shift is 56,
				// giving 0xFF. For n = 64 the shift is 0, giving all bits set.
				result = ulong.MaxValue >> (64 - setBitCount & 63);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		return result;
	}

	/// <summary>
	/// Gets the bits shifted as specified in a <see cref="T:System.Int64" />.
	/// </summary>
	/// <param name="setBitCount">The setBitCount to use for setting the bits to shift from the mask.</param>
	/// <returns>
	/// The <see cref="T:System.Int64" />.
	/// </returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static long GetInt64WithLowerBitsSet(int setBitCount)
	{
		ulong unsigned = GetUInt64WithLowerBitsSet(setBitCount);
		// Reinterprets the bits: 64 set bits give -1, and 63 give long.MaxValue.
		return (long)unsigned;
	}
}
