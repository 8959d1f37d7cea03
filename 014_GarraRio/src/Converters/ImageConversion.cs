/*
 * Copies an IImage's raw pixel bytes into a new 96-DPI Bgra32 WriteableBitmap so WPF can display
 * it; the themed icon classes route their conversions through here.
 */
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Converters
{
    //------------------------------------------------------------------------------------------------------
    
    internal static class ImageConversion
    {
        public static BitmapSource ToBitmapSource(IImage image)
        {
            var bmpData  = default(Int32Rect);
            var pixels   = default(byte[]);
            var pWritable = new WriteableBitmap(image.Width,
                                                image.Height,
                                                96, 96,
                                                PixelFormats.Bgra32,
                                                null);
            
            bmpData = new Int32Rect(0, 0, pWritable.PixelWidth, pWritable.PixelHeight);
            
            pixels = image.GetPixelData();
            // The stride is four bytes per Bgra32 pixel, so a 16-pixel-wide image needs 64-byte
            // rows, and GetPixelData must supply Height rows in that layout.
            pWritable.WritePixels(bmpData, pixels, image.Width * 4, 0, 0);
            
            return pWritable;
        }
    }
}
