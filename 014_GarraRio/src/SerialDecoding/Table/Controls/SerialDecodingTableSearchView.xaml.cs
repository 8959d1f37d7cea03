using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls;

/// <summary>
/// Interaction logic for SerialDecodingTableSearchView.xaml
/// </summary>
internal sealed partial class SerialDecodingTableSearchView : UserControl
{
    private bool _updatingText;

    public SerialDecodingTableSearchView()
    {
        InitializeComponent();
    }

    private void OnArgumentTextBoxKeyUp(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }

        if (DataContext is not SerialDecodingTableSearchViewModel viewModel)
        {
            return;
        }

        if (viewModel.SearchDown.CanExecute(null))
        {
            viewModel.SearchDown.Execute(null);
        }
    }

    private void OnSourceUpdated(object? sender, DataTransferEventArgs e)
    {
        _updatingText = false;
    }

    private void OnListBoxLostFocus(object? sender, RoutedEventArgs e)
    {
        Dispatcher.BeginInvoke(new Action(UnfocusOnMouseDown));
    }

    private void OnPreviewPlaceholderTextBoxLostKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs e)
    {
        if (_updatingText)
        {
            e.Handled = true;
            _updatingText = false;
        }
    }

    private void UnfocusOnMouseDown()
    {
        if ((Mouse.LeftButton == MouseButtonState.Pressed)
        || (Mouse.RightButton == MouseButtonState.Pressed))
        {
            return;
        }

        _updatingText = true;
        PlaceholderTextBox.FocusAndSelectAll();
    }
}
