/*
 * Chooses a height for a four-value multi-binding: the minimum height only when the element is
 * both minimised and visible, otherwise the default height; conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls;

internal sealed class CollapseToHeightConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultures)
    {
        // values[0] is minimised
        // values[1] is visible
        // values[2] is defaultHeight
        // values[3] is minHeight
        if (values.Length != 4)
        {
            // A value list of the wrong length yields 0 instead of throwing.
            return 0;
        }

        // A value of the wrong type, such as an unset binding, falls back to false or 0.0.
        var minimised = (values[0] as bool?).GetValueOrDefault();
        var visible = (values[1] as bool?).GetValueOrDefault();
        var defaultHeight = (values[2] as double?).GetValueOrDefault();
        var minHeight = (values[3] as double?).GetValueOrDefault();

        // For example, minimised true, visible true, default 200 and min 30 give 30; if either
        // flag is false the result is 200.
        var result = !minimised || !visible
            ? defaultHeight
            : minHeight;
        return result;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultures)
    {
        throw new NotSupportedException();
    }
}
