/*
 * Implements an integer-indexed array that stores only elements that differ from a chosen default
 * value. Those elements live in a sorted dictionary keyed by index, and a separate pair of
 * inclusive bounds sets the logical length. Reads within the bounds return the stored element or
 * the default. Writes of the default delete the entry, so the dictionary never holds a
 * default-equal value written through the indexer. ExpandOnWrite decides whether out-of-range
 * access throws or instead widens the bounds (on write) or yields the default (on read). Inserting
 * and shifting removals go through MoveItems, and the nested structs are lazy views over the live
 * dictionary and bounds.
 */
namespace Velbebex.Collections.Generic.SparseArrayTools;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// A sparse array of T that stores only the values that differ from its default value.
/// </summary>
/// <typeparam name="T">A .NET class or struct to hold in the sparse array</typeparam>
public class SparseArray<T> : IList<T>, ICloneable
{
	/// <summary>
	/// Holds only the non-default elements, keyed by index; ascending key order makes every sparse
	/// enumeration run from low to high index. SetBounds replaces this dictionary, so it is not
	/// readonly.
	/// </summary>
	SortedDictionary<int, T> _values;
	/// <summary>
	/// Compared with EqualityComparer&lt;T&gt;.Default on every write to decide whether to store or
	/// delete an entry.
	/// </summary>
	readonly T _defaultValue;
	/// <summary>
	/// Inclusive bounds: a new array of length n spans 0..n-1, and an empty array has UpperBound
	/// equal to LowerBound minus one.
	/// </summary>
	int _lowerBound;
	int _upperBound;
	/// <summary>
	/// When true, indexer writes outside the bounds widen them and reads outside return
	/// DefaultValue; when false, both throw IndexOutOfRangeException.
	/// </summary>
	bool _expandOnWrite;
	/// <summary>
	/// Only MakeReadOnly sets this to true, and nothing shown clears it on an existing instance.
	/// </summary>
	bool _isReadOnly;

	public SparseArray(T defaultValue = default(T),
		int length = 0)
	{
		_values = [];
		_defaultValue = defaultValue;

		_upperBound = length - 1;
	}
	
	/// <summary> 
	/// Gets the default, or "background", value of unassigned indexes. 
	/// </summary>
	public T DefaultValue
	{
		get { return _defaultValue; }
	}

	public int LowerBound
	{
		get { return _lowerBound; }
		private set { _lowerBound = value; }
	}

	public int UpperBound
	{
		get { return _upperBound; }
		private set { _upperBound = value; }
	}

	public bool ExpandOnWrite
	{
		get { return _expandOnWrite; }
		set
		{
			// Assigning the current value is a no-op even on a read-only array; only an actual
			// change is rejected.
			if(_expandOnWrite != value)
			{
				ThrowExceptionIfReadOnly();
				_expandOnWrite = value;
			}
		}
	}

	public int Length
	{
		get { return GetLength(LowerBound, UpperBound); }
		// Keeps LowerBound fixed and moves UpperBound: with LowerBound 5, setting Length to 3
		// gives bounds 5..7 and drops stored entries above 7.
		set { SetBounds(LowerBound, LowerBound + value - 1); }
	}
		
	/// <summary> 
	/// Gets a value indicating whether this collection is read-only. 
	/// </summary>
	public bool IsReadOnly
	{
		get { return _isReadOnly; }
		private set { _isReadOnly = value; }
	}

	/// <summary>
	/// Counts every slot in the bounds, default ones included, not the stored entries; SparseCount
	/// gives those.
	/// </summary>
	public int Count
	{
		get { return Length; }
		set { Length = value; }
	}

	public bool HasSparseValues
	{
		get { return SparseCount() > 0; }
	}

	public bool HasNoSparseValues
	{
		get { return SparseCount() == 0; }
	}

	public bool AllElementsHoldDefaultValue
	{
		get { return _values.Count == 0; }
	}
	
