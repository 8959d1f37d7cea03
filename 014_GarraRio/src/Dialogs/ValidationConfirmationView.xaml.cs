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
///     Interaction logic for ValidationConfirmationView.xaml
/// </summary>
internal sealed partial class ValidationConfirmationView : DismissableDialogWindow
{
    readonly ValidationConfirmationViewModel viewModel;
    readonly CompositeDisposable disposables = [];
    readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("MainSynchronizer");
    bool closed;

    /// <summary>
    ///     Initializes a new instance of the <see cref="ValidationConfirmationView" /> class.
    /// </summary>
    /// <param name="viewModel">
    ///     The <see cref="ValidationConfirmationViewModel" /> that data binds to the view.
    /// </param>
    public ValidationConfirmationView(ValidationConfirmationViewModel viewModel)
    {
        InitializeComponent();

        this.viewModel = viewModel;
        // The Yes button takes keyboard focus as soon as the view is built.
        YesButton.Focus();

        Unloaded += OnUnloaded;
        DataContext = this.viewModel;
        // The view model's disposal is observed on the main scheduler so the close runs on the UI
        // thread.
        disposables.Add(this.viewModel.WhenDisposing.ObserveOn(synchronizer.MainScheduler).Subscribe(OnDisposing));
    }

    void OnUnloaded(object? sender, RoutedEventArgs e)
    {
        // Dispose rather than Clear: anything added to this collection afterwards is disposed
        // immediately.
        disposables.Dispose();
    }

    void OnDisposing(IDisposable _)
    {
        CloseDialog();
    }

    void CloseDialog()
    {
        // The close happens once, and repeat notifications return here.
        if (closed)
        {
            return;
        }

        closed = true;
        DialogResult = true;
    }

    /// <summary>
    ///     Called when the title bar's close button is clicked. Ensures that any changes to ViewModel state
    ///     made in Cancel also occur if the window is closed via the close button.
    /// </summary>
    protected override void OnDismiss()
    {
        base.OnDismiss();
        viewModel.Cancel.Execute(null);
    }
}
