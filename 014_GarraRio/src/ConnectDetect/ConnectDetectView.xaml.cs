/*
 * Tracks a ConnectDetectViewModel taken from DataContext. When one arrives, the view subscribes to
 * its disposal and sends a height-based ratio once loaded. Unloading or disposal runs Cleanup.
 * Size changes lay the status grid out as a single row or column.
 */
using System;
using Converters;
using Velbebex.ViewModels.ConnectDetect;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace GarraRio.Wpf.ConnectDetect
{
    /// <summary>
    /// Interaction logic for ConnectDetectView.xaml
    /// </summary>
    internal sealed partial class ConnectDetectView : UserControl
    {
        private readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("WithDispatcher");
        private ConnectDetectViewModel? _state;
        private readonly CompositeDisposable _disposables = new();


        public ConnectDetectView()
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
            this.Unloaded += OnUnloaded;
        }


        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs) => Cleanup();

        private void OnDataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            // Removing SetRatio first keeps repeated DataContext changes from stacking Loaded
            // handlers.
            this.Loaded -= SetRatio;

            if (e.NewValue is ConnectDetectViewModel vm)
            {
                // Drops the disposal subscription of any previous view model before tracking the
                // new one.
                _disposables.Clear();
                _state = vm;

                // Clean up automatically when the VM is disposed
                _disposables.Add(_state.WhenDisposing.ObserveOn(Synchronizer.MainScheduler).Subscribe(_ => Cleanup()));

                this.Loaded += SetRatio;
            }
            else
            {
                _state = null;
            }
        }

        private void Cleanup()
        {
            // After cleanup the view stops reacting to later DataContext changes entirely.
            this.DataContextChanged -= OnDataContextChanged;
            _state = null;
            _disposables.Clear();
        }

        private void SetRatio(object sender, RoutedEventArgs e)
        {
            // Divides a fixed table value by the current height, so a taller view sends a smaller
            // ratio.
            var ratio = ValueTable.GetDouble(81) / this.ActualHeight;
            _state?.RatioChangeRequest.Execute(ratio);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_state is null)
            {
                return;
            }

            var landscape = this.ActualHeight > this.ActualWidth; // row vs column ?

            // FindDescendant presumably locates the grid produced by StatusesItemControl's panel;
            // it is dereferenced without a null check.
            var grid = VisualTreeQueries.FindDescendant<UniformGrid>(StatusesItemControl);
            if (landscape)
            {
                // Taller than wide: one row per channel status, stacked in a single column.
                grid!.Rows = _state!.ChannelStatuses.Count;
                grid.Columns = 1;
            }
            else
            {
                grid!.Rows = 1;
                grid.Columns = _state!.ChannelStatuses.Count;
            }
        }
    }
}
