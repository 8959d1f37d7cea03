using System;
using System.Windows.Data;
using Converters;
using Velbebex.GarraRio.Reactive.Probes;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converter for converting between a <see cref="ProbeMatchItemState"/> and a Resouce Text ID to be used for the FoundProbe button.
/// </summary>
internal sealed class ProbeMatchStateToTextResourceIdConverter : IValueConverter
{
    /// <summary>
    /// Convert from the provided state into the resource text ID.
    /// </summary>
    /// <param name="value">The (ProbeMatchItemState) value to convert.</param>
    /// <param name="targetType">n/a</param>
    /// <param name="parameter">n/a</param>
    /// <param name="culture">n/a</param>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is ProbeMatchItemState probeMatchItemState)
        {
            // Matching is the only case returned as text from StringTable. The other cases return
            // a resource key.
            return probeMatchItemState switch
            {
                ProbeMatchItemState.Matched => "FK_FOUND_PROBE_MATCH_LABEL_MATCH",
                ProbeMatchItemState.NotFound => "FK_FOUND_PROBE_MATCH_LABEL_NO_PROBE_VERIFICATION",
                ProbeMatchItemState.Incompatible => "FK_FOUND_PROBE_MATCH_LABEL_WRONG_PROBE_TYPE",
                ProbeMatchItemState.NoProbeUsed => "FK_FOUND_PROBE_MATCH_LABEL_NO_PROBE_USED",
                ProbeMatchItemState.Matching => StringTable.GetString(52725),
                _ => "MATCH_STATE_ERROR_DEBUG_ONLY",
            };
        }

        // Null and values of other types get the same debug key as enum values that are not
        // listed.
        return "MATCH_STATE_ERROR_DEBUG_ONLY";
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
