using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    ///     The dialog window of a registered dialog view that is no window itself (device selection,
    ///     print, setup wizard, save-file process, recent files, probe mismatch, vehicle details …): the
    ///     view is its content and the view-model its data context. It closes with a true result when the
    ///     view-model is disposed or its message is answered; the dismiss button cancels (the view-model's
    ///     Cancel command, else disposing it).
    /// </summary>
    internal sealed class DialogHostWindow : DismissableDialogWindow
    {
        private readonly ViewModelBase viewModel;
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private bool closing;

        public DialogHostWindow(FrameworkElement view, ViewModelBase viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            Content = view;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Title = (viewModel as MessageViewModelBase)?.Title ?? string.Empty;

            var synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(nameof(DialogHostWindow));
            subscriptions.Add(viewModel.WhenDisposing.ObserveOn(synchronizer.MainScheduler).Subscribe(_ => Finish(true)));
            if (viewModel is MessageViewModelBase message)
                subscriptions.Add(message.AttachMethodUp(() => message.HasFinished, finished =>
                {
                    if (finished)
                        synchronizer.InvokeOnMainThread(() => Finish(true));
                }));
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();
            var cancel = viewModel.GetType().GetProperties().FirstOrDefault(p => p.Name == "Cancel" && typeof(ICommand).IsAssignableFrom(p.PropertyType))?.GetValue(viewModel) as ICommand;
            if (cancel != null && cancel.CanExecute(null))
                cancel.Execute(null);
            else
                viewModel.Dispose();
            Finish(false);
        }

        protected override void OnClosed(EventArgs e)
        {
            closing = true;
            subscriptions.Dispose();
            base.OnClosed(e);
        }

        private void Finish(bool result)
        {
            if (closing)
                return;
            closing = true;
            try
            {
                // shown modally: the result closes the window
                DialogResult = result;
                return;
            }
            catch (InvalidOperationException)
            {
                // shown modelessly
            }

            Close();
        }
    }
}
