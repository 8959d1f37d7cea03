/*
 * Turns a flag into an arrow glyph: true gives the up-pointing triangle, and false, null or any
 * non-bool gives the down-pointing one. Conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GarraRio.Wpf.Controls;

namespace Converters;

internal sealed class BooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not bool b || !b)
        {
            return "▿";
        }

        return "▵";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
