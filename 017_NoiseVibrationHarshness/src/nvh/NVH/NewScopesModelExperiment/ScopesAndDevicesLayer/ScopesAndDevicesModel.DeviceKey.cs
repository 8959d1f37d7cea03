/// <summary>
/// Slot kinds for device channels. SimpleDeviceSlot adds no members to DeviceSlot.
/// </summary>
internal abstract class DeviceSlot : ScopeSlot;
internal sealed class SimpleDeviceSlot : DeviceSlot;
