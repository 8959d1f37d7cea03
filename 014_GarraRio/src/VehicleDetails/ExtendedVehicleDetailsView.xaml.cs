/*
 * Keeps the GridWidth and GridHeight dependency properties at half the main window's size: they
 * are set once from its current size at construction and again on every main window SizeChanged
 * event. Once the DataContext becomes an ExtendedVehicleDetailsViewModel, the view subscribes to
 * that view model's WhenDisposing signal on the main scheduler and then tears itself down.
 * Teardown disposes the subscriptions and detaches both event handlers.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.Interfaces;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.VehicleDetails;
using DependencyProperty = System.Windows.DependencyProperty;
namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed partial class ExtendedVehicleDetailsView : UserControl
    {
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private readonly ISynchronizer _synchronizer;
        private ExtendedVehicleDetailsViewModel viewModel;
        /// <summary>
        /// The registered name comes from the property expression, so it stays in step with the
        /// GridHeight property; the default is 0.
        /// </summary>
        public static readonly DependencyProperty GridHeightProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ExtendedVehicleDetailsView>(view => view.GridHeight), typeof(int), typeof(ExtendedVehicleDetailsView), new PropertyMetadata(default(int)));

        public static readonly DependencyProperty GridWidthProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ExtendedVehicleDetailsView>(view => view.GridWidth), typeof(int), typeof(ExtendedVehicleDetailsView), new PropertyMetadata(default(int)));
        public int GridHeight
        {
            get => (int)GetValue(GridHeightProperty);
            set => SetValue(GridHeightProperty, value);
        }
        public int GridWidth
        {
            get => (int)GetValue(GridWidthProperty);
            set => SetValue(GridWidthProperty, value);
        }

        public ExtendedVehicleDetailsView()
        {
            _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("MAIN");
            InitializeComponent();
            InitializeGridSize();
            DataContextChanged += OnDataContextChanged;
            Application.Current?.MainWindow?.SizeChanged += MainWindow_SizeChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ExtendedVehicleDetailsViewModel viewModel)
            {
                this.viewModel = viewModel;
                // The subscription is held in _disposables so that Dispose releases it, and
                // ObserveOn runs the teardown on the main scheduler of the synchronizer resolved
                // as "MAIN".
                _disposables.Add(this.viewModel.WhenDisposing.ObserveOn(_synchronizer.MainScheduler).Subscribe(p => this.Dispose()));
            }
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
		    UpdateGridSize(e.NewSize);
        }

        private void InitializeGridSize()
        {
	        // With no application or main window, both sizes fall back to 0, so the grid starts at
	        // 0 by 0.
	        double previousWidth = Application.Current?.MainWindow?.ActualWidth ?? default;
	        double previousHeight = Application.Current?.MainWindow?.ActualHeight ?? default;
	        UpdateGridSize(new Size(previousWidth, previousHeight));
		}

        private void UpdateGridSize(Size actualSize)
        {
	        // The cast truncates, so a width of 1025 gives 512.5 and then 512.
	        GridWidth = (int)(actualSize.Width * 0.5);
	        GridHeight = (int)(actualSize.Height * 0.5);
		}

        private void Dispose()
        {
            // This guard makes later calls do nothing, even if WhenDisposing fires again.
            if (_disposables.IsDisposed) return;
            _disposables.Dispose();
            DataContextChanged -= OnDataContextChanged;
            Application.Current?.MainWindow?.SizeChanged -= MainWindow_SizeChanged;
        }
	}
}
