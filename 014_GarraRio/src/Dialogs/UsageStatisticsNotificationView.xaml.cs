/*
 * Tracks the notification view model handed in as DataContext: the first one gets DialogOpen set
 * to true, and each one's WhenDisposing stream is subscribed. When a view model reports disposal,
 * the view stops reacting to DataContext changes and disposes all its subscriptions at once.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels.Dialogs;

namespace GarraRio.Wpf.Dialogs;

// ReSharper disable once RedundantExtendsListEntry
internal sealed partial class UsageStatisticsNotificationView : UserControl
{
    UsageStatisticsNotificationViewModel? viewModel;
    readonly CompositeDisposable disposables;
    bool isFirstDataContext;

    public UsageStatisticsNotificationView()
    {
        disposables = [];
        isFirstDataContext = true;
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is UsageStatisticsNotificationViewModel vm)
        {
            viewModel = vm;
            // Only the first view model assigned gets DialogOpen set; later ones are subscribed to
            // but not opened.
            if (isFirstDataContext)
            {
                isFirstDataContext = false;
                viewModel.DialogOpen = true;
            }
            disposables.Add(viewModel.WhenDisposing.Subscribe(OnViewModelDisposing));
        }
    }

    void OnViewModelDisposing(IDisposable _)
    {
        // Unhooking first means later DataContext changes no longer attach view models or
        // subscriptions.
        DataContextChanged -= OnDataContextChanged;
        OnViewModelDisposed();
    }

    void OnViewModelDisposed()
    {
        disposables.Dispose();
    }
}
