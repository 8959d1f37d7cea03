using System.Globalization;
using System.Windows.Data;

namespace Converters;

internal sealed partial class OneWayMultiValueConverter : IMultiValueConverter
{
    /// <summary>The first value, shown as it is (the binding goes one way only).</summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or empty input gives null. Any value after the first is ignored.
        return values != null && values.Length > 0 ? values[0] : null;
    }

    /// <summary>
    /// Bindings that use this converter must be one-way, because writing back throws.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
