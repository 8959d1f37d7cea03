/*
 * Lays out waveform thumbnail views in a horizontally scrolling grid and keeps a scroll bar, the
 * view model's XOffset and touch, mouse and wheel input in step. The scroll bar value counts
 * columns: its whole part becomes XOffset (column times rows), and its fractional part feeds a
 * left margin on Surface. Matrix dimensions (visible columns as a fraction, rows as a whole number
 * of at least 1) are recomputed when the size, thumbnail size or data context changes, and must be
 * set before UpdateScrollBar does any work. Thumbnail views are appended when ItemsSource is set
 * and when the view model's Buffers collection changes. When the view model reports disposal,
 * every handler is detached.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.WaveformNavigator;
using GarraRio.Wpf.Controls.ScrollBars;
using Size = Velbebex.Common.Types.Drawing.Size;
using SizeF = Velbebex.Common.Types.Drawing.SizeF;

namespace GarraRio.Wpf.WaveformNavigator {
    internal sealed partial class WaveformNavigatorPanel : UserControl {
        
        /// <summary>
        /// Setting ItemsSource adds a view for each thumbnail in the new collection through
        /// OnItemsSourceChanged.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorPanel>(x => x.ItemsSource),
            typeof(ISynchronizedCollection<WaveformNavigatorThumbnailViewModel>),
            typeof(WaveformNavigatorPanel),
            new PropertyMetadata(OnItemsSourceChanged));
        
        public static readonly DependencyProperty DataTemplateProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorPanel>(x => x.DataTemplate),
            typeof(DataTemplate),
            typeof(WaveformNavigatorPanel));
        
        /// <summary>
        /// Its change callback writes the value back through the CLR setter so the scroll bar range
        /// is rebuilt.
        /// </summary>
        public static readonly DependencyProperty TotalThumbnailNumberProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorPanel>(x => x.TotalThumbnailNumber),
            typeof(int),
            typeof(WaveformNavigatorPanel),
            new PropertyMetadata(OnTotalThumbnailNumberChanged));
        
        public static readonly DependencyProperty ThumbnailActualSizeProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorPanel>(x => x.ThumbnailActualSize),
            typeof(Size),
            typeof(WaveformNavigatorPanel),
            new PropertyMetadata(OnThumbnailSizeChanged));
        
        /// <summary>
        /// Supplies the main scheduler for the disposal notification and the main-thread invoke
        /// used by the page buttons.
        /// </summary>
        private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(StringTable.GetString(23544));
        
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        
        /// <summary>
        /// Kept so the same descriptor can remove the scroll bar value handler on disposal.
        /// </summary>
        private readonly DependencyPropertyDescriptor _scrollBarValueDescriptor;
        
        private ThumbnailViewerViewModel _viewModel;
        
        /// <summary>
        /// Set when the view model stops running, so the next time the panel becomes visible it
        /// scrolls to the selected buffer.
        /// </summary>
        private bool _scrollToSelectionPending;
        
        /// <summary>
        /// Width is the number of visible columns and may be fractional; Height is the whole number
        /// of rows per column.
        /// </summary>
        private SizeF _matrixDimensions;
        
        /// <summary>
        /// Last whole column pushed either way between XOffset and the scroll bar; the equality
        /// checks on it stop each side from echoing the other's update back.
        /// </summary>
        private int _currentColumn;
        
        /// <summary>
        /// True once a flick gets enough horizontal speed to coast, which stops the completed
        /// manipulation from being treated as a tap.
        /// </summary>
        private bool _isSwiping;
        
        private Point _lastTouchPosition;
        
        /// <summary>
        /// Stored on every TouchUp and raised again on the thumbnail under the finger when a
        /// manipulation ends without a swipe.
        /// </summary>
        private TouchEventArgs _lastTouchUpArgs;
        
        /// <summary>
        /// Set by a mouse button release on the viewport or by mouse capture on the scroll bar;
        /// while set, manipulation deltas are ended at once, and it is cleared when the
        /// manipulation completes.
        /// </summary>
        private bool _isMouseInteraction;
        
        private bool _initialScrollDone;
        
        private bool _canScrollBackward;
        
        private bool _canScrollForward;
        
        public WaveformNavigatorPanel() {
            InitializeComponent();
            _scrollBarValueDescriptor = DependencyPropertyDescriptor.FromProperty(ThemedScrollBarBase.ValueProperty, typeof(UserControl));
            _scrollBarValueDescriptor.AddValueChanged(PanelScrollBar, OnScrollBarValueChanged);
            ViewportGrid.ManipulationInertiaStarting += OnViewportManipulationInertiaStarting;
            ViewportGrid.ManipulationDelta += OnViewportManipulationDelta;
            ViewportGrid.ManipulationCompleted += OnViewportManipulationCompleted;
            ViewportGrid.TouchUp += OnViewportTouchUp;
            ViewportGrid.PreviewMouseUp += OnMouseInteraction;
            ViewportGrid.MouseWheel += OnViewportMouseWheel;
            PanelScrollBar.GotMouseCapture += OnMouseInteraction;
        }
        
        public ISynchronizedCollection<WaveformNavigatorThumbnailViewModel> ItemsSource {
            get { return GetValue(ItemsSourceProperty) as ISynchronizedCollection<WaveformNavigatorThumbnailViewModel>; }
            set { SetValue(ItemsSourceProperty, value); }
        }
        
        public DataTemplate DataTemplate {
            get { return GetValue(DataTemplateProperty) as DataTemplate; }
            set { SetValue(DataTemplateProperty, value); }
        }
        
        public int TotalThumbnailNumber {
            get { return (int)GetValue(TotalThumbnailNumberProperty); }
            // The equality guard lets the change callback assign the same value back without
            // calling SetValue again, while the scroll bar is still refreshed on every assignment.
            set {
                if (TotalThumbnailNumber != value) {
                    SetValue(TotalThumbnailNumberProperty, value);
                }
                UpdateScrollBar();
            }
        }
        
        public Size ThumbnailActualSize {
            get { return (Size)GetValue(ThumbnailActualSizeProperty); }
            // Same guard as TotalThumbnailNumber; the dimensions must be recomputed before the
            // scroll bar, because UpdateScrollBar returns early while either dimension is zero.
            set {
                if (ThumbnailActualSize != value) {
                    SetValue(ThumbnailActualSizeProperty, value);
                }
                UpdateMatrixDimensions();
                UpdateScrollBar();
            }
        }
        
        /// <summary>
        /// Null input is ignored and items of any other type are skipped; views are only appended,
        /// in input order.
        /// </summary>
        public void AddThumbnails(IEnumerable thumbnails) {
            if (thumbnails == null) {
                return;
            }
            foreach (object item in thumbnails) {
                if (item is WaveformNavigatorThumbnailViewModel thumbnail) {
                    Surface.Children.Add(new WaveformNavigatorThumbnailView(thumbnail));
                }
            }
        }
        
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Detach from the old view model's Buffers before replacing the reference, otherwise
            // the old collection would keep calling this panel.
            if (_viewModel != null) {
                ((INotifyCollectionChanged)_viewModel.Buffers).CollectionChanged -= OnBuffersCollectionChanged;
            }
            _subscriptions.Clear();
            _viewModel = DataContext as ThumbnailViewerViewModel;
            if (_viewModel == null) {
                return;
            }
            ((INotifyCollectionChanged)_viewModel.Buffers).CollectionChanged += OnBuffersCollectionChanged;
            if (!(e.NewValue is ThumbnailViewerViewModel newViewModel)) {
                return;
            }
            _subscriptions.Add(_viewModel.AttachMethodUp(() => _viewModel.IsRunning, OnIsRunningChanged));
            _subscriptions.Add(_viewModel.AttachMethodUp(() => _viewModel.XOffset, OnXOffsetChanged));
            // Observed on the main scheduler so the handler removal runs on the UI thread.
            _subscriptions.Add(newViewModel.WhenDisposing.ObserveOn(_synchronizer.MainScheduler).Subscribe(OnViewModelDisposing));
            UpdateMatrixDimensions();
            UpdateScrollBar();
        }
        
        /// <summary>
        /// Detaches every event hooked in the constructor or for the view model, then disposes the
        /// subscription set.
        /// </summary>
        private void OnViewModelDisposing(IDisposable disposable) {
            SizeChanged -= OnSizeChanged;
            DataContextChanged -= OnDataContextChanged;
            IsVisibleChanged -= OnIsVisibleChanged;
            ViewportGrid.ManipulationInertiaStarting -= OnViewportManipulationInertiaStarting;
            ViewportGrid.ManipulationDelta -= OnViewportManipulationDelta;
            ViewportGrid.ManipulationCompleted -= OnViewportManipulationCompleted;
            ViewportGrid.TouchUp -= OnViewportTouchUp;
            ViewportGrid.PreviewMouseUp -= OnMouseInteraction;
            ViewportGrid.MouseWheel -= OnViewportMouseWheel;
            PanelScrollBar.GotMouseCapture -= OnMouseInteraction;
            _scrollBarValueDescriptor?.RemoveValueChanged(PanelScrollBar, OnScrollBarValueChanged);
            if (_viewModel != null) {
                ((INotifyCollectionChanged)_viewModel.Buffers).CollectionChanged -= OnBuffersCollectionChanged;
            }
            _subscriptions?.Dispose();
        }
        
        private void OnXOffsetChanged(int xOffset) {
            // With fewer than one row the column division below would be meaningless, so the
            // offset is ignored.
            if (_matrixDimensions.Height < 1f) {
                return;
            }
            // Integer division: with 3 rows, an XOffset of 10 maps to column 3.
            int column = xOffset / (int)_matrixDimensions.Height;
            if (_currentColumn == column) {
                return;
            }
            _currentColumn = column;
            PanelScrollBar.Value = _currentColumn;
        }
        
        private void OnScrollBarValueChanged(object sender, EventArgs e) {
            // Example with 3 rows and value 2.4: column 2, so XOffset becomes 6.
            int column = Convert.ToInt32(Math.Floor(PanelScrollBar.Value));
            if (_currentColumn != column && _viewModel != null) {
                _currentColumn = column;
                _viewModel.XOffset = _currentColumn * (int)_matrixDimensions.Height;
            }
            // With thumbnails 100 wide, a value of 2.4 gives an offset of -40; the margin below
            // never goes under zero.
            int offset = GetPartialColumnOffset(PanelScrollBar.Value);
            Surface.Margin = new Thickness(Math.Max(0, offset), 0.0, 0.0, 0.0);
            UpdateScrollAvailability();
        }
        
        private void UpdateScrollAvailability() {
            _canScrollBackward = PanelScrollBar.Value > 0.0;
            _canScrollForward = PanelScrollBar.Value < PanelScrollBar.Maximum;
        }
        
        /// <summary>
        /// Returns the negated product of thumbnail width and the fractional part of the value,
        /// rounded to an int.
        /// </summary>
        private int GetPartialColumnOffset(double value) {
            return -Convert.ToInt32(ThumbnailActualSize.Width * (value - Math.Truncate(value)));
        }
        
        private void OnBuffersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // The range is rebuilt before the new views are added.
            UpdateScrollBar();
            AddThumbnails(e.NewItems);
        }
        
        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            UpdateMatrixDimensions();
            UpdateScrollBar();
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e) {
            // Scrolls to the selected buffer only on the first load.
            if (_initialScrollDone) {
                return;
            }
            ScrollToThumbnail(_viewModel.SelectedBufferIndex);
            _initialScrollDone = true;
        }
        
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Work is skipped while hidden or running; becoming visible afterwards refreshes
            // layout and performs any pending scroll.
            if (e.NewValue.Equals(false) || _viewModel == null || _viewModel.IsRunning) {
                return;
            }
            UpdateMatrixDimensions();
            UpdateScrollBar();
            if (_scrollToSelectionPending) {
                _scrollToSelectionPending = false;
                ScrollToThumbnail(_viewModel.SelectedBufferIndex);
            }
        }
        
        private void OnViewportMouseWheel(object sender, MouseWheelEventArgs e) {
            // A positive wheel delta moves one column forward, any other delta one column back.
            if (e.Delta > 0) {
                PanelScrollBar.Value += 1.0;
                return;
            }
            PanelScrollBar.Value -= 1.0;
        }
        
        private void OnViewportManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e) {
            Vector velocity = e.TranslationBehavior.InitialVelocity;
            // Horizontal speeds below the ValueTable threshold are marked handled and do not count
            // as a swipe.
            if (Math.Abs(velocity.X) < ValueTable.GetDouble(4)) {
                e.Handled = true;
                return;
            }
            // A deceleration of zero is set on the translation behaviour, and the swipe flag is
            // raised.
            e.TranslationBehavior.DesiredDeceleration = 0.0;
            _isSwiping = true;
        }
        
        private void OnViewportManipulationDelta(object sender, ManipulationDeltaEventArgs e) {
            // A zero thumbnail width would make the division below invalid, and mouse-driven
            // manipulation is ended so only touch drags scroll here.
            if (ThumbnailActualSize.Width == 0 || _isMouseInteraction) {
                e.Complete();
                return;
            }
            // Dragging left scrolls forward: a translation of -50 with thumbnails 100 wide adds
            // 0.5 columns.
            double newValue = PanelScrollBar.Value - e.DeltaManipulation.Translation.X / ThumbnailActualSize.Width;
            // Past either end the manipulation is ended, but the value is still assigned this
            // time.
            if (newValue.CompareTo(PanelScrollBar.Maximum) > 0 || newValue.CompareTo(PanelScrollBar.Minimum) < 0) {
                e.Complete();
            }
            PanelScrollBar.Value = newValue;
        }
        
        private void OnViewportManipulationCompleted(object sender, ManipulationCompletedEventArgs e) {
            // A manipulation that did not become a swipe is treated as a tap on a thumbnail.
            if (!_isSwiping) {
                RaiseTouchOnHitThumbnail();
            }
            _isSwiping = false;
            _isMouseInteraction = false;
        }
        
        private void OnViewportTouchUp(object sender, TouchEventArgs e) {
            // Position is taken relative to Surface so it matches the hit test against its
            // children.
            _lastTouchPosition = e.TouchDevice.GetTouchPoint(Surface).Position;
            _lastTouchUpArgs = e;
        }
        
        private void OnMouseInteraction(object sender, MouseEventArgs e) {
            _isMouseInteraction = true;
        }
        
        private void RaiseTouchOnHitThumbnail() {
            // Only the first child whose hit test succeeds receives the replayed event.
            foreach (UIElement child in Surface.Children) {
                if (child.InputHitTest(_lastTouchPosition) != null) {
                    child.RaiseEvent(_lastTouchUpArgs);
                    return;
                }
            }
        }
        
        private void OnIsRunningChanged(bool isRunning) {
            // Only the transition to not running matters; the scroll waits for visibility in
            // OnIsVisibleChanged.
            if (isRunning) {
                return;
            }
            _scrollToSelectionPending = true;
        }
        
        private void ScrollToThumbnail(int index) {
            // Nothing can be placed until the surface, thumbnails and rows have size.
            if (Surface.Width < 1.0 || ThumbnailActualSize.Width < 1 || _matrixDimensions.Height <= 0f) {
                return;
            }
            float rows = _matrixDimensions.Height;
            float columns = _matrixDimensions.Width;
            // The index is clamped to the valid range; with no thumbnails it ends up at 0.
            if (index >= TotalThumbnailNumber) {
                index = TotalThumbnailNumber - 1;
            }
            if (index < 0) {
                index = 0;
            }
            // Float division: 20 thumbnails in 2 rows give 10 columns; any remainder adds one
            // column.
            float totalColumns = TotalThumbnailNumber / rows;
            if (TotalThumbnailNumber % rows > 0f) {
                totalColumns += 1f;
            }
            // The target column also uses float division. Example with 2 rows, 4.5 visible
            // columns, 20 thumbnails and index 7: 3.5 plus 1 gives 4.5, which is neither past 10 -
            // 2.25 nor below 2.25, so the value becomes 4.5 - 2.75 = 1.75.
            float column = index / rows;
            if (index % rows > 0f) {
                column += 1f;
            }
            // Targets within half a view of the end pin to the maximum; those within half a view
            // of the start pin to zero.
            if (column > totalColumns - columns / 2f) {
                PanelScrollBar.Value = PanelScrollBar.Maximum;
                return;
            }
            if (column < columns / 2f) {
                PanelScrollBar.Value = 0.0;
                return;
            }
            PanelScrollBar.Value = column - (columns + 1f) / 2f;
        }
        
        private void UpdateScrollBar() {
            // Both dimensions must be known; UpdateMatrixDimensions is the only place they are
            // set.
            if (_matrixDimensions.Height.Equals(0f) || _matrixDimensions.Width.Equals(0f)) {
                return;
            }
            PanelScrollBar.ViewportSize = _matrixDimensions.Width;
            // With 20 thumbnails, 2 rows and 4.5 visible columns the maximum is ceil(10) - 4.5 + 1
            // = 6.5.
            PanelScrollBar.Maximum = Math.Ceiling(TotalThumbnailNumber / _matrixDimensions.Height) - _matrixDimensions.Width + 1.0;
            // The range is set before scrolling, because ScrollToThumbnail may assign the maximum.
            ScrollToThumbnail(_viewModel.SelectedBufferIndex);
            UpdateScrollAvailability();
        }
        
        private void UpdateMatrixDimensions() {
            // A zero thumbnail size leaves the previous dimensions untouched.
            if (ThumbnailActualSize.Height == 0 || ThumbnailActualSize.Width == 0) {
                return;
            }
            // Example: a width of 450, a viewport height of 250 and 100 by 100 thumbnails give 4.5
            // columns and floor(2.5) = 2 rows.
            float columns = (float)ActualWidth / ThumbnailActualSize.Width;
            int rows = Convert.ToInt32(Math.Floor(ViewportGrid.ActualHeight / ThumbnailActualSize.Height));
            rows = Math.Max(1, rows);
            _matrixDimensions = new SizeF(columns, rows);
            // The view model receives Size.Ceiling of the matrix, so a partly visible column is
            // counted.
            _viewModel.ThumbnailMatrixDimensions = Size.Ceiling(_matrixDimensions);
        }
        
        private static void OnTotalThumbnailNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is WaveformNavigatorPanel panel) {
                // Routes the change through the CLR setter so the scroll bar update in it runs.
                panel.TotalThumbnailNumber = Convert.ToInt32(e.NewValue);
            }
        }
        
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is WaveformNavigatorPanel panel) {
                panel.AddThumbnails(e.NewValue as IEnumerable);
            }
        }
        
        private static void OnThumbnailSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is WaveformNavigatorPanel panel) {
                panel.ThumbnailActualSize = (Size)e.NewValue;
            }
        }
        
        private void OnIncrementButtonClick(object sender, RoutedEventArgs e) {
            // The page scroll is invoked on the main thread through the synchronizer and blocks
            // until it returns.
            _synchronizer.InvokeOnMainThreadAsync<bool>(ScrollForwardOnePage).Wait();
        }
        
        private void OnDecrementButtonClick(object sender, RoutedEventArgs e) {
            _synchronizer.InvokeOnMainThreadAsync<bool>(ScrollBackwardOnePage).Wait();
        }
        
        private bool ScrollForwardOnePage() {
            // Both parts are truncated: a value of 2.7 with 4.5 visible columns gives 2 + 4 = 6.
            PanelScrollBar.Value = (int)PanelScrollBar.Value + (int)_matrixDimensions.Width;
            return true;
        }
        
        private bool ScrollBackwardOnePage() {
            PanelScrollBar.Value = (int)PanelScrollBar.Value - (int)_matrixDimensions.Width;
            return true;
        }
    }
}
