/*
 * Turns a bound TriggerType into its display string through ToResourceString. A null value is
 * shown as the enum's default member, while a value of the wrong type returns null, so the binding
 * shows nothing.
 */
using Velbebex.Interfaces.Triggers;
using Velbebex.Helpers.Triggers;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Toolbars;

internal sealed class ReactiveTriggerTypeToStringConverter: IValueConverter
{
    public object? Convert(object?      value,
                           Type?        targetType,
                           object?      parameter,
                           CultureInfo? culture)
    {
        // Starting from the default member means null input still produces a string.
        TriggerType triggerType = default;
        try
        {
            if (value is not null)
            {
                triggerType = (TriggerType)value;
            }
        }
        catch (InvalidCastException)
        {
            // Wrong input gives no text instead of a default label.
            return null;
        }
        
        return triggerType.ToResourceString();
    }

    public object ConvertBack(object?      value, 
                              Type?        targetType,
                              object?      parameter, 
                              CultureInfo? culture)
    {
        throw new NotSupportedException();
    }
}
