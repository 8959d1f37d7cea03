/*
 * Holds the local column, measurement quantity, channel and ObdiiPidElement lists together so they
 * can be passed as one object. The constructor stores each list reference as given without copying
 * it. Each getter returns that same instance, so additions made through any holder are seen by all
 * of them.
 */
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

    public List<LocalColumnElement> GetLocalColumns() => localColumns;

    public List<MeasurementQuantityElement> GetMeasurementQuantities() => measurementQuantities;

    public List<ChannelElement> GetChannels() => channels;

    public List<ObdiiPidElement> GetObdiiPids() => obdiiPids;
}
