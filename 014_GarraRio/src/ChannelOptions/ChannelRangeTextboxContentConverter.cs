using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Multiple value converter that converts the value and enabled state for the channel range textbox.
/// </summary>
internal sealed class ChannelRangeTextboxContentConverter: IMultiValueConverter
{
    /// <summary>
    /// Converter method returning the range text, or a placeholder when the range is not enabled.
    /// </summary>
    /// <param name="values">Bound items.</param>
    /// <param name="targetType">Targeted type of value.</param>
    /// <param name="parameter">Additional parameters.</param>
    /// <param name="culture">Culture of the converter method.</param>
    public Object? Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
    {
        // Index 0 is not read; index 1 holds the range text and index 2 the enabled flag. Fewer
        // than three values throws.
        var value = values[1] as String;
        // A missing or non-Boolean enabled flag counts as disabled, so the placeholder shows.
        if (!(values[2] as Boolean?).GetValueOrDefault())
            return "N/A";

        // Null when the bound text is not a string.
        return value;
    }
    
    /// <summary>
    /// Backwards converter method for multi bindings.
    /// </summary>
    /// <param name="value">Monitored displayed value.</param>
    /// <param name="targetTypes">The target types.</param>
    /// <param name="parameter">additional parameters.</param>
    /// <param name="culture">Culture of the converter method.</param>
    /// <exception cref="NotSupportedException">Backwards conversion is not supported.</exception>
    public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
