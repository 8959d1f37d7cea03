/*
 * Turns a nullable bool into one of two string-table entries for WPF bindings; converting back is
 * not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters;

internal sealed class NullableBoolToTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null or non-bool value counts as false and gets the second string.
        if ((value as bool?).GetValueOrDefault())
        {
            return StringTable.GetString(31882);
        }

        return StringTable.GetString(32044);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