	public SparseValuesWithIndexesEnumerable SparseValuesWithIndexes
	{
		get { return new SparseValuesWithIndexesEnumerable(this); }
	}

	public SparseIndexesWithoutValuesEnumerable SparseIndexesWithoutValues
	{
		get { return new SparseIndexesWithoutValuesEnumerable(this); }
	}

	/// <summary>
	/// Returns an IEnumerable<T> that enumerates all values that are not equal to the SparseArray<T>.DefaultValue.
	/// </summary>
	public SparseValuesWithoutIndexesEnumerable SparseValuesWithoutIndexes
	{
		get { return new SparseValuesWithoutIndexesEnumerable(this); }
	}

	public NonSparseValuesEnumerable NonSparseValues
	{
		get { return new NonSparseValuesEnumerable(this); }
	}

	public NonSparseValuesWithIndexesEnumerable NonSparseValuesWithIndexes
	{
		get { return new NonSparseValuesWithIndexesEnumerable(this); }
	}

	public T this[int index]
	{
		get
		{
			if(ExpandOnWrite)
			{
				// No bounds check is needed on this path: an index outside the range has no entry
				// to return.
				if(IndexOutOfRange(index)) { return DefaultValue; }
			}
			else { ThrowExceptionIfOutOfBounds(index); }
		
			T valueAtIndex;
			return _values.TryGetValue(index, out valueAtIndex) ? valueAtIndex : DefaultValue;
		}
		set
		{
			ThrowExceptionIfReadOnly();
			// The bounds widen before the default check, so writing the default outside the range
			// still extends the array even though nothing is stored.
			if(ExpandOnWrite) { UpperBound = Math.Max(UpperBound, index); LowerBound = Math.Min(LowerBound, index); }
			else { ThrowExceptionIfOutOfBounds(index); }
			// Keeps the dictionary free of default-equal values, which SparseCount,
			// HasSparseValues and the sparse enumerations rely on.
			if(EqualityComparer<T>.Default.Equals(value, DefaultValue)) { _values.Remove(index); }
			else { _values[index] = value; }
		}
	}

	public void Clear()
	{
		ThrowExceptionIfReadOnly();
		// Resets to the empty layout 0..-1, discarding any nonzero LowerBound.
		LowerBound = 0;
		UpperBound = -1;
		_values.Clear();
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		CopyTo(array, arrayIndex, false);
	}

	public void CopyTo(T[] array, int arrayIndex, bool copyOnlySparseValues)
	{
		ArgumentNullException.ThrowIfNull(array);
		ArgumentOutOfRangeException.ThrowIfNegative(arrayIndex);
		if(copyOnlySparseValues)
		{
			// Only the stored entries are written, packed side by side in ascending index order,
			// with no gaps for default slots.
			if(arrayIndex + SparseCount() > array.Length) { throw new ArgumentException("Encountered in the destination array before copying was complete.", nameof(arrayIndex)); }
			foreach(T sparseValue in SparseValuesWithoutIndexes) { array[arrayIndex++] = sparseValue; }
		}
		else
		{
			if(arrayIndex + Count > array.Length) { throw new ArgumentException("Encountered in the destination array before copying was complete.", nameof(arrayIndex)); }
			// arrayIndex advances in step with i, so bounds 3..5 copied at arrayIndex 0 fill
			// array[0..2].
			for(int i = LowerBound; i <= UpperBound; ++arrayIndex, ++i) { array[arrayIndex] = this[i]; }
		}
	}

	/// <summary>
	/// A shallow clone may return a new object that references the same values.
	/// </summary>
	object ICloneable.Clone()
	{
		// The result keeps this array's read-only state, because the chained overloads pass
		// makeCloneWritable as false.
		return Clone(false);
	}

	/// <summary>
	/// A shallow clone may return a new object that references the same values.
	/// </summary>
	public SparseArray<T> Clone(bool makeCloneWritable = false) // shallow clone - methods below perform the copying
	{
		return Clone(makeCloneWritable, DefaultValue);
	}

