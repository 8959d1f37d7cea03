/*
 * Truncates the channel name in the second of exactly three bound values to the table default
 * length.
 */
using Converters;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelNameMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other count yields the text "Multi-Error" instead of throwing.
            if (value.Length != 3) return "Multi-Error";

            if (value[1] is string channelName)
            {
                return channelName.Substring(0, Math.Min(ValueTable.GetInt(20), channelName.Length));
            }

            // A non-string second value gives null here.
            return value[1] as string;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
