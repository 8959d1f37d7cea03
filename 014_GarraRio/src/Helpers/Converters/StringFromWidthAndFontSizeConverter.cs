/*
 * Decides which text to show in a space of limited width. It measures the bound text with the
 * bound typeface and font size against the available width. It returns the whole text when it fits
 * or can't be measured, and otherwise calls TextEllipsis.TrimTextToWidth. Expected values: [0] the
 * typeface source, [1] font size, [2] available width, [3] text, an optional [4] line height, and
 * an optional [5] TextTrimming that picks where the ellipsis goes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Converters;
using Velbebex.Helpers.Extensions;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class StringFromWidthAndFontSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Four bound values are the minimum (typeface source, size, width, text); fewer gives
            // null, which blanks the target.
            if (values.Length < 4)
            {
                return null;
            }

            double width;

            if (values.Length >= 4)
            {
                object objFontSize;

                objFontSize = values[1];

                double notNullFontSize;

                // A font size that is unset or not a double falls back to Fonts.Medium, so
                // measurement always has a size.
                if (objFontSize is double rawFontSize)
                {
                    notNullFontSize = rawFontSize;
                }
                else
                {
                    notNullFontSize = Velbebex.Services.Definitions.Fonts.Medium;
                }

                double lineHeight;

                if (values.Length >= 5)
                {
                    object objLineHeight;

                    objLineHeight = values[4];

                    if (objLineHeight is double rawLineheight)
                    {
                        lineHeight = rawLineheight;
                    }
                    else
                    {
                        // Without a usable line height, it is derived from the size: 14 / 1.4
                        // gives 10.
                        lineHeight = notNullFontSize / 1.4;
                    }
                }
                else
                {
                    lineHeight = notNullFontSize / 1.4;
                }

                object widthObject;

                widthObject = values[2];

                if (widthObject is double widthRaw)
                {
                    // Widths of 20 or more lose 20 units before comparison, so 150 becomes 130;
                    // smaller widths are used as they are, to avoid going negative.
                    if (widthRaw >= 20)
                    {
                        width = widthRaw - 20;
                    }
                    else
                    {
                        width = widthRaw;
                    }
                }
                else
                {
                    return null;
                }


                // If the text slot holds no string, the method drops to the final return null.
                if (values[3] is string text)
                {
                    Typeface typeface;

                    if (TextEllipsis.TryGetTypeface(values[0], out typeface) == false)
                    {
                        return null;
                    }

                    Velbebex.Helpers.Extensions.Ellipsis.EllipsisPosition ellipsisPosition;

                    // An explicit TextTrimming in slot 5 wins; otherwise the ellipsis position is
                    // read from the typeface source in slot 0.
                    if (values.Length > 5)
                    {
                        object objTextTrim;

                        objTextTrim = values[5];

                        if (objTextTrim is TextTrimming trrimmed)
                        {
                            ellipsisPosition = TextEllipsis.GetTrimmingPosition(trrimmed);
                        }
                        else
                        {
                            ellipsisPosition = TextEllipsis.GetEllipsisPosition(values[0]);
                        }
                    }
                    else
                    {
                        ellipsisPosition = TextEllipsis.GetEllipsisPosition(values[0]);
                    }

                    FormattedText formattedText;
                    formattedText = new FormattedText(text, culture, FlowDirection.LeftToRight, typeface, notNullFontSize, Brushes.Black, new NumberSubstitution(), TextFormattingMode.Ideal, 1);

                    formattedText.SetFontSize(notNullFontSize);

                    // Text that measures under one unit wide, text that fits, and a width of about
                    // zero are all returned untouched, so nothing is trimmed for an unlaid-out
                    // control.
                    if (Math.Abs(formattedText.Width) < 1)
                    {
                        return text;
                    }
                    else if (formattedText.Width < width)
                    {
                        return text;
                    }
                    else if (Math.Abs(width) < 1)
                    {
                        return text;
                    }

                    // A true parameter skips trimming entirely and returns the text as it is,
                    // which is the return at the end of this block.
                    if (!(parameter is bool measureEnabled && measureEnabled))
                    {
                        formattedText.MaxLineCount = 1;

                        // Trimming happens only when scaling the font to fit would push it under
                        // the line height. With size 14, line height 10 and width 130: text 200
                        // wide gives 9.1, so it is trimmed; text 160 wide gives 11.375, so it is
                        // returned whole.
                        if (width / formattedText.Width * notNullFontSize > lineHeight)
                        {
                            return text;
                        }
                        else
                        {
                            return TextEllipsis.TrimTextToWidth(text, width, typeface, lineHeight, ellipsisPosition, culture);
                        }
                    }

                    return text;
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
