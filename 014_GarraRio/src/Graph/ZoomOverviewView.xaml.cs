/*
 * Shows the zoom overview image produced by ZoomOverviewViewModel and sends mouse, wheel and
 * slider input back to it as commands. When the DataContext is set, the view subscribes to the
 * view model's Image and Cursor so that new frames and cursor kinds flow into DrawImage and
 * SetCursor. Canvas size is measured in device pixels on load, on resize and on DPI change, and is
 * pushed to the view model's Size only when it changes. Mouse positions are scaled by the same DPI
 * factors that were captured in SetCanvasSize, so they line up with the pixel grid the view model
 * renders.
 */
using Velbebex.Common.Types;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Mouse;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.Graph;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Size = Velbebex.Common.Types.Drawing.Size;
using Point = Velbebex.Common.Types.Drawing.Point;
using Cursors = Velbebex.Interfaces.Drawing.Cursors;

namespace GarraRio.Wpf.Graph;

/// <summary>
/// Interaction logic for ZoomOverviewView.xaml
/// </summary>
internal sealed partial class ZoomOverviewView : UserControl
{
    /// <summary>
    /// Null until a ZoomOverviewViewModel becomes the DataContext; any other DataContext type sets
    /// it back to null.
    /// </summary>
    private ZoomOverviewViewModel? _viewModel;
    /// <summary>
    /// Reused across frames and replaced only when an incoming image has a different pixel size.
    /// </summary>
    private WriteableBitmap? _writeableBitmap;
    /// <summary>
    /// Last device-pixel size sent to the view model, used to skip repeated updates with the same
    /// size.
    /// </summary>
    private int _lastWidth;
    private int _lastHeight;

    private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();


    /// <summary>
    /// Device pixels per DIP, refreshed in SetCanvasSize and read by GetPosition; 1 until the
    /// control is connected to a presentation source.
    /// </summary>
    private double dpiScaleX = 1;
    private double dpiScaleY = 1;

    public ZoomOverviewView()
    {
        InitializeComponent();
        DataContextChanged += (s, e) =>
        {
            _viewModel = e.NewValue as ZoomOverviewViewModel;
            if (_viewModel is null)
            {
                return;
            }

            // The subscriptions returned by AttachMethodUp are handed to ShouldDispose on the view
            // model, so disposing of them is left to the view model.
            _viewModel.ShouldDispose(_viewModel.AttachMethodUp(() => _viewModel.Image, DrawImage));
            _viewModel.ShouldDispose(_viewModel.AttachMethodUp(() => _viewModel.Cursor, SetCursor));
        };


        Loaded += (_, _) =>
        {
            // ActualWidth and ActualHeight are only meaningful once layout has run, which is why
            // the first size is sent on Loaded.
            SetCanvasSize(OverviewCanvas.ActualWidth, OverviewCanvas.ActualHeight);
        };
    }

    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(oldDpi, newDpi);

