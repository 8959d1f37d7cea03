/*
 * Shows an element only when a GlyphShape value has the Horizontal flag set and collapses it
 * otherwise; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Common.Types.Views;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts <see cref="GlyphShape"/> to <see cref="Visibility"/>.
    /// </summary>
    sealed class HorizontalGlyphShapeToVisibilityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not GlyphShape glyphShape)
            {
                // Non-GlyphShape input gives Hidden, which still reserves layout space, unlike the
                // Collapsed result for a shape without the flag.
                return Visibility.Hidden;
            }

            // HasFlag also matches combined shapes that include Horizontal.
            return glyphShape.HasFlag(GlyphShape.Horizontal)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
