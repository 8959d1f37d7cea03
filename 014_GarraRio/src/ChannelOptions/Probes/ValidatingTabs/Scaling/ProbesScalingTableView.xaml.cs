/*
 * Manages focus and column visibility for a grid of scaling rows. Every loaded row pushes into a
 * subject throttled on a resolved scheduler, so a burst of row loads moves focus only once.
 * Built-in cell editing is always cancelled. Losing focus on a text box asks the view model to
 * rebuild the rows, and Escape moves focus to another empty text box or else to the grid.
 */
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Scaling;

internal sealed partial class ProbesScalingTableView :System.Windows.Controls.UserControl
{
    /// <summary>
    /// Only the throttled stream reads this; the bool value itself is ignored.
    /// </summary>
    private readonly ISubject<bool> _scalingTableLoaded = new Subject<bool>();

    private static readonly ISynchronizer InvalidationTimer
        = VelbebexIoC.Default.Resolve<ISynchronizer>("Scaling.InvalidationTimer");

    public ProbesScalingTableView()
    {
        this.InitializeComponent();
        // Throttle emits only after one second with no new row load, so ten rows loading together
        // give one focus call.
        this._scalingTableLoaded.Throttle(TimeSpan.FromSeconds(1), InvalidationTimer.MainScheduler)
            .Subscribe(this.FocusScalingTable);
    }

    private void ColumnSizeChange(object sender)
    {
        if (sender is not DataGrid dataGrid)
        {
            return;
        }

        var visibility = dataGrid.Items.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        // The third column shows only with two or more items, for example one item collapses it
        // and two show it.
        dataGrid.Columns[2].Visibility = visibility;
    }

    private void FocusScalingTable(bool _)
    {
        var textBoxes = VisualTreeQueries.CollectDescendants<TextBox>(this.ScalingTable);
        // Zero or one text box leaves no second-to-last box to focus.
        if (textBoxes.Count <= 1)
        {
            return;
        }

        Keyboard.Focus(textBoxes[^2]);
    }

    private void OnBeginningEditEventHandler(object sender, DataGridBeginningEditEventArgs e)
    {
        e.Cancel = true;
    }

    private void OnScalingTableLoadedEvent(object sender, RoutedEventArgs e)
    {
        this.ColumnSizeChange(sender);
    }

    private void OnTableRowLoaded(object sender, DataGridRowEventArgs e)
    {
        this.ColumnSizeChange(sender);

        Debug.Assert(e.Row != null);
        // The matching removal on unload keeps recycled rows from stacking handlers.
        e.Row.Loaded += this.ScalingRowLoaded;
    }

    private void OnTableRowUnLoaded(object sender, DataGridRowEventArgs e)
    {
        Debug.Assert(e.Row != null);
        e.Row.Loaded -= this.ScalingRowLoaded;
    }

    private void ScalingRowLoaded(object sender, RoutedEventArgs e)
        => this._scalingTableLoaded.OnNext(true);

    private void TextBoxLostFocusEventHandler(object sender, RoutedEventArgs e)
    {
        if (this.DataContext is not ProbesScalingTableViewModel viewModel)
        {
            return;
        }

        viewModel.RebuildTableRows.Execute(null);
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape)
        {
            return;
        }

        // When the sender is not a text box, no box is excluded from the search.
        this.EscapeKeyFocusHandler(sender as TextBox);
        e.Handled = true;
    }

    private void EscapeKeyFocusHandler(TextBox? parentTextBox = null)
    {
        var firstEmptyTextBox = VisualTreeQueries.CollectDescendants<TextBox>(this.ScalingTable)
            .FirstOrDefault(box => box != parentTextBox && string.IsNullOrEmpty(box.Text));

        if (firstEmptyTextBox != null)
        {
            // Another empty textbox in the table, so move there
            Keyboard.Focus(firstEmptyTextBox);
        }
        else
        {
            this.ScalingTable.Focus();
        }
    }
}
