/*
 * Feeds table rows and columns into a WPF DataGrid, caching whatever arrives before a grid is
 * attached and replaying it once BindTreeView supplies one. The grid's items are RowPointer
 * objects that hold only a row index; each column's cells come from a MultiBinding that gives that
 * index and a background binding to the lookup converter, which is handed the current row array.
 * Calls that touch the grid are marshalled to the UI thread through one synchronizer shared by all
 * instances. Search results are row indexes that navigation steps through, wrapping at both ends.
 * Grid events dispose column adapters, forward double-clicks and keep the single-result navigation
 * flag current.
 */
namespace Converters;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Helpers.Extensions.Enumerable;
using Velbebex.Helpers.Reactive.Options;
using Velbebex.Interfaces.Reactive.Options;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using GarraRio.Wpf.Controls.Table;
using TextAlignment = Velbebex.Common.Types.DataPresentation.TextAlignment;

internal sealed class DataGridTableBackend : ITableBackend, IDisposable
{
    #region Fields

    /// <summary>
    /// Resolved once for the type and shared by every instance, so all grid work from any backend
    /// goes through the same UI-thread dispatcher.
    /// </summary>
    private static readonly ISynchronizer s_uiContext = VelbebexIoC.Default.Resolve<ISynchronizer>(StringTable.GetString(57834));
    private static readonly BooleanToVisibilityConverter s_visibilityConverter = new();

    /// <summary>
    /// Guards RebuildColumns and Dispose so that disposal cannot interleave with a column rebuild.
    /// </summary>
    private readonly object _lockObject = new();

    private Binding? _backgroundBinding;
    private ILookupConverter? _headerColorLookupConverter;
    private Action<TextAlignment[]>? _onAlignmentChange;

    private GridColumnBinder? _columnBinder;
    private DataGrid? _dataGrid;

    /// <summary>
    /// Pointers carry only an index into _tableRows; UpdateRows keeps their count equal to the row
    /// array length.
    /// </summary>
    private readonly EventSourceCollection<RowPointer> _rowsPointers = new();

    /// <summary>
    /// Links each grid column to the adapter created for it, so the adapter can be disposed when
    /// the grid drops that column.
    /// </summary>
    private readonly Dictionary<DataGridColumn, ITableBackendColumn> _columnsDictionary = new();

    private ITableColumn[] _tableColumns = new ITableColumn[0];
    private ITableRow[] _tableRows = new ITableRow[0];

    /// <summary>
    /// Row indexes of search hits, while _searchResultsIndex is a position within this array; null
    /// means no hit has been selected since the last update.
    /// </summary>
    private int[] _searchResultIndexes = new int[0];
    private int? _searchResultsIndex = null;

    /// <summary>
    /// True when there are two or more hits, or when the only hit is not the selected row.
    /// </summary>
    private readonly IValueOption<bool> _canNavigateSearchResults = new ValueOption<bool>(false, true);
    #endregion

    #region Constructor

    public DataGridTableBackend(Guid id)
    {
        this.Id = id;
    }

    #endregion

    #region Functions 

    public event EventHandler? TreeViewSet;

    /// <summary>
    /// Handlers are removed from the previous grid before the fields are replaced, so the old grid
    /// stops calling in. If the binder has no grid, the other binder parts are still stored but
    /// nothing is subscribed.
    /// </summary>
    public void BindTreeView(GridColumnBinder binder)
    {
        UnsubscribeToEvents();

        _columnBinder = binder;
        _backgroundBinding = binder.ValueBinding;
        _headerColorLookupConverter = binder.LookupConverter;
        _onAlignmentChange = binder.AlignmentCallback;
        _dataGrid = binder.Grid;

        if (_dataGrid == null)
        {
            return;
        }

        SubscribeToEvents();
        _dataGrid.ItemsSource = _rowsPointers;

        // Cached columns, rows and hits are replayed only into a grid without columns; a grid that
        // already has columns keeps what it shows.
        if (_dataGrid.Columns.Count == 0)
        {
            RebuildColumns(_tableColumns);
            UpdateRows(_tableRows);
            UpdateCanNavigateSearchResults(_searchResultIndexes);
        }
    }

    public void ApplySort(SortDirection direction, int columnIndex)
        => this.RequestsSender.NotifySortingChanged(direction, columnIndex);

    public IValueOption<bool> CanNavigateSearchResults => _canNavigateSearchResults;

    public Guid Id { get; }

    public ITableRequestsSender RequestsSender { get; } = new TableRequestsSender();

