using Velbebex.Common;

// The other half of PassThruVehicleInterface: confirming a WWH-OBD connection.
internal sealed partial class PassThruVehicleInterface
{
    /// <summary>
    /// A WWH-OBD session is connected to the vehicle once its ECU scan (UDS requests through the detection
    /// filters) has found at least one ECU.
    /// </summary>
    private bool PerformUwwhObdChecks(WwhAdvancedIso15765Connection wwhConnection)
    {
        WwhObdSession session = wwhConnection.GetProtocol();
        EcuDiscovery discovery = session.GetDetector();
        while (!discovery.IsScanComplete() && discovery.ScanForEcus())
        {
        }

        if (discovery.GetDetectedEcus().Count == 0)
        {
            "WWH-OBD: no ECU answered".WriteInfo();
            return false;
        }

        discovery.LogDetectedEcus();
        _connectedProtocol = session;
        return true;
    }
}

// The other half of DiagnosticProtocolSession: switching on the reception of both CAN ID formats.
internal sealed partial class DiagnosticProtocolSession
{
    private ushort EnableCanFormatReception()
    {
        var parameterFlagsMessage = new Velbebex.Automotive.OBD.J2534.PassThruMessage(ProtocolId)
        {
            Data = new byte[] { (byte)Velbebex.Automotive.OBD.J2534.J2534PinId.CanFormatReception, 0, 0, 0, 1, 0 }
        };
        var response = new Velbebex.Automotive.OBD.J2534.PassThruMessage(ProtocolId);
        Api.IoctlMsg(ChannelId, Velbebex.Automotive.OBD.J2534.IoCtlId.SetConfig, ref parameterFlagsMessage, ref response);
        return GetCanFormatReceptionStatus();
    }
}
