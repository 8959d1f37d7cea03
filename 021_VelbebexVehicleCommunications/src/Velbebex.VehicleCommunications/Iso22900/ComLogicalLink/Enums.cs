using System.ComponentModel;

using Velbebex.VehicleCommunications.Iso22900.Can;
using Velbebex.VehicleCommunications.Iso22900.Types;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// The possible Com Logical Link event types.
/// </summary>
public enum ComLogicalLinkEventType
{
    /// <summary>
    /// The state of a ComPrimitive has changed.
    /// </summary>
    ComPrimitiveStateChange,

    /// <summary>
    /// The state of a ComLogicalLink has changed.
    /// </summary>
    ComLogicalLinkStateChange,

    /// <summary>
    /// A change has occurred in a ComLogicalLink's resource locks.
    /// </summary>
    ResourceLockChange,
        
    /// <summary>
    /// A Physical ComParameter has changed asynchronously.
    /// </summary>
    PhysicalComParameterChange,
        
    /// <summary>
    /// An error has occurred during the execution of a ComPrimitive instance.
    /// </summary>
    Error,
        
    /// <summary>
    /// The results of a ComPrimitive Executing State have been returned.
    /// </summary>
    Result,

    // The same event types under the names the event items and the link use.
    COMPRIM_STATUS_CHANGED = ComPrimitiveStateChange,
    /// <summary>
    /// Each alias takes its value from the member it names, so the pairs stay equal even if the
    /// members above are reordered. The numbers themselves, 0 to 5 by declaration order, would then
    /// change for every name.
    /// </summary>
    STATUS_CHANGED = ComLogicalLinkStateChange,
    /// <summary>
    /// RESULT and Result are both 5. A switch may list only one of the two names, because duplicate
    /// case values do not compile.
    /// </summary>
    RESULT = Result,
    /// <summary>
    /// ERROR is the event type 4. It is unrelated to the EventError codes and only marks the kind
    /// of event.
    /// </summary>
    ERROR = Error,
    /// <summary>
    /// Enum.ToString on a value with several names may return any of them, so logs can show
    /// PhysicalComParameterChange where ComParameterChanged was assigned.
    /// </summary>
    ComParameterChanged = PhysicalComParameterChange,
    /// <summary>
    /// Both names are 2, so code waiting for SystemConditionChanged also receives every resource
    /// lock change.
    /// </summary>
    SystemConditionChanged = ResourceLockChange
}

/// <summary>
/// Error Codes sent from event-raising Module, ComLogicalLink, or ComPrimitive objects.
/// </summary>
public enum EventError : uint
{
    /// <summary>
    /// No error.  
    /// Only returned on GetLastError if there were no previous 
    /// errors for the requested handle.
    /// </summary>
    [Description("No error. Only returned on GetLastError if there were no previous errors for the requested handle.")]
    NoError = 0x0000,

    /// <summary>
    /// ComLogicalLink/ComPrimitive Error: The structure of the received protocol frame 
    /// is incorrect.
    /// </summary>
    [Description("ComLogicalLink/ComPrimitive Error: The structure of the received protocol frame is incorrect.")]
    FrameStructure = 0x0100,

    /// <summary>
    /// ComLogicalLink/ComPrimitive Error: Error encountered during transmit of a 
    /// ComPrimitive PDU.
    /// </summary>
    [Description("ComLogicalLink/ComPrimitive Error: Error encountered during transmit of a ComPrimitive PDU.")]
    TransmitError = 0x0101,

    /// <summary>
    /// ComLogicalLink/ComPrimitive Error: Error encountered in transmitting a TesterPresent message or in receiving an expected 
    /// response to a TesterPresent message.
    /// </summary>
    [Description("ComLogicalLink/ComPrimitive Error: Error encountered in transmitting a TesterPresent message or in receiving an expected response to a TesterPresent message.")]
    TesterPresentError = 0x0102,

    /// <summary>
    /// ComLogicalLink/ComPrimitive Error: Receive timer expired with no expected response received 
    /// from the vehicle.
    /// </summary>
    [Description("ComLogicalLink/ComPrimitive Error: Receive timer expired with no expected response received from the vehicle.")]
    ReceiveTimeout = 0x0103,

