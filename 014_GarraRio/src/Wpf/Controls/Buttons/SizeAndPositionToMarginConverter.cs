/*
 * Turns a thumbnail's size and position into a left and top margin for a multi-binding, so
 * thumbnails are placed by offset; it converts one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Size = Velbebex.Common.Types.Drawing.Size;
using Point = Velbebex.Common.Types.Drawing.Point;

namespace GarraRio.Wpf.Controls.Buttons;

internal sealed class SizeAndPositionToMarginConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
        // Exactly three values are required, though only the first two are read. A wrong count or
        // a wrong type falls back to a uniform 2-pixel margin.
        if(values == null || values.Length != 3) {
            return new Thickness(2);
        }

        if(values[0] is not Size size) {
            return new Thickness(2);
        }

        if(values[1] is not Point { } position) {
            return new Thickness(2);
        }

        // Position is scaled by size: position (3, 1) with size 80 by 50 gives a margin of 240,
        // 50, 2, 2.
        return new Thickness(position.X * size.Width, position.Y * size.Height, 2, 2);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
        throw new NotSupportedException();
    }
}
