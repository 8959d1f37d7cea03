using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Returns Visibility.Visible if the values input corresponds to:
///   1) boolean - true
///   2) enumerable - with a count equal to or greater than the minimumCount parameter
/// </summary>
internal sealed class BoolAndMinimumCountToCollapsedVisibilityConverter : IMultiValueConverter
{
    /// <summary>
    /// IMultiValueConverter Convert Method
    ///
    /// Returns Visibility.Visible if the values input corresponds to:
    ///   1) boolean - true
    ///   2) enumerable - with a count equal to or greater than the minimumCount parameter
    /// </summary>
    /// <param name="values">Values input</param>
    /// <param name="targetType">Not Used</param>
    /// <param name="parameter">Mininmum Count from XAML</param>
    /// <param name="culture">Not Used</param>
    /// <returns>Visibility</returns>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only the first two values are read. A missing, non-string or non-numeric parameter means
        // a minimum of 1; a parsed 0 or negative count is kept, so any collection then qualifies.
        if (values.Length < 2)
        {
            return Visibility.Collapsed;
        }

        // Get the minimum count (at least 1)
        int minimumCount = parameter is not null && int.TryParse(parameter as string, out var count) ? count : 1;

        // Is the input boolean true?
        if (values[0] is not bool isCheckedBoolean)
        {
            // This only checks the type; the true/false test happens in the final return.
            return Visibility.Collapsed;
        }

        // Is the secondary input an enumerable?
        if (values[1] is not IEnumerable<object> genericEnumerable)
        {
            // Covariance lets IEnumerable<object> match collections of reference types only, so a
            // List<int> fails here and collapses.
            return Visibility.Collapsed;
        }

        // Return Visibility based on the conditions
        return isCheckedBoolean && genericEnumerable.Count() >= minimumCount ?
            Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// IMultiValueConverter ConvertBack - not used
    /// </summary>
    /// <exception cref="NotImplementedException"></exception>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
