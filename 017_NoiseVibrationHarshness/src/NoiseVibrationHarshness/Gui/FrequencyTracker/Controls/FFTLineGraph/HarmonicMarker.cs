using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;

/// <summary>
///     Harmonic version of <see cref="Marker" />.
/// </summary>
public class HarmonicMarker : Marker
{
    private int displayHarmonics;

    /// <summary>
    ///     The number of harmonics are enabled for display. Regardless of this value however, harmonics will
    ///     only be displayed if they lie within the current graph range.
    /// </summary>
    public int DisplayHarmonics
    {
        get => displayHarmonics;
        set => displayHarmonics = value;
    }

    /// <summary>
    ///     The value of the <paramref name="n" />th harmonic in the units of the specified axis.
    /// </summary>
    public double Harmonic(
        int n,
        Axis axis)
    {
        // n is 1-based: n = 1 is the marker value itself. For example, a 30 Hz marker gives 90 for
        // n = 3.
        return n * ValueInUnits(axis.Units);
    }

    /// <summary>
    ///     Enumerates this <see cref="Marker" />'s first <see cref="DisplayHarmonics" /> active harmonics that lie within the range
    ///     of the specified axis.
    /// </summary>
    public IEnumerable<Tuple<int, double>> ActiveHarmonicsOnAxis(Axis axis)
    {
        // Yields (harmonic number, value) pairs. An inactive marker or DisplayHarmonics 0 yields
        // nothing, and a negative count makes Enumerable.Range throw.
        return Active ? Enumerable.Range(1, DisplayHarmonics).Select(a => Tuple.Create(a, Harmonic(a, axis))).Where(a => axis.Range.Includes(a.Item2)) : Array.Empty<Tuple<int, double>>();
    }
}
