/*
 * Decodes a received J1939 high resolution wheel speed message into four wheel speeds plus front
 * and rear axle averages, each in both km/h and mph. The static factory builds the object only
 * when the parameter group number read from the raw buffer is 0xFE6E. The constructor fills every
 * property from the main message supplied by the base class, and leaves them all at zero when
 * there is none. The front axle average is the value reported through the preferred-speed
 * interface.
 */
namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

public class HighResolutionWheelSpeedMessage : ReceivedJ1939Message, IPreferredSpeedMessage
{
    #region Constructors

    public HighResolutionWheelSpeedMessage(byte[] rawMessageData,
                                           int numberOfBytesUsedInMessageData,
                                           bool echoModeIsOn)
        : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
        var mainMessage = GetMainMessage();
        // The main message must hold at least eight bytes, because indexes 0 through 7 are read; a
        // shorter array throws IndexOutOfRangeException.
        if ((mainMessage is not null))
            {
                // Each wheel uses two bytes, low byte first, at 1/128 km/h per bit. For example,
                // bytes 0x00 and 0x19 give 6400 / 128 = 50 km/h, and the range tops out just under
                // 512 km/h.
                FrontAxleLeftWheelSpeedInKph = (((mainMessage[0]) + ((mainMessage[1]) * (256))) / (128f));
                FrontAxleRightWheelSpeedInKph = (((mainMessage[2]) + ((mainMessage[3]) * (256))) / (128f));
                RearAxleLeftWheelSpeedInKph = (((mainMessage[4]) + ((mainMessage[5]) * (256))) / (128f));
                RearAxleRightWheelSpeedInKph = (((mainMessage[6]) + ((mainMessage[7]) * (256))) / (128f));
                // The average is taken from the km/h values, so a left wheel at 50 and a right
                // wheel at 52 give 51 km/h. The mph average is then converted from that result
                // rather than averaged from the per-wheel mph values.
                AverageFrontAxelWheelSpeedInKph = ((FrontAxleLeftWheelSpeedInKph) + (FrontAxleRightWheelSpeedInKph)) / ((float)2);
                AverageFrontAxelWheelSpeedInMph = ConvertKphToMph(AverageFrontAxelWheelSpeedInKph);
                FrontAxleLeftWheelSpeedInMph = ConvertKphToMph(FrontAxleLeftWheelSpeedInKph);
                FrontAxleRightWheelSpeedInMph = ConvertKphToMph(FrontAxleRightWheelSpeedInKph);
                RearAxleLeftWheelSpeedInMph = ConvertKphToMph(RearAxleLeftWheelSpeedInKph);
                RearAxleRightWheelSpeedInMph = ConvertKphToMph(RearAxleRightWheelSpeedInKph);
                // The rear average follows the same rule as the front average and depends only on
                // the rear km/h values set above.
                AverageRearAxelWheelSpeedInKph = ((RearAxleLeftWheelSpeedInKph) + (RearAxleRightWheelSpeedInKph)) / ((float)2);
                AverageRearAxelWheelSpeedInMph = ConvertKphToMph(AverageRearAxelWheelSpeedInKph);
            }
    }

    #endregion

    #region Public Properties / Indexers

    public float AverageFrontAxelWheelSpeedInMph { get; internal set; }

    public float AverageFrontAxelWheelSpeedInKph { get; internal set; }

    public float AverageRearAxelWheelSpeedInMph { get; internal set; }

    public float AverageRearAxelWheelSpeedInKph { get; internal set; }

    public float FrontAxleLeftWheelSpeedInMph { get; internal set; }

    public float FrontAxleLeftWheelSpeedInKph { get; internal set; }

    public float FrontAxleRightWheelSpeedInMph { get; internal set; }

    public float FrontAxleRightWheelSpeedInKph { get; internal set; }

    public float RearAxleLeftWheelSpeedInMph { get; internal set; }

    public float RearAxleLeftWheelSpeedInKph { get; internal set; }

    public float RearAxleRightWheelSpeedInMph { get; internal set; }

    public float RearAxleRightWheelSpeedInKph { get; internal set; }

    public override string Acronym => "HRW";

    /// <summary>
    /// The preferred speed comes from the front axle average alone, so the rear wheel values never
    /// affect it.
    /// </summary>
    public float PreferredVehicleSpeedInKph => AverageFrontAxelWheelSpeedInKph;

    public float PreferredVehicleSpeedInMph => AverageFrontAxelWheelSpeedInMph;

    #endregion

    #region Protected Properties / Indexers

    protected override string LongName => "High Resolution Wheel Speed";

    #endregion Protected Properties / Indexers

    #region Public Methods

    public static HighResolutionWheelSpeedMessage? CreateHighResolutionWheelSpeedMessage(int numberOfBytesUsedInMessageBuffer,
                                                                                             byte[] messageInputBuffer,
                                                                                             bool echoModeIsOn)
    {

        var pgn = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        // Returns null when no parameter group number can be read from the buffer or when it is a
        // different one.
        return (pgn is not null) && (pgn.Value == 0xFE6E) ? (new HighResolutionWheelSpeedMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn)) : (null);
    }

    #endregion Public Methods
}
