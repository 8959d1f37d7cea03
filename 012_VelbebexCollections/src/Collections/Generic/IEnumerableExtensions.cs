/*
 * Extension methods over sequences that build a sparse array, enumerate while catching exceptions,
 * pick the element with the smallest or largest key, zip several sequences into rows, join
 * strings, dispose items with exclusions, test for nulls or booleans, and filter nulls out. The
 * methods share no state. Most open one enumerator, walk it once and dispose it. Catch and ZipMany
 * are iterators, so their work, including argument checks and enumerator creation, starts only on
 * the caller's first MoveNext.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.Concurrent;


namespace Velbebex.Collections.Generic
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Builds a SparseArray from defaultValue and a second constructor argument of 0, then
        /// fills it with every element of source through AddRange.
        /// </summary>
        public static Velbebex.Collections.Generic.SparseArrayTools.SparseArray<TSource>
            ToSparseArray<TSource>(this IEnumerable<TSource> source, TSource defaultValue)
        {
            Velbebex.Collections.Generic.SparseArrayTools.SparseArray<TSource>
                result = new Velbebex.Collections.Generic.SparseArrayTools.SparseArray<TSource>(defaultValue, 0);

            result.AddRange(source);
            return result;
        }
        /// <summary>
        /// Enumerates values, catching exceptions of a certain type thrown while advancing.
        /// A caught exception is passed to the action and enumeration continues,
        /// except after an InvalidOperationException (such as a source modified while enumerated), which ends it.
        ///     When no exception types are provided, all exceptions are caught.
        ///     Specify one or more exception types with params of Type;
        ///     only the exact types are caught.
        /// </summary>
        /// <typeparam name="T">Type of the enumerated values.</typeparam>
        /// <param name="values">enumerble of values</param>
        /// <param name="action">Action to be executed upon a caught exception.</param>
        /// <param name="exceptions">Params array of type to check.</param>
        /// <returns></returns>
        public static IEnumerable<T>
            Catch<T>(this IEnumerable<T> values, Action<Exception> action = null, params Type[] exceptions)
        {
            // Because the method yields, this check throws only when enumeration begins, not when
            // Catch is called.
            if(exceptions.Any(item => !typeof(Exception).IsAssignableFrom(item)))
                throw new ArgumentException("Provided Type(s) must be of an exception.");

            using(IEnumerator<T> e = values.GetEnumerator())
            {
                // Starts true so the loop runs at least once.
                bool moved = true;
                while(moved)
                {
                    try
                    {
                        // Only MoveNext is guarded. Reading Current and the caller's own code
                        // after each yield are not covered by this catch.
                        moved = e.MoveNext();
                    }
                    catch(Exception ex)
                    {
                        // Matching is by exact runtime type, so derived types are not caught. For
                        // example, with typeof(IOException) listed, a FileNotFoundException is
                        // rethrown. An empty list catches everything.
                        if(exceptions.Length > 0 && exceptions.All(type => type != ex.GetType()))
                        {
                            throw;
                        }
                        action?.Invoke(ex);
                        // Any InvalidOperationException, or a subclass of it, makes moved false,
                        // so continue leaves the loop. For any other caught exception, moved stays
                        // true and the next pass calls MoveNext again on the same enumerator.
                        moved = ex is not InvalidOperationException;
                        continue;
                    }

                    // A false MoveNext only ends the loop and yields nothing for that pass.
                    if(moved)
                        yield return e.Current;
                }
            }
        }
        /// <summary>
        /// Gets the element with the minimum key value.
        /// </summary>
        /// <typeparam name="TSource">Type of element being enumerated.</typeparam>
        /// <typeparam name="TKey">Type of selector return value.</typeparam>
        /// <param name="source">Sequence of values.</param>
        /// <param name="selector">Selector Func yielding the value for which all TSource elements are compared.</param>
        /// <returns>element with the minimum value of the selected object.</returns>
        public static TSource?
            ElementAtMin<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
            where TKey : System.IComparable<TKey>
        {
            ArgumentNullException.ThrowIfNull(source);
            ArgumentNullException.ThrowIfNull(selector);

            using(IEnumerator<TSource> e = source.GetEnumerator())
            {
                // An empty source returns default, such as null or 0. This cannot be told apart
                // from a real element equal to default.
                if(!e.MoveNext())
                    return default(TSource);

                TSource min = e.Current;
                TKey minKey = selector(min);

                while(e.MoveNext())
                {
                    TSource x = e.Current;
                    TKey y = selector(x);
                    // The strict comparison keeps the first of tied keys. For keys 3, 1, 1, the
                    // second element is returned. The selector runs once per element.
                    if(y.CompareTo(minKey) < 0)
                    {
                        min = x;
                        minKey = y;
                    }
                }

                return min;
            }
        }
        /// <summary>
        /// Gets the element with the maximum key value.
        /// </summary>
        /// <typeparam name="TSource">Type of element being enumerated.</typeparam>
        /// <typeparam name="TKey">Type of selector return value.</typeparam>
        /// <param name="source">Sequence of values.</param>
        /// <param name="selector">Selector Func yielding the value for which all TSource elements are compared.</param>
        /// <returns>element with the maximum value of the selected object.</returns>
        public static TSource?
            ElementAtMax<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
            where TKey : System.IComparable<TKey>
        {
            ArgumentNullException.ThrowIfNull(source);
            ArgumentNullException.ThrowIfNull(selector);

            using(IEnumerator<TSource> e = source.GetEnumerator())
            {
                if(!e.MoveNext())
                    return default(TSource);

                TSource max = e.Current;
                TKey maxKey = selector(max);

                while(e.MoveNext())
                {
                    TSource x = e.Current;
                    TKey y = selector(x);
                    // Ties keep the earliest element as well. For keys 2, 5, 5, the second element
                    // wins.
                    if(y.CompareTo(maxKey) > 0)
                    {
                        max = x;
                        maxKey = y;
                    }
                }

                return max;
            }
        }
        public static IEnumerable<IEnumerable<TResult>>
            ZipMany<TResult>(this IEnumerable<IEnumerable<TResult>> inputs)
        {
            // Every input's enumerator is created up front, when enumeration starts. Each is
            // disposed in the finally block.
            List<IEnumerator<TResult>> enumerators =
                inputs.Select(input => input.GetEnumerator()).ToList();
            try
            {
                // With no inputs, the Aggregate below would return its seed of true forever and
                // yield empty rows without end.
                if(enumerators.Count != 0)
                {
                    // Select is lazy, but Aggregate consumes all of it, and & does not
                    // short-circuit. So every enumerator advances each round, even after one has
                    // finished. The loop stops when any one reports false. For inputs {1,2,3} and
                    // {a,b}, the rows are [1,a] and [2,b]. On the third round the first input
                    // moves to 3, the second ends, and nothing is yielded.
                    while(enumerators.Select(e => e.MoveNext()).Aggregate(true, (a, b) => a & b))
                        yield return enumerators.Select(e => e.Current).ToArray();
                }
            }
            finally
            {
                // Runs when the loop finishes, when an exception escapes, or when the caller
                // disposes the iterator early.
                enumerators.ForEach(e => e.Dispose());
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string Join(this IEnumerable<string> values, string? separator)
        {
            ArgumentNullException.ThrowIfNull(values);

            // String.Join treats a null separator as empty and null elements as empty strings.
            return String.Join(separator, values);
        }
        /// <summary>
        /// Skips the exclusion by reference identity, not by Equals. With a null exclusion every
        /// item is disposed. An exception from one Dispose stops the remaining items.
        /// </summary>
        public static void DisposeAll<T>(this IEnumerable<T> toDispose, IDisposable? exclusion = null)
            where T : class, System.IDisposable
        {
            using(IEnumerator<T> enumerator = toDispose.GetEnumerator())
            {
                while(enumerator.MoveNext())
                {
                    IDisposable disposable = enumerator.Current;
                    if(exclusion != null && ReferenceEquals(disposable, exclusion))
                        continue;
                    // Null items in the sequence are passed over.
                    disposable?.Dispose();
                }
            }
        }
        /// <summary>
        /// A non-null source is probed with Any, which advances an enumerator by at most one
        /// element.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNullOrEmpty<TSource>(this IEnumerable<TSource>? source)
            => source is null || source.Any() == false;
        /// <summary>
        /// An empty sequence gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AllTrue(this IEnumerable<bool> source)
            => source.All(item => item == true);
        /// <summary>
        /// No this modifier is present, so this is not an extension method. It is called as
        /// AllFalse(a, b, c) or with a sequence. An empty input gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AllFalse(params IEnumerable<bool> source)
            => source.All(item => item == false);
        /// <summary>
        /// These All-based checks return true for an empty sequence. A null source throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AllNull<TSource>(this IEnumerable<TSource>? source) where TSource : class
        {
            ArgumentNullException.ThrowIfNull(source);

            return source.All(item => item == null);
        }
        /// <summary>
        /// Overload for Nullable&lt;T&gt; elements, where null means HasValue is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AllNull<TSource>(this IEnumerable<TSource?>? source) where TSource : struct
        {
            ArgumentNullException.ThrowIfNull(source);

            return source.All(item => item.HasValue == false);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AllNotNull<TSource>(this IEnumerable<TSource>? source) where TSource : class
        {
            ArgumentNullException.ThrowIfNull(source);

            return source.All(item => item != null);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AllNotNull<TSource>(this IEnumerable<TSource?>? source) where TSource : struct
        {
            ArgumentNullException.ThrowIfNull(source);

            return source.All(item => item.HasValue);
        }
        /// <summary>
        /// The Any-based checks return false for an empty sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AnyNull<TSource>(this IEnumerable<TSource>? source) where TSource : class
        {
            ArgumentNullException.ThrowIfNull(source);

            return source.Any(item => item == null);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AnyNull<TSource>(this IEnumerable<TSource?>? source) where TSource : struct
        {
            ArgumentNullException.ThrowIfNull(source);

            return source.Any(item => item.HasValue == false);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AnyNotNull<TSource>(this IEnumerable<TSource>? source) where TSource : class
        {
            ArgumentNullException.ThrowIfNull(source);

            return source.Any(item => item != null);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AnyNotNull<TSource>(this IEnumerable<TSource?>? source) where TSource : struct
        {
            ArgumentNullException.ThrowIfNull(source);

            return source.Any(item => item.HasValue);
        }
        /// <summary>
        /// A null input gives an empty array instead of throwing, so the result is never null. Cast
        /// only changes the static type, because nulls are already removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IEnumerable<TSource>? WhereNotNull<TSource>(this IEnumerable<TSource?>? values)
            where TSource : class
        {
            if(values is null)
                return Array.Empty<TSource>();

            return values.Where(item => item != null).Cast<TSource>();
        }
        /// <summary>
        /// Each remaining nullable is unboxed through Cast to its underlying value.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IEnumerable<TSource>? WhereNotNull<TSource>(this IEnumerable<TSource?>? values)
            where TSource : struct
        {

            if(values is null)
                return Array.Empty<TSource>();

            return values.Where(item => item != null).Cast<TSource>();
        }
        /// <summary>
        /// Hands a fresh enumerator of source to the ForEach overload for
        /// IEnumerator&lt;TSource&gt;.
        /// </summary>
        public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
            => source.GetEnumerator().ForEach(action);
        /// <summary>
        /// Unlike the single-exclusion overload, Contains uses default equality rather than
        /// reference identity. The exclusions sequence is searched again for every item.
        /// </summary>
        public static void DisposeAll<TSource>(this IEnumerable<TSource> toDispose, IEnumerable<IDisposable> exclusions)
            where TSource : class, System.IDisposable
        {
            using(IEnumerator<TSource> enumerator = toDispose.GetEnumerator())
            {
                while(enumerator.MoveNext())
                {
                    IDisposable disposable = enumerator.Current;
                    if(exclusions.Contains(disposable))
                        continue;

                    // Null items are skipped. An exception from Dispose stops the remaining items.
                    if(disposable != null)
                        disposable.Dispose();
                }
            }
        }
    }
}
