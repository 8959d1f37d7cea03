/*
 * Wraps one buffer read from an RP1210 adapter as a J1939 message. It keeps a private copy of the
 * used bytes plus the echo-mode flag, and each header property passes that copy to
 * RawJ1939MessageTools on every read. The static dispatcher first checks the common fields, then
 * asks each concrete message factory in turn; each factory returns null unless the parameter group
 * number matches, and an unknown message is the fallback. Subclasses call GetMainMessage from
 * their constructors, which works because the base constructor has already stored the data and the
 * echo flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Transmitted;

namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

public abstract class ReceivedJ1939Message
{
    /// <summary>Size of the RP1210_ReadMessage buffer: timestamp, echo byte, PGN, priority, addresses and the longest J1939 data.</summary>
    public const int MessageInputBufferSize = 4 + 1 + 3 + 1 + 1 + 1 + Rp1210Constants.MaximumMessageDataSizeForAJ1939Message;

    /// <summary>
    /// Holds only the used bytes of the read, never the caller's full buffer.
    /// </summary>
    private byte[] rawMessageData;
    private readonly bool echoModeOn;

    public abstract string Acronym { get; }
    protected abstract string LongName { get; }

    protected ReceivedJ1939Message(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn)
    {
        // Rejects a count larger than the array, since the copy below would otherwise read past
        // its end.
        if (rawMessageData.Length < numberOfBytesUsedInMessageData)
        {
            throw new ArgumentException("Message data length is too short.", nameof(rawMessageData));
        }

        // Copying into an array sized to the count keeps this message independent of later reuse
        // of the caller's input buffer. It also makes RawMessageData.Length the used byte count
        // that every parser call below receives.
        var testRawMessageData = new byte[numberOfBytesUsedInMessageData];
        System.Array.Copy(rawMessageData, testRawMessageData, numberOfBytesUsedInMessageData);
        RawMessageData = testRawMessageData;
       
        echoModeOn = echoModeIsOn;
    }

    public string FullName
    {
        get
        {
            // Produces text such as "ParameterGroupNumber = 65132: Tachograph: Tach" for a message
            // whose PGN is 0xFE6C.
            var result =
#pragma warning disable CA1305
                new StringBuilder(27)
#pragma warning restore CA1305
                    .Append("ParameterGroupNumber = ").Append(ParameterGroupNumber)
                    .Append(": ").Append(LongName).Append(": ").Append(Acronym);
            return result.ToString();
        }
    }

    public byte[] RawMessageData
    {
        get => rawMessageData;
        internal set => rawMessageData = value;
    }

    public byte[] Timestamp => RawJ1939MessageTools.GetTimestamp(RawMessageData, RawMessageData.Length);

    /// <summary>
    /// Combines the four timestamp bytes, most significant first: 00 00 01 02 gives 258. Returns 0
    /// when the parser yields no timestamp.
    /// </summary>
    public uint TimestampAsInteger
    {
        get
        {
            if (Timestamp != null)
            {
                byte[] timestampValue = Timestamp;
                return ((uint)timestampValue[0] << 24) |
                       ((uint)timestampValue[1] << 16) |
                       ((uint)timestampValue[2] << 8) |
                       timestampValue[3];
            }
            return 0;
        }
    }

    /// <summary>
    /// Returns 0 when the parser cannot read a PGN, so 0 also stands for an unreadable header.
    /// </summary>
    public int ParameterGroupNumber
    {
        get
        {
            var result = RawJ1939MessageTools.GetParameterGroupNumber(RawMessageData, RawMessageData.Length, EchoModeOn);
            return result ?? 0;
        }
    }

    public bool IsEchoedMessage
    {
        get
        {
            var result = RawJ1939MessageTools.GetIsEchoedMessage(RawMessageData, RawMessageData.Length, EchoModeOn);
            return result ?? false;
        }
    }

    public bool CommonMessageFieldsAreValid => RawJ1939MessageTools.GetCommonMessageFieldsAreValid(RawMessageData, RawMessageData.Length, EchoModeOn);

    /// <summary>
    /// Only a definite true from the parser gives BroadcastAnnouncementMessage; both false and an
    /// unreadable value give BroadcastTransportProtocol.
    /// </summary>
    public J1939TransportType TransportType
    {
        get
        {
            var result = RawJ1939MessageTools.GetSentAsBroadcastAnnouncementMessage(RawMessageData, RawMessageData.Length, EchoModeOn);
            return result.HasValue ? result.Value ? J1939TransportType.BroadcastAnnouncementMessage : J1939TransportType.BroadcastTransportProtocol : J1939TransportType.BroadcastTransportProtocol;
        }
    }

    public int SourceAddress
    {
        get
        {
            var result = RawJ1939MessageTools.GetSourceAddress(RawMessageData, RawMessageData.Length, EchoModeOn);
            return result ?? 0;
        }
    }

    public int DestinationAddress
    {
        get
        {
            var result = RawJ1939MessageTools.GetDestinationAddress(RawMessageData, RawMessageData.Length, EchoModeOn);
            return result ?? 0;
        }
    }

    /// <summary>
    /// Returns -1 rather than 0 when unknown, since 0 is a valid array index.
    /// </summary>
    public int MessageStartIndex
    {
        get
        {
            var result = RawJ1939MessageTools.GetMessageStartIndex(RawMessageData, RawMessageData.Length, EchoModeOn);
            return result ?? -1;
        }
    }

    public int MessageLength
    {
        get
        {
            var result = RawJ1939MessageTools.GetMessageLength(RawMessageData, RawMessageData.Length, EchoModeOn);
            return result ?? 0;
        }
    }

    public bool EchoModeOn => echoModeOn;
   
    /// <summary>
    /// The first non-null factory result wins, so the order only matters if two factories accept
    /// the same PGN. A buffer whose common fields fail validation skips every specific factory and
    /// becomes an UnknownJ1939Message, as does a valid buffer with no matching PGN.
    /// </summary>
    public static ReceivedJ1939Message ConvertMessageInputBufferContentsToJ1939Message(byte[] messageInputBuffer, int numberOfBytesUsedInMessageBuffer, bool echoModeIsOn)
    {
        if (RawJ1939MessageTools.GetCommonMessageFieldsAreValid(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn))
        {
            ReceivedJ1939Message result = TachographMessage.CreateTachographMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
            if (result != null)
            {
                return result;
            }
            result = WheelSpeedInformationMessage.CreateWheelSpeedInformationMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
            if (result != null)
            {
                return result;
            }
            result = ElectronicEngineController1Message.CreateElectronicEngineController1Message(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
            if (result != null)
            {
                return result;
            }
            result = CruiseControlAndVehicleSpeed.CreateCruiseControlAndVehicleSpeedMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
            if (result != null)
            {
                return result;
            }
            result = HighResolutionWheelSpeedMessage.CreateHighResolutionWheelSpeedMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
            if (result != null)
            {
                return result;
            }
            result = VehicleIdentificationMessage.CreateVehicleIdentificationMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
            if (result != null)
            {
                return result;
            }
            result = ProductIdentificationMessage.CreateProductIdentificationMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
            if (result != null)
            {
                return result;
            }
        }

        return UnknownJ1939Message.CreateUnknownMessage(numberOfBytesUsedInMessageBuffer, messageInputBuffer, echoModeIsOn);
    }

    /// <summary>
    /// Copies MessageLength bytes starting at MessageStartIndex, which is the data part after the
    /// header, into a new array. Returns null when the common fields are invalid, so callers such
    /// as subclass constructors must check for null before indexing.
    /// </summary>
    public byte[] GetMainMessage()
    {
        if (CommonMessageFieldsAreValid)
        {
            var startIndex = MessageStartIndex;
            var numberOfBytesUsed = MessageLength;
            var result = new byte[numberOfBytesUsed];
            System.Array.Copy(RawMessageData, startIndex, result, 0, numberOfBytesUsed);
            return result;
        }
        return null;
    }

    /// <summary>
    /// Scales kilometres per hour to miles per hour by 0.621371: 100 kph gives 62.1371 mph.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    protected static float ConvertKphToMph(float kphValue)
    {
        return kphValue * 0.621371f;
    }
}
