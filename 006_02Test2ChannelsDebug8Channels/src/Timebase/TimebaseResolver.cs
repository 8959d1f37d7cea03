/*
 * Maps a requested sample interval or frequency onto a driver timebase index by probing a
 * caller-supplied query that returns a status and a frequency per index. Every probe goes through
 * QueryCached, which memoizes results per index, counts real invocations and times them under one
 * lock. GetAvailableRange finds the supported index span with a short linear scan for the first
 * supported index, then a narrowing search for the last. ResolveOptionForFrequency searches that
 * span and caches the chosen option per frequency, including failed lookups, and FindOption then
 * steps that choice downward by index. Nested calls re-enter _lock on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Velbebex.Common;
using Velbebex.Common.DalDefinitions;

internal sealed class TimebaseResolver {
    /// <summary>
    /// This is the driver probe. It is called only from QueryCached and at most once per index,
    /// because every result is cached.
    /// </summary>
    private readonly Func<uint, (StandardDriverStatusCode, float)> _query;
    private (uint, uint)? _range;
    /// <summary>
    /// Counts real driver queries, not cache hits. It is read with Interlocked.Read so that
    /// GetInvocationCount sees a whole 64-bit value.
    /// </summary>
    private long _invocationCount;
    private bool _rangeResolved;
    /// <summary>
    /// Holds failures as well as successes, so an unsupported index is never queried twice.
    /// </summary>
    private readonly Dictionary<uint, (StandardDriverStatusCode, float)> _queryCache = new Dictionary<uint, (StandardDriverStatusCode, float)>();
    /// <summary>
    /// Keyed by the exact double that was requested, so 1000.0 and 1000.0000001 are separate
    /// entries. A null value records a failed lookup.
    /// </summary>
    private readonly Dictionary<double, TimebaseOption> _optionCache = new Dictionary<double, TimebaseOption>();
    private readonly Lock _lock = new Lock();
    /// <summary>
    /// Measures only time spent inside _query, because it is started and stopped around each
    /// uncached call.
    /// </summary>
    private readonly Stopwatch _stopwatch = new Stopwatch();

    public TimebaseResolver(Func<uint, (StandardDriverStatusCode, float)> query) {
        ArgumentNullException.ThrowIfNull(query, LocalizedStrings.GetString(38268));
        _query = query;
    }

    public long GetInvocationCount() => Interlocked.Read(ref _invocationCount);

    /// <summary>
    /// Reads the stopwatch under the lock because QueryCached starts and stops it under the same
    /// lock.
    /// </summary>
    public TimeSpan GetElapsed() {
        using (_lock.EnterScope()) {
            return _stopwatch.Elapsed;
        }
    }

    public double GetElapsedSeconds() => GetElapsed().TotalSeconds;

    /// <summary>
    /// May trigger range resolution and many driver queries on first use. Returns null when no
    /// supported index was found.
    /// </summary>
    public uint? GetMinIndex() {
        (uint, uint)? range = GetAvailableRange();
        if (!range.HasValue) {
            return null;
        }
        return range.Value.Item1;
    }

    public uint? GetMaxIndex() {
        (uint, uint)? range = GetAvailableRange();
        if (!range.HasValue) {
            return null;
        }
        return range.Value.Item2;
    }

    /// <summary>
    /// Both conversions divide the same constant by their argument, so each undoes the other. The
    /// guard throws ArgumentOutOfRangeException at or below the threshold instead of dividing.
    /// </summary>
    public static double FrequencyToInterval(double frequency) {
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(frequency, ConstantProvider.GetDouble(1), LocalizedStrings.GetString(38164));
        return ConstantProvider.GetDouble(2) / frequency;
    }

    public static double IntervalToFrequency(double interval) {
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(interval, ConstantProvider.GetDouble(1), LocalizedStrings.GetString(38338));
        return ConstantProvider.GetDouble(2) / interval;
    }

    /// <summary>
    /// Compares the raw cached status with a constant code. Either way the query result stays
    /// cached.
    /// </summary>
    public bool IsSupported(uint index) => (int)QueryCached(index).Item1 == ConstantProvider.GetInt32(0);

    /// <summary>
    /// Returns null rather than throwing for an unsupported index. The float frequency from the
    /// query is widened to double.
    /// </summary>
    public TimebaseOption CreateOption(uint index) {
        TimebaseOption option = null;
        var (status, value) = QueryCached(index);
        if (status == StandardDriverStatusCode.Ok) {
            option = new TimebaseOption(index, value);
        }
        return option;
    }

    public double? GetValueIfSupported(uint index) {
        var (status, value) = QueryCached(index);
        if (status != StandardDriverStatusCode.Ok) {
            return null;
        }
        return value;
    }

    /// <summary>
    /// Can still throw through FrequencyToInterval if the driver reports a frequency at or below
    /// its threshold.
    /// </summary>
    public double? GetIntervalIfSupported(uint index) {
        double? value = GetValueIfSupported(index);
        if (value.HasValue) {
            return FrequencyToInterval(value.Value);
        }
        return null;
    }

    /// <summary>
    /// Resolution runs inside the lock, so concurrent first callers wait and then receive the same
    /// cached span.
    /// </summary>
    public (uint, uint)? GetAvailableRange() {
        using (_lock.EnterScope()) {
            if (!_rangeResolved) {
                _range = ResolveRange();
                _rangeResolved = ConstantProvider.GetInt32(1) != 0;
            }
            return _range;
        }
    }

    /// <summary>
    /// Rejects NaN, infinite and too-small intervals with null. Otherwise it takes the
    /// frequency-nearest option and, while that option's interval is shorter than requested,
    /// replaces it with the option at index − 1.
    /// </summary>
    public TimebaseOption FindOption(double interval) {
        if (interval <= ConstantProvider.GetDouble(1) || double.IsNaN(interval) || double.IsInfinity(interval)) {
            return null;
        }
        TimebaseOption option = FindOptionForInterval(interval);
        if (option != null) {
            uint? minIndex = GetMinIndex();
            // If minIndex is null, the lifted comparison is false and the loop does not run. The
            // loop stops at the minimum index or at the first unsupported neighbour.
            while (option.GetInterval() < interval && option.GetTimebaseIndex() > minIndex) {
                uint previousIndex = option.GetTimebaseIndex() - (uint)ConstantProvider.GetInt32(1);
                TimebaseOption previous = CreateOption(previousIndex);
                if (previous == null) {
                    break;
                }
                option = previous;
            }
        }
        return option;
    }

    public TimebaseOption FindOptionForInterval(double interval) {
        // Unlike FindOption, this method throws through IntervalToFrequency for an out-of-range
        // interval instead of returning null.
        double frequency = IntervalToFrequency(interval);
        return ResolveOptionForFrequency(frequency);
    }

    public TimebaseOption ResolveOptionForFrequency(double frequency) {
        if (frequency < ConstantProvider.GetDouble(1) || double.IsNaN(frequency) || double.IsInfinity(frequency)) {
            return null;
        }
        using (_lock.EnterScope()) {
            // A cached null also returns here, so a frequency that already failed is not searched
            // again.
            if (_optionCache.TryGetValue(frequency, out TimebaseOption cached)) {
                return cached;
            }
            uint? minIndex = GetMinIndex();
            uint? maxIndex = GetMaxIndex();
            if (!minIndex.HasValue || !maxIndex.HasValue) {
                return null;
            }
            uint lower = minIndex.Value;
            uint upper = maxIndex.Value;
            // SearchIndex returns the lowest index in the span whose frequency is not below the
            // target, which holds only if frequency rises with index. The neighbour just below
            // that index is then compared with it.
            uint? found = SearchIndex(frequency, lower, upper);
            if (!found.HasValue) {
                return null;
            }
            uint index = found.Value;
            // At the lower bound the previous index equals the index itself, so both candidates
            // below are the same entry.
            uint previousIndex = index > lower ? index - (uint)ConstantProvider.GetInt32(1) : index;
            double? value = GetValueIfSupported(index);
            double? previousValue = GetValueIfSupported(previousIndex);
            if (!value.HasValue || !previousValue.HasValue) {
                _optionCache[frequency] = null;
                return null;
            }
            double distance = Math.Abs(value.Value - frequency);
            // Ties go to the lower index. For example, a target of 150 with a previous value of
            // 100 and a found value of 200 gives two distances of 50, so previousIndex wins.
            TimebaseOption option = Math.Abs(previousValue.Value - frequency) <= distance
                ? new TimebaseOption(previousIndex, previousValue.Value)
                : new TimebaseOption(index, value.Value);
            _optionCache[frequency] = option;
            return option;
        }
    }

    /// <summary>
    /// Moves low past each middle whose frequency is below the target, and moves high onto any
    /// other middle. An unsupported middle aborts the search and caches null for the frequency.
    /// This write to _optionCache needs _lock to be held, as ResolveOptionForFrequency does. When
    /// from equals to, from is returned unprobed.
    /// </summary>
    private uint? SearchIndex(double frequency, uint from, uint to) {
        uint low = from;
        uint high = to;
        while (low < high) {
            uint middle = low + (high - low) / (uint)ConstantProvider.GetInt32(3);
            double? value = GetValueIfSupported(middle);
            if (!value.HasValue) {
                _optionCache[frequency] = null;
                return null;
            }
            if (value < frequency) {
                low = middle + (uint)ConstantProvider.GetInt32(1);
            } else {
                high = middle;
            }
        }
        return low;
    }

    /// <summary>
    /// If _query throws, the stopwatch is still stopped, but nothing is counted or cached, so the
    /// next call retries that index.
    /// </summary>
    private (StandardDriverStatusCode, float) QueryCached(uint index) {
        using (_lock.EnterScope()) {
            if (!_queryCache.TryGetValue(index, out var result)) {
                _stopwatch.Start();
                try {
                    result = _query(index);
                } finally {
                    _stopwatch.Stop();
                }
                Interlocked.Increment(ref _invocationCount);
                _queryCache[index] = result;
                // Warns on any status other than Ok and one further code. The result stays cached
                // either way.
                if (result.Item1 != StandardDriverStatusCode.Ok && (int)result.Item1 != ConstantProvider.GetInt32(9)) {
                    string message = $"{LocalizedStrings.GetString(38500)}{index}{LocalizedStrings.GetString(38302)}{result.Item1}{LocalizedStrings.GetString(38627)}";
                    Tracer.WriteWarning(message, "", ConstantProvider.GetInt32(1) != 0, ConstantProvider.GetInt32(0) != 0,
                        LocalizedStrings.GetString(38646), LocalizedStrings.GetString(38592), ConstantProvider.GetInt32(11));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Returns null when the linear scan finds no supported index. Otherwise it returns the first
    /// supported index and the end found by FindLastSupportedIndex.
    /// </summary>
    private (uint, uint)? ResolveRange() {
        uint? first = FindFirstSupportedIndex();
        if (!first.HasValue) {
            return null;
        }
        uint last = FindLastSupportedIndex(first.Value);
        return (first.Value, last);
    }

    /// <summary>
    /// Scans a fixed, small number of indices upward and returns the first supported one.
    /// </summary>
    private uint? FindFirstSupportedIndex() {
        for (uint index = (uint)ConstantProvider.GetInt32(0); index < (uint)ConstantProvider.GetInt32(5); index += (uint)ConstantProvider.GetInt32(1)) {
            if (IsSupported(index)) {
                return index;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps low on a supported index and high on an upper bound, narrowing the gap until the two
    /// are adjacent, then returns low. The result is the true last index only if support is
    /// contiguous up to it. Computing in ulong keeps low + 1 and the middle from wrapping at 32
    /// bits.
    /// </summary>
    private uint FindLastSupportedIndex(uint start) {
        ulong low = start;
        ulong high = (ulong)ConstantProvider.GetInt64(0);
        while ((ulong)((long)low + ConstantProvider.GetInt32(1)) < high) {
            ulong middle = low + (high - low) / (ulong)(long)ConstantProvider.GetInt32(3);
            if (IsSupported((uint)middle)) {
                low = middle;
            } else {
                high = middle;
            }
        }
        return (uint)low;
    }
}
