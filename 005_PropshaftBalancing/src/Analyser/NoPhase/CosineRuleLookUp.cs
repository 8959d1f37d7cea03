/*
 * Maps a cosine-difference ratio to a pair of opposite angles, then answers queries by nearest key
 * and picks the pair member closest to a given angle. The constructor fills the table once, and R
 * and Lookup only read it.
 */
using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Analyser.NoPhase;

public class CosineRuleLookUp
{
    public CosineRuleLookUp(double angle)
    {
        for (int i = 0; i < 360; i++)
        {
            var currentValue = i * Math.PI / 180.0;

            // For example, with angle π/2 and i = 0 this gives (1 − 0)/(1 − 0), a ratio of 1.
            var currentRatio = (Math.Cos(currentValue) - Math.Cos(currentValue - angle)) / (Math.Cos(currentValue) - Math.Cos(currentValue + angle));
            // Equal ratios overwrite earlier entries. The second angle is not wrapped, so it can
            // lie between π and 3π.
            _lookUpTable[currentRatio] = (new Tuple<double, double>(CheckAngle(currentValue),
                currentValue + Math.PI));
        }
    }

    /// <summary>
    /// Wraps by whole turns into [0, 2π); for example, −π/2 becomes 3π/2.
    /// </summary>
    public static double CheckAngle(double angle)
    {
        while (angle >= 2 * Math.PI)
        {
            angle = angle - 2 * Math.PI;
        }
        while (angle < 0)
        {
            angle = angle + 2 * Math.PI;
        }
        return angle;
    }

    private readonly Dictionary<double, Tuple<double, double>> _lookUpTable = new Dictionary<double, Tuple<double, double>>();

    public Tuple<double, double> R(double r)
    {
        if ((double.IsInfinity(r)))
        {
            return new Tuple<double, double>(Math.PI, 3 * Math.PI);
        }

        // A linear scan finds the key nearest r.
        var keys = _lookUpTable.Keys.ToList();
        var closestKey = double.NaN;
        foreach (var key in keys)
        {
            if (double.IsNaN(closestKey) || Math.Abs(key - r) < Math.Abs(closestKey - r))
            {
                closestKey = key;
            }
        }
        return _lookUpTable[closestKey];
    }

    public double Lookup(double r, double angle)
    {

        var referenceSet = R(r);
        Vector referenceVector;
        var ref1 = referenceSet.Item1;
       
        var ref2 = referenceSet.Item2;
       
        referenceVector = Vector.PolarVector(angle, 1);

        // Acos of the unit-vector dot product is the unsigned angle between them. On a tie, ref1
        // is returned.
        var distanceToRefPhase1 = Math.Acos(Vector.PolarVector(ref1, 1).Dot(referenceVector));
        var distanceToRefPhase2 = Math.Acos(Vector.PolarVector(ref2, 1).Dot(referenceVector));

        if (distanceToRefPhase1 > distanceToRefPhase2)
        {
            return ref2;
        }

        return ref1;
    }
}
