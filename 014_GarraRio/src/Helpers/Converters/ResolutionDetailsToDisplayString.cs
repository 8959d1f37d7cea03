using Velbebex.Common.DalDefinitions.Definitions;
using System;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converter for converting <see cref="Resolution"/> to display string.
/// </summary>
internal sealed class ResolutionDetailsToDisplayString : IValueConverter
{
    #region Member Functions
    /// <summary>
    /// Convert value to string.
    /// </summary>
    /// <param name="value">Value to convert to string.</param>
    /// <param name="targetType">unused.</param>
    /// <param name="parameter">unused.</param>
    /// <param name="culture">unused.</param>
    /// <returns>Input value as display string.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only a Resolution goes through its resource string. Any other value is shown through its
        // own ToString.
        if (value is Resolution resolution)
        {
            return resolution.ToResourceString();
        }

        // Null gives an empty string, so the binding never receives null.
        return (value != null) ? value.ToString() : string.Empty;
    }

    /// <summary>
    /// Convert back is not implemented.
    /// </summary>
    /// <param name="value">unused.</param>
    /// <param name="targetType">unused.</param>
    /// <param name="parameter">unused.</param>
    /// <param name="culture">unused.</param>
    /// <returns>Should throw an exception.</returns>
    /// <exception cref="NotImplementedException">Always thrown.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
