/*
 * Maps each AvailableFontOptions member to a fixed font size for a binding target, falling back to
 * 12 (the Medium size) for anything unrecognised; converting back is not supported.
 */
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using System;
using System.Globalization;
using System.Windows.Data;


namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts <see cref="AvailableFontOptions"/> to a font size clamped at a max value
    /// that is legible.
    /// </summary>
    internal sealed class FontSizeEnumToFontSize : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-enum value, such as an unset binding, yields the Medium size of 12
            // rather than throwing.
            if (value is not AvailableFontOptions sizesAvailable)
            {
                return 12;
            }
            
            switch (sizesAvailable)
            {
                case AvailableFontOptions.Smallest:
                    return 6;
                case AvailableFontOptions.Small:
                    return 9;
                case AvailableFontOptions.Medium:
                    return 12;
                case AvailableFontOptions.Big:
                    return 13;
                // Largest jumps to 22, well above Big's 13, so the sizes are not evenly spaced.
                case AvailableFontOptions.Largest:
                    return 22;
                default:
                    return 12;
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
