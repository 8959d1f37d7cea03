/*
 * A channel setup dialog that closes itself when its view model is disposed and cancels the view
 * model when the user dismisses it. The constructor subscribes to the view model's disposal signal
 * on the synchronizer's main scheduler, binds the view model as the data context and focuses the
 * Yes button. Unloading the window clears that subscription.
 */
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Controls;
using Velbebex.MVVM.IoC;

namespace GarraRio.Wpf.Dialogs.ChannelSetup;

    internal sealed partial class ChannelSetupView : DismissableDialogWindow
    {
        private readonly CompositeDisposable _disposables = new();
        private readonly ChannelSetupViewModel _viewModel;
        private bool _isClosing;
        private readonly ISynchronizer Synchronizer = 
                VelbebexIoC.Default.Resolve<ISynchronizer>(NamedDependancy.Synchronizer);

        public ChannelSetupView(ChannelSetupViewModel viewModel)
        {

            InitializeComponent();

            _viewModel = viewModel;
            _disposables.Add(_viewModel.WhenDisposing
                                .ObserveOn(Synchronizer.MainScheduler)
                                    .Subscribe(_ => OnCancel()));

            DataContext = _viewModel;
            YesButton.Focus();

            Unloaded += OnUnLoaded;
        }

        void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            _disposables.Clear();
        }

        private void OnCancel()
        {
            // This guard keeps DialogResult from being set twice if disposal is signalled more
            // than once.
            if (_isClosing)
            {
                return;
            }

            _isClosing = true;
            // Setting DialogResult on a window shown with ShowDialog closes that window.
            DialogResult = false;
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();
            _viewModel.Cancel.Execute(null);
        }
    }
