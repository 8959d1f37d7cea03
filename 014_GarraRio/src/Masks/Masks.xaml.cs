/*
 * Code-behind for the masks views. The graph view draws each image the view model publishes into a
 * WriteableBitmap. It reports its own size back to the view model in pixels, using the view
 * model's scale factors. The toolbar hides its button labels when it is narrower than its design
 * width, and the other views only load their markup.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Converters;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.Masks;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.Masks
{
    internal sealed partial class MasksGraphView
    {
        private MasksGraphViewModel? _viewModel;
        private WriteableBitmap? _image;

        public MasksGraphView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // A data context of any other type leaves _viewModel null, so size updates stop and
            // ApplyImage is no longer subscribed.
            _viewModel = e.NewValue as MasksGraphViewModel;
            _viewModel?.ShouldDispose(_viewModel.AttachMethodUp(static v => v.Image, ApplyImage));
        }

        private void ApplyImage(Velbebex.Common.Types.Drawing.Interfaces.IImage? image)
        {
            if (image is null)
            {
                return;
            }

            if (!IsLoaded)
            {
                // Each non-null image is disposed by this method, whether it is drawn, skipped
                // while unloaded, or dropped after a lock timeout.
                image.Dispose();
                return;
            }

            // The bitmap is rebuilt only when the pixel size changes. Its DPI is 96 times the
            // scale factor, so at 1.5 it is 144 DPI and a 300-pixel-wide image fills 200
            // device-independent units.
            if (_image is null ||
                image.Width != _image.PixelWidth ||
                image.Height != _image.PixelHeight)
            {
                _image = new WriteableBitmap(image.Width,
                    image.Height,
                    96 * _viewModel!.ScaleFactorX,
                    96 * _viewModel.ScaleFactorY,
                    System.Windows.Media.PixelFormats.Bgra32,
                    null);

                BitmapTarget.Source = _image;
            }

            // If the lock is not acquired within 15 ms, this frame is skipped, but the image is
            // still disposed below.
            if (_image.TryLock(TimeSpan.FromMilliseconds(15)))
            {
                var idf = new Int32Rect(0, 0, _image.PixelWidth, _image.PixelHeight);

                // The stride is Width * 4 because Bgra32 uses 4 bytes per pixel, so a 200-pixel
                // row is 800 bytes.
                _image.WritePixels(idf, image.GetPixelData(), image.Width * 4, 0, 0);
                _image.Unlock();
            }

            image.Dispose();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            UpdateGraphViewModelSize(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
            base.OnRenderSizeChanged(sizeInfo);
        }

        private void UpdateGraphViewModelSize(double w, double h)
        {
            if (_viewModel is null)
            {
                return;
            }

            // Device-independent size becomes pixels, rounded up: a width of 100.4 at scale 1.25
            // gives 125.5, which becomes 126.
            var newWidth = Math.Ceiling(w * _viewModel.ScaleFactorX);
            var newHeight = Math.Ceiling(h * _viewModel.ScaleFactorY);

            _viewModel.Size = new((int)newWidth, (int)newHeight);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateGraphViewModelSize(ActualWidth, ActualHeight);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the bitmap makes the first image after a reload build a new one and
            // reassign BitmapTarget.
            _image = null;
        }
    }


    internal sealed partial class MasksToolBarView
    {
        public MasksToolBarView()
        {
            InitializeComponent();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            const Int32 designWidth = 525;

            // Below 525 units wide, every labelled table button found under this view collapses
            // its label, and this is rechecked on each resize.
            var smaller = e.NewSize.Width < designWidth;
            
            foreach (var b in VisualTreeQueries.CollectDescendants<HorizontalImageLabelledTableButton>(this))
            {
                b.LabelVisibility = smaller ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }


    internal sealed partial class MasksView
    {
        public MasksView()
        {
            InitializeComponent();
        }
    }


    internal sealed partial class MasksWindowOptionsPanelView
    {
        public MasksWindowOptionsPanelView()
        {
            InitializeComponent();
        }
    }
}
