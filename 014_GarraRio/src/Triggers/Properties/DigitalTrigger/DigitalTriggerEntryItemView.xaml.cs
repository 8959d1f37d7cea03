/*
 * Code-behind for one digital trigger entry item. When its DataContext becomes a
 * DigitalTriggerEntryItemViewModel, it copies the view model's Index into a dependency property
 * and listens for the view model's disposal. Parent views find an item by that Index and call
 * ApplyDelete on it, while PassFocus exposes the inner entry control's PointChanged event.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Controls;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger;

internal sealed partial class DigitalTriggerEntryItemView : UserControl
{
    private DigitalTriggerEntryItemViewModel? _viewModel;
    /// <summary>
    /// Registered with an int default of 0, so Index reads 0 until a matching DataContext arrives.
    /// </summary>
    private static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<DigitalTriggerEntryItemView>(view => view.Index),
                typeof(int),
                typeof(DigitalTriggerEntryItemView));

    private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
    private readonly CompositeDisposable disposables = new();

    public DigitalTriggerEntryItemView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any other DataContext, including null, keeps the previous view model and its
        // subscription.
        if (e.NewValue is not DigitalTriggerEntryItemViewModel newValue) return;

        _viewModel = newValue;
        Index = _viewModel.Index;

        // ObserveOn the main scheduler makes Dispose, which detaches a UI event, run on the UI
        // thread; each matching DataContext change adds one more subscription to the same set.
        disposables.Add(_viewModel.WhenDisposing.ObserveOn(_synchronizer.MainScheduler).Subscribe(_ => Dispose()));
    }

    private void Dispose()
    {
        // Unsubscribe from itself
        DataContextChanged -= OnDataContextChanged;

        // Dispose any registered Disposables fox zero reference issues
        disposables.Dispose();
    }

    public int Index
    {
        get => (int)GetValue(IndexProperty);
        set => SetValue(IndexProperty, value);
    }

    public event RoutedEventHandler PassFocus
    {
        add => EntryControl.PointChanged += value;
        remove => EntryControl.PointChanged -= value;
    }

    /// <summary>
    /// The delete flag is handed unchanged to EntryControl.FocusEntry.
    /// </summary>
    public void ApplyDelete(bool delete) => EntryControl.FocusEntry(delete);
}
