/*
 * Places balancing weights on a ring of numbered nut positions spaced evenly around the shaft. The
 * constructor creates one WeightPlacementPoint per position. SetCalibrationVector clears every
 * point and marks where the correction goes. With splitting enabled it first tries the two
 * positions either side of the vector's phase, and otherwise uses the single nearest position,
 * rounding each amount through availableWeights.GetCloseValue. SetTrialAngle marks one position
 * red with the trial weight. WeightPlacementDescription and the trial text methods turn the marked
 * points into instructions using resource format strings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using PropshaftBalancing.Config.Interfaces;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using static PropshaftBalancing.Properties.Resources;

namespace PropshaftBalancing.WeightPlacement
{
    public class NutWeightPlacement : WeightPlacementBase, IWeightPlacement
    {
        private static readonly string positionFormat;
        private static readonly string addWeightFormat;
        private static readonly string fitWeightFormat;
        private static readonly string positionsFormat;
        private static readonly string splitWeightsFormat;
        private static readonly string trialWeightFormat;
        private static readonly string removeTrialWeightFormat;
        /// <summary>
        /// Radians between adjacent positions, negated for counterclockwise numbering; 12 positions
        /// give ±π/6.
        /// </summary>
        private readonly double angleStep;
        private readonly bool splitWeights;
        private readonly double trialWeight;
        private readonly Color placedColor = Color.LightGreen;
        private readonly Weights availableWeights;
        private readonly Color trialColor = Color.Red;
        /// <summary>
        /// Last vector passed to SetCalibrationVector, null after Reset; its Magnitude is the
        /// unrounded total shown in the description.
        /// </summary>
        private Vector calibrationVector;
        /// <summary>
        /// Position currently carrying the trial weight, or null when no trial is set.
        /// </summary>
        private WeightPlacementPoint trialPoint;
        private List<WeightPlacementPoint> weights;

        static NutWeightPlacement()
        {
            positionFormat = (NutPositionFormat);
            addWeightFormat = (NutAddWeightFormat);
            fitWeightFormat = (NutFitWeightFormat);
            positionsFormat = (NutPositionsFormat);
            splitWeightsFormat = (NutSplitWeightsFormat);
            trialWeightFormat = (NutTrialWeightFormat);
            removeTrialWeightFormat = (NutRemoveTrialWeightFormat);
        }

        public NutWeightPlacement(INutPlacementBalanceConfig config)
            : this(config.AvailableWeights,
                   config.NumberOfPositions,
                   config.NumberingDirection,
                   config.StartNumber,
                   config.TrialWeight,
                   config.SplitWeights,
                   config.MaxNumberOfNutsToStack,
                   config)
        {
        }

        public NutWeightPlacement(double[] availableWeights,
                                  int numberOfPositions,
                                  NumberingDirection numberingDirection,
                                  int startNumber,
                                  double trialWeight,
                                  bool splitWeights,
                                  int maxNumberOfNutsToStack,
                                  IBalanceConfig config)
            : base(config)
        {
            this.trialWeight = trialWeight;
            this.splitWeights = splitWeights;
            angleStep = 2.0 * Math.PI / numberOfPositions;
            if (numberingDirection == NumberingDirection.CounterClockwise)
            {
                angleStep *= -1.0;
            }

            // Holds the weight list and stacking limit; GetCloseValue later returns zero, one or
            // two values from it.
            this.availableWeights = new(availableWeights, maxNumberOfNutsToStack);
            Weights = [];
            for (int i = 0; i < numberOfPositions; i++)
            {
                // Position i sits at i * angleStep and is labelled i + startNumber; with 8
                // positions and startNumber 1, index 2 is at π/2 and labelled "3".
                Weights.Add(new WeightPlacementPoint(i * angleStep,
                                                     (i + startNumber).ToString(System.Globalization.CultureInfo.CurrentCulture)));
            }
        }

        public string WeightPlacementDescription
        {
            get
            {
                StringBuilder s = new();
                List<WeightPlacementPoint> wp = [];
                foreach (WeightPlacementPoint p in Weights)
                {
                    // Only positions with weight text count as placed; a trial point still marked
                    // also has weight text and is counted.
                    if (!string.IsNullOrEmpty(p.Weight))
                    {
                        wp.Add(p);
                    }
                }
                // One placed position gives an add line and a fit line. Two give an add line
                // naming both labels, then a split line. Any other count above two throws.
                if (wp.Count == 1)
                {
                    string pl = string.Format(System.Globalization.CultureInfo.CurrentCulture, positionFormat, wp[0].Label);
                    // The add line shows the ideal magnitude, while the fit line shows the rounded
                    // weight stored on the point.
                    s.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, addWeightFormat, FormatWeight(calibrationVector.Magnitude), pl));
                    s.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, fitWeightFormat, wp[0].Weight, pl));
                }
                else if (wp.Count == 2)
                {
                    string pl1 = string.Format(System.Globalization.CultureInfo.CurrentCulture, positionsFormat, wp[0].Label, wp[1].Label);
                    s.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, addWeightFormat, FormatWeight(calibrationVector.Magnitude), pl1));
                    string pl2 = string.Format(System.Globalization.CultureInfo.CurrentCulture, positionFormat, wp[0].Label);
                    string pl3 = string.Format(System.Globalization.CultureInfo.CurrentCulture, positionFormat, wp[1].Label);
                    s.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                               splitWeightsFormat,
                                               wp[0].Weight,
                                               pl2,
                                               wp[1].Weight,
                                               pl3));
                }
                else if (wp.Count == 0)
                {
                    s.AppendLine(AppResources.GetString("PhaseBalanceSummaryBothVibrationNI", true, false));
                }
                else
                {
                    throw new InvalidOperationException("Unexpected number of weight positions.");
                }

                return s.ToString();
            }
        }

        public List<WeightPlacementPoint> Weights
        {
            get => weights;
            private set => weights = value;
        }

        public string SetupText => null;

        /// <summary>
        /// Splits v into non-negative components along phaseA and phaseB by solving the
        /// two-equation system: magA = |v|·sin(B−φ)/sin(B−A) and magB = |v|·sin(A−φ)/sin(A−B). For
        /// |v| = 10, φ = π/4, A = 0 and B = π/2, both come out near 7.07.
        /// </summary>
        public static void CalcMagnitudes(Vector v, double phaseA, double phaseB, out double magA, out double magB)
        {
            ArgumentNullException.ThrowIfNull(v, nameof(v));

            // A vector lying on one of the two directions gets its full magnitude there and zero
            // on the other, skipping the division.
            if (v.PhaseDifference(phaseA) < Double.Epsilon)
            {
                magA = v.Magnitude;
                magB = 0.0;
                return;
            }

            if (v.PhaseDifference(phaseB) < Double.Epsilon)
            {
                magA = 0.0;
                magB = v.Magnitude;
                return;
            }

            magA = v.Magnitude *
                   (Math.Cos(v.Phase) * Math.Sin(phaseB) - Math.Sin(v.Phase) * Math.Cos(phaseB)) /
                   (Math.Cos(phaseA) * Math.Sin(phaseB) - Math.Sin(phaseA) * Math.Cos(phaseB));
            magB = v.Magnitude *
                   (Math.Cos(v.Phase) * Math.Sin(phaseA) - Math.Sin(v.Phase) * Math.Cos(phaseA)) /
                   (Math.Cos(phaseB) * Math.Sin(phaseA) - Math.Sin(phaseB) * Math.Cos(phaseA));
            // A negative component means v lies outside the arc between the two phases.
            if (magA < 0.0 || magB < 0.0)
            {
                throw new ArgumentException("The vector does not lie between the two phases.", nameof(v));
            }
        }

        /// <summary>
        /// Any earlier trial is cleared first, so at most one trial point is marked. The requested
        /// angle snaps to the nearest position, and that position's phase is returned.
        /// </summary>
        public double SetTrialAngle(double trialAngle)
        {
            RemoveTrial();
            trialPoint = FindNearest(trialAngle);
            if (trialPoint != null)
            {
                trialPoint.Color = trialColor;
                trialPoint.Weight = FormatWeight(trialWeight);
            }

            return trialPoint.Phase;
        }

        public string GetTrialWeightText()
        {
            // The null-conditional operators leave the placeholders empty when no trial is set.
            return PhaseBalanceSummaryBoth + " " + string.Format(System.Globalization.CultureInfo.CurrentCulture, trialWeightFormat, trialPoint?.Weight, trialPoint?.Label);
        }

        public string GetRemoveTrialWeightText()
        {
            if (trialPoint != null)
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, removeTrialWeightFormat, trialPoint.Weight, trialPoint.Label);
            }

            return string.Empty;
        }

        public void RemoveTrial()
        {
            trialPoint?.Clear();
            trialPoint = null;
        }

        /// <summary>
        /// Every point is cleared, including the point trialPoint still refers to, so its trial
        /// marking disappears as well.
        /// </summary>
        public void SetCalibrationVector(Velbebex.Automotive.DSP.Vector vector)
        {
            foreach (WeightPlacementPoint point in Weights)
            {
                point.Clear();
            }

            calibrationVector = vector;
            if (calibrationVector != null)
            {
                // Short-circuit evaluation means BalanceSplit runs only when splitting is enabled.
                // A false result from it falls back to a single weight.
                if (!splitWeights || !BalanceSplit(calibrationVector))
                {
                    BalanceToSingle(calibrationVector);
                }
            }
        }

        public void Reset()
        {
            RemoveTrial();
            SetCalibrationVector(null);
        }

        /// <summary>
        /// Scans every position for the smallest phase difference to a unit vector at the given
        /// angle. On ties it keeps the earlier point, and it returns null when there are no
        /// positions.
        /// </summary>
        public WeightPlacementPoint FindNearest(double angle)
        {
            double mindiff = Double.MaxValue;
            WeightPlacementPoint nearest = null;
            foreach (WeightPlacementPoint p in Weights)
            {
                double diff = Vector.PolarVector(angle, 1.0).PhaseDifference(p.Phase);
                if (diff < mindiff)
                {
                    mindiff = diff;
                    nearest = p;
                }
            }

            return nearest;
        }

        /// <summary>
        /// Chooses the neighbour of nearest on the side where the vector lies. With step π/6,
        /// nearest at 0 and the vector at 0.2 rad, the difference to π/6 is about 0.32, which is
        /// below the step, so the point at π/6 is returned. With the vector at −0.2, the point one
        /// step back is returned instead.
        /// </summary>
        public WeightPlacementPoint Find2ndNearest(Vector trialPoint, WeightPlacementPoint nearest)
        {
            ArgumentNullException.ThrowIfNull(trialPoint, nameof(trialPoint));
            if (nearest == null)
            {
                return null;
            }

            // The absolute value makes the test work for either numbering direction.
            double deltaAngle = Math.Abs(angleStep);
            if (trialPoint.PhaseDifference(nearest.Phase + deltaAngle) < deltaAngle)
            {
                // FindNearest maps the shifted angle back onto an actual point in the list.
                return FindNearest(nearest.Phase + deltaAngle);
            }
            else
            {
                return FindNearest(nearest.Phase - deltaAngle);
            }
        }

        private void BalanceToSingle(Vector v)
        {
            WeightPlacementPoint nearest = FindNearest(v.Phase);
            if (nearest != null)
            {
                // One close value is used as is, and two are summed as a stacked pair. An empty
                // result leaves the point unmarked.
                double[] close = availableWeights.GetCloseValue(v.Magnitude);
                if (close.Length > 0)
                {
                    // IdealWeight keeps the exact magnitude, while Weight holds the rounded,
                    // formatted amount.
                    nearest.IdealWeight = v.Magnitude;
                    nearest.Weight = FormatWeight(close.Length == 1 ? close[0] : close[0] + close[1]);
                    nearest.Color = placedColor;
                }
            }
        }

        private bool BalanceSplit(Vector v)
        {
            WeightPlacementPoint nearest = FindNearest(v.Phase);
            WeightPlacementPoint nearest2;
            if (nearest != null)
            {
                // Find2ndNearest is called here and again below with the same arguments, so both
                // calls return the same neighbour.
                CalcMagnitudes(v, nearest.Phase, Find2ndNearest(v, nearest).Phase, out double magA, out double magB);
                double[] magAclose = availableWeights.GetCloseValue(magA);
                double[] magBclose = availableWeights.GetCloseValue(magB);
                // A zero magB means the vector lies exactly on the nearest position, so splitting
                // is declined and the caller places a single weight.
                if (magAclose.Length > 0 && magB > 0.0 && magBclose.Length > 0)
                {
                    nearest2 = Find2ndNearest(v, nearest);
                    nearest.IdealWeight = magA;
                    nearest.Weight = FormatWeight(magAclose.Length == 1 ? magAclose[0] : magAclose[0] + magAclose[1]);
                    nearest.Color = placedColor;
                    nearest2.IdealWeight = magB;
                    nearest2.Weight = FormatWeight(magBclose.Length == 1 ? magBclose[0] : magBclose[0] + magBclose[1]);
                    nearest2.Color = placedColor;
                    return true;
                }

                return false;
            }
            else
            {
                return false;
            }
        }
    }
}
