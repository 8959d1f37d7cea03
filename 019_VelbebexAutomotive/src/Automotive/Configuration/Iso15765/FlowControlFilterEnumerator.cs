/*
 * Walks the filters of several FlowControlFilterRange objects as one sequence, range by range in
 * the given order. Reset creates a fresh enumerator per range and starts at the first one.
 * MoveNext pulls from the current enumerator; when it runs out, MoveNext disposes it and moves on,
 * so empty ranges are skipped. EnumerationIsComplete turns true once every range is exhausted, and
 * Reset clears it.
 */
namespace Velbebex.Automotive.Configuration.Iso15765;

public class FlowControlFilterEnumerator : IEnumerator<AcceptedMessagesFilter>
{
    private bool _disposed;
    private IEnumerator<AcceptedMessagesFilter>[] _enumerators;
    private int _currentEnumerator;
    private IList<FlowControlFilterRange> _ranges;
    private AcceptedMessagesFilter _currentFilter;
    private bool _enumerationIsComplete;

    public FlowControlFilterEnumerator(IEnumerable<FlowControlFilterRange> source)
    {
        // The source is copied into a list here, so it is enumerated once, and later changes to it
        // do not reach this enumerator.
        List<FlowControlFilterRange> ranges = new List<FlowControlFilterRange>();
        ranges.AddRange(source);
        _ranges = ranges;
        Reset();
    }

    public bool EnumerationIsComplete
    {
        get { return _enumerationIsComplete; }
        private set { _enumerationIsComplete = value; }
    }

    public AcceptedMessagesFilter Current
    {
        get { return _currentFilter; }
        private set { _currentFilter = value; }
    }

    object System.Collections.IEnumerator.Current
    {
        get { return Current; }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void Reset()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        EnumerationIsComplete = false;
        _enumerators = _ranges.Select(range => range.GetEnumerator()).ToArray();
        _currentEnumerator = 0;
    }

    public bool MoveNext()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        // Example: ranges yielding two, zero and one filters give three true results, then false;
        // Current keeps the last filter after the end.
        while (_currentEnumerator < _enumerators.Length)
        {
            IEnumerator<AcceptedMessagesFilter> enumerator = _enumerators[_currentEnumerator];
            if (enumerator.MoveNext())
            {
                Current = enumerator.Current;
                return true;
            }
            enumerator.Dispose();
            _currentEnumerator += 1;
        }

        EnumerationIsComplete = true;
        return false;
    }

    /// <summary>
    /// Nulls each slot before disposing its enumerator, then marks the object disposed, after which
    /// Reset and MoveNext throw ObjectDisposedException; a second call does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {

                // Dispose managed state (managed objects).
                _ranges = null!;
                if (_enumerators is not null)
                {
                    for (int i = 0; i < _enumerators.Length; i += 1)
                    {
                        IEnumerator<AcceptedMessagesFilter> enumerator = _enumerators[i];
                        if (enumerator is not null)
                        {
                            _enumerators[i] = null!;
                            enumerator.Dispose();
                        }
                    }

                    _enumerators = null!;
                }
            }

            // Note disposing has been done.
            _disposed = true;
        }
    }
}
