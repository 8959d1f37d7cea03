/*
 * Multiplies a float ratio from values[0] by a double size from values[1] to turn a proportion
 * into an absolute length, for example 0.25 and 400.0 give 100.0. Any other input types throw
 * ArgumentException, and converting back is not supported.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Graph.Converters;

sealed internal class ProportionalAbsoluteConverter : IMultiValueConverter
{
    public object? Convert(object?[] values, Type? targetType, object? parameter, CultureInfo? culture)
    {
        float ratio;
        if (values[0] is float value)
            ratio = value;
        else
            throw new ArgumentException("ratio value's type is not float");

        double actualSize;
        if (values[1] is double size)
            actualSize = size;
        else
            throw new ArgumentException("ratio value's type is not double");

        // The float is widened to double, so the result is boxed as a double.
        return ratio * actualSize;
    }

    public object?[] ConvertBack(object? value, Type[]? targetTypes, object? parameter, CultureInfo? culture)
    {
        throw new NotSupportedException();
    }
}
