using System.Globalization;
using System.Windows.Data;

namespace Converters;

internal sealed partial class OneWayMultiValueConverter : IMultiValueConverter
{
    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
