using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace QuavoRix;

/// <summary>Simple functions</summary>
public static class SimpleTools
{
	/// <summary>Swap elements 'a' and 'b'</summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[Obsolete("Use Tuple Swap: (b, a) = (a, b)")]
	public static void SwapValues<T>(ref T a, ref T b)
	{
		(b, a) = (a, b);
	}

	/// <summary>Check if object is not null</summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool Assigned<T>([NotNullWhen(true)] this T obj)
		where T : class
	{
		// With T constrained to class, != compares references, so a user-defined equality operator
		// on T is never called here.
		return obj != null;
	}

	/// <summary>Check if object is null</summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool NotAssigned<T>([NotNullWhen(false)] this T obj)
		where T : class
	{
		return obj == null;
	}

	/// <summary>Check if object is not null</summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool Assigned<T>(this T? obj)
		where T : struct
	{
		// A nullable struct with no value counts as not assigned; default(T?) gives false.
		return obj.HasValue;
	}

	/// <summary>Check if object is null</summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool NotAssigned<T>(this T? obj)
		where T : struct
	{
		return !obj.HasValue;
	}

	/// <summary>Check if objects are the same type</summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool TypeEqual(this object object1, object object2)
	{
		// A null on either side gives false, even when both are null.
		if (object1 == null || object2 == null)
			return false;
		// Only the exact runtime types are compared, so a derived instance and a base instance
		// give false.
		return object1.GetType() == object2.GetType();
	}

	/// <summary>Check, is object same as other object</summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool In<T>(this T obj, T obj1)
	{
		// The default comparer uses IEquatable<T> when T implements it, which avoids boxing for
		// structs; two nulls compare equal.
		return EqualityComparer<T>.Default.Equals(obj, obj1);
	}

	/// <summary>Check, is object same as other object</summary>
	/// <inheritdoc cref="In{T}(T,T)"/>
	public static bool In<T>(this T obj, T obj1, T obj2)
	{
		var comparer = EqualityComparer<T>.Default;
		// The first match short-circuits, so later candidates are not compared.
		return comparer.Equals(obj, obj1) || comparer.Equals(obj, obj2);
	}

	/// <summary>Check, is object same as other object</summary>
	/// <inheritdoc cref="In{T}(T,T)"/>
	public static bool In<T>(this T obj, T obj1, T obj2, T obj3)
	{
		var comparer = EqualityComparer<T>.Default;
		return comparer.Equals(obj, obj1) || comparer.Equals(obj, obj2) || comparer.Equals(obj, obj3);
	}

	/// <summary>Check, is object same as other object</summary>
	/// <inheritdoc cref="In{T}(T,T)"/>
	public static bool In<T>(this T obj, T obj1, T obj2, T obj3, T obj4)
	{
		var comparer = EqualityComparer<T>.Default;
		return
			comparer.Equals(obj, obj1) ||
			comparer.Equals(obj, obj2) ||
			comparer.Equals(obj, obj3) ||
			comparer.Equals(obj, obj4);
	}

	/// <summary>Check, is object same as other object</summary>
	/// <inheritdoc cref="In{T}(T,T)"/>
	public static bool In<T>(this T obj, T obj1, T obj2, T obj3, T obj4, T obj5)
	{
		var comparer = EqualityComparer<T>.Default;
		return
			comparer.Equals(obj, obj1) ||
			comparer.Equals(obj, obj2) ||
			comparer.Equals(obj, obj3) ||
			comparer.Equals(obj, obj4) ||
			comparer.Equals(obj, obj5);
	}

	/// <summary>Check, is object same as other object</summary>
	/// <inheritdoc cref="In{T}(T,T)"/>
	public static bool In<T>(this T obj, params IEnumerable<T> args)
	{
		// A null collection throws here instead of failing inside Any.
		ArgumentNullException.ThrowIfNull(args);

		var comparer = EqualityComparer<T>.Default;
		// Any stops at the first match; an empty argument list gives false.
		return args.Any(a => comparer.Equals(obj, a));
	}

	/// <summary>Checks, is number a multiple of 2</summary>
	/// <returns>true, if number a multiple of 2</returns>
	[Obsolete("Use Velbebex.Numerics.IsEvenInteger(TSelf)")]
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool IsEven(this int value)
	{
		// Testing the low bit also works for negatives in two's complement: -4 & 1 is 0.
		return (value & 1) == 0;
	}

	/// <summary>Checks, is number an odd</summary>
	/// <returns>true, if number an odd</returns>
	[Obsolete("Use Velbebex.Numerics.IsOddInteger(TSelf)")]
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool IsOdd(this int value)
	{
		// Negative odd numbers also have the low bit set: -3 & 1 is 1, so this holds for all ints.
		return (value & 1) == 1;
	}
}
