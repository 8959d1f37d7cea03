/*
 * Code-behind for a serial decoding table view that connects its DataGrid to a backend looked up
 * by the view model's MemberId, routes sorting to that backend and adapts the layout to size and
 * font changes. When the data context becomes the view model, a binding on its DisplayType, the
 * "Converter" resource and an alignment callback are handed to the backend. On load it captures
 * the grid's font size, asks the view model for a row height ratio and runs the font rescale. As
 * the view narrows, the label and then the trace control collapse, and a stack of recorded grid
 * widths decides when they return in reverse order.
 */
using Velbebex.Common.Types.DataPresentation;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Converters;
using GarraRio.Wpf.Helpers.Definitions;
using TextAlignment = Velbebex.Common.Types.DataPresentation.TextAlignment;

namespace GarraRio.Wpf.SerialDecoding.Table;

/// <summary>
/// Interaction logic for SerialDecodingTableView.xaml
/// </summary>
internal sealed partial class SerialDecodingTableView
{
    /// <summary>
    /// Written by the GridColumnBinder callback created in OnDataContextChanged, so it holds the
    /// alignments the backend reports for the current columns.
    /// </summary>
    public static readonly DependencyProperty ColumnAlignmentsProperty = DependencyProperty.Register(
        nameof(ColumnAlignments),
        typeof(TextAlignment[]),
        typeof(SerialDecodingTableView),
        new PropertyMetadata(null!));

    public TextAlignment[] ColumnAlignments
    {
        get => (TextAlignment[])GetValue(ColumnAlignmentsProperty);
        set => SetValue(ColumnAlignmentsProperty, value);
    }

    public static readonly DependencyProperty ControlLabelVisibleProperty = DependencyProperty.Register(
        nameof(ControlLabelVisible),
        typeof(Visibility),
        typeof(SerialDecodingTableView),
        new UIPropertyMetadata(Visibility.Visible));

    public Visibility ControlLabelVisible
    {
        get => (Visibility)GetValue(ControlLabelVisibleProperty);
        set => SetValue(ControlLabelVisibleProperty, value);
    }

    public static readonly DependencyProperty TraceControlVisibleProperty = DependencyProperty.Register(
        nameof(TraceControlVisible),
        typeof(Visibility),
        typeof(SerialDecodingTableView),
        new UIPropertyMetadata(Visibility.Visible));

    public Visibility TraceControlVisible
    {
        get => (Visibility)GetValue(TraceControlVisibleProperty);
        set => SetValue(TraceControlVisibleProperty, value);
    }

    private SerialDecodingTableViewModel _viewModel;
    private readonly BackendColumnStore _tableManager = VelbebexIoC.Default.Resolve<BackendColumnStore>();
    private double? FontSize;

    /// <summary>
    /// Stack of ControlsGrid widths, one pushed per hide step, so at most two entries; the top
    /// entry is the width the grid must exceed before the most recently hidden element is shown
    /// again.
    /// </summary>
    private readonly IList<int> _currentActualSizes = new List<int>();

    public SerialDecodingTableView()
    {
        InitializeComponent();
        this.Loaded += OnLoaded;
        this.Unloaded += OnUnloaded;
        this.DataContextChanged += OnDataContextChanged;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Removing before adding keeps exactly one subscription per event, since OnUnloaded
        // detaches these handlers and a later reload must attach them again.
        this.Unloaded -= OnUnloaded;
        this.Unloaded += OnUnloaded;
        this.DataContextChanged -= OnDataContextChanged;
        this.DataContextChanged += OnDataContextChanged;
        // Baseline for OnDataGridTargetUpdated; because it equals the current font here, the call
        // below rescales nothing on this load.
        FontSize = DecoderTable.FontSize;
        ResizeRows();
        OnDataGridTargetUpdated(null!, null!);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        this.Unloaded -= OnUnloaded;
        this.DataContextChanged -= OnDataContextChanged;
    }

    private void SizeChange(object sender, SizeChangedEventArgs e) => ResizeControls(e.NewSize.Width);

