using System.Collections.Generic;

internal sealed class ItemCollections
{
    private readonly List<LocalColumnElement> localColumns;
    private readonly List<MeasurementQuantityElement> measurementQuantities;
    private readonly List<ChannelElement> channels;
    private readonly List<ObdiiPidElement> obdiiPids;

    public ItemCollections(List<LocalColumnElement> localColumns,
                           List<MeasurementQuantityElement> measurementQuantities,
                           List<ChannelElement> channels,
                           List<ObdiiPidElement> obdiiPids)
    {
        this.localColumns = localColumns;
        this.measurementQuantities = measurementQuantities;
        this.channels = channels;
        this.obdiiPids = obdiiPids;
    }

    public List<LocalColumnElement> GetPrimaryItems() => localColumns;

    public List<MeasurementQuantityElement> GetSecondaryItems() => measurementQuantities;

    public List<ChannelElement> GetTertiaryItems() => channels;

    public List<ObdiiPidElement> GetQuaternaryItems() => obdiiPids;
}
