/*
 * Makes an element visible only when the bound GlyphShape includes the Vertical flag; a shape
 * without that flag collapses it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Velbebex.Common.Types.Views;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class VerticalGlyphShapeToVisibilityConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // A missing or non-GlyphShape value hides the element but keeps its layout space, unlike
        // the Collapsed result for a shape without the flag.
        if (value is not GlyphShape glyphShape) return Visibility.Hidden;

        return glyphShape.HasFlag(GlyphShape.Vertical) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
