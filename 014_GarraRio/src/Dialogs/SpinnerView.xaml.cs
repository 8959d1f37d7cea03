using System;
using System.Windows;
using Velbebex.MVVM.Base;
using GarraRio.Wpf.Controls;
using Velbebex.ViewModels.Dialogs;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// A modeless modal dialog that displays a message to the user whilst a long running task is running.
    /// Once the view-model signals that the task has finished the dialog closes.
    /// </summary>
    internal sealed partial class SpinnerView : DismissableDialogWindow
    {
        private readonly SpinnerViewModel? viewModel;
        private IDisposable? onFinishedSubscription;
        private bool isClosed;

        public SpinnerView(SpinnerViewModel? viewModel)
        {
            InitializeComponent();

            this.viewModel = viewModel;

            // A null or disposed view-model leaves the dialog unbound, and nothing from the
            // view-model will close it.
            if(viewModel == null || viewModel.IsDisposed)
            {
                return;
            }

            DataContext = viewModel;

            // Signal window closure when notified from the View-Model base property
            onFinishedSubscription = viewModel.AttachMethodUp(() => viewModel.HasFinished, hasFinished => OnHasFinished(hasFinished));
        }

        private void OnHasFinished(bool isFinished)
        {
            if(!isFinished || isClosed || viewModel!.IsDisposed)
            {
                return;
            }
            Close();
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();

            if(viewModel?.IsDisposed == true)
            {
                return;
            }

            // Dismissal is treated as a request to cancel the long-running task.
            viewModel?.CancelCommand?.Execute(null);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Guards OnHasFinished against a notification that arrives after the window has
            // closed.
            isClosed = true;
            onFinishedSubscription?.Dispose();
            onFinishedSubscription = null;
        }
    }
}
