/*
 * Turns a bound boolean into a WPF Visibility: true shows the element, while false, null or any
 * non-bool value collapses it so it takes no layout space.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Toolbars;

internal sealed class BooleanToCollapsedConverter: IValueConverter
{
    public object Convert(object?   value,
                          Type?     targetType,
                          object?   parameter,
                          CultureInfo? culture)
    {
        return (value as bool? ?? false) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object?   value,
                              Type?     targetType,
                              object?   parameter,
                              CultureInfo? culture)
    {
        // Conversion back is not supported, so bindings using this converter must be one-way.
        throw new NotSupportedException();
    }
}
