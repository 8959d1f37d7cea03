namespace Velbebex.Automotive.OBD;
public enum ObdiiPid : byte
{
    Pids01To20Supported = 0x00,
    Pids21To40Supported = 0x20,
    Pids41To60Supported = 0x40,
    Pids61To80Supported = 0x60,
    Pids81ToA0Supported = 0x80,
    PidsA1ToC0Supported = 0xA0,
    PidsC1ToE0Supported = 0xC0,
    PidsE1ToFfSupported = 0xE0,

    LastPidSupportCheckingPid = PidsE1ToFfSupported,

    VinMessageCount = 0x01,
    Vin,
    EngineRpm = 0x0C,
    VehicleSpeed,
    MassAirFlowSensor = 0x10
}
