/*
 * Draws the view model's image as a bitmap and reports the control's size back in device pixels.
 * When the data context becomes an AwgZoomOverviewGraphViewModel, a handler is attached to its
 * Image, and the returned registration is handed to ShouldDispose. Each image is copied into a
 * Bgra32 WriteableBitmap and then disposed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.ZoomOverview;


namespace GarraRio.Wpf.Awg.ZoomOverview;

/// <summary>
/// Interaction logic for AwgZoomOverviewGraphView.xaml
/// </summary>
internal sealed partial class AwgZoomOverviewGraphView : UserControl
{
    private AwgZoomOverviewGraphViewModel? _viewModel;

    public AwgZoomOverviewGraphView()
    {
        InitializeComponent();
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any other data context, or null, leaves _viewModel null, so resizes then stop updating
        // Size.
        _viewModel = e.NewValue as AwgZoomOverviewGraphViewModel;

        if (_viewModel == null)
        {
            return;
        }

        _viewModel.ShouldDispose(
            _viewModel.AttachMethodUp(() => _viewModel.Image, OnViewModelImageChanged));
    }

    private void OnViewModelImageChanged(IImage? image)
    {
        if (image == null)
        {
            PixelBitmap.Source = null;
            return;
        }

        var canvas = new WriteableBitmap(image.Width, image.Height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);

        Int32Rect dirtyRect = new(0, 0, canvas.PixelWidth, canvas.PixelHeight);

        // The stride is width times 4 because Bgra32 uses four bytes per pixel. For example, a
        // 200-pixel-wide image needs 800 bytes per row.
        canvas.WritePixels(dirtyRect, image.GetPixelData(), image.Width * 4, 0, 0);

        image.Dispose();

        PixelBitmap.Source = canvas;
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        double height = e.NewSize.Height, width = e.NewSize.Width;

        var visual = PresentationSource.FromVisual(PixelBitmap);

        // Without a presentation source the scale falls back to 1. At 150% DPI, M11 is 1.5, so a
        // width of 201 becomes Ceiling(301.5), which is 302 pixels.
        double scaleX = visual?.CompositionTarget?.TransformToDevice.M11 ?? 1;
        double scaleY = visual?.CompositionTarget?.TransformToDevice.M22 ?? 1;

        int pixelWidth = (int)Math.Ceiling(width * scaleX);
        int pixelHeight = (int)Math.Ceiling(height * scaleY);

        if (_viewModel != null)
        {
            _viewModel.Size = new(pixelWidth, pixelHeight);
        }
    }
}
