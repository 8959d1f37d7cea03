/*
 * Decodes a tachograph J1939 message (PGN 0xFE6C) into a preferred vehicle speed in kph and mph.
 * Both values are computed once in the constructor from the data bytes that GetMainMessage
 * returns. The static factory checks the PGN and returns null for any other message, including one
 * whose PGN cannot be read, and the base class dispatcher treats null as no match.
 */
using System.Diagnostics.CodeAnalysis;

using static Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received.RawJ1939MessageTools;

namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

[SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "Designed for easier evolution.")]
[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Designed for easier evolution.")]
public class TachographMessage : ReceivedJ1939Message, IPreferredSpeedMessage
{
    private float preferredVehicleSpeedInMph;
    private float preferredVehicleSpeedInKph;
    private readonly string acronym = "Tach";
    private readonly string longName = "Tachograph";

    public TachographMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn) : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
        var mainMessage = GetMainMessage();
        if (mainMessage != null)
        {
            // Reads bytes 6 and 7 of the data as a little-endian 16-bit count at 1/256 kph per
            // unit: byte 6 = 0x00 and byte 7 = 0x64 give 25600 × 0.00390625 = 100 kph, then
            // 62.1371 mph. The data must hold at least eight bytes. Without valid data, both
            // speeds stay 0.
            PreferredVehicleSpeedInKph = (mainMessage[0 + 6] + (mainMessage[0 + 7] * 256)) * 0.00390625f;
            PreferredVehicleSpeedInMph = ConvertKphToMph(PreferredVehicleSpeedInKph);
        }
    }
    
    public float PreferredVehicleSpeedInMph
    {
        get => preferredVehicleSpeedInMph;
        internal set => preferredVehicleSpeedInMph = value;
    }

    public float PreferredVehicleSpeedInKph
    {
        get => preferredVehicleSpeedInKph;
        internal set => preferredVehicleSpeedInKph = value;
    }

    public override string Acronym => acronym;

    protected override string LongName => longName;

    public static TachographMessage CreateTachographMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
    {
        var parameterGroupNumber = GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        if (parameterGroupNumber.HasValue &&
            parameterGroupNumber == 0xFE6C)
        {
            return new TachographMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        }

        return null;
    }
}
