/*
 * Turns a bound TriggerMode into its display string through ToResourceString. A null value is
 * shown as the enum's default member, while a value of the wrong type returns null, so the binding
 * shows nothing.
 */
using Velbebex.Interfaces.Triggers;
using Velbebex.Helpers.Triggers;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Toolbars;

internal sealed class ReactiveTriggerModeToStringConverter: IValueConverter
{
    public object? Convert(object?          value,
                           Type?            targetType,
                           object?          parameter,
                           CultureInfo? culture)
    {
        // Starting from the default member means null input still produces a string.
        TriggerMode triggerMode = default;
        try
        {
            if (value is not null)
            {
                triggerMode = (TriggerMode)value;
            }
        }
        catch (InvalidCastException)
        {
            // Unlike the direction converter, a failed cast gives no text here.
            return null;
        }

        return triggerMode.ToResourceString();
    }

    public object ConvertBack(object?      value, 
                              Type?        targetType,
                              object?      parameter, 
                              CultureInfo? culture)
    {
        throw new NotSupportedException();
    }
}
