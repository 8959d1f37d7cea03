/*
 * Code-behind for a binary bit-stream view that subscribes to an AwgBinaryBitStreamViewModel's
 * ErrorsChanged event and calls ResetErrors("") whenever HasErrors turns false. The code that
 * removes the subscription is passed to the view model's ShouldDispose.
 */
using Velbebex.ViewModels.Awg.OptionsPanel.BitStream;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Base;

namespace GarraRio.Wpf.Awg.OptionsPanel.BitStream;

internal sealed partial class AwgBinaryBitStreamView
{
    public AwgBinaryBitStreamView()
    {
        InitializeComponent();
    }

    private void OnDataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        var viewModel = DataContext as AwgBinaryBitStreamViewModel;
        // A DataContext that is null or of another type leaves the view unsubscribed.
        if (viewModel is null)
        {
            return;
        }

        viewModel.ErrorsChanged += OnErrorsChanged;
        viewModel.ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => viewModel.ErrorsChanged -= OnErrorsChanged));
    }

    private void OnErrorsChanged(object? sender, DataErrorsChangedEventArgs e)
    {
        if (DataContext is AwgBinaryBitStreamViewModel viewModel && !viewModel.HasErrors)
        {
            viewModel.ResetErrors("");
        }
    }
}