	public T FirstSparseValueOrDefault(Func<T, bool> predicate)
	{
		// An empty match yields default(T) from FirstOrDefault, which may differ from
		// DefaultValue.
		return SparseValuesWhere(predicate).FirstOrDefault()!;
	}

	public T FirstSparseValueOrDefault()
	{
		return FirstSparseValueOrDefault(_ => true);
	}

	public T FirstSparseValue()
	{
		// Throws InvalidOperationException when no element is stored.
		return SparseValuesWithoutIndexes.First();
	}

	public T FirstSparseValue(Func<T, bool> predicate)
	{
		return SparseValuesWithoutIndexes.First(predicate);
	}

	public bool SparseAny(Func<T, bool> predicate)
	{
		return SparseValuesWithoutIndexes.Any(predicate);
	}

	public SparseArray<TResult> SparseSelect<TResult>(Func<T, TResult> selector, TResult defaultValue)
	{
		// ExpandOnWrite starts true so that each write grows the new array's bounds from its empty
		// 0..-1 start; results equal to defaultValue are dropped by the indexer.
		SparseArray<TResult> result = new(defaultValue) { ExpandOnWrite = true };
		foreach(ArrayIndexAndValue<T> indexAndValue in SparseValuesWithIndexes) { result[indexAndValue.Index] = selector(indexAndValue.Value); }
		result.ExpandOnWrite = ExpandOnWrite;
		// Restores the source's exact bounds, which also keeps trailing default slots the writes
		// never reached.
		result.SetBounds(LowerBound, UpperBound);
		return result;
	}

	public IEnumerable<TResult> SparseSelect<TResult>(Func<T, TResult> selector)
	{
		// Applies the selector only to stored entries; default slots produce nothing.
		return SparseValuesWithoutIndexes.Select(selector);
	}

	public int SparseCount(Func<T, bool> predicate)
	{
		return SparseValuesWithIndexes.Where(x => predicate(x.Value)).Count();
	}

	public IEnumerable<T> SparseValuesWhere(Func<T, bool> predicate)
	{
		return SparseValuesWithoutIndexes.Where(predicate!);
	}

	/// <summary>
	/// A shallow clone may return a new object that references the same non-Sparse values that are still references for the source object.
	/// </summary>
	public SparseArray<T> Clone(bool makeCloneWritable, T defaultValueForClone)
	{
		// The clone's default may differ from this one's. For example, with source default 0 and
		// clone default 5, an index with no entry reads 0 here but 5 in the clone.
		SparseArray<T> cloneArray = new(defaultValueForClone);
		foreach(ArrayIndexAndValue<T> indexAndValue in SparseValuesWithIndexes)
		{
			// Copy if non-default value, otherwise ignore as an optimization
			if(!EqualityComparer<T>.Default.Equals(indexAndValue.Value, defaultValueForClone)) { cloneArray._values[indexAndValue.Index] = indexAndValue.Value; }
		}
		cloneArray.LowerBound = LowerBound;
		// Set before IsReadOnly because the ExpandOnWrite setter throws on a read-only array when
		// its value changes.
		cloneArray.ExpandOnWrite = ExpandOnWrite;
		cloneArray.UpperBound = UpperBound;
		if(!makeCloneWritable) { cloneArray.IsReadOnly = IsReadOnly; }
		return cloneArray;
	}

	public SparseArray<T> MakeReadOnly()
	{
		// One-way: nothing shown sets IsReadOnly back to false on this instance.
		IsReadOnly = true;
		return this;
	}
	
	public override string ToString()
	{
		StringBuilder SB = new();
		// Lists every slot in the bounds, default ones included, as "index]value, ", so bounds
		// 0..1 holding 7 and default 0 give "0]7, 1]0, ".
		foreach(ArrayIndexAndValue<T> indexAndValue in NonSparseValuesWithIndexes) { SB.Append(FormattableString.Invariant($"{indexAndValue.Index}]{indexAndValue.Value?.ToString()}, ")); }
		return SB.ToString();
	}

