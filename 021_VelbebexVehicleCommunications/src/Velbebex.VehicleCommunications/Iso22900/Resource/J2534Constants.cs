namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// The Events that can be queued on the VCI.
/// </summary>
public enum GlobalEventType
{
    /// <summary>
    /// When the state of a module changes.
    /// </summary>
    ModuleStateChanged,
        
    /// <summary>
    /// When an error occurs on the global scale.
    /// </summary>
    Error,

    /// <summary>
    /// The trouble codes have changed.
    /// </summary>
    DTCChange
}
