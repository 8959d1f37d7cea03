using System;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Convert always uses one decimal place and shows the unit. ConvertWithPrecision takes the decimal
/// place count from the caller and passes no unit flag.
/// </summary>
internal sealed class RangeEngineeringNumberConverter : IValueConverter
{
    #region Member Functions
    public object? Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var range = value as Range<EngineeringNumber>;
        var resourceString = range?.ToResourceString(1, showUnit: true);

        // Values that are not ranges fall back to their own ToString; null stays null.
        resourceString ??= value?.ToString();

        return resourceString;
    }

    /// <summary>Convert method taking an explicit number of decimal places.</summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="decimalPlaces">The number of decimal places that the resulting conversion should contain.</param>
    /// <param name="targetType">The type to convert to (unused).</param>
    /// <param name="parameter">The parameter for conversion (unused).</param>
    /// <param name="culture">The culture (should be fixed, (unused)).</param>
    /// <returns>The converted object.</returns>
    public object? ConvertWithPrecision(object value, int decimalPlaces, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var range = value as Range<EngineeringNumber>;
        var resourceString = range?.ToResourceString(decimalPlaces);

        resourceString ??= value?.ToString();

        return resourceString;
    }

    /// <summary>
    /// Hands back the text as it is, not a Range.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        => value.ToString();
    #endregion
}
