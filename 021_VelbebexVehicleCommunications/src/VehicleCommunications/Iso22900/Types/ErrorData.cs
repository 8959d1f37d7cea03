namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Only the two VCI errors report the Module level and Fatal; every other code reports
/// ComLogicalLink and Error.
/// </summary>
public readonly struct ErrorData
{
    public EventError ErrorCodeId { get; }
    public uint ExtraErrorInfoId { get; }

    /// <summary>Gets the level the error comes from: the module, or a ComLogicalLink or ComPrimitive.</summary>
    public string SourceLevelId => ErrorCodeId is EventError.LostCommunicationToVci or EventError.VciHardwareFault ? "Module" : "ComLogicalLink";

    /// <summary>Gets how serious the error is: a module error ends the communication.</summary>
    public string Seriousness => SourceLevelId == "Module" ? "Fatal" : "Error";
}
