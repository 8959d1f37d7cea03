/*
 * Protocol label strings. Because each one is const, its value is copied into calling assemblies
 * at compile time, so changing it needs those callers rebuilt.
 */
namespace Velbebex.Automotive.VehicleCommunicationInterface;

public static class VciProtocolStrings
{
    public const string Obd = "OBD";
    public const string WwhObd = "WWH-OBD";
    public const string Uds = "UDS";
    public const string Iso9141 = "ISO 9141";
    public const string J1850Pwm = "J1850 PWM";
    public const string J1850Vpw = "J1850 VPW";
    public const string Iso14230 = "ISO 14230";
    public const string J1939 = "J1939";
    public const string AutomaticallyDetected = "Automatically detected";
    public const string ElectricVehicle = "EV";
}
