/*
 * Displays a view model's image in a WPF control by copying its pixels into a WriteableBitmap.
 * When the data context changes, the view picks up the new view model and draws its current image
 * once. The bitmap is created on the first draw, sized from that image, and reused afterwards.
 * Each non-null image is then disposed in the background through the shared synchronizer.
 */
namespace GarraRio.Wpf.SaveFileProcess;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.IoC;

internal sealed partial class TestAndMeasurementDialogComponentView : UserControl
{
    private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
    private WriteableBitmap? writeableBitmap;
    private TestAndMeasurementDialogComponentViewModel? viewModel;

    public TestAndMeasurementDialogComponentView()
    {
        this.InitializeComponent();
        this.DataContextChanged += this.TestAndMeasurementDialogComponentView_DataContextChanged;
    }

    private void DrawImage(IImage? image)
    {
            if (image is null)
                return;

            if (this.writeableBitmap is null)
            {
                this.writeableBitmap = new WriteableBitmap(image.Width, image.Height, 72, 72, PixelFormats.Bgra32, null);
                this.GraphImage.Source = this.writeableBitmap;
            }

            // If the lock is not acquired within 4 ms, the image is not drawn, but it is still
            // disposed.
            if (!this.writeableBitmap.TryLock(TimeSpan.FromMilliseconds(4)))
            {
                synchronizer.InvokeInBackground(image.Dispose);
                return;
            }

            var rect = default(Int32Rect);

            rect = new Int32Rect(0, 0, this.writeableBitmap.PixelWidth, this.writeableBitmap.PixelHeight);
            // The stride is width times 4 because Bgra32 uses four bytes per pixel, so an image
            // 640 pixels wide gives 2560 bytes per row.
            this.writeableBitmap.WritePixels(rect, image.GetPixelData(), image.Width * 4, 0, 0);
            this.writeableBitmap.Unlock();

            synchronizer.InvokeInBackground(image.Dispose);
    }

    private void TestAndMeasurementDialogComponentView_DataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is TestAndMeasurementDialogComponentView newView)
        {
            this.viewModel = newView.DataContext as TestAndMeasurementDialogComponentViewModel;

            if (this.viewModel is not null)
            {
                this.DrawImage(this.viewModel.Image);
            }
        }
    }
}
