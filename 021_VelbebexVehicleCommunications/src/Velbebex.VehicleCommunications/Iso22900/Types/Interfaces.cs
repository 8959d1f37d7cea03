using System.ComponentModel;

namespace Velbebex.VehicleCommunications.Iso22900.Types;

/// <summary>
/// The different parameter classes.
/// </summary>
public enum PduParameterClass : ushort
{
    /// <summary>
    /// Timing class.
    /// </summary>
    Timing = 1,
        
    /// <summary>
    /// Initiation class.
    /// </summary>
    Initiation = 2,
        
    /// <summary>
    /// Communication class.
    /// </summary>
    Communication = 3,
        
    /// <summary>
    /// Error handling class.
    /// </summary>
    ErrorHandle = 4,
        
    /// <summary>
    /// Bus type class.
    /// </summary>
    BusType = 5,
        
    /// <summary>
    /// Unique ID class.
    /// </summary>
    UniqueId = 6,
        
    /// <summary>
    /// Tester present class.
    /// </summary>
    TesterPresent = 7
}

/// <summary>
/// An enum that gives the description of the status codes (0x8000 - 0x8FFF).
/// </summary>
public enum PduStatus : ushort
{
    /// <summary>
    /// The ComPrimitive is Idle.
    /// </summary>
    [Description("The ComPrimitive is Idle.")]
    ComPrimitiveIdle = 0x8010,

    /// <summary>
    /// The ComPrimitive is Executing.
    /// </summary>
    [Description("The ComPrimitive is Executing.")]
    ComPrimitiveExecuting = 0x8011,
        
    /// <summary>
    /// The ComPrimitive is Finished.
    /// </summary>
    [Description("The ComPrimitive is Finished.")]
    ComPrimitiveFinished = 0x8012,
        
    /// <summary>
    /// The ComPrimitive is Canceled.
    /// </summary>
    [Description("The ComPrimitive is Canceled.")]
    ComPrimitiveCanceled = 0x8013,
        
    /// <summary>
    /// The ComPrimitive is Waiting.
    /// </summary>
    [Description("The ComPrimitive is Waiting.")]
    ComPrimitiveWaiting = 0x8014,
        
    /// <summary>
    /// The ComLogicalLink is Offline.
    /// </summary>
    [Description("The ComLogicalLink is Offline.")]
    ComLogicalLinkOffline = 0x8050,
        
    /// <summary>
    /// The ComLogicalLink is Online.
    /// </summary>
    [Description("The ComLogicalLink is Online.")]
    ComLogicalLinkOnline = 0x8051,
        
    /// <summary>
    /// The ComLogicalLink is Started.
    /// </summary>
    [Description("The ComLogicalLink is Started.")]
    ComLogicalLinkStarted = 0x8052,
        
    /// <summary>
    /// The Module is Ready.
    /// </summary>
    [Description("The Module is Ready.")]
    ModuleReady = 0x8060,
        
    /// <summary>
    /// The Module is Not Ready.
    /// </summary>
    [Description("The Module is Not Ready.")]
    ModuleNotReady = 0x8061,
        
    /// <summary>
    /// The Module is Not Available.
    /// </summary>
    [Description("The Module is Not Available.")]
    ModuleNotAvailable = 0x8062,
        
    /// <summary>
    /// The Module is Available.
    /// </summary>
    [Description("The Module is Available.")]
    ModuleAvailable = 0x8063,

    /// <summary>
    /// Alias of ComLogicalLinkStarted (0x8052) with no Description of its own, so Enum.ToString may
    /// return either name and a switch may list only one of them.
    /// </summary>
    ComLogicalLinkCommunicationStarted = ComLogicalLinkStarted,

    // Bounds of the module states: a module state lies between them.
    Offline = ModuleReady - 1,
    /// <summary>
    /// Offline is 0x805F, one below ModuleReady, and Unknown is 0x8064, one above ModuleAvailable,
    /// so a module state s satisfies Offline &lt; s &lt; Unknown. This Offline is not
    /// ModuleState.Offline, which equals ModuleNotAvailable (0x8062).
    /// </summary>
    Unknown = ModuleAvailable + 1
}
