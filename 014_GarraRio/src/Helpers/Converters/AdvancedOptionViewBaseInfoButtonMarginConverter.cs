using System;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converts a boolean value into a Thickness which to set the Margin for the Info button inside the AdvancedOptionViewBase class
/// </summary>
internal sealed class AdvancedOptionViewBaseInfoButtonMarginConverter : IValueConverter
{
    /// <summary>
    /// Only InfoButtonLeftPadding is read from this instance.
    /// </summary>
    private readonly Definitions.Dimensions dimensions = new();

    /// <summary>
    /// Converts a boolean value into a Thickness which to set the Margin for the Info button inside the AdvancedOptionViewBase class
    /// </summary>
    /// <param name="value">Expected to be a boolean value</param>
    /// <param name="targetType">Not used</param>
    /// <param name="parameter">Not used</param>
    /// <param name="culture">Not used</param>
    /// <returns>Thickness for Margin.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only the left side follows the dimensions; the bottom of 18 is fixed here rather than
        // derived.
        var regularMargin = new Thickness(dimensions.InfoButtonLeftPadding, 2, 2, 18);

        // Null or non-bool input skips this branch and gets the bottom of 18.
        if (value is bool boolValue)
        {
            // True trims the bottom by 2, from 18 to 16, the same reduction the control margin
            // converter applies.
            return boolValue ?
                // If the panel has some options, use a smaller bottom  margin (we don?t really have spare space if there are options)
                new Thickness(dimensions.InfoButtonLeftPadding, 2, 2, 16) :
                // No options - just add a default margin
                regularMargin;
        } return regularMargin;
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
