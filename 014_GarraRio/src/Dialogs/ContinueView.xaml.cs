/*
 * Hosts a ContinueViewModel in a dismissable dialog window and defines a state-to-visibility
 * converter. The window closes with DialogResult true once the view model's WhenDisposing emits,
 * and dismissing it runs the view model's Close command, which is a separate path from that
 * signal. The converter hides its target for every named device state.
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
    internal sealed partial class ContinueView : DismissableDialogWindow
    {
        private readonly ContinueViewModel viewModel;
        /// <summary>
        /// Resolved by name from the IoC container when the field is initialised, before the
        /// constructor body runs.
        /// </summary>
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(Velbebex.Resources.Assembly.Name);

        public ContinueView(ContinueViewModel viewModel)
        {
            this.InitializeComponent();
            this.viewModel = viewModel;
            this.DataContext = this.viewModel;
            // The emission is observed on the main scheduler because closing the window and
            // setting DialogResult act on it. This subscription is not stored in any field.
            this.viewModel.WhenDisposing.ObserveOn(this.synchronizer.MainScheduler).Subscribe(_ => this.CloseDialog());
        }

        private bool isClosed;
        private void CloseDialog()
        {
            // The guard keeps a repeated WhenDisposing emission from closing the window a second
            // time.
            if (this.isClosed) return;
            this.isClosed = true;

            this.DialogResult = true;
            this.Close();
        }

        protected override void OnDismiss()
        {
            // The base handling runs first, then the view model is asked to close through its
            // command.
            base.OnDismiss();

            this.viewModel.Close.Execute(null);
        }

    }

    /// <summary>
    /// Gives Collapsed for null, for non-state values and for each of the ten states listed below.
    /// Only a DeviceInstanceState value outside that list gives Visible.
    /// </summary>
    internal sealed class DeviceStateToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState state))
                return Visibility.Collapsed;

            return state switch
            {
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Busy or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Closed or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Isolated or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Missing or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Streaming or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.SignalGenerator or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Opened or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.AutoDetect or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Opening or
                Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Unknown => Visibility.Collapsed,
                _ => Visibility.Visible,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
