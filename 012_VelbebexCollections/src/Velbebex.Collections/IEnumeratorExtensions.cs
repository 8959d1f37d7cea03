namespace Velbebex.Collections.Generic;

public static class IEnumeratorExtensions
{
    /// <summary>
    /// Runs the specified action on each item of the enumerator.
    /// </summary>
    public static void ForEach<T>(this IEnumerator<T> enumerator, Action<T> action)
    {
        ArgumentNullException.ThrowIfNull(enumerator);
        ArgumentNullException.ThrowIfNull(action);
        // The enumerator is disposed even when MoveNext or the action throws, so the caller gives
        // up ownership of it.
        try
        {
            while (enumerator.MoveNext())
            {
                action(enumerator.Current);
            }
        }
        finally
        {
            enumerator.Dispose();
        }
    }

    /// <summary>
    /// Wraps the enumerator in a readonly enumerable, intended to be used once in a foreach.
    /// </summary>
    public static IEnumerable<T> ToEnumerable<T>(this IEnumerator<T> enumerator)
    {
        ArgumentNullException.ThrowIfNull(enumerator);
        // The null check runs at call time; the iterator body, and so the disposal, runs only once
        // enumeration starts and ends or is left early.
        return _GetEnumerableAfterDispose();

        IEnumerable<T> _GetEnumerableAfterDispose()
        {
            try
            {
                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current;
                }
            }
            finally
            {
                enumerator.Dispose();
            }
        }
    }
}
