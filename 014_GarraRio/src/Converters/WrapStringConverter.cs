/*
 * Converts a non-empty string to the same text in angle brackets, so "ab" becomes "<ab>"; anything
 * else, null included, gives an empty string, and converting back is not supported.
 */
using System.Globalization;
using System.Windows.Data;

namespace Converters;

internal sealed class WrapStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string name && name.Length > 0)
        {
            return "<" + name + ">";
        }
        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
