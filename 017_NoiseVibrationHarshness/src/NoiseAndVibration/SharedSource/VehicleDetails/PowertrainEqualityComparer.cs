/*
 * Treats two powertrains as equal when the model make, name and code and the engine code all
 * match. Two nulls are equal; a single null is not.
 */
using System.Collections.Generic;
using NoiseVibrationHarshness.VehicleDetails;

internal sealed class PowertrainComparer : EqualityComparer<IPowertrain>
{
    public override bool Equals(IPowertrain? a, IPowertrain? b)
    {
        if (a == null)
        {
            return b == null;
        }
        if(b == null)
        {
            return false;
        }
        return a.Model.Name == b.Model.Name && a.Model.Make == b.Model.Make && a.Model.Code == b.Model.Code && a.Engine.Code == b.Engine.Code;
    }

    /// <summary>
    /// XORs the hashes of the same four values Equals compares, so equal powertrains hash alike.
    /// </summary>
    public override int GetHashCode(IPowertrain a) => a.Model.Make.GetHashCode() ^ a.Model.Name.GetHashCode() ^ a.Model.Code.GetHashCode() ^ a.Engine.Code.GetHashCode();
}
