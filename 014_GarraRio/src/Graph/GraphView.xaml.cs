/*
 * Connects a graph view model to its WPF surface. Rendered frames from the view model's Image
 * property are copied into a reusable WriteableBitmap that the pixel presenter shows. Mouse, touch
 * and stylus input are converted from view coordinates to drawing coordinates using the view
 * model's scale factors and sent to its commands. The view also places the input tooltip, the
 * ruler box and the zoom overview, and swaps cursors when touch starts or ends. The size sent to
 * the view model, the bitmap DPI and every pointer conversion use the same
 * ScaleFactorX/ScaleFactorY, so drawing pixels and view positions stay in step.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Converters;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Helpers;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Mouse;
using Velbebex.Common.Types.Touch;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.Graph;
using Cursors = Velbebex.Interfaces.Drawing.Cursors;
using Point = System.Windows.Point;
using PPoint = Velbebex.Common.Types.Drawing.Point;
using PSize = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.Graph
{
    /// <summary>
    ///     Interaction logic for GraphView.xaml
    /// </summary>
    internal sealed partial class GraphView
    {
        /// <summary>
        /// Registered under the name taken from the ImagePosition expression, with a zero Thickness
        /// as default; only this class can set it.
        /// </summary>
        private static readonly DependencyProperty ImagePositionProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<GraphView>(view => view.ImagePosition),
                typeof(Thickness), typeof(GraphView), new UIPropertyMetadata(default(Thickness)));

        /// <summary>
        /// Set on each DataContextChanged that carries a GraphViewModel; until then resize, redraw
        /// and pointer forwarding do nothing.
        /// </summary>
        private GraphViewModel viewModel;
        /// <summary>
        /// Kept between frames and replaced only when an incoming image has a different pixel size.
        /// </summary>
        private WriteableBitmap bitmap;
        protected readonly OnPixelBitmapAdapter PixelPresenter;
        /// <summary>
        /// Last cursor the view model asked for, kept so it can be restored when the final touch
        /// leaves the input grid.
        /// </summary>
        private Cursors currentCursor;
        private bool isTouchOver;
        /// <summary>
        /// Set by the floating container's touch down; while true the graph's touch and stylus
        /// handlers ignore input, and the next leave or up event clears it instead of being
        /// forwarded.
        /// </summary>
        private bool isFloatingContainerTouched;
        private readonly CompositeDisposable disposables;
        /// <summary>
        /// Distance between the tooltip and its anchor or the view edges: 10 after a mouse down,
        /// replaced by a table value after a touch or stylus down.
        /// </summary>
        private int tooltipOffset = 10;

        public Thickness ImagePosition
        {
            get => (Thickness)GetValue(ImagePositionProperty);
            private set => SetValue(ImagePositionProperty, value);
        }

        public GraphView()
        {
            InitializeComponent();
            // Inserted at index 0 so the presenter renders beneath the grid's other children, such
            // as annotations and tooltips.
            PixelPresenter = new OnPixelBitmapAdapter(new OnPixelBitmap());
            ImageGrid.Children.Insert(0, PixelPresenter.Element);
            var compositeDisposable = new CompositeDisposable();
            // Only a non-null GraphViewModel reaches OnDataContextChanged; a data context of any
            // other type is ignored.
            compositeDisposable.Add(Observable
                .FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(h => DataContextChanged += h,
                    h => DataContextChanged -= h)
                .Select(e => e.EventArgs.NewValue as GraphViewModel)
                .Where(vm => vm != null)
                .Subscribe(OnDataContextChanged));
            compositeDisposable.Add(Observable
                .FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => Loaded += h, h => Loaded -= h)
                .Subscribe(_ => Redraw()));
            // Ignores layout passes until the presenter's width reaches the ValueTable threshold,
            // then positions the ruler box once; Take(1) ends the subscription after that.
            compositeDisposable.Add(Observable
                .FromEventPattern<EventHandler, EventArgs>(h => LayoutUpdated += h, h => LayoutUpdated -= h)
                .SkipWhile(_ => Math.Abs(PixelPresenter.ActualWidth) < ValueTable.GetDouble(43))
                .Take(1)
                .Subscribe(_ => UpdateRulerMeasurementPosition()));
            // These subscriptions are made only in the constructor, so once Unloaded disposes them
            // the view stops reacting to data context, load and layout events.
            compositeDisposable.Add(Observable
                .FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => Unloaded += h, h => Unloaded -= h)
                .Subscribe(_ => OnUnloaded()));
            disposables = compositeDisposable;
        }

        private void OnDataContextChanged(GraphViewModel vm)
        {
            viewModel = vm;
            // Each registration is handed to the view model's ShouldDispose, not to this view's
            // disposables.
            vm.ShouldDispose(vm.AttachMethodUp(() => viewModel.Image, DrawImage));
            vm.ShouldDispose(vm.AttachMethodUp(() => viewModel.ClickInfoVisibility, OnClickInfoVisibility));
            vm.ShouldDispose(vm.AttachMethodUp(() => viewModel.TooltipLocation, OnTooltipLocationChanged));
            vm.ShouldDispose(vm.AttachMethodUp(() => viewModel.Cursor, OnCursorChanged));
        }

        private void OnUnloaded()
        {
            disposables?.Dispose();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo e)
        {
            // Resize is called before the base handler, so the view model learns the new drawing
            // size during the same size change.
            Resize(e.NewSize.Width, e.NewSize.Height);
            base.OnRenderSizeChanged(e);
        }

        private void Redraw()
        {
            // Resizes first so the redraw request is built for the current size.
            Resize(ActualWidth, ActualHeight);

            InputTooltip.IsClosed = true;

            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            var requestRedraw = scopeViewModel.RequestRedraw;
            if (requestRedraw == null) return;
            // RequestRedraw runs with a null parameter; with no view model or no command there is
            // no redraw.
            requestRedraw.Execute(null);
        }

        private void Resize(double width, double height)
        {
            if (viewModel == null) return;
            // Rounds up so the drawing covers the whole view, for example 100.4 × 1.5 = 150.6
            // becomes 151 pixels.
            var width1 = Math.Ceiling(width * viewModel.ScaleFactorX);
            var height1 = Math.Ceiling(height * viewModel.ScaleFactorY);

            viewModel.Size = new PSize((int)width1, (int)height1);
        }

        /// <summary>
        /// Reads the control height dependency property and subtracts 5; used as the top margin of
        /// the ruler box and the least top margin of the zoom overview.
        /// </summary>
        private int TopOffset => (int)GetValue(Helpers.Definitions.Dimensions.ControlHeightProperty) - 5;

        private void RulerMeasurementBoxOnOpened(object? sender, RoutedEventArgs e)
        {
            UpdateRulerMeasurementPosition();
        }

        private void UpdateRulerMeasurementPosition()
        {
            // Centers the box over the presenter, for example (800 / 2) − (200 / 2) = 300, rounded
            // to a whole unit.
            var posX = PixelPresenter.ActualWidth / 2 - RulerMeasurementBox.BodyContentControl.ActualWidth / 2;
            posX = Math.Round(posX);

            RulerMeasurementBox.AnchoredMargin = new Thickness(posX, TopOffset, 0, 0);
        }

        private void ZoomOverviewOnOpened(object? sender, RoutedEventArgs e)
        {
            // The vertical position is never above TopOffset; both heights are divided by the same
            // table value before they are subtracted.
            var posY = Math.Max(TopOffset,
                PixelPresenter.ActualHeight / ValueTable.GetDouble(42) - ZoomOverview.BodyContentControl.ActualHeight / ValueTable.GetDouble(42));
            // Places the overview's right edge a table-defined distance in from the presenter's
            // right edge.
            var posX = PixelPresenter.ActualWidth - ZoomOverview.BodyContentControl.ActualWidth - ValueTable.GetDouble(10);

            ZoomOverview.AnchoredMargin = new Thickness(posX, posY, 0, 0);
        }

        private void MoveTooltip(Point anchorPoint)
        {
            // Invoke blocks until PlaceTooltip runs at ContextIdle, which is below layout and
            // render priority, so the tooltip's ActualWidth and ActualHeight reflect its current
            // content.
            InputTooltip.Dispatcher.Invoke(() => PlaceTooltip(anchorPoint), DispatcherPriority.ContextIdle);
        }

        private void PlaceTooltip(Point anchorPoint)
        {
            var width = InputTooltip.ActualWidth;
            var height = InputTooltip.ActualHeight;

            // Puts the tooltip above the anchor. If that would cross the top edge it goes below:
            // anchor Y 20, height 40 and offset 10 give −30, so top becomes 30.
            var top = anchorPoint.Y - height - tooltipOffset;
            if (top < 0)
                top = anchorPoint.Y + tooltipOffset;

            // Centers horizontally and then clamps to both edges: width 120 at anchor X 280 in a
            // 300-wide view gives 220, and 220 + 120 > 290, so left becomes 170.
            var left = anchorPoint.X - width / 2;
            if (left < tooltipOffset)
                left = tooltipOffset;
            if (left + width > ActualWidth - tooltipOffset)
                left = ActualWidth - tooltipOffset - width;

            InputTooltip.LeftAnchor = left;
            InputTooltip.TopAnchor = top;
        }

        private void OnTooltipLocationChanged(PPoint location)
        {
            // The location comes in drawing coordinates and is converted back to view coordinates
            // before placement.
            MoveTooltip(GetSize(location));
        }

        private void OnClickInfoVisibility(bool visible)
        {
            InputTooltip.IsClosed = !visible;
        }

        private Velbebex.Common.Types.Touch.TouchInput GetTouchInput(TouchEventArgs e)
        {
            var touchPoint = e.GetTouchPoint(this);
            // Touch points are measured relative to this view and keep the touch device id, so the
            // view model can tell simultaneous contacts apart.
            var touchInput = CreateTouchInput(touchPoint.Position, e.TouchDevice.Id);
            return touchInput;
        }

        private Velbebex.Common.Types.Touch.TouchInput GetTouchInput(StylusEventArgs e)
        {
            var position = e.GetPosition(this);
            // Stylus input uses the same TouchInput type with the stylus device id.
            var touchInput = CreateTouchInput(position, e.StylusDevice.Id);
            return touchInput;
        }

        private Velbebex.Common.Types.Touch.TouchInput CreateTouchInput(Point position, int id)
        {
            var touchLocation = GetDrawingPoint(position);
            var touchInput = new Velbebex.Common.Types.Touch.TouchInput(touchLocation, id);
            return touchInput;
        }

        private void OnCursorChanged(Cursors cursor)
        {
            currentCursor = cursor;
            // While a finger is over the input grid, the new cursor is only remembered;
            // OnTouchLeaveInputGrid applies it later.
            if (isTouchOver)
                return;
            Cursor = GetCursor(cursor);
        }

        private void OnTouchEnterInputGrid(object? sender, TouchEventArgs e)
        {
            // Removes this element's own cursor override during touch.
            Cursor = null;
            isTouchOver = true;
        }

        private void OnTouchLeaveInputGrid(object? sender, TouchEventArgs e)
        {
            // Restores the cursor only when no other touches remain over the element.
            if (sender is UIElement element && !element.AreAnyTouchesOver)
            {
                isTouchOver = false;
                Cursor = GetCursor(currentCursor);
            }
        }

        private Point GetSize(PPoint point)
        {
            // Inverse of GetDrawingPoint, with each coordinate truncated: (151, 90) at scale 1.5
            // gives (100, 60).
            return new Point((int)(point.X / viewModel.ScaleFactorX), (int)(point.Y / viewModel.ScaleFactorY));
        }

        private PPoint GetDrawingPoint(Point point)
        {
            // Converts view units to drawing pixels, truncating: (100.7, 40.2) at scale 1.5 gives
            // (151, 60).
            var size = new PPoint((int)(point.X * viewModel.ScaleFactorX), (int)(point.Y * viewModel.ScaleFactorY));

            return size;
        }

        private void OnPreviewMouseDown(object? sender, MouseButtonEventArgs e)
        {
            // Only reacts when the handler is attached to the view itself.
            if (sender is not GraphView)
                return;
            if (AnnotationItems == null || !(AnnotationItems.Items.Count > 0))
                return;

            // Clears the selection of each selected text annotation whose grid does not contain
            // the press point, and moves focus back to this view.
            foreach (var item in AnnotationItems.Items)
            {
                if (AnnotationItems.ItemContainerGenerator.ContainerFromItem(item) is ContentPresenter contentPresenter)
                {
                    // Takes the first TextAnnotationView found in the item container's visual
                    // tree.
                    var children = FindVisualChildren<Annotations.TextAnnotationView>(contentPresenter);
                    var gridPosition = GetVisualArea(children.Content as Grid);
                    if (!gridPosition.Contains(e.GetPosition(this)) && children.Selected)
                    {
                        children.ClearSelection();
                        Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search in child order that returns the first match at any depth, or null
        /// when the subtree has none.
        /// </summary>
        private static T FindVisualChildren<T>(DependencyObject parentObject) where T : DependencyObject
        {
            var count = VisualTreeHelper.GetChildrenCount(parentObject);
            for (var i = 0; i < count; i++)
            {
                var childObject = VisualTreeHelper.GetChild(parentObject, i);
                if (childObject is T castChild)
                    return castChild;

                var complexChild = FindVisualChildren<T>(childObject);
                if (complexChild != null)
                    return complexChild;
            }

            return null;
        }

        private void DrawImage(IImage e)
        {
            if (e == null)
                return;
            // A new bitmap is made when there is none yet or the frame size differs. Its DPI is 96
            // times the scale factor, so its logical size equals pixel size divided by scale,
            // which matches the size sent in Resize.
            if (bitmap == null || e.Width != bitmap.PixelWidth || e.Height != bitmap.PixelHeight)
            {
                bitmap = new WriteableBitmap(e.Width, e.Height, 96.0 * viewModel.ScaleFactorX, 96.0 * viewModel.ScaleFactorY, PixelFormats.Bgra32, null);
                PixelPresenter.SetSource(bitmap);
            }

            // Waits up to 10 ms for the back buffer lock; if it is not acquired this frame is not
            // written.
            if (bitmap.TryLock(new Duration(TimeSpan.FromMilliseconds(10))))
            {
                var sourceRect = new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
                // The stride is width × 4 because Bgra32 uses 4 bytes per pixel.
                bitmap.WritePixels(sourceRect, e.GetPixelData(), e.Width * 4, 0, 0);
                bitmap.Unlock();
            }

            // The image is disposed after use whether or not the lock succeeded, so this method
            // owns each image it receives.
            e.Dispose();
        }

        private static Cursor GetCursor(Cursors cursor)
        {
            var cursors = System.Windows.Input.Cursors.Arrow;
            // Cases are the enum's integer value minus one, so value 1 gives case 0 (SizeNS) and
            // value 0 gives −1, which keeps Arrow, as does any value without a case.
            switch ((int)cursor - 1)
            {
                case 0:
                    cursors = System.Windows.Input.Cursors.SizeNS;
                    break;
                case 2:
                    cursors = CursorCatalog.HandOpenCursor;
                    break;
                case 7:
                    cursors = CursorCatalog.HandClosedCursor;
                    break;
                case 4:
                    cursors = CursorCatalog.HorizontalSplitCursor;
                    break;
                case 5:
                    cursors = CursorCatalog.VerticalSplitCursor;
                    break;
                case 11:
                    cursors = System.Windows.Input.Cursors.IBeam;
                    break;
                case 12:
                    cursors = System.Windows.Input.Cursors.Wait;
                    break;
                case 13:
                    cursors = System.Windows.Input.Cursors.SizeAll;
                    break;
                case 14:
                    cursors = System.Windows.Input.Cursors.SizeNWSE;
                    break;
                case 15:
                    cursors = System.Windows.Input.Cursors.SizeNESW;
                    break;
                case 16:
                    cursors = System.Windows.Input.Cursors.SizeWE;
                    break;
                case 1:
                    cursors = System.Windows.Input.Cursors.Cross;
                    break;
                case 8:
                    cursors = System.Windows.Input.Cursors.Hand;
                    break;
            }

            return cursors;
        }

        private void OnScopeGraphMouseMove(object sender, MouseEventArgs e)
        {
            // Mouse events raised by a stylus carry a StylusDevice. They are skipped here because
            // the stylus handlers already forward that input.
            if (e.StylusDevice != null) return;

            // The tooltip check uses GraphCanvas coordinates, the same space GetVisualArea
            // returns. The tooltip is moved only while the pointer is inside it.
            var position = e.GetPosition(GraphCanvas);
            if (IsInTooltip(position))
                MoveTooltip(new Point(Convert.ToInt32(position.X), Convert.ToInt32(position.Y)));

            var position1 = e.GetPosition(this);
            var drawingPoint = GetDrawingPoint(position1);

            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            // Plain moves are sent with no button flags.
            scopeViewModel.MouseEvent.Execute(new MouseInput(drawingPoint, MouseButtons.None));
        }

        private void OnScopeGraphMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Ignores the press while any element already holds mouse capture.
            if (Mouse.Captured != null || e.StylusDevice != null)
                return;

            // Capturing ImageGrid keeps move and up events coming when the pointer leaves the view
            // during a drag.
            Mouse.Capture(ImageGrid);
            tooltipOffset = 10;
            var position = e.GetPosition(this);
            var drawingPoint = GetDrawingPoint(position);

            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            // MouseDown is combined with the button that changed, taken from ChangedButton.
            scopeViewModel.MouseEvent.Execute(new MouseInput(drawingPoint, MouseButtons.MouseDown | GetMouseButtons(e)));
        }

        private void OnScopeGraphMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;

            var position = e.GetPosition(this);
            var drawingPoint = GetDrawingPoint(position);

            var scopeViewModel = viewModel;
            if (scopeViewModel != null)
                scopeViewModel.MouseEvent.Execute(new MouseInput(drawingPoint, MouseButtons.MouseUp | GetMouseButtons(e)));

            // Capture is released only when no button is still pressed, so releasing one of two
            // held buttons keeps the drag going.
            if (GetSafeValue(e) == MouseButtons.None)
            {
                Mouse.Capture(null);
            }

            if (viewModel != null)
            {
                if (viewModel.IsToolInProgress)
                {
                    // While a tool is in progress the up event is marked handled so it stops here.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Reports a single pressed button from the current state; later checks win, so with left
        /// and right both down this returns RightButton.
        /// </summary>
        private static MouseButtons GetSafeValue(MouseEventArgs e)
        {
            var n = MouseButtons.None;
            if (e.LeftButton == MouseButtonState.Pressed)
                n = MouseButtons.LeftButton;
            if (e.RightButton == MouseButtonState.Pressed)
                n = MouseButtons.RightButton;
            if (e.MiddleButton == MouseButtonState.Pressed)
                n = MouseButtons.MiddleButton;

            return n;
        }

        private bool IsInTooltip(Point position)
        {
            var rect = GetVisualArea(InputTooltip);
            return rect.Contains(position);
        }

        private Rect GetVisualArea(FrameworkElement element)
        {
            // The element must be a visual descendant of GraphCanvas for TransformToAncestor to
            // succeed.
            var generalTransform = element.TransformToAncestor(GraphCanvas);
            var point1 = generalTransform.Transform(new Point(0, 0));
            var point2 = generalTransform.Transform(new Point(element.ActualWidth, element.ActualHeight));

            // Rect built from two corners, so the area spans the element's transformed top-left to
            // bottom-right.
            return new Rect(point1, point2);
        }

        // since however the buttons are mapped in WPF has no use for Graph app we need this one
        private static MouseButtons GetMouseButtons(MouseButtonEventArgs e)
        {
            // Maps the button that raised the event, unlike GetSafeValue, which reads the buttons
            // held at the moment.
            switch (e.ChangedButton)
            {
                case System.Windows.Input.MouseButton.Left:
                    return MouseButtons.LeftButton;
                case System.Windows.Input.MouseButton.Middle:
                    return MouseButtons.MiddleButton;
                case System.Windows.Input.MouseButton.Right:
                    return MouseButtons.RightButton;
                case System.Windows.Input.MouseButton.XButton1:
                    return MouseButtons.XButton1;
                case System.Windows.Input.MouseButton.XButton2:
                    return MouseButtons.XButton2;
                default:
                    return MouseButtons.None;
            }
        }

        private void OnScopeGraphMouseLeave(object sender, MouseEventArgs e)
        {
            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            // The sender itself is passed to the enter and leave commands, not a position.
            scopeViewModel.LeaveEvent.Execute(sender);
        }

        private void OnScopeGraphMouseEnter(object sender, MouseEventArgs e)
        {
            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            scopeViewModel.EnterEvent.Execute(sender);
        }

        private void OnScopeGraphMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(this);
            var drawingPoint = GetDrawingPoint(position);

            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            // Double clicks carry the drawing position and no button flags.
            scopeViewModel.MouseDoubleClick.Execute(new MouseInput(drawingPoint, MouseButtons.None));
        }

        private void OnScopeGraphMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var position = e.GetPosition(this);
            var drawingPoint = GetDrawingPoint(position);

            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            // The wheel Delta is passed through unchanged as the third MouseInput argument.
            scopeViewModel.WheelScrollEvent.Execute(new MouseInput(drawingPoint, MouseButtons.None, e.Delta));
        }

        private void OnPreviewMouseUpDown(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice == null)
            {
                // For non-stylus mouse events during a tool operation, preview events are marked
                // handled unless they come from a FloatingContainer, so controls in floating
                // containers still get their clicks.
                if (viewModel.IsToolInProgress && !(sender is FloatingContainer))
                    e.Handled = true;
            }
        }

        private void OnScopeGraphTouchLeave(object? sender, TouchEventArgs e)
        {
            // A leave after a floating container touch is consumed here: it clears the flag and is
            // not forwarded.
            if (isFloatingContainerTouched)
            {
                isFloatingContainerTouched = false;
                return;
            }
            e.Handled = true;
            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            scopeViewModel.TouchLeaveEvent.Execute(GetTouchInput(e));
        }

        private void OnScopeGraphTouchDown(object? sender, TouchEventArgs e)
        {
            if (isFloatingContainerTouched)
                return;

            e.Handled = true;
            // Touch uses a larger tooltip offset read from the table, so the tooltip sits farther
            // from the finger.
            tooltipOffset = ValueTable.GetInt(37);
            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            // Touch and stylus down both go to TouchEnterEvent with a drawing-space TouchInput.
            scopeViewModel.TouchEnterEvent.Execute(GetTouchInput(e));
        }

        private void OnScopeGraphStylusDown(object sender, StylusDownEventArgs e)
        {
            if (isFloatingContainerTouched)
                return;

            e.Handled = true;
            tooltipOffset = ValueTable.GetInt(37);
            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            scopeViewModel.TouchEnterEvent.Execute(GetTouchInput(e));
        }

        private void OnScopeGraphStylusMove(object sender, StylusEventArgs e)
        {
            // Marked handled before the checks, so moves that are ignored are also kept from
            // bubbling.
            e.Handled = true;

            // InAir means the pen is hovering without contact; those moves are not forwarded.
            if (e.InAir || isFloatingContainerTouched)
                return;

            var input = GetTouchInput(e);
            var touchLocation = input.TouchLocation;
            // The tooltip test uses view coordinates, while the tooltip is moved to the touch
            // location converted back from drawing space.
            if (IsInTooltip(e.GetPosition(this)))
                MoveTooltip(GetSize(touchLocation));

            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            scopeViewModel.TouchMoveEvent.Execute(input);
        }

        private void OnScopeGraphTouchMove(object? sender, TouchEventArgs e)
        {
            if (isFloatingContainerTouched)
                return;

            var touchInput = GetTouchInput(e);
            var touchLocation = touchInput.TouchLocation;
            // Same tooltip rule as stylus moves, using the touch point relative to this view.
            if (IsInTooltip(e.GetTouchPoint(this).Position))
                MoveTooltip(GetSize(touchLocation));

            e.Handled = true;
            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            scopeViewModel.TouchMoveEvent.Execute(touchInput);
        }

        private void OnScopeGraphStylusLeave(object sender, StylusEventArgs e)
        {
            if (isFloatingContainerTouched)
            {
                isFloatingContainerTouched = false;
                return;
            }
            e.Handled = true;
            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            scopeViewModel.TouchLeaveEvent.Execute(GetTouchInput(e));
        }

        private void OnScopeGraphStylusUp(object sender, StylusEventArgs e)
        {
            // As with leave, an up event after a floating container touch only resets the flag.
            if (isFloatingContainerTouched)
            {
                isFloatingContainerTouched = false;
                return;
            }
            if (viewModel != null)
            {
                if (viewModel.IsToolInProgress)
                {
                    // Stylus up is marked handled only while a tool is in progress, but it is
                    // forwarded as TouchLeaveEvent in both cases.
                    e.Handled = true;
                }
            }
            var scopeViewModel = viewModel;
            if (scopeViewModel == null) return;
            scopeViewModel.TouchLeaveEvent.Execute(GetTouchInput(e));
        }

        private void FloatingContainerTouchDown(object? sender, TouchEventArgs e)
        {
            // This flag is shared by every graph touch and stylus handler, and the touch up below
            // or the next graph leave or stylus up clears it.
            isFloatingContainerTouched = true;
        }

        private void FloatingContainerTouchUp(object? sender, TouchEventArgs e)
        {
            isFloatingContainerTouched = false;
        }
    }
}
