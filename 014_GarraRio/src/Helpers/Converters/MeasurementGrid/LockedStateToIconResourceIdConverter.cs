/*
 * Picks the lock icon resource key for a bound true and the unlock icon key for everything else.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using GarraRio.Wpf.Helpers;

namespace GarraRio.Wpf.Helpers.Converters.MeasurementGrid;

internal sealed class LockedStateToIconResourceIdConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Null, non-bool values and false all fall through to the unlock icon, so an unknown state
        // is shown as unlocked.
        if (value is not bool isLocked || isLocked == false)
            return ResourceIds.IconActionUnlock;

        return ResourceIds.IconActionLock;
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
