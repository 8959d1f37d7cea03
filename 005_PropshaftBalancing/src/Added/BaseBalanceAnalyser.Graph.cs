using System.Linq;
using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Analyser.Common;

// What the polar graphs of the balancing view show of an analyser.
public abstract partial class BaseBalanceAnalyser : IHasVibrationSignal, IHasStrobeSignal
{
    /// <summary>The magnitude of the vector measured from the latest capture (0 when there is none).</summary>
    public double Amplitude => LiveVector(CurrentPhasePoints)?.Magnitude ?? 0;

    /// <summary>The phase of the vector measured from the latest capture, in radians.</summary>
    public double Phase => LiveVector(CurrentPhasePoints)?.Phase ?? 0;

    /// <summary>The largest magnitude of the vectors shown, to which the graph scales them (1 when none).</summary>
    public double MaxAmplitude
    {
        get
        {
            var largest = CurrentPhasePoints.Values.Where(v => v.Vector != null).Select(v => v.Vector.Magnitude)
                                            .DefaultIfEmpty(0).Max();
            return largest > 0 && !double.IsInfinity(largest) ? largest : 1;
        }
    }

    /// <summary>The angle the (first) correction weight goes at, in degrees; 0 until one is placed.</summary>
    public double DegreesDesired
    {
        get
        {
            var placed = WeightPlacement.Weights?.FirstOrDefault(w => !string.IsNullOrEmpty(w.Weight));
            return placed is null ? 0 : ProcessingFunctions.RadianToDegree(placed.Phase);
        }
    }

    /// <summary>The vector of the latest capture among <paramref name="points"/>.</summary>
    protected static Vector? LiveVector(System.Collections.Generic.Dictionary<BalancingVectorType, BalancingVector>? points)
    {
        if (points is null)
        {
            return null;
        }

        if (points.TryGetValue(BalancingVectorType.Vibration, out var vibration) || points.TryGetValue(BalancingVectorType.Measurement, out vibration))
        {
            return vibration.Vector;
        }

        return null;
    }

    /// <summary>Tells the view that the vectors and weights may have changed after a capture.</summary>
    protected virtual void OnResultsChanged()
    {
        OnPropertyChanged(nameof(Amplitude));
        OnPropertyChanged(nameof(Phase));
        OnPropertyChanged(nameof(MaxAmplitude));
        OnPropertyChanged(nameof(DegreesDesired));
    }
}
