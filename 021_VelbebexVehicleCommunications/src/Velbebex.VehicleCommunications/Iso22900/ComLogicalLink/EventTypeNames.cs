namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// The <see cref="ComLogicalLinkEventType"/> values under the name the scan sequences and the vehicle connection use.
/// </summary>
public static class EventItemType
{
    /// <summary>
    /// Both classes only rename values of ComLogicalLinkEventType, so a value from either compares
    /// equal to the enum member it names.
    /// </summary>
    public const ComLogicalLinkEventType Result = ComLogicalLinkEventType.Result;
    public const ComLogicalLinkEventType Error = ComLogicalLinkEventType.Error;
    /// <summary>
    /// Equal to Result, so a handler cannot tell this name apart from any other Result event.
    /// </summary>
    public const ComLogicalLinkEventType CLLReadParamRespose = ComLogicalLinkEventType.Result;
}

/// <summary>
/// The <see cref="ComLogicalLinkEventType"/> values under the name the protocol determiner and custom vehicles use.
/// </summary>
public static class ComLogicalLinkEvent
{
    public const ComLogicalLinkEventType Result = ComLogicalLinkEventType.Result;
    /// <summary>
    /// Also Result, so Received and Result are the same value.
    /// </summary>
    public const ComLogicalLinkEventType Received = ComLogicalLinkEventType.Result;
    public const ComLogicalLinkEventType Error = ComLogicalLinkEventType.Error;
}