    /// <summary>
    /// Blocks the caller until the UI thread has moved the selection.
    /// </summary>
    public void NavigateSearchResult(bool previous)
    {
        if (_dataGrid == null)
        {
            return;
        }

        s_uiContext.ExecuteOnMainThreadBlocking(() => this.SetSearchResultsIndex(previous));
    }

    public void SelectAndScrollToItem(ITableRow row)
    {
        if (_dataGrid == null)
        {
            return;
        }

        s_uiContext.ExecuteOnMainThreadBlocking(() =>
        {
            // A row that is not in the current array is silently ignored.
            var rowIndex = Array.IndexOf(_tableRows, row);

            if (rowIndex >= 0)
            {
                // Select the row directly
                this.SelectAndScrollToResult(rowIndex);
            }
        });
    }

    public async Task SelectAndScrollToItemAsync(ITableRow row)
    {
        if (_dataGrid == null)
        {
            return;
        }

        await s_uiContext.ExecuteOnMainThreadAsync(() =>
        {
            var rowIndex = Array.IndexOf(_tableRows, row);

            if (rowIndex >= 0)
            {
                // Select the row directly
                this.SelectAndScrollToResult(rowIndex);
            }
        });
    }

    /// <summary>
    /// Example with hits [3, 8, 12]: the first call sets position 0 and selects row 3; the next
    /// forward call sees row 3 selected, moves to position 1 and selects row 8; from position 2
    /// forward wraps to 0, and backward from 0 wraps to 2.
    /// </summary>
    private void SetSearchResultsIndex(bool previous = false)
    {
        if (_searchResultIndexes.Length == 0)
        {
            return;
        }

        if (!_searchResultsIndex.HasValue)
        {
            _searchResultsIndex = 0;
        }
        else
        {
            // Example with hits [3, 8, 12] and row 10 selected by the user: forward finds 12 (or
            // falls back to the first hit when none is at or after the selection), backward finds
            // 8.
            if (_searchResultsIndex.Value >= 0
                && _searchResultsIndex.Value < _searchResultIndexes.Length
                && _dataGrid!.SelectedIndex != _searchResultIndexes[_searchResultsIndex.Value])
            {
                // The selection has moved away from the current result, so continue from the selected row.
                var resultRow = previous
                    ? _searchResultIndexes.LastOrDefault(index => index <= _dataGrid.SelectedIndex)
                    : _searchResultIndexes.FirstOrDefault(index => index >= _dataGrid.SelectedIndex, _searchResultIndexes[0]);
                _searchResultsIndex = ArrayExtensions.IndexOf(_searchResultIndexes, resultRow);
            }

            // Stepping happens only when the selected row already is the current hit, so the first
            // move after the user changes the selection lands on the nearest hit instead of
            // skipping it.
            if (_searchResultsIndex.Value >= 0
                && _searchResultsIndex.Value < _searchResultIndexes.Length
                && _dataGrid!.SelectedIndex == _searchResultIndexes[_searchResultsIndex.Value])
            {
                _searchResultsIndex += previous ? -1 : 1;
            }

            if (_searchResultsIndex >= _searchResultIndexes.Length)
            {
                _searchResultsIndex = 0;
            }
            else if (_searchResultsIndex < 0)
            {
                _searchResultsIndex = _searchResultIndexes.Length - 1;
            }
        }

        var rowIndex = _searchResultIndexes[_searchResultsIndex.Value];
        this.SelectAndScrollToResult(rowIndex);
    }

    /// <summary>
    /// Items are the row pointers in row order, so a row index maps directly to its item.
    /// </summary>
    private void SelectAndScrollToResult(int rowIndex)
    {
        var row = _dataGrid!.Items[rowIndex];
        _dataGrid.SelectedItem = row;
        _dataGrid.ScrollIntoView(row);
    }

    /// <summary>
    /// Without a grid the arrays are only stored for BindTreeView to replay; null becomes an empty
    /// array in both paths.
    /// </summary>
    public void UpdateRows(ITableRow[] rows, int[]? searchResultsIndexes)
    {
        if (_dataGrid == null)
        {
            _tableRows = rows ?? [];
            _searchResultIndexes = searchResultsIndexes ?? [];
            return;
        }

        s_uiContext.ExecuteOnMainThreadBlocking(() =>
        {
            this.UpdateRows(rows ?? []);
            this.UpdateCanNavigateSearchResults(searchResultsIndexes ?? []);
        });
    }

