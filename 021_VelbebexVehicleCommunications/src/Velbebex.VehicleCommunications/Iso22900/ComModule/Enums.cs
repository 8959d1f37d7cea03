using Velbebex.VehicleCommunications.Iso22900.Can;
using Velbebex.VehicleCommunications.Iso22900.Types;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// The events that can be raised on the ComModule.
/// </summary>
public enum ModuleEventType
{
    /// <summary>
    /// The state of the Module has changed.
    /// </summary>
    ModuleStateChanged,
        
    /// <summary>
    /// Communication to a Module has been lost.
    /// </summary>
    LostConnection,
        
    /// <summary>
    /// The Module has detected an error.
    /// </summary>
    Error,

    /// <summary>
    /// Alias of ModuleStateChanged (0), so a switch may list only one of the two names. DTCChange
    /// below is Error + 1, that is 3, and moves if members are added before Error.
    /// </summary>
    ActualStateChange = ModuleStateChanged,

    /// <summary>
    /// The trouble codes of the Module have changed.
    /// </summary>
    DTCChange = Error + 1
}

/// <summary>
/// The Module states.
/// </summary>
/// <remarks><para><b>Applicability:</b> Module State</para></remarks>
public enum ModuleState
{
    /// <summary>
    /// The Module is in ready state.
    /// </summary>
    Ready = (ushort)PduStatus.ModuleReady,

    /// <summary>
    /// The Module is in not ready state.
    /// </summary>
    NotReady = (ushort)PduStatus.ModuleNotReady,

    /// <summary>
    /// The Module is not available.
    /// </summary>
    NotAvailable = (ushort)PduStatus.ModuleNotAvailable,
        
    /// <summary>
    /// The Module is available.
    /// </summary>
    ModuleAvailable = (ushort)PduStatus.ModuleAvailable,

    /// <summary>
    /// The connection to the Module was lost.
    /// </summary>
    Offline = NotAvailable
}
