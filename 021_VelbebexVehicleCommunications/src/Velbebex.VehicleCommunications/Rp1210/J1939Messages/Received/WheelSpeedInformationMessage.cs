/*
 * Decodes the EBC2 front axle speed from the message's main data and offers it as the preferred
 * vehicle speed, which J1939VehicleSpeedExtractor reads through IPreferredSpeedMessage. The static
 * factory builds a message only when the parameter group number matches.
 */
namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

/// <summary>
/// Wheel speed information (EBC2): front axle speed.
/// </summary>
public class WheelSpeedInformationMessage : ReceivedJ1939Message, IPreferredSpeedMessage
{
    public WheelSpeedInformationMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
        : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
        var mainMessage = GetMainMessage();
        // With no main message or fewer than two bytes, both speeds keep their default of 0.
        if (mainMessage is not null && mainMessage.Length >= 2)
        {
            // Bytes 0 and 1 form a little-endian 16-bit count of 1/256 km/h: for example, bytes
            // 0x00, 0x19 give 6400 / 256 = 25 km/h.
            FrontAxleSpeedInKph = (mainMessage[0] + (mainMessage[1] * 256)) / 256f;
            FrontAxleSpeedInMph = ConvertKphToMph(FrontAxleSpeedInKph);
        }
    }

    public float FrontAxleSpeedInKph { get; internal set; }

    public float FrontAxleSpeedInMph { get; internal set; }

    public override string Acronym => "WSI";

    public float PreferredVehicleSpeedInKph => FrontAxleSpeedInKph;

    public float PreferredVehicleSpeedInMph => FrontAxleSpeedInMph;

    protected override string LongName => "Wheel Speed Information";

    public static WheelSpeedInformationMessage? CreateWheelSpeedInformationMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
    {
        var pgn = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        // Any other group number gives null and no message is constructed.
        return pgn == ParameterGroupNumbers.WheelSpeedInformation ? new WheelSpeedInformationMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn) : null;
    }
}
