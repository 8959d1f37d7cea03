using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converter to format the given value with the associated converter string. Given
    /// that there's only one value.
    /// </summary>
    internal sealed class FormatConverter 
        : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values, numbers included, are treated as missing text.
            var text = value as string;
            var format = parameter as string;
            // If only one of the two is present it is returned unchanged. A format such as "Speed:
            // {0}" with no string value is shown with its placeholder as written.
            if (text == null && format == null)
            {
                return string.Empty;
            }

            if (text == null)
            {
                return format;
            }

            if (format == null)
            {
                return text;
            }

            // A placeholder above {0} in the format throws FormatException, since only one
            // argument is supplied.
            return string.Format(format, text);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
