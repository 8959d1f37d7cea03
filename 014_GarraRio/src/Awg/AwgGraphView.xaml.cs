/*
 * Connects a WPF user control to its graph view model. When the data context becomes an
 * AwgGraphViewModel, it subscribes to the image and cursor properties, copies each image into a
 * BGRA bitmap shown in GraphBitmap, and then disposes the image. Control size and pointer
 * positions are multiplied by the view model's scale factors and rounded up, then sent back as the
 * graph size, mouse position or touch position. Mouse, wheel and stylus input become view model
 * commands. The other handlers rely on vm already being set by the data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types;
using GarraRio.Wpf;
using Velbebex.ViewModels.Awg;
using GarraRio.Wpf.Dialogs;
using Velbebex.MVVM.Base;
using Velbebex.Common.Types.Drawing.Interfaces;
using GarraRio.Wpf.Controls;
using Point = System.Windows.Point;
using Converters;
using Velbebex.Common.Types.Drawing;

namespace GarraRio.Wpf.Awg {
    /// <summary>
    /// Interaction logic for AwgGraphView.xaml
    /// </summary>
    internal sealed partial class AwgGraphView : UserControl {
        /// <summary>
        /// Set between stylus down and stylus up. While it is true, OnMouseMove ignores moves and
        /// OnMouseLeave skips its final position update, so mouse events raised during touch cannot
        /// overwrite the touch position.
        /// </summary>
        private bool touchDownMouseOver = false;
        private WriteableBitmap writeableBitmap;
        private AwgGraphViewModel vm;
        public AwgGraphView() {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            vm = e.NewValue as AwgGraphViewModel;
            if (vm == null)
                return;
            // The handle from each attachment goes to ShouldDispose. Both cursor flags share one
            // handler, because UpdateCursor reads them together.
            vm.ShouldDispose(vm.AttachMethodUp(() => vm.Image, OnImageChanged));
            vm.ShouldDispose(vm.AttachMethodUp(() => vm.ShowHandCursor, OnCursorStateChanged));
            vm.ShouldDispose(vm.AttachMethodUp(() => vm.ShowCrossCursor, OnCursorStateChanged));
        }

        private void OnImageChanged(IImage image) {
            if (image == null) return;
            // Images that arrive while the control is not loaded are disposed without being drawn.
            if (!IsLoaded) {
                image.Dispose();
                return;
            }

            // The bitmap is rebuilt only when it is missing or its pixel size differs. For
            // example, an 800x600 bitmap receiving an 801x600 image is recreated.
            if (writeableBitmap == null || image.Width != writeableBitmap.PixelWidth
                || image.Height != writeableBitmap.PixelHeight)
                RecreateBitmap(image.Width, image.Height);

            // If the lock is not acquired within 15 ms, the frame is skipped rather than blocking.
            // The image is still disposed afterwards.
            if (writeableBitmap.TryLock(new Duration(TimeSpan.FromMilliseconds(15)))) {
                var sourceRect = new Int32Rect(0, 0, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight);
                // The stride is width times 4 because Bgra32 uses four bytes per pixel, so an
                // 800-pixel row is 3200 bytes.
                writeableBitmap.
                    WritePixels(sourceRect, image.GetPixelData(), image.Width * 4, 0, 0);
                writeableBitmap.Unlock();
            }

            image.Dispose();
        }

        private void OnCursorStateChanged(bool value) {
            UpdateCursor();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            UpdateGraphSize(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
            base.OnRenderSizeChanged(sizeInfo);
        }

        private void UpdateGraphSize(double width, double height) {

            // Converts the logical size to pixels, rounding up. For example, width 100.2 at scale
            // 1.25 gives 125.25, which becomes 126.
            var scaledGraphWidth = Math.Ceiling(width * vm.ScaleFactorX);
            var scaledGraphHeight = Math.Ceiling(height * vm.ScaleFactorY);
            vm.Size = new Velbebex.Common.Types.Drawing.Size((int)scaledGraphWidth, (int)scaledGraphHeight);
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            vm.MouseLeftButtonDown.Execute(null);
            // Capture keeps move and button-up events arriving while the button is held outside
            // the bitmap. OnMouseLeftButtonUp releases it.
            Mouse.Capture(GraphBitmap);
        }

        private void OnMouseMove(object sender, MouseEventArgs e) {
            if (touchDownMouseOver) return;
            var point = e.GetPosition(GraphBitmap);
            PerformMouseMove(point);
        }

        private void PerformMouseMove(Point point) {
            var newPoint = ConvertToGraphPoint(point);
            vm.MousePosition = newPoint;
        }
        private Velbebex.Common.Types.Drawing.Point ConvertToGraphPoint(Point point) {
            // Uses the same rounding as UpdateGraphSize. For example, X 10.5 at scale 1.5 gives
            // 15.75, which becomes 16.
            var scaledGraphPositionX = (int)Math.Ceiling(point.X * vm.ScaleFactorX);
            var scaledGraphPositionY = (int)Math.Ceiling(point.Y * vm.ScaleFactorY);
            return new Velbebex.Common.Types.Drawing.Point(scaledGraphPositionX, scaledGraphPositionY);
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            vm.MouseLeftButtonUp.Execute(null);
            Mouse.Capture(null);
        }

        private void OnMouseEnter(object sender, MouseEventArgs e) {
            var point = e.GetPosition(GraphBitmap);
            // Entering with the left button held replays a press and the entry position, so a drag
            // continues. Otherwise a release is sent, so no stale pressed state remains.
            if (e.LeftButton == MouseButtonState.Pressed) {
                vm.MouseLeftButtonDown.Execute(null);
                PerformMouseMove(point);
            } else vm.MouseLeftButtonUp.Execute(null);
            vm.MouseOverGraph = true;
        }

        private void UpdateCursor() {
            // Cross wins when both flags are true.
            if (vm.ShowCrossCursor) {
                Cursor = Cursors.Cross;
            } else if (vm.ShowHandCursor) {
                Cursor = CursorCatalog.HandOpenCursor;
            } else {
                Cursor = Cursors.Arrow;
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e) {
            var point = e.GetPosition(GraphBitmap);
            // Sends the exit position unless a stylus is down.
            if (!touchDownMouseOver) PerformMouseMove(point);
            vm.MouseOverGraph = false;
        }
        private void GridStylusDown(object sender, StylusDownEventArgs e) {
            touchDownMouseOver = true;
            // Stylus positions are taken relative to this control, whereas mouse positions use
            // GraphBitmap.
            var point = e.GetPosition(this);
            Velbebex.Common.Types.Drawing.Point pnt = default;
            vm.TouchDown.Execute(pnt = ConvertToGraphPoint(point));
            // Releases any mouse capture, so a mouse drag started earlier does not keep routing
            // events here.
            Mouse.Capture(null);
        }
        private void GridStylusMove(object sender, StylusEventArgs e) {
            var point = e.GetPosition(this);
            var pnt = ConvertToGraphPoint(point);
            vm.TouchPosition = pnt;
        }
        private void GridStylusLeave(object sender, StylusEventArgs e) {
            e.Handled = true;
        }
        private void GridStylusUp(object sender, StylusEventArgs e) {
            touchDownMouseOver = false;
            vm.TouchUp.Execute(null);
            e.Handled = true;
        }
        private void OnMouseWheel(object sender, MouseWheelEventArgs e) {
            // A delta of zero sends neither command.
            if (e.Delta > 0) vm.MouseWheelUp.Execute(null);
            else if (e.Delta < 0) vm.MouseWheelDown.Execute(null);
        }
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // Mouse events that carry a stylus device are marked handled, so they do not also act
            // as mouse input. The exception is when the sender is a FloatingContainer.
            if (e.StylusDevice != null) {
                if (!(sender is FloatingContainer))
                    e.Handled = true;
            }
        }
        private void OnPreviewMouseMove(object sender, MouseEventArgs e) {
            if (e.StylusDevice != null) {
                if (!(sender is FloatingContainer))
                    e.Handled = true;
            }
        }
        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e) {
            if (e.StylusDevice != null) {
                if (!(sender is FloatingContainer))
                    e.Handled = true;
            }
        }

        private void RecreateBitmap(int width, int height) {
            // A DPI of 96 times the scale factor makes the pixel-sized bitmap span the control's
            // logical size. For example, 126 pixels at 120 DPI cover 100.8 units.
            writeableBitmap = new(
                width,
                height,
                96 * vm.ScaleFactorX,
                96 * vm.ScaleFactorY,
                PixelFormats.Bgra32,
                null);

            GraphBitmap.Source = writeableBitmap;
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            UpdateGraphSize(ActualWidth, ActualHeight);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) {
            // Clearing the bitmap means the first image after reloading recreates it.
            writeableBitmap = null!;
        }
    }
}
