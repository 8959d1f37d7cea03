/*
 * Shows a zero-offset confirmation dialog bound to its view model. It closes with a true result
 * once the view model's HasFinished callback reports a change, and it runs the view model's Cancel
 * command when dismissed.
 */
using System.Reactive.Disposables;
using System.Windows;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Dialogs.ZeroOffset;

internal sealed partial class ZeroOffsetConfirmationView : DismissableDialogWindow
{
    private readonly ZeroOffsetConfirmationViewModel viewModel;
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    private bool hasHandledClose;

    public ZeroOffsetConfirmationView(ZeroOffsetConfirmationViewModel viewModel)
    {
        InitializeComponent();
        DataContext = this.viewModel = viewModel;
        Unloaded += delegate
        {
            // Clearing disposes the HasFinished subscription, so its callback stops once the
            // window is unloaded.
            disposables.Clear();
        };

        ContinueButton.Focus();

        disposables.Add(viewModel.AttachMethodUp(() => viewModel.HasFinished, delegate(bool isValueChanged)
        {
            // The flag keeps a repeated callback from setting DialogResult and closing a window
            // that is already closed.
            if (isValueChanged && !hasHandledClose)
            {
                hasHandledClose = true;
                base.DialogResult = true;
                Close();
            }
        }));
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        viewModel.Cancel.Execute(null);
    }
}
