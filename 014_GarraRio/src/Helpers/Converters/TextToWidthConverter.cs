/*
 * Measures how wide a string would render on one line, using a TextBlock's font family, style,
 * weight and stretch with a separately bound font size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class TextToWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Needs at least three values: [0] a TextBlock supplying the font, [1] a double font
            // size, [2] the string. If any is missing or of the wrong type, the result is null.
            if (values.Length > 2 && values[0] is TextBlock textBlock && values[1] is double fontSize)
            {
                if (values[2] is string text)
                {
                    Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle,
                        textBlock.FontWeight, textBlock.FontStretch);

                    var formattedText = new FormattedText(text, culture, FlowDirection.LeftToRight, typeface,
                        fontSize, Brushes.Black, new NumberSubstitution(), TextFormattingMode.Ideal, 1);
                    // Without MaxTextWidth the text does not wrap, so this is the width of the
                    // whole string.
                    return formattedText.Width;
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
