/*
 * Picks black or white text for a bound background brush by its weighted brightness; anything but
 * a SolidColorBrush gets black.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class VisibleForegroundColourConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (value is not SolidColorBrush scb)
            return new SolidColorBrush(Colors.Black);

        // Channels are 0–255, weighted 0.299, 0.587 and 0.114, and alpha is ignored; above 186
        // counts as light. Yellow (255,255,0) gives 225.93, so black text; blue (0,0,255) gives
        // 29.07, so white.
        return scb.Color.R * 0.299 + scb.Color.G * 0.587 + scb.Color.B * 0.114 > 186
            ? new SolidColorBrush(Colors.Black)
            : new SolidColorBrush(Colors.White);
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
