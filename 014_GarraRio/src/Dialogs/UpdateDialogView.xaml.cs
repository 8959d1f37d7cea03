using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.Dialogs;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Dialogs;

/// <summary>
///     Interaction logic for UpdateDialogView.xaml
/// </summary>
internal sealed partial class UpdateDialogView : DismissableDialogWindow
{
    readonly UpdateDialogViewModel viewModel;
    readonly CompositeDisposable disposables = [];
    /// <summary>
    /// Resolved in a field initializer, so it is available before the constructor body subscribes.
    /// </summary>
    readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("MainSynchronizer");
    bool closed;

    /// <summary>
    ///     Initializes a new instance of the <see cref="UpdateDialogView" /> class.
    /// </summary>
    /// <param name="viewModel">
    ///     The <see cref="UpdateDialogViewModel" /> that data binds to the view.
    /// </param>
    public UpdateDialogView(UpdateDialogViewModel viewModel)
    {
        InitializeComponent();

        this.viewModel = viewModel;

        Unloaded += OnUnloaded;
        DataContext = this.viewModel;
        // When the view model disposes, the dialog closes on the main scheduler, since
        // DialogResult must be set on the UI thread.
        disposables.Add(this.viewModel.WhenDisposing.ObserveOn(synchronizer.MainScheduler).Subscribe(OnViewModelDisposing));
    }

    void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Clear disposes the current subscriptions and keeps the collection reusable.
        disposables.Clear();
    }

    void OnViewModelDisposing(IDisposable _)
    {
        CloseDialog();
    }

    void CloseDialog()
    {
        // DialogResult is set only once, so later dispose notifications are ignored.
        if (closed)
        {
            return;
        }

        closed = true;
        // Setting DialogResult closes a window shown with ShowDialog.
        DialogResult = true;
    }

    /// <summary>
    ///     Called when the title bar's close button is clicked. Ensures that any changes to ViewModel state
    ///     made in Cancel also occur if the window is closed via the close button.
    /// </summary>
    protected override void OnDismiss()
    {
        base.OnDismiss();
        viewModel.CancelCommand.Execute(null);
    }
}
