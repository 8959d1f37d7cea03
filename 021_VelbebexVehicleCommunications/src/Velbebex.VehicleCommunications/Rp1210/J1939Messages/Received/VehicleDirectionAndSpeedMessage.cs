/*
 * Decodes a vehicle direction/speed J1939 message (PGN 0xFEE8) into a navigation-based speed in
 * kph and mph. Both values are computed once in the constructor from GetMainMessage data. It
 * implements IPreferredSpeedMessage by forwarding the preferred speed properties to the
 * navigation-based values, so the validator's 0 to 250 kph range check applies to this speed.
 */
using System.Diagnostics.CodeAnalysis;

using static Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received.RawJ1939MessageTools;

namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

[SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "Designed for easier evolution.")]
[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Designed for easier evolution.")]
public class VehicleDirectionAndSpeedMessage : ReceivedJ1939Message, IPreferredSpeedMessage
{
    private float navigationBasedVehicleSpeedInMph;
    private float navigationBasedVehicleSpeedInKph;
    private readonly string acronym = "VDS";
    private readonly string longName = "Vehicle Direction/Speed";

    public VehicleDirectionAndSpeedMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn) : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
        var mainMessage = GetMainMessage();
        if (mainMessage != null)
        {
            // Bytes 2 and 3 form a little-endian count at 1/256 kph per unit: 0x80 and 0x0C give
            // 3200 × 0.00390625 = 12.5 kph, then 7.7671 mph. The data must hold at least four
            // bytes. Without valid data, both speeds stay 0.
            NavigationBasedVehicleSpeedInKph = (mainMessage[0 + 2] + (mainMessage[0 + 3] * 256)) * 0.00390625f;
            NavigationBasedVehicleSpeedInMph = ConvertKphToMph(NavigationBasedVehicleSpeedInKph);
        }
    }
    
    public float NavigationBasedVehicleSpeedInMph
    {
        get => navigationBasedVehicleSpeedInMph;
        internal set => navigationBasedVehicleSpeedInMph = value;
    }

    public float NavigationBasedVehicleSpeedInKph
    {
        get => navigationBasedVehicleSpeedInKph;
        internal set => navigationBasedVehicleSpeedInKph = value;
    }

    public override string Acronym => acronym;

    public float PreferredVehicleSpeedInKph => NavigationBasedVehicleSpeedInKph;

    public float PreferredVehicleSpeedInMph => NavigationBasedVehicleSpeedInMph;

    protected override string LongName => longName;

    /// <summary>
    /// Returns null for any PGN other than 0xFEE8, including when the PGN cannot be read.
    /// </summary>
    public static VehicleDirectionAndSpeedMessage CreateVehicleDirectionAndSpeedMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
    {
        var parameterGroupNumber = GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        if (parameterGroupNumber.HasValue &&
            parameterGroupNumber == 0xFEE8)
        {
            return new VehicleDirectionAndSpeedMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        }

        return null;
    }
}
