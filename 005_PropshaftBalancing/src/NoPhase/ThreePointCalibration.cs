/*
 * Estimates a correction vector from a reference magnitude and three readings taken with a trial
 * mass at 0, +Angle and -Angle. The phase comes from a cosine lookup built once from the angle,
 * fed with a ratio of squared magnitudes and the phase of the largest reading. The magnitude is
 * the reference scaled by the calibration weight divided by the median of pairwise cosine-rule
 * estimates.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Analyser.NoPhase;

public class ThreePointCalibration
{
    private readonly CosineRuleLookUp cosineLookUp;
    private readonly double angle;

    public ThreePointCalibration(double angle)
    {
        this.angle = angle;
        this.cosineLookUp = new (Angle);
    }

    public double Angle => angle;

    public Vector CalcMagnitude(
        double magnitude0, 
        double magnitude1, 
        double magnitude2, 
        double magnitude3,
        double calibrationWeight,
        out double factor)
    {
        // Throws only when magnitude0 is strictly greater than all three readings.
        if (magnitude0 > magnitude1 && magnitude0 > magnitude2 && magnitude0 > magnitude3)
        {
            throw new ArithmeticException();
        }
        
        var list = new List<Vector>
        {
            // We want here a new calibration mass at zero degrees to the end of the current input vector 
            Vector.PolarVector(0, magnitude1),
            Vector.PolarVector(Angle, magnitude2),
            Vector.PolarVector(-Angle, magnitude3)
        };

        // Ascending by magnitude, so list[^1] is always the largest reading.
        list.Sort((a, b) => a.Magnitude.CompareTo(b.Magnitude));
        double angleFromHorizontal;

        if (magnitude0 == 0)
        {
            // For example magnitudes 5, 3 and 4 give (25 - 9) / (25 - 16) = 16/9, about 1.78.
            double r = (magnitude1 * magnitude1 - magnitude2 * magnitude2) / (magnitude1 * magnitude1 - magnitude3 * magnitude3);
            angleFromHorizontal = cosineLookUp.Lookup(r, list[^1].Phase);
            // With a zero reference only the phase is meaningful; the returned vector has zero
            // length.
            factor = 0;
            return Vector.PolarVector(angleFromHorizontal, magnitude0);
        }
        else
        {
            double r = (magnitude1 * magnitude1 - magnitude2 * magnitude2) / (magnitude1 * magnitude1 - magnitude3 * magnitude3);
            angleFromHorizontal = cosineLookUp.Lookup(r, list[^1].Phase);
        
            var returnedMagnitude = CalculateReturnedVectorMagnitude(
                    angleFromHorizontal, 
                    magnitude0, 
                    list);
            // For example weight 10 and a median estimate of 4 give factor 2.5, so the result has
            // length 2.5 times magnitude0.
            factor = calibrationWeight / returnedMagnitude;

            return Vector.PolarVector(angleFromHorizontal, factor*magnitude0);
        }
    }

    private static double CalculateReturnedVectorMagnitude(double angleFromHorizontal, double resultMag, List<Vector> list)
    {
        var distances = new List<double>();

        foreach (var possibleMass in list)
        {
            foreach (var compareAgainstMass in list)
            {
                // Each pair of readings is visited in both orders; swapping them flips the sign of
                // both numerator and denominator, so each pair adds the same absolute value twice.
                if (!possibleMass.Equals(compareAgainstMass))
                {
                    // This is the magic formula The Equation for cosine rule is
                    // c squared is equal to a squared plus b squared minus two ab.cosC
                    double fromCosineRule = (possibleMass.Magnitude*possibleMass.Magnitude - compareAgainstMass.Magnitude*compareAgainstMass.Magnitude)
            /
            (2 * resultMag * (Math.Cos(angleFromHorizontal - compareAgainstMass.Phase) - Math.Cos(angleFromHorizontal - possibleMass.Phase)));
                    distances.Add(Math.Abs(fromCosineRule));
                }
            }
        }
        // Removes only finite nonzero estimates above three times the largest reading; zeros and
        // infinities stay.
        distances.RemoveAll(e => e != 0 && !double.IsInfinity(e) && e > 3* list[^1].Magnitude);

        if (distances.Count == 0)
        {
            throw new ArithmeticException();
        }
        distances.Sort();
        // Takes the middle element, or the upper of the two middle ones when the count is even.
        return distances[distances.Count / 2];
    }
}
