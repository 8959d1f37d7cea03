using System;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converts a boolean value into a Thickness used in setting the Margin for the controls inside the AdvancedOptionViewBase class
/// </summary>
internal sealed class AdvancedOptionViewBaseControlMarginConverter : IValueConverter
{
    /// <summary>
    /// Only ControlLabelVerticalDistance is read from this instance, and each converter instance
    /// creates its own.
    /// </summary>
    private readonly Definitions.Dimensions dimensions = new();

    /// <summary>
    /// Converts a boolean value into a Thickness which is added to the Margin of the control
    /// </summary>
    /// <param name="value">Expected to be a boolean value</param>
    /// <param name="targetType">Not used</param>
    /// <param name="parameter">Not used</param>
    /// <param name="culture">Not used</param>
    /// <returns>A Thickness which is added to the Margin of the control.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Left, top and right stay at 2 for every input; only the bottom varies.
        var regularMargin = new Thickness(2, 2, 2, dimensions.ControlLabelVerticalDistance);

        if (value is bool boolValue)
        {
            // With a ControlLabelVerticalDistance of 10, true gives a bottom of 8 and false gives
            // 10.
            return boolValue ?
                // If the panel has some options, use a smaller bottom  margin (we don?t really have spare space if there are options)
                new Thickness(2, 2, 2, dimensions.ControlLabelVerticalDistance - 2) :
                // No options - just add a default margin
                regularMargin;
        }

        // Non-bool input, including null, gets the regular margin instead of failing.
        return regularMargin;
    }

    /// <summary>
    /// IValueConverter ConvertBack - not used
    /// </summary>
    /// <exception cref="NotImplementedException"></exception>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
