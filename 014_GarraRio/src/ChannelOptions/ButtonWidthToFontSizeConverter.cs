/*
 * Picks a font size so a TextBlock's text fits a given width and height: a multi-binding supplies
 * a width, a height and the TextBlock. The converter measures the text with FormattedText, first
 * at the full height and then at smaller sizes, and returns the first size that fits. It only
 * converts one way.
 */
namespace GarraRio.Wpf.ChannelOptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Threading;
    using global::Converters;

    /// <summary>
    ///   Value converter that calculates the font size to render the text inside a button.
    /// </summary>
    internal sealed class ButtonWidthToFontSizeConverter : IMultiValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Too few bound values is treated as a caller error rather than falling back to
            // defaults.
            if (values.Length < ValueTable.GetInt(13))
            {
                throw new ArgumentException();
            }

            double fontSize;
            // Entries that are not doubles, such as unset bindings, fall back to fixed defaults,
            // and the width also loses a fixed margin.
            double availableWidth = values[ValueTable.GetInt(5)] is double ? (double)values[ValueTable.GetInt(5)] - ValueTable.GetDouble(51) : ValueTable.GetDouble(28);
            double availableHeight = values[ValueTable.GetInt(3)] is double ? (double)values[ValueTable.GetInt(3)] : CornerRadii.CornerRadiusLarge;
            fontSize = availableHeight - ValueTable.GetDouble(7);
            TextBlock textBlock = values[ValueTable.GetInt(4)] as TextBlock;

            // With no TextBlock or no text there is nothing to measure, so the height itself is
            // used as the font size.
            if (textBlock == null)
            {
                return availableHeight;
            }

            var text = textBlock.Text;
            if (text == string.Empty)
            {
                return availableHeight;
            }

            // The text is measured with its em size equal to the full height, so text that already
            // fits at that size returns the height unchanged.
            var fTxt = new FormattedText(text, culture, (FlowDirection)ValueTable.GetInt(1), new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch), availableHeight, Brushes.Black, new NumberSubstitution(), (TextFormattingMode)ValueTable.GetInt(1), ValueTable.GetDouble(3));
            if (fTxt.Width < availableWidth)
            {
                return availableHeight;
            }

            // The loop steps the size down by a fixed amount and stops at a fraction of the height
            // or at the step size itself.
            while (fontSize > availableHeight / ValueTable.GetDouble(7) && fontSize > ValueTable.GetDouble(7))
            {
                fTxt.MaxTextWidth = ValueTable.GetDouble(2);
                fTxt.SetFontSize(fontSize);
                // The height measured under a first MaxTextWidth, scaled by a factor, becomes the
                // limit. The height measured under the available width must stay below it, and the
                // width must fit, for this size to be accepted.
                var textHeightOffset = fTxt.Height * ValueTable.GetDouble(82);
                fTxt.MaxTextWidth = (availableWidth >= ValueTable.GetDouble(2)) ? availableWidth : ValueTable.GetDouble(2);

                if (fTxt.Height < textHeightOffset && fTxt.Width < availableWidth)
                {
                    return fontSize;
                }

                fontSize -= ValueTable.GetDouble(7);
            }

            // When no size is accepted, the last and smallest size tried is returned.
            return (fontSize);
        }

        /// <inheritdoc/>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
