using System;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Returns Visibility.Visible if the boolean input is true, otherwise Visibility.Collapsed
/// </summary>
internal sealed class BoolToCollapsedVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Returns Visibility.Visible if the boolean input is true, otherwise Visibility.Collapsed
    /// </summary>
    /// <param name="value">Expected to be a boolean</param>
    /// <param name="_targetType">Not used</param>
    /// <param name="_parameter">Not used</param>
    /// <param name="_culture">Not used</param>
    /// <returns>Visibility.Visible if the boolean input is true, otherwise Visibility.Collapsed</returns>
    public object Convert(object value, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture) =>
        value is not bool ? Visibility.Collapsed : (object)((bool)value ? Visibility.Visible : Visibility.Collapsed);

    /// <summary>
    /// IValueConverter ConvertBack - not used
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public object ConvertBack(object value, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture)
    {
        // Convert gives Collapsed for non-bool input, including null, so an unresolved source
        // hides the element. The converter is one-way; a TwoWay binding writing back through it
        // throws.
        throw new InvalidOperationException();
    }
}
