using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Converters;
using Velbebex.Helpers.Extensions;
using Velbebex.Helpers.Extensions.Ellipsis;
using Fonts = Velbebex.Services.Definitions.Fonts;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// <para>
    /// This is a converter that will truncate the given string so that it fits in the
    /// given width and height. The bound input values are the following:
    /// </para>
    /// <list type="number">
    /// <item>
    /// The element whose typeface and text trimming determine the font used for measuring
    /// and the <see cref="EllipsisPosition"/> at which the string is truncated.
    /// </item>
    /// <item>
    /// Font size of the text. If this is not a number, the size of the font will be a
    /// set default of <see cref="Fonts.Medium"/>.
    /// </item>
    /// <item>
    /// The width of the container of the text.
    /// </item>
    /// <item>
    /// The height of the container of the text.
    /// </item>
    /// <item>
    /// The text itself.
    /// </item>
    /// </list>
    /// <para>
    /// If any of the required values are missing or not of the expected type, an empty
    /// string will be returned.
    /// </para>
    /// </summary>
    internal sealed class FitStringConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
        {
            // All five inputs are required; with fewer, nothing is shown.
            if (values.Length < 5)
            {
                return string.Empty;
            }

            double fontSize;
            var unprocessedFontSize = values.Length >= 2 ? values[1] : Fonts.Medium;
            // A font size that is not a double falls back to Fonts.Medium instead of failing, for
            // example while the binding is still unset.
            if (unprocessedFontSize is double uppercaseD)
            {
                fontSize = (double)uppercaseD;
            }
            else
            {
                fontSize = Fonts.Medium;
            }

            double width;
            var unprocessedWidth = values[2];
            // Width and height must already be boxed doubles. An int or unset value returns empty
            // rather than fitting against a made-up size.
            if (unprocessedWidth is double uppercaseW)
            {
                width = (double)uppercaseW;
            }
            else
            {
                return string.Empty;
            }

            double height;
            var unprocessedHeight = values[3];
            if (unprocessedHeight is double uppercaseH)
            {
                height = (double)uppercaseH;
            }
            else
            {
                return string.Empty;
            }

            if (values[4] is not string lhs)
            {
                return string.Empty;
            }

            // Without a typeface from the first value nothing can be measured, so empty is
            // returned.
            if (!TextEllipsis.TryGetTypeface(values[0], out var typeface))
            {
                return string.Empty;
            }

            var position = TextEllipsis.GetEllipsisPosition(values[0]);

            float GetWidthSize(string text)
            {
                var size = fontSize;
                var formattedText = new FormattedText(text, culture, FlowDirection.LeftToRight, typeface, size, Brushes.Black, new NumberSubstitution(), TextFormattingMode.Ideal, 1.0);
                formattedText.SetFontSize(size);
                return (float)formattedText.Width;
            }

            float GetHeightSize(string text)
            {
                var size = fontSize;
                var formattedText = new FormattedText(text, culture, FlowDirection.LeftToRight, typeface, size, Brushes.Black, new NumberSubstitution(), TextFormattingMode.Ideal, 1.0);
                formattedText.SetFontSize(size);
                // Limiting to one line makes the measured height that of a single line of text,
                // which is what gets compared with the container height.
                formattedText.MaxLineCount = 1;
                return (float)formattedText.Height;
            }

            // A null fit result is shown as an empty string.
            return lhs
                .GenericFitString((float)width, GetWidthSize, (float)height, GetHeightSize, position) ?? string.Empty;
        }

        /// <inheritdoc />
        public object[]? ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
