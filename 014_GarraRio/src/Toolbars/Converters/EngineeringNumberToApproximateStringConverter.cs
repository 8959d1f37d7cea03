/*
 * Formats an EngineeringNumber as an approximate resource string for display. The binding's
 * converter parameter, when it parses as an integer, is passed on as the extension's integer
 * argument; a missing or unparsable parameter falls back to 5.
 */
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;

namespace GarraRio.Wpf.Toolbars.Converters;

internal sealed class EngineeringNumberToApproximateStringConverter: IValueConverter
{
    public object? Convert(object?      value, 
                           Type?        targetType,
                           object?      parameter,
                           CultureInfo? culture)
    {
        if (parameter is not null)
        {
            // Parsing the parameter's string form accepts both a literal "3" written in XAML and a
            // boxed int, and a failed parse drops through to the default below.
            if (int.TryParse(parameter.ToString()!, out int paramInt))
            {
                // A value that is not an EngineeringNumber is passed on as null rather than
                // rejected here.
                return (value as EngineeringNumber).ToApproximateResourceString(paramInt);
            }
        }
    
        return (value as EngineeringNumber).ToApproximateResourceString(5);
    }

    public object? ConvertBack(object?      value,
                               Type?        targetType,
                               object?      parameter,
                               CultureInfo? culture)
    {
        // Going back only yields the shown text, or null; no EngineeringNumber is rebuilt.
        return value?.ToString();
    }
}