	public SparseArray<T> SetBounds(int lowerBound, int upperBound)
	{
		// Unchanged bounds return before the read-only check, so this call succeeds on a read-only
		// array.
		if(lowerBound == LowerBound && upperBound == UpperBound) { return this; }
		ThrowExceptionIfReadOnly();
		// The subtraction is done in long so bounds such as int.MinValue..int.MaxValue are
		// rejected instead of wrapping.
		if((long)upperBound - (long)lowerBound >= int.MaxValue)
		{
			throw new ArgumentException($"The distance between {nameof(lowerBound)} and {nameof(upperBound)} must be less than {int.MaxValue}.");
		}
		// A length of zero is allowed: 3..2 passes, 3..1 is rejected.
		if(GetLength(lowerBound, upperBound) < 0)
		{
			throw new ArgumentException($"{nameof(upperBound)} ({upperBound}) must not be less than {nameof(lowerBound)} ({lowerBound}) minus one.");
		}
		// Entries outside the new bounds are dropped, so shrinking and then growing back leaves
		// those slots at the default.
		SortedDictionary<int, T> newValues = [];
		foreach(KeyValuePair<int, T> kvp in _values) 
		{ 
			if(kvp.Key >= lowerBound && kvp.Key <= upperBound) 
			{ 
				newValues[kvp.Key] = kvp.Value;
			}
		}
		_values = newValues;
		LowerBound = lowerBound;
		UpperBound = upperBound;
		return this;
	}

	public void ForEachSparseValue(Action<T> calledOnceForEachSparseValue)
	{
		foreach(T value in SparseValuesWithoutIndexes)
		{
			calledOnceForEachSparseValue(value);
		}
	}

	public void ForEachSparseValue(Action<int, T> calledOnceForEachSparseValue)
	{
		foreach(ArrayIndexAndValue<T> indexAndValue in SparseValuesWithIndexes)
		{
			calledOnceForEachSparseValue(indexAndValue.Index, indexAndValue.Value);
		}
	}

	/// <summary>
	/// The callback sees the flag by ref; setting it stops the loop after that call returns, and
	/// indexes arrive in ascending order.
	/// </summary>
	public void ForEachSparseValue(ForEachActionWithIndexAndOptionToBreak<T> calledOnceForEachSparseValue)
	{
		bool breakEarly = false;
		foreach(ArrayIndexAndValue<T> indexAndValue in SparseValuesWithIndexes)
		{
			calledOnceForEachSparseValue(indexAndValue.Index, indexAndValue.Value, ref breakEarly);
			if(breakEarly) { break; }
		}
	}

	public void ForEachSparseValue(ForEachActionWithOptionToBreak<T> calledOnceForEachSparseValue)
	{
		bool breakEarly = false;
		foreach(T value in SparseValuesWithoutIndexes)
		{
			calledOnceForEachSparseValue(value, ref breakEarly);
			if(breakEarly) { break; }
		}
	}

