/*
 * Stores a sequence as run-length pairs. RepeatingValuesEnumerable folds each added value into the
 * last run when it equals that run's value, otherwise it starts a new run of one, and Count tracks
 * the number of logical values. ReplaceLastValue swaps the most recent logical value in place.
 * Enumeration hands the run list to RepeatingValuesEnumerator, which expands each run back into
 * its repeated values in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using AtfxTools.RelationsAndAttributes;

namespace AtfxTools.RepeatingValues
{
    public readonly struct RepeatingValue<T>
    {
        private readonly T value;
        private readonly int repetitionCount;

        public RepeatingValue(T value, int repetitionCount)
        {
            this.value = value;
            this.repetitionCount = repetitionCount;
        }

        public T Value { get { return value; } }
        public int RepetitionCount { get { return repetitionCount; } }
    }

    public class RepeatingValuesEnumerable<T> : IEnumerable<T>
    {
        private readonly List<RepeatingValue<T>> repeatingValues = new List<RepeatingValue<T>>();

        /// <summary>
        /// Number of logical values added, not the number of runs; ReplaceLastValue leaves it
        /// unchanged.
        /// </summary>
        public int Count { get; private set; }

        public IEnumerator<T> GetEnumerator()
        {
            return new RepeatingValuesEnumerator<T>(repeatingValues);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Example: adding 5, 5, 7 gives runs (5 x2) and (7 x1) with Count 3.
        /// </summary>
        public void Add(T newValue)
        {
            var listCount = repeatingValues.Count;
            if (listCount == 0)
            {
                AddNewRepeatingValue(newValue);
            }
            else
            {
                var lastIndex = listCount - 1;
                var lastValue = repeatingValues[lastIndex];
                if (AreValuesEqual(lastValue.Value, newValue))
                {
                    // RepeatingValue is an immutable struct, so the run is rebuilt with its count
                    // plus one and written back into the list.
                    repeatingValues[lastIndex] = new RepeatingValue<T>(newValue, lastValue.RepetitionCount + 1);
                }
                else
                {
                    AddNewRepeatingValue(newValue);
                }
            }

            Count++;
        }

        /// <summary>
        /// Example: with runs (5 x2) and (7 x1), replacing with 9 removes the (7 x1) run and
        /// appends (9 x1), while replacing with 7 returns early. The new run is not merged with the
        /// one before it, so equal neighbouring runs can result, but the enumerated values are the
        /// same either way.
        /// </summary>
        public void ReplaceLastValue(T replacementValue)
        {
            var repeatingValuesCount = repeatingValues.Count;
            if (repeatingValuesCount == 0)
            {
                throw new InvalidOperationException("Cannot replace a value when no value has been registered.");
            }

            var lastIndex = repeatingValuesCount - 1;
            var lastValue = repeatingValues[lastIndex];
            if (AreValuesEqual(lastValue.Value, replacementValue))
            {
                return;
            }

            var repetitionCount = lastValue.RepetitionCount - 1;
            if (repetitionCount >= 1)
            {
                repeatingValues[lastIndex] = new RepeatingValue<T>(lastValue.Value, repetitionCount);
            }
            else
            {
                repeatingValues.RemoveAt(lastIndex);
            }

            AddNewRepeatingValue(replacementValue);
        }

        /// <summary>
        /// Null-aware equality: two nulls are equal, a single null is not, and otherwise Equals
        /// decides.
        /// </summary>
        private static bool AreValuesEqual(T value, T otherValue)
        {
            if (value == null)
            {
                return otherValue == null;
            }

            if (otherValue == null)
            {
                return false;
            }

            return value.Equals(otherValue);
        }

        private void AddNewRepeatingValue(T value)
        {
            var newRepeatingValue = new RepeatingValue<T>(value, 1);
            repeatingValues.Add(newRepeatingValue);
        }
    }

    public sealed class RepeatingValuesEnumerator<T> : IEnumerator<T>
    {
        private readonly List<RepeatingValue<T>> repeatingValues;
        private int currentIndex;
        private int currentRemainingCount;
        private T current;

        /// <summary>
        /// Works on the owner's run list directly, not on a snapshot of it.
        /// </summary>
        public RepeatingValuesEnumerator(List<RepeatingValue<T>> repeatingValues)
        {
            this.repeatingValues = repeatingValues;
            Reset();
        }

        public T Current { get { return current; } private set { current = value; } }
        object IEnumerator.Current { get { return Current; } }

        public void Dispose() { }

        public void Reset()
        {
            currentIndex = -1;
            currentRemainingCount = 0;
            Current = default(T);
        }

        /// <summary>
        /// Advances to the next run whenever the current one is used up, returning false after the
        /// last run. Current is read from the active run on each successful step.
        /// </summary>
        public bool MoveNext()
        {
            while (currentRemainingCount <= 0)
            {
                currentIndex++;
                if (currentIndex >= repeatingValues.Count)
                {
                    return false;
                }

                var repeatingValue = repeatingValues[currentIndex];
                currentRemainingCount = repeatingValue.RepetitionCount;
            }

            currentRemainingCount--;
            Current = repeatingValues[currentIndex].Value;
            return true;
        }
    }
}
