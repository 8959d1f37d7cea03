namespace Velbebex.Automotive.RP1210;

// The other half of J1939Interface: the link state and the VIN/PIN request.
public sealed partial class J1939Interface
{
    /// <summary>
    /// NEXIQ USB-Link 3 adapters report their J1939 link as not activated while it passes traffic; their
    /// connection is judged by the adapter being located and a client being connected.
    /// </summary>
    private bool RequiresNexIqUsbLink3BugWorkaround =>
        m_rp1210DeviceDescription?.IndexOf("USB-Link 3", System.StringComparison.OrdinalIgnoreCase) >= 0;

    /// <summary>Whether the adapter is still there and its J1939 link in use.</summary>
    private bool IsCommunicating => IsConnected;

    private bool SendVinAndOptionallyPinRequest(bool alsoRequestPin)
    {
        bool sent = m_connection.SendVinRequest();
        if (alsoRequestPin)
        {
            sent &= m_connection.SendPinRequest();
        }

        return sent;
    }
}
