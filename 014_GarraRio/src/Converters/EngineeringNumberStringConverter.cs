/*
 * Formats an EngineeringNumber for display and parses edited text back into one, for a WPF
 * binding. The decimal-place count comes from a delegate given at construction and is read again
 * on every conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Converters;

internal sealed partial class EngineeringNumberStringConverter : IValueConverter
{
    #region Static Fields
    /// <summary>
    /// Resolved once, when the type is first used, and shared by all instances.
    /// </summary>
    private static readonly Localizer _resourceLocalizer = VelbebexIoC.Default.Resolve<Localizer>("PlaceHolderResourceSet");
    #endregion

    #region Private Fields
    private readonly Func<int> _decimalPlacesProvider;
    #endregion

    #region Constructors
    public EngineeringNumberStringConverter(Func<int> decimalPlacesProvider) => _decimalPlacesProvider = decimalPlacesProvider;
    #endregion

    #region Member Functions
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A hard cast: null passes through, but any other type throws InvalidCastException.
        var item = (EngineeringNumber)value;
        var resourceString = item?.ToString(_decimalPlacesProvider(), true, true) ?? _resourceLocalizer.GetString("PANFINDER_DIALOG_INVALID_RANGE_UNDEFINED");

        return resourceString;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // When parsing fails, Binding.DoNothing leaves the source property unchanged.
        return Velbebex.Services.Engineering.EngineeringParser.TryParseString(value as string, null, out var number) ? number : Binding.DoNothing;
    }
    #endregion
}
