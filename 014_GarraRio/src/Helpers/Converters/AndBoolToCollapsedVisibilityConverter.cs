using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Returns a Visibility.Visible if all of the inputs boolean are true; otherwise Visibility.Collapsed.
/// </summary>
internal sealed class AndBoolToCollapsedVisibilityConverter : IMultiValueConverter
{
    /// <summary>
    /// IMultiValueConverter Convert method.
    ///
    /// Returns a Visibility.Visible if all of the inputs boolean are true; otherwise Visibility.Collapsed
    /// </summary>
    /// <param name="values">Array of values - expected to be booleans</param>
    /// <param name="targetType">Not used</param>
    /// <param name="parameter">String from XAML, of a "base-2" binary string to be matched against the array of boolean inputs</param>
    /// <param name="culture">Not used</param>
    /// <returns>A Visibility.Visible if all of the inputs boolean are true, otherwise Visibility.Collapsed</returns>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Every entry must be a bool; a single non-bool value, such as
        // DependencyProperty.UnsetValue while a binding resolves, collapses the element.
        if (values.All((object value) => value is bool))
        {
            var boolValues = values.Cast<bool>().ToArray();

            // With a parameter, the rightmost mask digit maps to values[0], so "10" with two
            // inputs is Visible only for [false, true]. A mask longer than the input count never
            // matches, and a non-string or non-binary parameter throws.
            var result = parameter is null ?
                boolValues.All((bool value) => value) :
                System.Convert.ToString(System.Convert.ToInt32((string)parameter, 2), 2).PadLeft(boolValues.Length, '0')
                    .Select((char i) => i.Equals('1')).Reverse().ToArray()
                    .SequenceEqual(boolValues);

            return result ? Visibility.Visible : Visibility.Collapsed;
        }
        return Visibility.Collapsed;
    }

    /// <summary>
    /// IMultiValueConverter ConvertBack - not used
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new InvalidOperationException();
    }
}
