using System;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Probes;
using static Velbebex.GarraRio.Reactive.Probes.ProbeMatchItemState;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converter for selecting, from a <see cref="ProbeMatchItemState"/>, one of the bound colours to be used for the FoundProbe button.
/// </summary>
internal sealed class ProbeMatchStateToColorConverter : IMultiValueConverter
{
    /// <summary>
    /// Convert from the provided array of objects into the final color.
    /// </summary>
    /// <param name="values">The array of objects from which the final color is selected.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    public object? Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any count other than five yields null, which leaves the target at its default colour.
        if (values.Length != 5)
        {
            return null;   // The bindings will not have been set correctly until the view is fully loaded.
        }

        // We understand that:
        // values[0] is the state of the ProbeMatch results derived from the view model.  (Is ProbeMatchItemState)
        // values[1] is the result of the HasUnrecognisedProbeBeenDetected flag from the view model.  (Is bool)
        // values[2] is the colour used when an unrecognised probe has been detected and the probe is not matched.
        // values[3] is the colour used when an unrecognised probe has been detected and the probe is matched.
        // values[4] is the colour used in all other cases.

        ProbeMatchItemState probeMatchItemState;
        // Both inputs must already be typed. While the bindings resolve, either slot may hold a
        // placeholder of another type, and then null is returned.
        if (values[0] is ProbeMatchItemState state)
        {
            if (values[1] is bool hasUnrecognisedProbeBeenDetected)
            {
                probeMatchItemState = state;
                // With the flag true, NotFound, Incompatible and NoProbeUsed share values[2], and
                // Matched uses values[3]. Matching with the flag true, and every state with the
                // flag false, fall through to values[4].
                return (probeMatchItemState, hasUnrecognisedProbeBeenDetected) switch
                {
                    (NotFound or Incompatible or NoProbeUsed, true) => values[2],
                    (Matched, true) => values[3],
                    _ => values[4],
                };
            }
        }

        // Reached when either input has the wrong type.
        return null;
    }

    /// <summary>
    /// Convert back not implemented.
    /// </summary>
    /// <param name="value">n/a</param>
    /// <param name="targetTypes">n/a</param>
    /// <param name="parameter">n/a</param>
    /// <param name="culture">n/a</param>
    /// <exception cref="NotImplementedException">Always thrown.</exception>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        => throw new NotImplementedException();
}
