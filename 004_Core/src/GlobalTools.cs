/*
 * Provides static helpers: null checks over an inline argument list that forward to sequence
 * extensions, DisposeAndNull overloads that release one to six disposable references and clear
 * them, and a count of an enum's constants. Every multi-reference DisposeAndNull overload calls
 * the single-reference version once per argument, so its clear-then-dispose order applies to each
 * slot.
 */
using System.Runtime.CompilerServices;
using Velbebex.Collections.Generic;

namespace QuavoRix;

public static class GlobalTools
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool AllNotNull(params IEnumerable<object?> source)
    {
        // Forwards to the AllNotNull extension on the sequence, and AllNull below does the same
        // with AllNull; the params collection lets callers list the values inline instead of
        // building a collection.
        return source.AllNotNull();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool AllNull(params IEnumerable<object?> source)
    {
        return source.AllNull();
    }

    public static bool DisposeAndNull<T>(
        ref T disposableObject)
        where T : class, IDisposable
    {
        // Copies the reference to a local and clears the caller's variable before calling Dispose,
        // so the variable is already null even if Dispose throws or reaches this object again
        // through that same variable.
        IDisposable? disposable = disposableObject;
        disposableObject = null;

        // Returns false when there was nothing to dispose, so a caller can tell whether a release
        // actually happened.
        if (disposable is null)
            return false;

        disposable.Dispose();
        return true;
    }

    public static void DisposeAndNull<T1, T2>(
        ref T1 disposableObject1,
        ref T2 disposableObject2)
        where T1 : class, IDisposable
        where T2 : class, IDisposable
    {
        // Disposes in argument order and ignores each result; an exception from one Dispose stops
        // the sequence and leaves the later references set. The larger overloads follow the same
        // pattern.
        DisposeAndNull(ref disposableObject1);
        DisposeAndNull(ref disposableObject2);
    }

    public static void DisposeAndNull<T1, T2, T3>(
        ref T1 disposableObject1,
        ref T2 disposableObject2,
        ref T3 disposableObject3)
        where T1 : class, IDisposable
        where T2 : class, IDisposable
        where T3 : class, IDisposable
    {
        DisposeAndNull(ref disposableObject1);
        DisposeAndNull(ref disposableObject2);
        DisposeAndNull(ref disposableObject3);
    }

    public static void DisposeAndNull<T1, T2, T3, T4>(
        ref T1 disposableObject1,
        ref T2 disposableObject2,
        ref T3 disposableObject3,
        ref T4 disposableObject4)
        where T1 : class, IDisposable
        where T2 : class, IDisposable
        where T3 : class, IDisposable
        where T4 : class, IDisposable
    {
        DisposeAndNull(ref disposableObject1);
        DisposeAndNull(ref disposableObject2);
        DisposeAndNull(ref disposableObject3);
        DisposeAndNull(ref disposableObject4);
    }

    public static void DisposeAndNull<T1, T2, T3, T4, T5>(
        ref T1 disposableObject1,
        ref T2 disposableObject2,
        ref T3 disposableObject3,
        ref T4 disposableObject4,
        ref T5 disposableObject5)
        where T1 : class, IDisposable
        where T2 : class, IDisposable
        where T3 : class, IDisposable
        where T4 : class, IDisposable
        where T5 : class, IDisposable
    {
        DisposeAndNull(ref disposableObject1);
        DisposeAndNull(ref disposableObject2);
        DisposeAndNull(ref disposableObject3);
        DisposeAndNull(ref disposableObject4);
        DisposeAndNull(ref disposableObject5);
    }

    public static void DisposeAndNull<T1, T2, T3, T4, T5, T6>(
        ref T1 disposableObject1,
        ref T2 disposableObject2,
        ref T3 disposableObject3,
        ref T4 disposableObject4,
        ref T5 disposableObject5,
        ref T6 disposableObject6)
        where T1 : class, IDisposable
        where T2 : class, IDisposable
        where T3 : class, IDisposable
        where T4 : class, IDisposable
        where T5 : class, IDisposable
        where T6 : class, IDisposable
    {
        DisposeAndNull(ref disposableObject1);
        DisposeAndNull(ref disposableObject2);
        DisposeAndNull(ref disposableObject3);
        DisposeAndNull(ref disposableObject4);
        DisposeAndNull(ref disposableObject5);
        DisposeAndNull(ref disposableObject6);
    }

    /// <summary>
    /// Gets count of items within an <see cref="Enum" /> type.
    /// </summary>
    /// <typeparam name="T">Enumeration type.</typeparam>
    /// <returns>Count of Enumeration constants in type <typeparamref name="T" />.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int EnumValueCount<T>()
        where T : Enum
    {
        // Counts named constants rather than the span of values; an enum with values 0, 5 and 10
        // gives 3.
        return Enum.GetValues(typeof(T)).Length;
    }
}
