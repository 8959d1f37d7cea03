/*
 * Turns a range of EngineeringNumbers into a resource key and returns the localized text for that
 * key. If the converter parameter parses as an integer, it sets the decimal places; otherwise one
 * decimal place is used.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class RangeEngineeringNumberToLocalizedTextConverter : IValueConverter
{
    #region Private Fields
    private readonly Localizer _defaultLocalizer = VelbebexIoC.Default.Resolve<Localizer>("GarraRio5000IoC");
    #endregion

    #region Member Functions
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        int decimalPlaces = 1;

        // Allow an optional parameterised number of decimal places to be provided.
        if (parameter is string text
            && int.TryParse(text, out var additionalPlaces))
        {
            decimalPlaces = additionalPlaces;
        }

        var range = value as Range<EngineeringNumber>;
        // A null or non-range value, or a null result from ToResourceString, falls back to the
        // undefined-range key, so GetString is never passed null.
        var resourceString = range?.ToResourceString(decimalPlaces) ?? "PROBE_PAN_UNDEFINED_RANGE_UNDEFINED";

        return _defaultLocalizer.GetString(resourceString);
    }

    /// <summary>
    /// The binding is one-way: any write-back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new InvalidOperationException();
    #endregion
}
