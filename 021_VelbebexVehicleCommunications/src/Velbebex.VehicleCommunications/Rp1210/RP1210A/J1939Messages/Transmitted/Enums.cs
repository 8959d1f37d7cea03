namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Transmitted;

/// <summary>
/// The different J1939 transport types.
/// </summary>
public enum J1939TransportType
{
    /// <summary>
    /// Broadcast Announcement Message (BAM).
    /// </summary>
    BroadcastAnnouncementMessage,
    
    /// <summary>
    /// Connection Management (sent to one ECU client).
    /// </summary>
    ConnectionManagement,

    /// <summary>
    /// These aliases share numeric values with the two real members. Best equals
    /// BroadcastAnnouncementMessage, and the other three equal ConnectionManagement, so the code
    /// cannot tell them apart.
    /// </summary>
    Best = BroadcastAnnouncementMessage,
    Safe = ConnectionManagement,
    Normal = ConnectionManagement,
    BroadcastTransportProtocol = ConnectionManagement
}
