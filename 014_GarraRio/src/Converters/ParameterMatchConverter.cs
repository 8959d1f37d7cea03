/*
 * Returns true only when both the bound value and the parameter are strings and they are ordinally
 * equal; anything else gives false, and converting back throws.
 */
using System.Globalization;
using System.Windows.Data;

namespace Converters;

internal sealed class ParameterMatchConverter : IValueConverter
{
    public object Convert(object value, Type _, object parameter, CultureInfo __)
    {
        if (value is not string str || parameter is not string paramStr)
        {
            return false;
        }

        return str == paramStr;
    }

    public object ConvertBack(object _, Type __, object ___, CultureInfo ____)
    {
        throw new NotSupportedException();
    }
}
