/*
 * Formats the first bound value, used as a composite format string, with the second as its single
 * argument, for a WPF MultiBinding; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters;

internal sealed class StringFormatConverter : IMultiValueConverter
{
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length == 2 && values[0] is string format && values[1] is string)
            return string.Format(format, values[1]);

        // Null is returned unless exactly two values arrive and both are strings.
        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    #endregion
}
