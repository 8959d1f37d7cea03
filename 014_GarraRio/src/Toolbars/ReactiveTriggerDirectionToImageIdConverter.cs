/*
 * Converts a bound ReactiveTriggerThresholdDirection into that direction's toolbar image through
 * an extension method. A null value or a value of the wrong type is not passed on; the enum's
 * default member is used instead, so the extension is called in every case.
 */
using Velbebex.Interfaces.Triggers;
using Velbebex.Helpers.Triggers;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Toolbars;

internal sealed class ReactiveTriggerDirectionToImageIdConverter: IValueConverter
{
    public object? Convert(object?           value,
                           Type?             targetType,
                           object?           parameter,
                           CultureInfo? culture)
    {
        ReactiveTriggerThresholdDirection triggerMode = default;
        try
        {
            if (value is not null)
            {
                // This unboxing cast throws InvalidCastException for a boxed value of another
                // type, which the catch below handles.
                triggerMode = (ReactiveTriggerThresholdDirection)value;
            }
        }
        catch (InvalidCastException)
        {
            // triggerMode still holds the default here, because the failed cast never assigned it.
            return triggerMode.ToTriggerToolbarDirectionImage();
        }

        return triggerMode.ToTriggerToolbarDirectionImage();
    }

    public object ConvertBack(object?         value, 
                              Type?           targetType,
                              object?         parameter, 
                              CultureInfo? culture)
    {
        throw new NotSupportedException();
    }
}
