/*
 * Builds an event image resource key from the event image prefix, the bound event name and the
 * event image postfix; null or non-string values return an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters.Actions;

internal sealed class ActionEventToImageResourceIdConverter: IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string evenName) return string.Empty;

        // The name is inserted exactly as bound, so its casing must match the resource key.
        return ResourceIds.EventImageResourcePrefix + evenName + ResourceIds.EventImageResourcePostFix;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}
