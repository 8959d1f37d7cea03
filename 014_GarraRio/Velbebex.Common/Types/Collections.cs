/*
 * Holds the collection, option and table types that view-models and views share, with changes
 * passed as .NET events or Rx observables. EventSourceCollection batches edits behind one Reset
 * notification, and ValueOption keeps a current value that each new subscriber receives at once. A
 * table moves through these types: a view-model hands ITableColumn and ITableRow items to an
 * ITableBackend, while the user's sort and double-click requests come back through a
 * TableRequestsSender. TableBackendStore keeps one backend per control id, creating it on first
 * request and disposing it on removal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    ///     A collection that tells its changes (to bindings and to <see cref="WhenCollectionChanged" />), with
    ///     ranges added and removed at once and a snapshot of its items in <see cref="Current" />.
    /// </summary>
    public class EventSourceCollection<T> : ObservableCollection<T>, ISynchronizedCollection<T>
    {
        /// <summary>
        /// While true, both change notifications are swallowed, so the batch methods can edit item
        /// by item and announce the result once.
        /// </summary>
        private bool suppress;

        public EventSourceCollection()
        {
        }

        public EventSourceCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>The items as they are now.</summary>
        public IReadOnlyList<T> Current => this.ToList();

        /// <summary>
        /// Each subscription attaches its own CollectionChanged handler and detaches it when
        /// disposed; notifications swallowed during a batch never reach it, only the closing Reset
        /// does.
        /// </summary>
        public IObservable<NotifyCollectionChangedEventArgs> WhenCollectionChanged =>
            Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(h => CollectionChanged += h, h => CollectionChanged -= h)
                .Select(e => e.EventArgs);

        /// <summary>
        /// An empty items sequence still raises a Reset.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            suppress = true;
            try
            {
                foreach (var item in items)
                    Add(item);
            }
            finally
            {
                // Cleared in finally so a throwing enumeration does not leave the collection
                // silent; the exception then propagates without a Reset being raised.
                suppress = false;
            }

            // Only a CollectionChanged Reset is raised here; the property-change notifications of
            // the batch, such as those for Count, were dropped.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RemoveRange(int index, int count)
        {
            suppress = true;
            try
            {
                // Removes at the same index because later items shift down, and stops at the end,
                // so with five items, index 3 and count 10 removes two.
                for (var i = 0; i < count && index < Count; i++)
                    RemoveAt(index);
            }
            finally
            {
                suppress = false;
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>Replaces all the items.</summary>
        public void Reset(IEnumerable<T> items)
        {
            suppress = true;
            try
            {
                // Clear runs inside the batch as well, so bindings see one Reset rather than a
                // clear followed by separate additions.
                Clear();
                foreach (var item in items)
                    Add(item);
            }
            finally
            {
                suppress = false;
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suppress)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!suppress)
                base.OnPropertyChanged(e);
        }
    }

    /// <summary>A collection of view-models that the views bind to and watch.</summary>
    public interface ISynchronizedCollection<T> : IList<T>, IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// These new members settle the clash between the Count and indexer of IList&lt;T&gt; and
        /// those of IReadOnlyList&lt;T&gt;, so code holding this interface can use them without a
        /// cast.
        /// </summary>
        new int Count { get; }

        new T this[int index] { get; set; }

        IReadOnlyList<T> Current { get; }
    }
}

namespace Velbebex.Interfaces.Reactive.Options
{
    /// <summary>A value that tells its changes, and whether it can be changed now.</summary>
    public interface IValueOption<T> : IDisposable
    {
        T CurrentValue { get; set; }

        bool IsEnabled { get; set; }

        /// <summary>The current value, then each new one.</summary>
        IObservable<T> WhenValueChanged { get; }
    }
}

namespace Velbebex.Helpers.Reactive.Options
{
    using Velbebex.Interfaces.Reactive.Options;

    public sealed class ValueOption<T> : IValueOption<T>
    {
        /// <summary>
        /// The BehaviorSubject holds the current value and replays it to each new subscriber before
        /// any later change.
        /// </summary>
        private readonly BehaviorSubject<T> value;

        public ValueOption(T initialValue, bool isEnabled = true)
        {
            value = new BehaviorSubject<T>(initialValue);
            IsEnabled = isEnabled;
        }

        public T CurrentValue
        {
            get => value.Value;
            set
            {
                // Here this.value is the subject and value the new value; setting one equal under
                // the default comparer, such as 3 when it is 3, emits nothing.
                if (!EqualityComparer<T>.Default.Equals(this.value.Value, value))
                    this.value.OnNext(value);
            }
        }

        /// <summary>
        /// A plain flag: changing it raises no notification.
        /// </summary>
        public bool IsEnabled { get; set; }

        public IObservable<T> WhenValueChanged => value.AsObservable();

        public void Dispose()
        {
            // Completion is sent before disposal so subscribers learn that the stream has ended.
            value.OnCompleted();
            value.Dispose();
        }
    }
}

namespace Velbebex.Helpers.Extensions.Enumerable
{
    /// <summary>Comparisons and searches of arrays and sequences.</summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Returns -1 when the value is absent.
        /// </summary>
        public static int IndexOf<T>(T[] array, T value) => Array.IndexOf(array, value);

        /// <summary>Whether <paramref name="other" /> holds other items, or the same in another order.</summary>
        public static bool HasChangedFrom<T>(this IEnumerable<T> items, IEnumerable<T> other)
        {
            // Null counts as empty, so null against an empty sequence is unchanged; items compare
            // in order by default equality, so [1, 2] against [2, 1] has changed.
            return !(items ?? System.Linq.Enumerable.Empty<T>()).SequenceEqual(other ?? System.Linq.Enumerable.Empty<T>());
        }
    }
}

namespace Velbebex.Common.Types.DataPresentation
{
    public enum TextAlignment
    {
        Left,
        Centre,
        Right
    }

    public enum SortDirection
    {
        /// <summary>
        /// None means the column is not sorted.
        /// </summary>
        None,
        Ascending,
        Descending
    }

    /// <summary>Whether a table column is shown, and when that changes.</summary>
    public interface IColumnEnabledDescriptor
    {
        bool IsEnabled { get; }

        event Action<bool> EnabledChanged;
    }

    public sealed class ColumnEnabledDescriptor : IColumnEnabledDescriptor
    {
        private bool isEnabled;

        public ColumnEnabledDescriptor(bool isEnabled = true)
        {
            this.isEnabled = isEnabled;
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                // Setting the same value raises nothing.
                if (isEnabled == value)
                    return;
                isEnabled = value;
                // Raised after the field is set, so a handler reading IsEnabled sees the new
                // value.
                EnabledChanged?.Invoke(value);
            }
        }

        public event Action<bool> EnabledChanged;
    }
}

namespace Velbebex.Interfaces.Table
{
    using Velbebex.Common.Types.DataPresentation;
    using Velbebex.Interfaces.Reactive.Options;
    using Velbebex.Helpers.Reactive.Options;

    /// <summary>One row of a table: the text of each cell.</summary>
    public interface ITableRow
    {
        IReadOnlyList<string> Cells { get; }
    }

    public sealed class TableRow : ITableRow
    {
        public TableRow(IEnumerable<string> cells)
        {
            // The cells are copied, so later changes to the source sequence do not reach the row.
            Cells = cells.ToArray();
        }

        public IReadOnlyList<string> Cells { get; }
    }

    public interface ITableColumn
    {
        string DisplayName { get; }

        IColumnEnabledDescriptor EnabledDescriptor { get; }

        bool CanUserSort { get; }

        TextAlignment Alignment { get; }
    }

    public sealed class TableColumn : ITableColumn
    {
        public TableColumn(string displayName, TextAlignment alignment = TextAlignment.Left, bool canUserSort = true)
        {
            DisplayName = displayName;
            Alignment = alignment;
            CanUserSort = canUserSort;
        }

        public string DisplayName { get; }

        /// <summary>
        /// Each column gets its own descriptor, enabled at first.
        /// </summary>
        public IColumnEnabledDescriptor EnabledDescriptor { get; } = new ColumnEnabledDescriptor();

        public bool CanUserSort { get; }

        public TextAlignment Alignment { get; }
    }

    /// <summary>A column as the grid binds to it.</summary>
    public interface ITableBackendColumn : IDisposable
    {
        bool IsEnabled { get; }

        bool CanSort { get; }
    }

    /// <summary>What the user asks of a table: sorting, and rows double-clicked.</summary>
    public interface ITableRequestsSender : IDisposable
    {
        IObservable<(SortDirection Direction, int ColumnIndex)> WhenSortingChanged { get; }

        IObservable<ITableRow> WhenRowDoubleClicked { get; }

        void NotifySortingChanged(SortDirection direction, int columnIndex);

        void NotifyRowDoubleClicked(ITableRow row);
    }

    public sealed class TableRequestsSender : ITableRequestsSender
    {
        /// <summary>
        /// Plain subjects: a subscriber receives only the requests sent after it subscribed.
        /// </summary>
        private readonly Subject<(SortDirection, int)> sorting = new Subject<(SortDirection, int)>();
        private readonly Subject<ITableRow> doubleClicks = new Subject<ITableRow>();

        public IObservable<(SortDirection Direction, int ColumnIndex)> WhenSortingChanged => sorting.AsObservable();

        public IObservable<ITableRow> WhenRowDoubleClicked => doubleClicks.AsObservable();

        public void NotifySortingChanged(SortDirection direction, int columnIndex) => sorting.OnNext((direction, columnIndex));

        public void NotifyRowDoubleClicked(ITableRow row) => doubleClicks.OnNext(row);

        public void Dispose()
        {
            // Completes both streams, so requests sent after this are not delivered.
            sorting.OnCompleted();
            doubleClicks.OnCompleted();
        }
    }

    /// <summary>The view side of a table that a view-model fills.</summary>
    public interface ITableBackend : IDisposable
    {
        Guid Id { get; }

        ITableRequestsSender RequestsSender { get; }

        IValueOption<bool> CanNavigateSearchResults { get; }

        void UpdateColumns(IEnumerable<ITableColumn> columns);

        void UpdateRows(ITableRow[] rows, int[] searchResultsIndexes);

        void ApplySort(SortDirection direction, int columnIndex);

        void NavigateSearchResult(bool previous);

        void SelectAndScrollToItem(ITableRow row);
    }

    /// <summary>The table backends of the application, one per table control.</summary>
    public interface ITableBackendStore
    {
        ITableBackend GetOrCreateTableBackend(Guid controlId);

        void RemoveTableBackend(Guid controlId);
    }

    public abstract class TableBackendStore<TBackend> : ITableBackendStore where TBackend : ITableBackend
    {
        private readonly Dictionary<Guid, TBackend> backends = new Dictionary<Guid, TBackend>();

        protected abstract TBackend CreateTableBackend(Guid controlId);

        public ITableBackend GetOrCreateTableBackend(Guid controlId)
        {
            // The lock covers both the lookup and the creation, so two threads asking for the same
            // new id get the same backend; CreateTableBackend therefore runs while the lock is
            // held.
            lock (backends)
            {
                if (!backends.TryGetValue(controlId, out var backend))
                    backends[controlId] = backend = CreateTableBackend(controlId);
                return backend;
            }
        }

        public void RemoveTableBackend(Guid controlId)
        {
            TBackend backend;
            // An unknown id returns without disposing anything.
            lock (backends)
                if (!backends.Remove(controlId, out backend))
                    return;
            // Disposal runs after the lock is released, so a slow Dispose does not hold up other
            // lookups.
            backend.Dispose();
        }
    }
}
