/*
 * Keeps only the selected corners of a CornerRadius and sets the rest to zero. The converter
 * parameter is a bit mask given as a string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class CornerRadiusExtractorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a CornerRadius is treated as zero radius on every corner.
            var corners = value as CornerRadius? ?? new CornerRadius(0);

            // A missing or unparsable parameter leaves sides at 0, so every corner comes out zero.
            int.TryParse(parameter as string, out var sides);

            // Bits 1, 2, 4 and 8 select top-left, top-right, bottom-right and bottom-left. For
            // example, "5" keeps top-left and bottom-right.
            var topLeft =  ((sides &  1) > 0) ? corners.TopLeft :     0;
            var topRight = ((sides &  2) > 0) ? corners.TopRight :    0;
            var botRight = ((sides &  4) > 0) ? corners.BottomRight : 0;
            var botLeft =  ((sides &  8) > 0) ? corners.BottomLeft :  0;

            return new CornerRadius(topLeft, topRight, botRight, botLeft);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
