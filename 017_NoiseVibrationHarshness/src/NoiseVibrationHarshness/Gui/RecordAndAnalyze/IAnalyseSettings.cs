/*
 * Bundles a signal with its unit, sound pressure weighting and scale factor. It produces the
 * scaled signal by passing all four to UnitsConverter.Scale.
 */
using Velbebex.Automotive.DSP;

using BrivaVik.Signals;
using BrivaVik.Units;

internal sealed class SignalScaling
{
    private SIUnitBase _unit;
    private SoundPressureWeightings _weighting;
    private SignalF _signal;
    private double _scale;

    internal SignalScaling(SIUnitBase unit, SoundPressureWeightings weighting, SignalF signalF, double scale)
    {
        SetUnit(unit);
        SetWeighting(weighting);
        SetSignal(signalF);
        SetScale(scale);
    }

    public SIUnitBase GetUnit() => _unit;

    /// <summary>
    /// Only the unit has a public setter. The other fields are set only by the constructor.
    /// </summary>
    public void SetUnit(SIUnitBase unit) => _unit = unit;

    public SoundPressureWeightings GetWeighting() => _weighting;

    private void SetWeighting(SoundPressureWeightings weighting) => _weighting = weighting;

    public SignalF GetSignal() => _signal;

    private void SetSignal(SignalF signalF) => _signal = signalF;

    public double GetScale() => _scale;

    private void SetScale(double scale) => _scale = scale;

    /// <summary>
    /// The result is computed on each call, so a change made through SetUnit shows in the next
    /// result.
    /// </summary>
    public SignalF GetScaledSignal() => UnitsConverter.Scale(GetUnit(), GetWeighting(), GetSignal(), GetScale());
}
