using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// This converter will convert a <see cref="IImage"/> with the raw data contained
    /// internally into a valid <see cref="ImageSource"/> that can be interpreted by
    /// the UI framework - this is also imparting the entire data into the writable
    /// bitmap that will be used/interpreted by the UI to display the image.
    /// </summary>
    /// <remarks>
    /// We create a new bitmap each time to ensure that the program does not have an
    /// internal sense of "max height/width" with the new bitmap. This will refresh the
    /// internal max height/width buffer. This is extremely crucial for the bitmap and
    /// the binded property to be reasonably in-synch.
    /// </remarks>
    sealed class IImageToImageSourceConverter
        : IValueConverter
    {
        /// <summary>
        /// This method will convert an <see cref="IImage" /> type and invoke the associated
        /// color stream conversion to transform the raw data containing into a valid
        /// <see cref="BitmapSource" />.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not an IImage, null included, returns null and clears the
            // displayed image.
            WriteableBitmap? bitmap = null;
            if (value is IImage image)
            {
                // 96 DPI on both axes makes one image pixel one device-independent unit. The pixel
                // data must be 4 bytes per pixel in blue, green, red, alpha order to match Bgra32.
                bitmap = new WriteableBitmap(image.Width, image.Height, 96, 96, PixelFormats.Bgra32, null);
                var rect = new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
                // The stride is Width * 4 bytes per row, so the buffer must hold at least Height
                // such rows. For example, a 100 x 50 image needs 20,000 bytes, or WritePixels
                // throws.
                bitmap.WritePixels(rect, image.GetPixelData(), image.Width * 4, 0, 0);
            }

            return bitmap;
        }

        /// <summary>
        /// This method cannot convert <see cref="BitmapSource" /> back into <see cref="IImage" />
        /// as the raw data delimitation is ambiguous. Attempts to convert will result in an
        /// exception thrown.
        /// </summary>
        /// <exception cref="NotImplementedException">
        /// This is invoked if attempt to convert back from <see cref="BitmapSource" /> is to be performed.
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
