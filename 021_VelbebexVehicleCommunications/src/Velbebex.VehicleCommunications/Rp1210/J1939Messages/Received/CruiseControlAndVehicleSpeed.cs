/*
 * Decodes a received J1939 cruise control and vehicle speed message into a wheel-based speed in
 * km/h and mph, and reports that speed as the preferred vehicle speed. The static factory reads
 * the parameter group number from the raw buffer and builds the object only when that number is
 * 0xFEF1. The constructor then parses the main message supplied by the base class.
 */
namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

public class CruiseControlAndVehicleSpeed : ReceivedJ1939Message, IPreferredSpeedMessage
{
    #region Constructors

    public CruiseControlAndVehicleSpeed(byte[] rawMessageData,
                                        int numberOfBytesUsedInMessageData,
                                        bool echoModeIsOn)
        : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
        var mainMessage = GetMainMessage();
        // When the base class supplies no main message, both speeds stay at zero.
        if ((mainMessage is not null))
            {
                // Bytes 1 and 2 form a 16-bit value, low byte first, at 1/256 km/h per bit. For
                // example, bytes 0x80 and 0x19 give (128 + 25 × 256) / 256 = 25.5 km/h, and the
                // largest value, 65535, gives about 256 km/h.
                WheelBasedVehicleSpeedInKph = (((mainMessage[1]) + ((mainMessage[2]) * (256))) / (256f));
                WheelBasedVehicleSpeedInMph = ConvertKphToMph(WheelBasedVehicleSpeedInKph);
            }
    }

    #endregion

    #region Public Properties / Indexers

    public float WheelBasedVehicleSpeedInMph { get;internal set; }
    
    public float WheelBasedVehicleSpeedInKph { get;internal set; }
    
    public override string Acronym => "CCVS";

    public float PreferredVehicleSpeedInKph => WheelBasedVehicleSpeedInKph;

    public float PreferredVehicleSpeedInMph => WheelBasedVehicleSpeedInMph;

    #endregion

    #region Protected Properties / Indexers

    protected override string LongName => "Cruise Control, Engine Vehicle Speed Information";

    #endregion Protected Properties / Indexers

    #region Public Methods

    public static CruiseControlAndVehicleSpeed CreateCruiseControlAndVehicleSpeedMessage(int numberOfBytesUsedInMessageBuffer,
                                                                                         byte[] messageInputBuffer,
                                                                                         bool echoModeIsOn)
    {

        var pgn = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        // Returns null when no parameter group number can be read from the buffer or when it is a
        // different one.
        return (pgn is not null) && (pgn.Value == 0xFEF1) ? (new CruiseControlAndVehicleSpeed(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn)) : (null);
    }

    #endregion Public Methods
}
