using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Multi value converter to calculate the remaining horizontal space,
/// minus each element of FrameworkElement type in the array.
///
/// [Double, FrameworkElement[]]
/// </summary>
internal sealed class AvailableWidthConverter : IMultiValueConverter
{
    /// <summary>
    /// IMultiValueConverter Convert Method
    /// </summary>
    /// <param name="values">Array of FrameworkElement and Double elements</param>
    /// <param name="_targetType">Not used</param>
    /// <param name="_parameter">Not used</param>
    /// <param name="_culture">Not used</param>
    /// <returns>Remaing Width, minus every FrameworkElement in the array.</returns>>
    public object Convert(object[] values, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture)
    {
        // The first value must be a double for any width to be computed.
        if (values.Length != 0 && values[0] is double availableSpace)
        {
            // Only FrameworkElement entries are subtracted; the leading double and any other
            // values are skipped.
            foreach (var element in values.Where((z) => z is FrameworkElement).Cast<FrameworkElement>())
            {
                availableSpace -= element.ActualWidth;
            }

            // The floor of 2 keeps the width positive: 100 minus elements of 60 and 50 gives -10,
            // returned as 2.
            return availableSpace < 2 ? 2 : availableSpace;
        }
        // An empty array or a non-double first value yields null.
        return null;
    }

    /// <summary>
    /// IMultiValueConverter ConvertBack - Not used
    /// </summary>
    /// <param name="value">Not used</param>
    /// <param name="_targetTypes">Not used</param>
    /// <param name="_parameter">Not used</param>
    /// <param name="_culture">Not used</param>
    /// <returns>Null</returns>
    public object[] ConvertBack(object value, Type[] _targetTypes, object _parameter, System.Globalization.CultureInfo _culture)
    {
        return null;
    }
}
