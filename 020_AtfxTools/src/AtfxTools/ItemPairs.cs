/*
 * Bundles the unit and physical dimension element lists. Both are stored by reference and returned
 * as the same instances, so edits made through a getter change the shared list.
 */
using System.Collections.Generic;

internal sealed class ItemPairs
{
    private readonly List<UnitElement> units;
    private readonly List<PhysicalDimensionElement> physicalDimensions;

    internal ItemPairs(List<UnitElement> units, List<PhysicalDimensionElement> physicalDimensions)
    {
        this.units = units;
        this.physicalDimensions = physicalDimensions;
    }

    public List<UnitElement> GetUnits() => units;

    public List<PhysicalDimensionElement> GetPhysicalDimensions() => physicalDimensions;
}