	[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
	public int SparseCount()
	{
		return _values.Count;
	}

	public IEnumerator<T> GetEnumerator()
	{
		// Yields one value per slot in the bounds, filling gaps with DefaultValue, so its count
		// equals Count.
		foreach(T value in NonSparseValues)
		{
			yield return value;
		}
	}

	#region Element Insertion/Removal
	public void Add(T value)
	{
		ThrowExceptionIfReadOnly();
		// A default value only extends the array by one slot, since default slots need no entry.
		if(EqualityComparer<T>.Default.Equals(value, DefaultValue)) { UpperBound += 1; return; } // SparseArray does nothing
		// UpperBound is incremented before the store; the catch restores it if the dictionary
		// write throws. Add appends past UpperBound regardless of ExpandOnWrite.
		try { _values[UpperBound += 1] = value; }
		catch { UpperBound -= 1; throw; } // go back to the original UpperBound
	}

	public SparseArray<T> AddRange(IEnumerable<T> collection)
	{
		ThrowExceptionIfReadOnly();
		foreach(T value in collection)
		{
			// Each item is appended in turn; if one throws, the items already added stay and only
			// the failing step's bound change is undone.
			if(EqualityComparer<T>.Default.Equals(value, DefaultValue)) { UpperBound += 1; continue; } // SparseArray does nothing
			int originalUpperBound = UpperBound;
			try { _values[UpperBound += 1] = value; }
			catch { UpperBound = originalUpperBound; throw; } // go back to the original UpperBound
		}
		return this;
	}
	
	public int IndexOf(T value)
	{
		EqualityComparer<T> comparer = default!;
		T defaultIfNoValue = default!;
		// An empty range skips both searches and falls through to the not-found result.
		if(Length > 0)
		{
			comparer = EqualityComparer<T>.Default;
			defaultIfNoValue = DefaultValue;
			// Searching for the default needs a slot scan, because default slots have no
			// dictionary entry; the first index without one is the match.
			if(comparer.Equals(value, defaultIfNoValue))
			{
				for(int i = LowerBound; i <= UpperBound; ++i)
				{
					T iValue = this[i];
					if(comparer.Equals(iValue, defaultIfNoValue)) { return i; }
				}
			}
			else
			{
				SparseValuesWithIndexesEnumerable enumerable = SparseValuesWithIndexes;
				// Stored entries are visited in ascending index order, so the lowest matching
				// index is returned.
				foreach(ArrayIndexAndValue<T> iValue in enumerable) { if(comparer.Equals(iValue.Value, value)) { return iValue.Index; } }
			}
		}

		// The not-found marker depends on the bounds: -1 for an array starting at 0, but 9 for one
		// starting at 10, so callers compare against LowerBound - 1.
		return LowerBound - 1; // returned if no match was found
	}

	/// <summary>
	/// Checks if an index is outside the SparseArray's bounds.
	/// </summary>
	/// <param name="index">The index to check.</param>
	[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
	public bool IndexOutOfRange(int index)
	{
		return index < LowerBound || index > UpperBound;
	}

	[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
	public bool IndexInRange(int index)
	{
		return index >= LowerBound && index <= UpperBound;
	}

	public SparseArray<T> Merge(params IEnumerable<SparseArray<T>> arraysToMerge)
	{
		// Starts from a writable copy, so the result can be written even when this array is
		// read-only.
		SparseArray<T> Result = Clone(true, DefaultValue);
		Result.ExpandOnWrite = true;
		// Arrays are applied in order, so a later array's entry overwrites an earlier one at the
		// same index; null arrays are skipped, and writes outside the bounds widen them.
		foreach(SparseArray<T> arrayToMerge in arraysToMerge)
		{
			if(arrayToMerge is not null)
			{
				foreach(ArrayIndexAndValue<T> indexAndValue in arrayToMerge.SparseValuesWithIndexes)
				{
					// Only stored entries of each merged array are copied; their default slots
					// never overwrite existing values here.
					Result[indexAndValue.Index] = indexAndValue.Value;
				}
			}
		}
		// The result returns to this array's ExpandOnWrite setting once all merges are applied.
		Result.ExpandOnWrite = ExpandOnWrite;
		return Result;
	}

	/// <summary> 
	/// Fills count slots, starting at startIndex, with value. 
	/// </summary>
	/// <param name="value">The value with which to fill slots.</param>
	/// <param name="startIndex">The first index to be filled.</param>
	/// <param name="count">The last index to be filled will be startIndex + count - 1.</param>
	/// <param name="expandOnWrite">Optional ExpandOnWrite value to temporarily use during fill. Default is true; null keeps the current value.</param>
	public SparseArray<T> Fill(T value, int startIndex, int count, bool? expandOnWrite = true)
	{
		ThrowExceptionIfReadOnly();
		bool temp = ExpandOnWrite;
		if(expandOnWrite != null)
		{
			ExpandOnWrite = expandOnWrite.Value;
		}

		// For example, Fill(v, 3, 2) writes indexes 3 and 4, and a count of zero or less writes
		// nothing. With expandOnWrite null and ExpandOnWrite false, an index out of range throws.
		for(int i = startIndex, end = startIndex + count - 1; i <= end; ++i) { this[i] = value; }
		ExpandOnWrite = temp;
		return this;
	}

	/// <summary>
	/// A high performance function to check if a value is present at index that bypasses range and default checks. 
	/// </summary>
	/// <param name="index"></param>
	/// <returns>True if there is a sparse value at the given index.</returns>
	public bool HasSparseValueAtIndex(int index)
	{
		// No bounds check: an index outside the range simply has no entry and returns false.
		return _values.ContainsKey(index);
	}

	public bool HasNoSparseValueAtIndex(int index)
	{
		return !HasSparseValueAtIndex(index);
	}
	#endregion

	#region Interface Implementations

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public bool Contains(T item)
	{
		// Relies on IndexOf returning LowerBound - 1 when nothing matches.
		return IndexOf(item) > LowerBound - 1;
	}
	
	public bool Remove(T item, bool shiftHigherIndexedItemsDown)
	{
		ThrowExceptionIfReadOnly();
		int index = IndexOf(item);
		if(index > LowerBound - 1)
		{
			if(shiftHigherIndexedItemsDown) { RemoveAt(index, true); }
			else { this[index] = DefaultValue; }
			return true;
		}
		return false;
	}

	public bool Remove(T item)
	{
		// The IList overload never shifts, so removing an item leaves Count unchanged.
		return Remove(item, false); // for interface implementations
	}

	public void Insert(int index, T item)
	{
		ThrowExceptionIfReadOnly();
		if(!ExpandOnWrite)
		{
			// Without ExpandOnWrite, inserting is allowed at any slot in the bounds or one past
			// the end, which appends.
			if(index < LowerBound || index > UpperBound + 1) { throw new ArgumentOutOfRangeException(nameof(index)); }
		}

		int originalUpperBound = UpperBound;
		// Shifts every stored entry at index or above up by one. For example, with bounds 0..4 and
		// entries {2:a, 4:b}, Insert(3, c) moves b to 5, widening UpperBound to 5, then stores c
		// at 3.
		MoveItems(index, index + 1, int.MaxValue, false, true); // move every element by one
		bool tempExpandOnWrite = ExpandOnWrite;
		try
		{
			// Temporarily allows the write even when index is UpperBound + 1.
			ExpandOnWrite = true;
			this[index] = item;
		}
		finally { ExpandOnWrite = tempExpandOnWrite; }
		// Guarantees the array grows by exactly one slot even when nothing was shifted or the item
		// equals the default.
		UpperBound = Math.Max(UpperBound, originalUpperBound + 1);
	}

	public void RemoveAt(int index)
	{
		RemoveAt(index, false);
	}

	/// <summary>
	/// When shiftingItemsDown is true a new item will not be replaced at the index, and instead all the items that came after the removed item get moved down one.
	/// </summary>
	public void RemoveAt(int index, bool shiftHigherIndexedItemsDown)
	{
		ThrowExceptionIfReadOnly();
		// Without ExpandOnWrite an index outside the bounds throws here, before any shift.
		this[index] = DefaultValue;

		if(shiftHigherIndexedItemsDown) 
		{
			int sourceIndex = index + 1;
			// Moves every stored entry above index down by one. For example, with bounds 0..4 and
			// entries {1:a, 3:b}, RemoveAt(1, true) clears 1, moves b to 2 and leaves bounds 0..3.
			MoveItems(sourceIndex, index, int.MaxValue, false, true);
			if(Count > 0) { UpperBound -= 1; } // remove the top item
		}
	}

	public bool MoveItems(int sourceIndex, int destinationIndex, int indexCount, bool destinationRangeMustBeEmpty = true, bool allowItemReplacement = false)
	{
		if(sourceIndex == destinationIndex) { return true; }
		ThrowExceptionIfReadOnly();
		// Returns true both here and when no stored entry lies in the source range: success means
		// nothing was refused.
		if(indexCount <= 0) { return true; } // nothing to do

		bool tempExpandOnWrite = ExpandOnWrite;
		try
		{
			// Forced on so destinations beyond the bounds widen them; the finally block restores
			// the caller's setting.
			ExpandOnWrite = true;

			// Computed in long and clamped so indexCount of int.MaxValue, as Insert and RemoveAt
			// pass, means "through the top".
			int upperSourceBound = (int)Math.Min(int.MaxValue, (long)sourceIndex + indexCount - 1);

			int forwardOffset = destinationIndex - sourceIndex; // negative means source index is greater than destination index

			// Snapshot into an array because the writes below modify the dictionary that would
			// otherwise be under enumeration.
			var enumerator = SparseValuesWithIndexes.Where(x => x.Index >= sourceIndex && x.Index <= upperSourceBound).ToArray();

			if(enumerator.Length == 0) { return true; }
			// The snapshot is in ascending order, so checking the last entry covers the largest
			// destination index.
			if((long)enumerator[^1].Index + forwardOffset > int.MaxValue) { throw new InvalidOperationException(); }
			
			// Checks only destination slots that lie outside the source range, since source slots
			// are vacated. For example, source 2 and count 3 with destination 4 checks 5..6;
			// source 5 and count 3 with destination 3 checks 3..4.
			if(destinationRangeMustBeEmpty)
			{
				int lowerBoundToCheck, upperBoundToCheck;
				if(forwardOffset > 0)
				{
					lowerBoundToCheck = Math.Max(sourceIndex + indexCount, destinationIndex);
					upperBoundToCheck = sourceIndex + indexCount - 1 + forwardOffset;
				}
				else
				{
					lowerBoundToCheck = sourceIndex + forwardOffset;
					upperBoundToCheck = Math.Min(sourceIndex - 1, sourceIndex + indexCount - 1 + forwardOffset);
				}
				if(HasSparseValueBetweenIndexes(lowerBoundToCheck, upperBoundToCheck)) { return false; }
			}

			// Without replacement, a move onto an occupied slot outside the source range refuses
			// the whole call before anything changes.
			if(!destinationRangeMustBeEmpty && !allowItemReplacement && enumerator.Any(x => HasSparseValueAtIndex(x.Index + forwardOffset) && (x.Index + forwardOffset < sourceIndex || x.Index + forwardOffset > upperSourceBound))) { return false; }

			// Clear the source slots
			foreach(ArrayIndexAndValue<T> indexAndValue in enumerator) { this[indexAndValue.Index] = DefaultValue; }

			// The destination was verified empty, so overwriting cannot lose data.
			if(destinationRangeMustBeEmpty) { allowItemReplacement = true; }

			// Now change indexes by adding the forward offset value
			foreach(var indexAndValue in enumerator)
			{
				int destIndex = indexAndValue.Index + forwardOffset;
				if(!allowItemReplacement)
				{
					if(HasNoSparseValueAtIndex(destIndex)) 
					{
						this[destIndex] = indexAndValue.Value;
					}
				}
				else
				{
					this[destIndex] = indexAndValue.Value;
				}
			}
		}
		finally { ExpandOnWrite = tempExpandOnWrite; }
		return true;
	}

	/// <summary>
	/// Accepts the two indexes in either order and checks inclusively, scanning stored keys one by
	/// one.
	/// </summary>
	public bool HasSparseValueBetweenIndexes(int index1, int index2)
	{
		int lowerBound = index1, upperBound = index2;
		if(lowerBound > upperBound) { (lowerBound, upperBound) = (upperBound, lowerBound); }

		return SparseIndexesWithoutValues.Any(x => x >= lowerBound && x <= upperBound);
	}
	#endregion

	#region Helper Methods

	[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
	static int GetLength(int lowerBound, int upperBound) { return upperBound - lowerBound + 1; }

	void ThrowExceptionIfOutOfBounds(int index)
	{
		if(IndexOutOfRange(index)) 
		{ 
			string message = $"LowerBound:{LowerBound}, UpperBound:{UpperBound}"; 
			throw new IndexOutOfRangeException(message); 
		}
	}

	void ThrowExceptionIfReadOnly()
	{
		if(!IsReadOnly) { return; }
		throw new InvalidOperationException("Can not add or remove objects from a read-only list.");
	}

	#endregion

	#region Enumerators
	
	/// <summary>
	/// Like the other views below, this holds only the parent reference, so every enumeration reads
	/// the parent's current bounds and entries lazily.
	/// </summary>
	public readonly struct NonSparseValuesEnumerable : IEnumerable<T>, IEnumerable
	{
		readonly SparseArray<T> _parent;

		internal NonSparseValuesEnumerable(SparseArray<T> parent)
		{
			_parent = parent;
		}

		public IEnumerator<T> GetEnumerator()
		{
			T value;
			for(int i = _parent.LowerBound; i <= _parent.UpperBound; ++i)
			{
				// Reads the dictionary directly, skipping the indexer's bounds and ExpandOnWrite
				// checks, which cannot fail for indexes inside the loop.
				if(_parent._values.TryGetValue(i, out value)) { yield return value; }
				else { yield return _parent.DefaultValue; } // same as getting this[i]
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public readonly struct NonSparseValuesWithIndexesEnumerable : IEnumerable<ArrayIndexAndValue<T>>, IEnumerable
	{
		readonly SparseArray<T> _parent;

		internal NonSparseValuesWithIndexesEnumerable(SparseArray<T> parent)
		{
			_parent = parent;
		}

		public IEnumerator<ArrayIndexAndValue<T>> GetEnumerator()
		{
			for(int i = _parent.LowerBound; i <= _parent.UpperBound; ++i) 
			{ 
				// Goes through the indexer; i always stays within the bounds, so no exception is
				// raised.
				yield return new ArrayIndexAndValue<T>(i, _parent[i]); 
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

	}

	public readonly struct SparseIndexesWithoutValuesEnumerable : IEnumerable<int>, IEnumerable
	{
		readonly SparseArray<T> _parent;

		internal SparseIndexesWithoutValuesEnumerable(SparseArray<T> parent)
		{
			_parent = parent;
		}

		public IEnumerator<int> GetEnumerator()
		{
			// Yields only indexes that have stored entries, in ascending order.
			foreach(KeyValuePair<int, T> kvp in _parent._values) { yield return kvp.Key; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public readonly struct SparseValuesWithIndexesEnumerable : IEnumerable<ArrayIndexAndValue<T>>, IEnumerable
	{
		readonly SparseArray<T> _parent;

		internal SparseValuesWithIndexesEnumerable(SparseArray<T> parent)
		{
			_parent = parent;
		}

		public IEnumerator<ArrayIndexAndValue<T>> GetEnumerator()
		{
			// Pairs each stored entry with its index, in ascending index order.
			foreach(KeyValuePair<int, T> kvp in _parent._values) { yield return new ArrayIndexAndValue<T>(kvp.Key, kvp.Value); }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Returns an IEnumerable<T> that enumerates all values of type T stored in the SparseArray<T> that are not equal to its default value.
	/// </summary>
	public readonly struct SparseValuesWithoutIndexesEnumerable : IEnumerable<T>, IEnumerable
	{
		readonly SparseArray<T> _parent;

		internal SparseValuesWithoutIndexesEnumerable(SparseArray<T> parent)
		{
			_parent = parent;
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Yields stored values without their indexes, in ascending index order.
			foreach(KeyValuePair<int, T> kvp in _parent._values) { yield return kvp.Value; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	#endregion
}