    public async Task UpdateRowsAsync(ITableRow[] rows, int[]? searchResultsIndexes)
    {
        if (_dataGrid == null)
        {
            _tableRows = rows ?? [];
            _searchResultIndexes = searchResultsIndexes ?? [];
            return;
        }

        await s_uiContext.ExecuteOnMainThreadAsync(() =>
        {
            this.UpdateRows(rows ?? []);
            this.UpdateCanNavigateSearchResults(searchResultsIndexes ?? []);
        });
    }

    /// <summary>
    /// The pointer collection is resized rather than replaced: with 5 old rows and 3 new, pointers
    /// 3 and 4 are removed; with 3 old and 5 new, pointers 3 and 4 are appended.
    /// </summary>
    private void UpdateRows(ITableRow[] rows)
    {
        var oldRowCount = _rowsPointers.Current.Count;
        var newRowCount = rows.Length;

        // The converter receives the new rows before the pointers raise change notifications, so
        // re-evaluated cell bindings read the new data.
        _headerColorLookupConverter?.SetSourceArray(rows);

        if (oldRowCount > newRowCount)
        {
            if (newRowCount == 0)
            {
                _rowsPointers.Clear();
            }
            else
            {
                _rowsPointers.RemoveRange(newRowCount, oldRowCount - newRowCount);
            }
        }
        else
        {
            if (newRowCount > oldRowCount)
            {
                var range = Enumerable.Range(oldRowCount, newRowCount - oldRowCount).Select(row => new RowPointer(row)).ToArray();
                _rowsPointers.AddRange(range);
            }
        }

        // Every pointer, including unchanged ones, raises a notification because its index now
        // refers to a possibly different row.
        foreach (var row in _rowsPointers)
        {
            row.OnPropertyChanged();
        }

        // Stored last; double-click and select-by-row lookups read this array.
        _tableRows = rows;
    }

    /// <summary>
    /// Resets the position and immediately selects the first hit. With a single hit, navigation
    /// starts disabled and OnSelectionChanged enables it once the user selects another row.
    /// </summary>
    private void UpdateCanNavigateSearchResults(int[] searchResultsIndexes)
    {
        _canNavigateSearchResults.CurrentValue = searchResultsIndexes.Length > 1;

        _searchResultsIndex = null;
        _searchResultIndexes = searchResultsIndexes;

        if (searchResultsIndexes.Length != 0)
        {
            this.SetSearchResultsIndex();
        }            
    }

    public void UpdateColumns(IEnumerable<ITableColumn> columns)
    {
        if (_dataGrid == null)
        {
            _tableColumns = columns?.ToArray() ?? new ITableColumn[0];
            return;
        }

        // Grid columns have to be created on the UI thread.
        s_uiContext.ExecuteOnMainThreadBlocking(() => this.RebuildColumns(columns ?? []));
    }

    // Has to be called on the UI thread.
    private void RebuildColumns(IEnumerable<ITableColumn> columns)
    {
        // Returns early when a binder part is missing, or when the grid already has columns and
        // the new set is not reported as changed from the stored one.
        lock (_lockObject)
        {
            var backgroundBinding = _backgroundBinding;
            var headerColorLookupConverter = _headerColorLookupConverter;
            var dataGrid = _dataGrid;

            var columnsArray = columns.ToArray();

            if (backgroundBinding == null || headerColorLookupConverter == null || dataGrid == null || (dataGrid.Columns.Count > 0 && !_tableColumns.HasChangedFrom(columnsArray)))
            {
                return; // Already updated
            }

            // Clear existing bindings and columns
            foreach (var col in dataGrid.Columns)
            {
                BindingOperations.ClearAllBindings(col);
            }
            // Clearing raises a Reset on the column collection, and OnColumnChanges then disposes
            // every old adapter.
            dataGrid.Columns.Clear();

            for (int i = 0; i < columnsArray.Length; i++)
            {
                var column = columnsArray[i];

                var header = new TableColumnHeader()
                {
                    HeaderText = column.DisplayName
                };

                // The column position is the converter parameter, so the converter can pick this
                // column's value for the row index produced by the first binding.
                var multiBinding = new MultiBinding()
                {
                    Converter = (IMultiValueConverter)headerColorLookupConverter,
                    ConverterParameter = i
                };
                multiBinding.Bindings.Add(new Binding(RowPointer.RowIndexPropertyName));
                multiBinding.Bindings.Add(backgroundBinding);

                var dataGridColumn = new DataGridTextColumn
                {
                    Header = header,
                    Binding = multiBinding,
                };

                var tableColumn = new BackendColumnAdapter(column);

                // Visibility follows the adapter's IsEnabled: false makes the column Collapsed.
                var enabledBinding = new Binding(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<ITableBackendColumn>(cellColumn => cellColumn.IsEnabled))
                {
                    Source = tableColumn,
                    Converter = s_visibilityConverter
                };
                _ = BindingOperations.SetBinding(dataGridColumn, DataGridColumn.VisibilityProperty, enabledBinding);

                var canSortBinding = new Binding(
                    ExpressionExtensions.GetPropertyNameFromTypedExpression<ITableBackendColumn>(cellColumn => cellColumn.CanSort))
                {
                    Source = tableColumn
                };
                _ = BindingOperations.SetBinding(dataGridColumn, DataGridColumn.CanUserSortProperty, canSortBinding);

                dataGrid.Columns.Add(dataGridColumn);

                _columnsDictionary.Add(dataGridColumn, tableColumn);
            }

            _tableColumns = columnsArray;

            // The callback receives one alignment per column, in column order.
            _onAlignmentChange?.Invoke(_tableColumns?.Select(column => column.Alignment).ToArray()!);
        }
    }

