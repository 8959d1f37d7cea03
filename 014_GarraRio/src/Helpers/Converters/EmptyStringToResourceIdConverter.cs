/*
 * Replaces a null, empty or whitespace-only bound string with the string parameter, and returns
 * non-blank text as it is. Without a string parameter the value passes through untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class EmptyStringToResourceIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is string resource))
            {
                return value;
            }

            // Once a string parameter is given, a value that is not a string throws
            // InvalidCastException at this cast.
            string text = (string) value;
            if (!string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            return resource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