    /// <summary>
    /// ComLogicalLink/ComPrimitive Error: Error encountered in receiving a message from 
    /// the vehicle bus.
    /// </summary>
    [Description("ComLogicalLink/ComPrimitive Error: Error encountered in receiving a message from the vehicle bus.")]
    ReceiveError = 0x0104,

    /// <summary>
    /// ComLogicalLink/ComPrimitive Error: Protocol error encountered during handling of a 
    /// ComPrimitive.
    /// </summary>
    [Description("ComLogicalLink/ComPrimitive Error: Protocol error encountered during handling of a ComPrimitive.")]
    ProtocolError = 0x0105,

    /// <summary>
    /// Module Error: Communication to a Module has been lost.
    /// </summary>
    [Description("Module Error: Communication to a Module has been lost.")]
    LostCommunicationToVci = 0x0106,

    /// <summary>
    /// Module Error: The Module has detected a hardware error.
    /// </summary>
    [Description("Module Error: The Module has detected a hardware error.")]
    VciHardwareFault = 0x0107,

    /// <summary>
    /// ComLogicalLink/ComPrimitive Error: A failure occurred during a protocol initialization sequence.
    /// </summary>
    [Description("ComLogicalLink/ComPrimitive Error: A failure occurred during a protocol initialization sequence.")]
    InitializationError = 0x0108,
        
    /// <summary>
    /// ComLogicalLink/ComPrimitive Error: A physical ComParameter was not set because of a physical ComParameter lock.
    /// </summary>
    [Description("ComLogicalLink/ComPrimitive Error: A physical ComParameter was not set because of a physical ComParameter lock.")]
    ResourceLocked = 0x0109,

    /// <summary>
    /// Module Error: the Module was power cycled, its communication was lost.
    /// </summary>
    DevicePowerCycled = LostCommunicationToVci
}

/// <summary>
/// The ComLogicalLink states
/// </summary>
/// <remarks><para><b>Applicability:</b> ComLogicalLink State</para></remarks>
public enum ComLogicalLinkState
{
    /// <summary>
    /// The ComLogicalLink is Offline.
    /// </summary>
    Offline = (ushort)PduStatus.ComLogicalLinkOffline,

    /// <summary>
    /// The ComLogicalLink is Online.
    /// </summary>
    Online = (ushort)PduStatus.ComLogicalLinkOnline,
        
    /// <summary>
    /// The ComLogicalLink is Started.
    /// </summary>
    Started = (ushort)PduStatus.ComLogicalLinkStarted,

    /// <summary>
    /// The ComLogicalLink is closed (offline), as it is after it has been created.
    /// </summary>
    Closed = Offline,
    /// <summary>
    /// Closed, JustAfterInitialisation and Offline are one value, so a link that was never opened
    /// compares equal to one taken offline.
    /// </summary>
    JustAfterInitialisation = Offline
}

/// <summary>
/// The ComPrimitive states
/// </summary>
public enum ComPrimitiveState
{
    /// <summary>
    /// Idle.
    /// </summary>
    Idle = (ushort)PduStatus.ComPrimitiveIdle,
        
    /// <summary>
    /// Executing.
    /// </summary>
    Executing = (ushort)PduStatus.ComPrimitiveExecuting,
        
    /// <summary>
    /// Finished.
    /// </summary>
    Finished = (ushort)PduStatus.ComPrimitiveFinished,
        
    /// <summary>
    /// Canceled.
    /// </summary>
    Canceled = (ushort)PduStatus.ComPrimitiveCanceled,
        
    /// <summary>
    /// Waiting.
    /// </summary>
    Waiting = (ushort)PduStatus.ComPrimitiveWaiting,

    /// <summary>
    /// ACTIVE, Completed and Stopped add no states. Enum.GetValues lists a value once per name, so
    /// iterating the enum yields Executing, Finished and Canceled twice.
    /// </summary>
    ACTIVE = Executing,
    Completed = Finished,
    /// <summary>
    /// Stopped is Canceled, not Finished. A primitive that ended normally is Completed.
    /// </summary>
    Stopped = Canceled
}
