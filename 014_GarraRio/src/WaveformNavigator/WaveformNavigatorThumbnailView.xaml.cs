/*
 * Shows a view model's image in a WPF bitmap and tells the view model, in device pixels, how large
 * that image should be. Layout and DPI changes go through ComputeActualDimensions, which sets the
 * view model's Size. Image updates come through a subscription held from Loaded to Unloaded, and
 * DrawImage copies them into a reused WriteableBitmap.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;

namespace GarraRio.Wpf.WaveformNavigator;

internal sealed partial class WaveformNavigatorThumbnailView
{
    private readonly WaveformNavigatorThumbnailViewModel _viewModel;

    private WriteableBitmap _bitmap;
    [SuppressMessage("CodeQuality", "IDE0069:Disposable fields should be disposed", Justification = "Disposed in Unloaded")]
    private IDisposable _imageSubscription;
    /// <summary>
    /// The max fields are in device-independent units; the actual fields hold the last device-pixel
    /// size sent to the view model.
    /// </summary>
    private double _maxWidth, _maxHeight, _actualWidth, _actualHeight;

    public WaveformNavigatorThumbnailView(WaveformNavigatorThumbnailViewModel vm)
    {
        _viewModel = vm;
        DataContext = vm;
        InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Disposing any earlier subscription keeps a repeated Loaded from leaving two
        // subscriptions active.
        _imageSubscription?.Dispose();

        if (_viewModel.Image is not null)
        {
            DrawImage(_viewModel.Image);
        }

        _imageSubscription = _viewModel.AttachMethodUp(() => _viewModel.Image, DrawImage);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        _imageSubscription?.Dispose();
        _imageSubscription = null;
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);

        // The thumbnail is kept 5 units smaller than the button in each dimension.
        _maxHeight = ThumbnailButton.ActualHeight - 5;
        _maxWidth = ThumbnailButton.ActualWidth - 5;

        ComputeActualDimensions();
    }

    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(oldDpi, newDpi);
        ComputeActualDimensions();
    }

    private void ComputeActualDimensions()
    {
        var presentation = PresentationSource.FromVisual(this);
        var xScale = presentation?.CompositionTarget?.TransformToDevice.M11 ?? 1;
        var yScale = presentation?.CompositionTarget?.TransformToDevice.M22 ?? 1;

        double actualWidth = _maxWidth * xScale;
        double actualHeight = _maxHeight * yScale;

        // Changes under 2 device pixels on both axes are ignored. For example, a 105x65 button at
        // scale 1.5 sends 150x90, and a later 150.8x90 is skipped.
        if (Math.Abs(actualWidth - _actualWidth) < 2 && Math.Abs(actualHeight - _actualHeight) < 2)
        {
            return;
        }

        _actualWidth = actualWidth;
        _actualHeight = actualHeight;

        _viewModel.Size = new(
                              (int)Math.Floor(_actualWidth),
                              (int)Math.Floor(_actualHeight));
    }

    private void DrawImage(IImage image)
    {
        if (image is null)
        {
            return;
        }

        // A new bitmap is made and bound only when none exists or the image size has changed.
        if (_bitmap is null || image.Width != _bitmap.PixelWidth || image.Height != _bitmap.PixelHeight)
        {
            _bitmap = new(
                          image.Width,
                          image.Height,
                          96,
                          96,
                          System.Windows.Media.PixelFormats.Bgra32,
                          null);
            Image.Source = _bitmap;
        }

        // If the lock isn't gained within 4 ms the frame is dropped; the stride assumes 4 bytes
        // per pixel, as in Bgra32.
        if (_bitmap.TryLock(TimeSpan.FromMilliseconds(4)))
        {
            var bounds = new Int32Rect(0, 0, _bitmap.PixelWidth, _bitmap.PixelHeight);
            _bitmap.WritePixels(bounds, image.GetPixelData(), image.Width * 4, 0, 0);
            _bitmap.Unlock();
        }
    }

    /// <summary>
    /// Releasing a touch runs the button's command directly, with no parameter.
    /// </summary>
    private void OnButtonTouchUp(object sender, TouchEventArgs e)
        => ThumbnailButton.Command.Execute(null);
}
