/*
 * Scales a bound width down to a quarter for use as a header width.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls;
internal sealed class HeaderWidthConverter : IValueConverter
{
    /// <summary>
    /// The value must be a boxed double or the unboxing cast throws; 400 becomes 100.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        const int divider = 4;
        return (double)value / divider;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}
