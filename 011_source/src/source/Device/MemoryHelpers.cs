/*
 * Reinterprets a value's memory as another element type, either as a read-only span of a given
 * length or as an offset reference, unchecked.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal sealed class MemoryHelpers
{
	internal static ReadOnlySpan<T1> CreateSpan<T0, T1>(in T0 dummy, int length)
	{
		return MemoryMarshal.CreateReadOnlySpan(in Unsafe.As<T0, T1>(ref Unsafe.AsRef(in dummy)), length);
	}

	internal static ref T1 ElementRef<T0, T1>(ref T0 dummy, int offsetByItems)
	{
		return ref Unsafe.Add(ref Unsafe.As<T0, T1>(ref dummy), offsetByItems);
	}
}
