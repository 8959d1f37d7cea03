/*
 * Derives a phase offset and a scale factor from a baseline run and a trial run, then rotates and
 * rescales later readings with them. CalculatePhaseOffsetAndScaledFactor must run before
 * TransformScaled, because _scaleFactor starts at 0.
 */
using Velbebex.Automotive.DSP;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Analyser.Strobe;

public class StrobeWeightCalculator
{
    IStrobeBalanceConfig _balanceConfig;
    double _scaleFactor;
    Vector _phaseOffset;
    
    public StrobeWeightCalculator(IStrobeBalanceConfig config, double phaseOffset)
    {
        _balanceConfig = config;
        _phaseOffset = Vector.PolarVector(phaseOffset, 1);
    }

    public Vector TrialVector { get; private set; }
    public double PhaseOffset => _phaseOffset.Phase;

    public void CalculatePhaseOffsetAndScaledFactor(Vector baseline, Vector trialRunResult, double trialWeightAngle)
    {
        TrialVector = trialRunResult - baseline;

        // adjust the phase offset to be aligned with trial weight in first solution 
        _phaseOffset = Vector.PolarVector(TrialVector.Phase - trialWeightAngle, 1);
        _balanceConfig.LightPhaseOffset = PhaseOffset;

        // This is magnitude per unit of trial weight: 5 over a weight of 10 gives 0.5, so
        // TransformScaled doubles its input.
        _scaleFactor = TrialVector.Magnitude / _balanceConfig.TrialWeight;
    }

    public Vector Transform(Vector raw)
    {
        ArgumentNullException.ThrowIfNull(raw);

        return raw.AddPhaseShift(-PhaseOffset);
    }

    public Vector TransformScaled(Vector raw)
    {
        return Transform(raw) * (1 / _scaleFactor);
    }
}
