/*
 * Slot types for sensors. Accelerometer channel slots carry a range and axes, and four sealed
 * variants add nothing further. Connect-probe slots report their probe kind through ConnectProbe:
 * the base returns default, and the subclasses return Standard, Alternate or Accelerometer, or a
 * value passed to their constructor. AccelerometerProbeSlot also exposes axes through
 * IAccelerometerAxesHolder.
 */
using Velbebex.Interfaces.DalDefinitions;

using NoiseVibrationHarshness.NewScopesModelExperiment.ScopesAndDevicesLayer;

internal abstract class AccelerometerChannelBase : DeviceSlot, IAccelerometerAxesHolder
{
	private ChannelRange channelRange;

	public ChannelRange GetChannelRange() => channelRange;
	public void SetChannelRange(ChannelRange value) => channelRange = value;

	public AccelerometerAxes Axes { get; set; }
}

internal sealed class AccelerometerChannelA : AccelerometerChannelBase;
internal sealed class AccelerometerChannelB : AccelerometerChannelBase;
internal sealed class AccelerometerChannelC : AccelerometerChannelBase;
internal sealed class AccelerometerChannelD : AccelerometerChannelBase;

internal abstract class ConnectProbeSlot : ScopeSlot
{
	/// <summary>
	/// Returns the enum's default value unless a subclass overrides it.
	/// </summary>
	public virtual VelbebexConnectProbe ConnectProbe => default;
}

internal sealed class DefaultConnectProbeSlot : ConnectProbeSlot
{
	public override VelbebexConnectProbe ConnectProbe => VelbebexConnectProbe.Standard;
}

/// <summary>
/// The probe kind passed in at construction is returned unchanged on every read.
/// </summary>
internal sealed class InjectedConnectProbeSlot(VelbebexConnectProbe connectProbe) : ConnectProbeSlot
{
	public override VelbebexConnectProbe ConnectProbe => connectProbe;
}

internal sealed class AlternateConnectProbeSlot : ConnectProbeSlot
{
	public override VelbebexConnectProbe ConnectProbe => VelbebexConnectProbe.Alternate;
}

internal sealed class AccelerometerProbeSlot : ConnectProbeSlot, IAccelerometerAxesHolder
{
	public override VelbebexConnectProbe ConnectProbe => VelbebexConnectProbe.Accelerometer;

	public AccelerometerAxes Axes { get; set; }
}
