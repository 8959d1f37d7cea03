/*
 * Maps a DeviceInstanceState to a resource key name from Strings. Because nameof is used, the
 * result is the key text such as "Busy" rather than the translated string.
 */
using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Enums;
using static GarraRio.Wpf.Resources;

namespace Converters
{
    internal sealed class DeviceStateToTextConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value returns "None" without reaching the cast below.
            var result = "None";
            if (value == null)
                return result;

            // This is an unboxing cast, so a non-null value of any other type throws
            // InvalidCastException.
            var deviceState = (DeviceInstanceState)value;
            // Several states share a key: Unknown reads as Busy, SignalGenerator as Streaming, and
            // Isolated and Missing as Device_Removed, while any unnamed enum value falls through
            // to "None".
            var returnString = deviceState switch
            {
                DeviceInstanceState.Busy or DeviceInstanceState.Unknown => nameof(Strings.Busy),
                DeviceInstanceState.Opened => nameof(Strings.Opened),
                DeviceInstanceState.Streaming or DeviceInstanceState.SignalGenerator => nameof(Strings.Streaming),
                DeviceInstanceState.Closed => nameof(Strings.Closed),
                DeviceInstanceState.AutoDetect => nameof(Strings.Detecting),
                DeviceInstanceState.Isolated or DeviceInstanceState.Missing => nameof(Strings.Device_Removed),
                DeviceInstanceState.Opening => nameof(Strings.Opening),
                _ => "None",
            };
            result = returnString;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
