namespace Velbebex.VehicleCommunications.Iso22900;

public readonly struct ErrorData
{
    public EventError ErrorCodeId { get; }
    public uint ExtraErrorInfoId { get; }
}