    /// <summary>
    /// Only removals and resets are handled; the column's adapter is disposed and dropped from the
    /// map.
    /// </summary>
    private void OnColumnChanges(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Remove:
                foreach (var item in e.OldItems!.OfType<DataGridColumn>())
                {
                    var tableColumn = _columnsDictionary[item];
                    _columnsDictionary.Remove(item);
                    tableColumn.Dispose();
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                foreach (var item in _columnsDictionary.Values)
                {
                    item.Dispose();
                }
                _columnsDictionary.Clear();
                break;
        }
    }

    /// <summary>
    /// Relevant only with exactly one hit: navigation is enabled while the selection is off that
    /// row, so the user can jump back to it.
    /// </summary>
    private void OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    { 
        if (_searchResultIndexes.Length != 1)
        {
            return;
        }

        _canNavigateSearchResults.CurrentValue = (this._dataGrid!.SelectedIndex != _searchResultIndexes[0]) ? true : false;
    }

    private void SubscribeToEvents()
    {
        if (_dataGrid == null)
        {
            return;
        }

        _dataGrid.Unloaded += this.OnUnloaded;
        _dataGrid.Columns.CollectionChanged += this.OnColumnChanges;
        _dataGrid.PreviewMouseDoubleClick += this.OnRowDoubleClick;
        _dataGrid.SelectionChanged += this.OnSelectionChanged;   
    }

    /// <summary>
    /// Walks up the visual tree from the clicked element to its DataGridRow; clicks outside a row
    /// or with an index outside the current rows are ignored.
    /// </summary>
    private void OnRowDoubleClick(object sender, MouseButtonEventArgs e)
    {
        RowPointer? row = VisualTreeQueries.FindAncestor<DataGridRow>((DependencyObject)e.OriginalSource)?.DataContext as RowPointer;

        if (row != null)
        {
            if (row.RowIndex >= 0 && row.RowIndex < _tableRows.Length)
            {
                this.RequestsSender.NotifyRowDoubleClicked(_tableRows[row.RowIndex]);
            }
        }        
    }

    private void UnsubscribeToEvents()
    {
        if (_dataGrid == null)
        {
            return;
        }

        _dataGrid.Unloaded -= this.OnUnloaded;
        _dataGrid.Columns.CollectionChanged -= this.OnColumnChanges;
        _dataGrid.PreviewMouseDoubleClick -= this.OnRowDoubleClick;
        _dataGrid.SelectionChanged -= this.OnSelectionChanged;
    }

    /// <summary>
    /// Columns are cleared before unsubscribing so that the Reset handler still runs and disposes
    /// the adapters.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        foreach (var col in _dataGrid!.Columns)
        {
            BindingOperations.ClearAllBindings(col);
        }

        _dataGrid.Columns.Clear();
        this.UnsubscribeToEvents();
    }

    /// <summary>
    /// Nulling the binder parts under the lock makes any later RebuildColumns return early.
    /// </summary>
    public void Dispose()
    {
        lock (_lockObject)
        {
            this.RequestsSender?.Dispose();
            _canNavigateSearchResults.Dispose();

            _columnBinder?.Dispose();
            _backgroundBinding = null;
            _onAlignmentChange = null;
            _headerColorLookupConverter = null;
        }
    }
    #endregion
}
