using System;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Returns Visibility.Collapsed if the boolean input is true, otherwise Visibility.Visible
/// </summary>
internal sealed class BoolToCollapsedVisibilityInvertedConverter : IValueConverter
{
    /// <summary>
    /// Returns Visibility.Collapsed if the boolean input is true, otherwise Visibility.Visible
    /// </summary>
    /// <param name="value">Expected to be a boolean</param>
    /// <param name="_targetType">Not used</param>
    /// <param name="_parameter">Not used</param>
    /// <param name="_culture">Not used</param>
    /// <returns>Visibility.Collapsed if the boolean input is true, otherwise Visibility.Visible</returns>
    public object Convert(object value, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture) =>
        value is not bool booleanInput ? Visibility.Visible : (booleanInput ? Visibility.Collapsed : Visibility.Visible);

    /// <summary>
    /// IValueConverter ConvertBack - not used
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public object ConvertBack(object _z, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture)
    {
        // Convert gives Visible for non-bool input, including null. It mirrors
        // BoolToCollapsedVisibilityConverter for bools but not for missing values, which are shown
        // here. Writing back through it throws.
        throw new InvalidOperationException();
    }
}