    private void ResizeControls(double width)
    {
        if (width > ControlsGrid.RenderSize.Width)
        {
            // A reveal needs a recorded hide and a grid wider than the width recorded at that
            // hide; e.g. hidden at 300, the grid must reach 301 or more.
            if (_currentActualSizes.Count < 1 || (int)ControlsGrid.RenderSize.Width <= _currentActualSizes.LastOrDefault()) return;

            #region Reveal content 

            // Reveal order is the reverse of hide order: the label hides first, so the trace
            // control, hidden last, returns first.
            if (TraceControlVisible != Visibility.Visible)
            {
                TraceControlVisible = Visibility.Visible;
            }
            else if (ControlLabelVisible != Visibility.Visible)
            {
                ControlLabelVisible = Visibility.Visible;
            }

            #endregion

            _currentActualSizes.Remove(_currentActualSizes.LastOrDefault());
        }
        else
        {
            #region Hide content

            if (ControlLabelVisible == Visibility.Visible)
            {
                ControlLabelVisible = Visibility.Collapsed;
            }
            else if (TraceControlVisible == Visibility.Visible)
            {
                TraceControlVisible = Visibility.Collapsed;
            }
            else
            {
                // With both elements already collapsed nothing is pushed, which keeps the stack in
                // step with the hidden elements.
                return;
            }

            #endregion

            _currentActualSizes.Add((int)ControlsGrid.RenderSize.Width);
        }
    }

    /// <summary>
    /// The grid's own resize compares the whole view width against the grid's rendered width.
    /// </summary>
    private void ControlGridSizeChange(object sender, SizeChangedEventArgs e) => ResizeControls(ActualWidth);

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        ResizeRows();
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is null) return;

        if (e.NewValue is not SerialDecodingTableViewModel viewModel) return;

        _viewModel = viewModel;

        // Any other backend type leaves the grid unbound to the view model.
        if (_tableManager.GetOrCreateTableBackend(_viewModel.MemberId) is not DataGridTableBackend backend) return;

        //Bind columns here to have access to the viewmodel
        Expression<Func<SerialDecodingTableViewModel, object>> displayTypeGetterExpression = x => x.DisplayType;

        var displayTypeBinding = new Binding(displayTypeGetterExpression.GetPropertyNameFromTypedExpression()) { Source = _viewModel };

        var converter = Resources["Converter"] as GarraRio.Wpf.Controls.Table.ILookupConverter;

        // The "Converter" resource must implement ILookupConverter, otherwise binding fails here.
        if (converter is null) throw new ArgumentNullException(nameof(converter));

        var binding = new GridColumnBinder(DecoderTable, displayTypeBinding, converter, alignments => ColumnAlignments = alignments);

        backend.BindTreeView(binding);
    }

    private void ResizeRows()
    {
        var rectangleHeight = new Dimensions().SerialDecodingTableRowHeight;
        var subjectedHeight = 1 * rectangleHeight;
        // The header counts as 1.75 row heights; e.g. row height 20 gives 35 + 20 = 55, and in a
        // 550-high view a ratio of 0.1.
        var headerHeight = 3.5 / 2 * rectangleHeight;//Added half due to the 10% additional space between header and rows
        var heightRatio = (headerHeight + subjectedHeight) / ActualHeight;

        // The ratio is only sent with a view model set and a positive height, so a zero height
        // never yields an infinite ratio.
        if (_viewModel is null || ActualHeight <= 0) return;

        _viewModel.RatioChangeRequest.Execute(heightRatio);
    }

    private void OnDataGridTargetUpdated(object sender, DataTransferEventArgs e)
    {
        var fontSize = DecoderTable.FontSize;
        // When the grid's font differs from the stored one, columns and rows scale by the same
        // factor; e.g. 12 to 15 gives 1.25, turning a 100-pixel column into 125 fixed pixels.
        if (FontSize.HasValue && !FontSize.Equals(fontSize))
        {
            var ratio = fontSize / FontSize!.Value;
            foreach (var dataGridColumn in DecoderTable.Columns)
            {
                var newWidth = new DataGridLength(dataGridColumn.ActualWidth * ratio);

                dataGridColumn.Width = newWidth;
            }

            DecoderTable.RowHeight *= ratio;

            FontSize = fontSize;
        }
    }

    private void SortingHandler(object sender, DataGridSortingEventArgs e)
    {
        if (_tableManager.GetOrCreateTableBackend(_viewModel.MemberId) is not DataGridTableBackend backend) return;

        // Marking the event handled stops the DataGrid's own sorting, so only the backend orders
        // the rows.
        e.Handled = true;

        // Any state other than ascending, including unsorted, becomes ascending, so repeated
        // clicks alternate.
        var direction = e.Column.SortDirection != ListSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;

        e.Column.SortDirection = direction;

        var sortDirection = direction == ListSortDirection.Ascending ? SortDirection.Ascending : SortDirection.Descending;

        // DisplayIndex is the column's current on-screen position, which can differ from its
        // position in Columns after reordering.
        var columnDisplayIndex = e.Column.DisplayIndex;

        backend.ApplySort(sortDirection, columnDisplayIndex);
    }
}
