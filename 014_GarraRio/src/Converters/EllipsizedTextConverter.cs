/*
 * Works out the label for a multi-state button from the bound TextBlock, font size, available
 * width and font scale, measuring the parameter string with WPF FormattedText. A missing or
 * non-double font size falls back to the medium font, and a missing scale is derived from the font
 * size. A width that is not a double, a non-string parameter or a missing typeface all give an
 * empty string. Text is trimmed through TextEllipsis only when proportional shrinking would fall
 * to or below the scale.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Velbebex.Services.Definitions;

namespace Converters;

/// <summary>
/// Returns the text unchanged when it fits the available width or can be shrunk
/// to fit; otherwise trims it with an ellipsis.
/// </summary>
internal sealed class EllipsizedTextConverter : IMultiValueConverter
{
    /// <summary>
    /// Expects at least three values, since values[2] is read without a length check.
    /// </summary>
    public object Convert(object[] values, Type _, object parameter, CultureInfo culture)
    {
        // Set font size
        var fontSize = values.Length >= 2 && values[1] is double fs
            ? fs
            : Velbebex.Services.Definitions.Fonts.Medium;

        // Set scale
        var fontScale = values.Length >= 4 && values[3] is double fsc
            ? fsc
            : fontSize / ValueTable.GetDouble(7);

        // Calculate the full width
        if (values[2] is not double fw)
        {
            return string.Empty;
        }

        // The margin is subtracted only when the width is at least as large, so fullWidth never
        // goes negative.
        var fullWidth = fw >= ValueTable.GetDouble(20) ? fw - ValueTable.GetDouble(20) : fw;

        var str = parameter as string;
        if (str == null)
        {
            return string.Empty;
        }

        if (!TextEllipsis.TryGetTypeface(values[0], out var typeface))
        {
            return string.Empty;
        }

        var position = TextEllipsis.GetEllipsisPosition(values[0]);

        var text = new FormattedText(
            str,
            culture,
            FlowDirection.LeftToRight,
            typeface,
            fontSize,
            Brushes.Black,
            new NumberSubstitution(),
            TextFormattingMode.Ideal,
            ValueTable.GetDouble(3));
        text.SetFontSize(fontSize);

        // A zero measured width or zero available width returns early, which also keeps the
        // division below from dividing by zero.
        if (Math.Abs(text.Width) < ValueTable.GetDouble(3))
        {
            return str;
        }

        if (Math.Abs(fullWidth) < ValueTable.GetDouble(3))
        {
            return str;
        }

        if (text.Width < fullWidth)
        {
            return str;
        }

        text.MaxLineCount = 1;
        // Example: with fullWidth 80, text.Width 100 and fontSize 20, fitting needs size 16, so
        // the string is returned unchanged if fontScale is below 16.
        if (fullWidth / text.Width * fontSize > fontScale)
        {
            return str;
        }

        return TextEllipsis.TrimTextToWidth(str, fullWidth, typeface, fontScale, position, culture);
    }

    public object[] ConvertBack(object _, Type[] __, object ___, CultureInfo ____)
    {
        // This is a one-way binding converter.
        throw new InvalidOperationException();
    }
}
