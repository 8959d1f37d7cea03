/*
 * Hosts a ConfirmationViewModel in a dismissable dialog window. When the view model signals
 * WhenDisposing, the window closes with DialogResult true, and dismissing the window runs the view
 * model's Cancel command.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using GarraRio.Wpf.Controls;
using Velbebex.ViewModels.Dialogs;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;

namespace GarraRio.Wpf.Dialogs
{
    internal sealed partial class ConfirmationView : DismissableDialogWindow
    {
        private readonly ConfirmationViewModel viewModel;
        /// <summary>
        /// Holds the WhenDisposing subscription so it can be dropped when the window unloads.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(Velbebex.Resources.Assembly.Name);

        public ConfirmationView(ConfirmationViewModel viewModel)
        {
            this.InitializeComponent();
            this.viewModel = viewModel;
            this.DataContext = this.viewModel;
            // Clearing on Unloaded ends the subscription, so a later disposal of the view model no
            // longer reaches this window.
            this.Unloaded += (sender, e) => this.disposables.Clear();
            // ObserveOn moves the close onto the main scheduler, since DialogResult and Close act
            // on the window.
            this.disposables.Add(this.viewModel.WhenDisposing.ObserveOn(this.synchronizer.MainScheduler).Subscribe(_ => this.CloseDialog()));
            // Focus goes to the Yes button on open.
            this.YesButton.Focus();
        }

        private bool isClosed;
        private void CloseDialog()
        {
            // The flag makes closing happen once, even if WhenDisposing emits more than once.
            if (this.isClosed) return;
            this.isClosed = true;

            this.DialogResult = true;
            this.Close();
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();

            this.viewModel.Cancel.Execute(null);
        }
    }
}