        SetCanvasSize(OverviewCanvas.ActualWidth, OverviewCanvas.ActualHeight);
    }

    private void SetCanvasSize(double width, double height)
    {
        int finalWidth;
        int finalHeight;

        var source = PresentationSource.FromVisual(OverviewCanvas);

        // M11 and M22 of TransformToDevice are the horizontal and vertical device scale; at 150%
        // scaling a 200.5 DIP width becomes 300.75 and Math.Ceiling rounds it to 301 pixels.
        dpiScaleX = source?.CompositionTarget?.TransformToDevice.M11 ?? 1;
        dpiScaleY = source?.CompositionTarget?.TransformToDevice.M22 ?? 1;

        finalWidth = (int)Math.Ceiling(width * dpiScaleX);
        finalHeight = (int)Math.Ceiling(height * dpiScaleY);

        if (finalWidth == _lastWidth && finalHeight == _lastHeight)
        {
            return;
        }

        _lastWidth = finalWidth;
        _lastHeight = finalHeight;

        // Requires the view model to be assigned before the first size that differs from the
        // stored one arrives.
        _viewModel!.Size = new(finalWidth, finalHeight);
    }

    /// <summary>
    /// Truncates rather than rounding up, so 10.7 DIPs at scale 1.5 gives 16.05 and maps to pixel
    /// 16.
    /// </summary>
    private Point GetPosition(double x, double y) => new((int)(x * dpiScaleX), (int)(y * dpiScaleY));

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        SetCanvasSize(e.NewSize.Width, e.NewSize.Height);
    }

    private void DrawImage(IImage? image)
    {
        if (image is null)
            return;

        // The bitmap uses 96 DPI, so one DIP matches one bitmap pixel, and Bgra32 stores four
        // bytes per pixel.
        if (_writeableBitmap is null || image.Width != _writeableBitmap.PixelWidth || image.Height != _writeableBitmap.PixelHeight)
        {
            _writeableBitmap = new WriteableBitmap(image.Width, image.Height, 96, 96, PixelFormats.Bgra32, null);
            OverviewImage.Source = _writeableBitmap;
        }

        // If the lock can't be taken within 15 ms the frame is dropped and the previous pixels
        // stay on screen.
        if (_writeableBitmap.TryLock(new Duration(TimeSpan.FromMilliseconds(15))))
        {
            var dirtyRect = new Int32Rect(0, 0, _writeableBitmap.PixelWidth, _writeableBitmap.PixelHeight);
            // The stride of width times four bytes is one Bgra32 row; the whole bitmap is written
            // at offset 0.
            _writeableBitmap.WritePixels(dirtyRect, image.GetPixelData(), image.Width * 4, 0, 0);
            _writeableBitmap.Unlock();

        }

        // Runs on both the drawn and the dropped path, so every non-null image passed in is
        // disposed here.
        image.Dispose();
    }

    private static readonly Cursor VResize = System.Windows.Input.Cursors.SizeNS;
    private static readonly Cursor HResize = System.Windows.Input.Cursors.SizeWE;
    private static readonly Cursor NwSeResize = System.Windows.Input.Cursors.SizeNWSE;
    private static readonly Cursor NeSwResize = System.Windows.Input.Cursors.SizeNESW;
    private static readonly Cursor OpenHand = System.Windows.Input.Cursors.Hand;
    private static readonly Cursor Arrow = System.Windows.Input.Cursors.Arrow;
    private static readonly Cursor IBeam = System.Windows.Input.Cursors.IBeam;
    private static readonly Cursor UISoftware = System.Windows.Input.Cursors.Wait;
    private static readonly Cursor Move = System.Windows.Input.Cursors.SizeAll;

    private void SetCursor(Cursors value)
    {
        Cursor = GetWinFormCursor(value);
    }

    private static Cursor GetWinFormCursor(Cursors value)
    {
        // Several kinds share one WPF cursor: both sliders map to their resize arrows, and closed
        // and pointing hands reuse the open hand; any unlisted kind falls back to Arrow.
        return value switch
        {
            Cursors.YSlider or Cursors.VResize => VResize,
            Cursors.OpenHand or Cursors.ClosedHand or Cursors.PointingHand => OpenHand,
            Cursors.IBeam => IBeam,
            Cursors.UISoftware => UISoftware,
            Cursors.Move => Move,
            Cursors.NwSeResize => NwSeResize,
            Cursors.NeSwResize => NeSwResize,
            Cursors.XSlider or Cursors.HResize => HResize,
            _ => Arrow
        };
    }

    private void ImageOnMouseMove(object sender, MouseEventArgs e)
    {
        var position = e.GetPosition(OverviewImage);

        // Only the left button is reported while moving; zero means no button is held.
        MouseButtons buttons = 0;
        if (Mouse.LeftButton == MouseButtonState.Pressed)
            buttons = MouseButtons.Left;

        var input = GetPosition(position.X, position.Y);
        _viewModel?.MouseEvent.Execute(new MouseInput(input, buttons, 0));
    }

    private void ImageOnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Another element already holding capture blocks this press, so no event is sent.
        if (Mouse.Captured is not null)
            return;
        // Capturing the image keeps move and up events coming when the pointer leaves it mid-drag.
        Mouse.Capture(OverviewImage);
        var position = e.GetPosition(OverviewImage);
        var input = GetPosition(position.X, position.Y);
        // Left is always set and the pressed button is OR-ed in, so a right click sends Left
        // together with Right.
        _viewModel?.MouseEvent.Execute(new MouseInput(input, MouseButtons.Left | GetButton(e), 0));
    }

    private void ImageOnMouseUp(object sender, MouseButtonEventArgs e)
    {
        var position = e.GetPosition(OverviewImage);
        var input = GetPosition(position.X, position.Y);
        _viewModel?.MouseEvent.Execute(new MouseInput(input, MouseButtons.LeftUp | GetButton(e), 0));

        // Capture is released only after every button is up, so lifting one of two held buttons
        // keeps the drag going.
        if (GetCurrentButtons(e) == MouseButtons.None)
        {
            Mouse.Capture(null);
        }
    }

    private void ImageOnMouseEnter(object sender, MouseEventArgs e)
    {

    }

    private void ImageOnMouseLeave(object sender, MouseEventArgs e)
    {
        var position = e.GetPosition(OverviewImage);
        var input = GetPosition(position.X, position.Y);

        // Zero buttons tell the view model the pointer has left while nothing is held.
        _viewModel?.MouseEvent.Execute(new MouseInput(input, 0, 0));
    }

    /// <summary>
    /// Each later check overwrites the earlier one, so with left and middle both held the result is
    /// Middle; the caller only tests it against None.
    /// </summary>
    private MouseButtons GetCurrentButtons(MouseButtonEventArgs args)
    {
        MouseButtons buttons = 0;

        if (args.LeftButton == MouseButtonState.Pressed)
            buttons = MouseButtons.Left;

        if (args.RightButton == MouseButtonState.Pressed)
            buttons = MouseButtons.Right;

        if (args.MiddleButton == MouseButtonState.Pressed)
            buttons = MouseButtons.Middle;

        return buttons;
    }

    private MouseButtons GetButton(MouseButtonEventArgs args)
    {
        return args.ChangedButton switch
        {
            MouseButton.Left => MouseButtons.Left,
            MouseButton.Right => MouseButtons.Right,
            MouseButton.Middle => MouseButtons.Middle,
            _ => 0,
        };
    }

    private void OnMouseWheelOverViewX(object sender, MouseWheelEventArgs e)
    {
        // A positive delta zooms in, while zero or a negative delta zooms out; marking the event
        // handled stops it from scrolling any parent.
        if (e.Delta > 0)
        {
            _viewModel.ZoomInX.Execute(null);
        }
        else
        {
            _viewModel.ZoomOutX.Execute(null);
        }
        e.Handled = true;
    }

    private void OnMouseWheelOverViewY(object sender, MouseWheelEventArgs e)
    {
        if (e.Delta > 0)
        {
            _viewModel.ZoomInY.Execute(null);
        }
        else
        {
            _viewModel.ZoomOutY.Execute(null);
        }
        e.Handled = true;
    }

    private void OnZoomSliderButtonReleased(object sender, MouseButtonEventArgs e)
    {
        // LeftUp is passed as the command parameter to signal the end of a slider drag.
        _viewModel?.ZoomSliderButtonRelease.Execute(MouseButtons.LeftUp);
    }
}
