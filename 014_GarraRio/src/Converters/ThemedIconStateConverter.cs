/*
 * Maps four bound values to a ThemedIconState for a WPF multi-binding, treating the first as an
 * enabled flag and the other three as flags tested in a fixed order. Fewer than four values, or
 * any value that is not a bool, gives Grey, and conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services.Themes;

namespace Converters;

internal sealed class ThemedIconStateConverter : IMultiValueConverter 
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length < 4)
            return ThemedIconState.Grey;

        if (values[0] is not bool Is_Enabled
            || values[1] is not bool Is_Dirty_0
            || values[2] is not bool Is_Dirty_1
            || values[3] is not bool Is_Dirty_2)
        {
            return ThemedIconState.Grey;
        }

        // Order matters because this check runs before Red: true, false, true, true gives
        // GreyHighlighted, while true, true, true, false fails Red and falls through to Amber.
        if (Is_Enabled && !Is_Dirty_0 && Is_Dirty_1)
        {
            return ThemedIconState.GreyHighlighted;
        }
        
        if (Is_Enabled && Is_Dirty_0 && Is_Dirty_1 && Is_Dirty_2)
        {
            return ThemedIconState.Red;
        }

        if (Is_Enabled && Is_Dirty_0)
        {
            return ThemedIconState.Amber;
        }

        if (Is_Enabled)
        {
            return ThemedIconState.Green;
        }

        return ThemedIconState.Grey;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
