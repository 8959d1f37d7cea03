/*
 * WPF value converter that passes a boxed int through and replaces anything else with 1;
 * ConvertBack throws.
 */
using System.Globalization;
using System.Windows.Data;

namespace Converters;

internal sealed class NullableIntDefaultValueConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // For example, 5 stays 5, while null or the string "5" both become 1.
        return (value as int?) ?? 1;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
