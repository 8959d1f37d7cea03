/*
 * OBD-II PIDs as bytes. The support-range PIDs step by 0x20 from 0x00 to 0xE0, and single data
 * PIDs follow them.
 */
namespace Velbebex.Automotive.OBD;
public enum ObdiiPid : byte
{
    Standard_PidSupportRange_00 = 0x00,
    Standard_PidSupportRange_20 = 0x20,
    Standard_PidSupportRange_40 = 0x40,
    Standard_PidSupportRange_60 = 0x60,
    Standard_PidSupportRange_80 = 0x80,
    Standard_PidSupportRange_A0 = 0xA0,
    Standard_PidSupportRange_C0 = 0xC0,
    Standard_PidSupportRange_E0 = 0xE0,

    /// <summary>
    /// This shares 0xE0 with Standard_PidSupportRange_E0, so ToString on that value may return
    /// either name.
    /// </summary>
    LastPidSupportCheckingPid = Standard_PidSupportRange_E0,

    VinMessageCount = 0x01,
    /// <summary>
    /// Vin takes 0x02 after VinMessageCount, and Vehicle_Speed likewise takes 0x0D after
    /// Engine_Rpm.
    /// </summary>
    Vin,
    Engine_Rpm = 0x0C,
    Vehicle_Speed,
    MassAirFlowSensor = 0x10
}
