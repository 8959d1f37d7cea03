/*
 * Works out a font size at which bound text fits a control's width. Slot order: [0] typeface
 * source, [1] font size, [2] control width, [3] text, optional [4] line height. By default it
 * scales the size by the width ratio, with the line height as a floor. With a true parameter it
 * steps the size down in steps of 1.4 until the measured text fits. Whenever it can't measure, it
 * returns the incoming size unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Converters;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class TextWidthToFontSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double notNullFontSize;

            // The size is resolved before any other check so that every early return has a value;
            // an unset size uses Fonts.Medium.
            if (values.Length >= 2)
            {
                object objFontSize;

                objFontSize = values[1];

                if (objFontSize is double rawFontSize)
                {
                    notNullFontSize = rawFontSize;
                }
                else
                {
                    notNullFontSize = Velbebex.Services.Definitions.Fonts.Medium;
                }
            }
            else
            {
                notNullFontSize = Velbebex.Services.Definitions.Fonts.Medium;
            }

            if (values.Length < 4)
            {
                return notNullFontSize;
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
                    // The fallback line height is the size divided by 1.4, so 14 becomes 10.
                    lineHeight = notNullFontSize / 1.4;
                }
            }
            else
            {
                lineHeight = notNullFontSize / 1.4;
            }

            double controlWidth;

            object objControlWidth;

            objControlWidth = values[2];

            if (objControlWidth is double widthControl)
            {
                // As in StringFromWidthAndFontSizeConverter, 20 units are taken off widths of 20
                // or more before comparing.
                if (widthControl >= 20)
                {
                    controlWidth = widthControl - 20;
                }
                else
                {
                    controlWidth = widthControl;
                }
            }
            else
            {
                return notNullFontSize;
            }

            // Widths under 35 after that reduction are treated as too small to fit against, and
            // the size is kept.
            if (Math.Abs(controlWidth) < 35)
            {
                return notNullFontSize;
            }

            string? maybeNullableText;

            maybeNullableText = values[3] as string;

            if (maybeNullableText is null)
            {
                maybeNullableText = string.Empty;
            }

            string text;

            text = maybeNullableText;

            if (String.IsNullOrEmpty(text))
            {
                return notNullFontSize;
            }

            Typeface typeface;

            if (TextEllipsis.TryGetTypeface(values[0], out typeface) == false)
            {
                return notNullFontSize;
            }

            // Multi-line text returns the line height rather than a font size.
            if (text.Contains(Environment.NewLine))
            {
                return lineHeight;
            }

            var formattedText = new FormattedText(
                text,
                culture,
                FlowDirection.LeftToRight,
                typeface,
                notNullFontSize,
                Brushes.Black,
                new NumberSubstitution(),
                TextFormattingMode.Ideal,
                1);

            formattedText.SetFontSize(notNullFontSize);

            if (Math.Abs(formattedText.Width) < 1)
            {
                return notNullFontSize;
            }

            if (formattedText.Width < controlWidth)
            {
                return notNullFontSize;
            }

            if (!(parameter is bool measureEnabled && measureEnabled))
            {
                formattedText.MaxLineCount = 1;

                // The size is scaled by the ratio of available to measured width and rounded to
                // two places. Width 130, text 200 wide, size 14 gives 9.1, which the next line
                // raises to a line height of 10.
                var newFontSize = Math.Round(controlWidth / formattedText.Width * notNullFontSize, 2);
                return newFontSize > lineHeight ? newFontSize : lineHeight;
            }

            var minimumFontSize = notNullFontSize / 1.4;

            // Starting from size 14, this tries 12.6 and 11.2; it stops before 9.8 because that is
            // below 14 / 1.4 = 10. If no step fits, the last decremented value (about 9.8) is
            // still returned.
            for (notNullFontSize -= 1.4; notNullFontSize > minimumFontSize && notNullFontSize > 1.4; notNullFontSize -= 1.4)
            {
                formattedText.MaxTextWidth = ValueTable.GetDouble(2);
                formattedText.SetFontSize(notNullFontSize);

                // The height limit for this step comes from measuring at the fixed MaxTextWidth
                // set above. The text is then rewrapped at the control width and accepted only if
                // it is both shorter than that limit and narrower than the control.
                var maximumHeight = formattedText.Height * ValueTable.GetDouble(36);

                formattedText.MaxTextWidth = controlWidth;

                if (formattedText.Height < maximumHeight && formattedText.Width < controlWidth)
                {
                    return notNullFontSize;
                }
            }

            return notNullFontSize;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
