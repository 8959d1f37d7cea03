/*
 * Picks a glyph resource identifier string from a glyph shape.
 */
using Velbebex.Common.Types.Views;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class CenterGlyphShapeToResourceIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-shape input and any shape without the Triangle flag get the square glyph.
            if (value is not GlyphShape shape) return "{CenterSquareGlyph}";
            if (!shape.HasFlag(GlyphShape.Triangle)) return "{CenterSquareGlyph}";
            // HasFlag makes any combined shape that includes the Triangle bit count as a triangle.
            return "{CenterTriangleGlyph}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
