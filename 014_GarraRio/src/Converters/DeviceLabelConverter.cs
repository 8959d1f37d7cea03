/*
 * Chooses a device label from three bound values: while the third value is a DeviceInstanceState
 * other than Closed it returns the second value, otherwise the fixed text "Disconnected".
 */
using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Enums;

namespace Converters
{
    internal sealed class DeviceLabelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first bound value is never read, and a null or non-state third value also yields
            // "Disconnected".
            if (values[2] is DeviceInstanceState state && state != DeviceInstanceState.Closed)
            {
                return values[1];
            }
            return "Disconnected";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
