/*
 * Builds a Thickness from one int value, placing it only on the sides chosen by a bit-mask string
 * parameter. Value 5 with parameter "5" (bits 1 and 4) gives Thickness(5,0,5,0).
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ThicknessExtractorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-int or null value counts as 0, which gives a zero Thickness.
            var valueAsInt = value as int? ?? 0;

            // An unparsable or missing parameter leaves param at 0, so no side is set.
            int.TryParse(parameter as string, out var param);
            var alignment = ((param & 1) > 0 ? valueAsInt : 0);
            var left = ((param & 2) > 0 ? valueAsInt : 0);
            var right = ((param & 4) > 0 ? valueAsInt : 0);
            var bottom = ((param & 8) > 0 ? valueAsInt : 0);

            // The Thickness constructor takes left, top, right, bottom, so bit 1 sets left, bit 2
            // top, bit 4 right and bit 8 bottom, whatever the variables are called.
            return new Thickness(alignment, left, right, bottom);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
