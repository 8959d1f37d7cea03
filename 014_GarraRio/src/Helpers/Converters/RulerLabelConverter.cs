/*
 * Returns an empty label when a ruler value is present, and the localized undefined-range text
 * when the value is null.
 */
using System;
using System.Windows.Data;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class RulerLabelConverter : IValueConverter
{
    #region Private Fields
    private readonly Localizer _localizer;
    #endregion

    #region Constructors
    /// <summary>
    /// The parameterless constructor resolves the localizer from the container; the other
    /// constructor takes one directly.
    /// </summary>
    public RulerLabelConverter() => _localizer = VelbebexIoC.Default.Resolve<Localizer>("GarraRio5000IoC");

    public RulerLabelConverter(Localizer localizer) => _localizer = localizer;
    #endregion

    #region Member Functions
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any non-null value, even an empty string or zero, gives an empty label.
        if (value != null)
            return "";
        else
            return _localizer.GetString("PROBE_PAN_UNDEFINED_RANGE_UNDEFINED");
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
