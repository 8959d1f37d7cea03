using System;
using System.Linq;
using System.Windows.Data;
namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Returns a true if every of the inputs bool is true, otherwise false.
/// </summary>
internal sealed class AndBoolConverter : IMultiValueConverter
{
    /// <summary>
    /// Returns a true if every of the inputs bool is true, otherwise false.
    /// </summary>
    /// <param name="values">Array of values, expected to be booleans</param>
    /// <param name="_targetType"></param>
    /// <param name="_parameter"></param>
    /// <param name="_culture"></param>
    /// <returns>true if every of the inputs bool is true, otherwise false.</returns>
    public object Convert(object[] values, Type _targetType, object _parameter, System.Globalization.CultureInfo _culture)
        => values.All((object value) => value is bool && (bool)value);

    /// <summary>
    /// IMultiValueConverter ConvertBack - not used
    /// </summary>
    /// <exception cref="NotImplementedException"></exception>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        // Convert above gives true for an empty values array and false for any null or non-bool
        // entry. The converter is one-way, so a TwoWay binding writing back through it throws.
        throw new NotImplementedException();
    }
}
