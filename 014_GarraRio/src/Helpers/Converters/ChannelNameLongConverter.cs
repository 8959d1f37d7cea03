/*
 * Truncates a channel name to a maximum length taken from the converter parameter, or a table
 * default when none is given.
 */
using Converters;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelNameLongConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes through as null.
            if (value == null) return null;

            var length = ValueTable.GetInt(20);

            if (parameter != null)
            {
                // A failed TryParse sets length to 0, so the default is restored here.
                if (!int.TryParse(parameter.ToString(), out length)) length = ValueTable.GetInt(20);
            }

            if (value is string channelName)
            {
                // Math.Min keeps short names whole: with a limit of 4, a 10-character name keeps
                // its first 4 and a 3-character name stays as is.
                return channelName.Substring(0, Math.Min(length, channelName.Length));
            }

            // Non-string values are returned unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
