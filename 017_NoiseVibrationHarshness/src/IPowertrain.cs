/*
 * Compares powertrains by model make, name and code plus transmission and engine codes, and XORs
 * the hashes of those same five strings so equal powertrains hash alike.
 */
using NoiseVibrationHarshness.VehicleDetails;
using System.Collections.Generic;

internal sealed class PowertrainEqualityComparer : EqualityComparer<IPowertrain>
{
    public override bool Equals(IPowertrain? a, IPowertrain? b)
    {
        // Two nulls count as equal, and a single null never does.
        if (a is null) return b is null;
        if (b is null) return false;

        if (a.Model.Name != b.Model.Name) return false;
        if (a.Model.Make != b.Model.Make) return false;
        if (a.Model.Code != b.Model.Code) return false;
        if (a.Transmission.Code != b.Transmission.Code) return false;
        if (a.Engine.Code != b.Engine.Code) return false;

        return true;
    }

    public override int GetHashCode(IPowertrain a)
        => a.Model.Make.GetHashCode() ^ a.Model.Name.GetHashCode() ^ a.Model.Code.GetHashCode() ^ a.Engine.Code.GetHashCode() ^ a.Transmission.Code.GetHashCode();
}
