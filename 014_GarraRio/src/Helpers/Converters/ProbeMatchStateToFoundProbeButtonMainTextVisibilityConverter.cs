using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Probes;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converter for converting between a <see cref="ProbeMatchItemState"/> and a flag indicating whether the main text
/// of the FoundProbe button is shown.
/// </summary>
internal sealed class ProbeMatchStateToFoundProbeButtonMainTextVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Convert from the provided state into a flag indicating whether the main text is shown.
    /// </summary>
    /// <param name="value">The (ProbeMatchItemState) value to convert.</param>
    /// <param name="targetType">n/a</param>
    /// <param name="parameter">n/a</param>
    /// <param name="culture">n/a</param>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The result is a bool, not a Visibility, so the target must take a bool or convert it
        // further.
        if (value is ProbeMatchItemState probeMatchItemState)
        {
            // Only NoProbeUsed shows the main text; every other state, including Matching, hides
            // it.
            return (probeMatchItemState == ProbeMatchItemState.NoProbeUsed);
        }

        // Null and values of other types hide the text.
        return false;
    }

    /// <summary>
    /// Convert back not implemented.
    /// </summary>
    /// <param name="value">n/a</param>
    /// <param name="targetType">n/a</param>
    /// <param name="parameter">n/a</param>
    /// <param name="culture">n/a</param>
    /// <exception cref="NotImplementedException">Always thrown.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        => throw new NotImplementedException();
}
