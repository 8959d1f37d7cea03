/*
 * Decodes a received J1939 Electronic Engine Controller 1 message into engine speed in revolutions
 * per minute. The static factory builds the object only when the parameter group number read from
 * the raw buffer is 0xF004. Rpm stays at zero if the base class supplies no main message.
 */
namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

public class ElectronicEngineController1Message : ReceivedJ1939Message
{
    public ElectronicEngineController1Message(byte[] rawMessageData,
                                              int numberOfBytesUsedInMessageData,
                                              bool echoModeIsOn)
        : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
        var mainMessage = GetMainMessage();

        if ((mainMessage is not null))
            {
                // Bytes 3 and 4 are combined, low byte first, into a 16-bit value from 0 to 65535.
                var fourByteEngineRpmValue = ((mainMessage[3]) + ((mainMessage[4]) * (256)));

                // The scale is 1/8 rpm per bit. For example, bytes 0x40 and 0x1F give 64 + 31 ×
                // 256 = 8000, which is 1000 rpm, and the maximum is 8191.875 rpm.
                Rpm = ((fourByteEngineRpmValue) / (8f));
            }
    }

    #region Public Properties / Indexers

        /// <summary>
        /// This value comes from a 2-byte field.
        /// </summary>
        public float Rpm { get; internal set; }

        public override string Acronym => "RPM/ EEC1";

    #endregion

    #region Protected Properties / Indexers

    protected override string LongName => "Engine RPM and Electronic Engine Controller #1.";

    #endregion Protected Properties / Indexers

    #region Public Methods

    public static ElectronicEngineController1Message? CreateElectronicEngineController1Message(int numberOfBytesUsedInMessageBuffer,
                                                                                                    byte[] messageInputBuffer,
                                                                                                    bool echoModeIsOn)
    {

        var pgn = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        // Returns null when no parameter group number can be read from the buffer or when it is a
        // different one.
        return (pgn is not null) && (pgn.Value == 0xF004) ? (new ElectronicEngineController1Message(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn)) : (null);
    }

    #endregion Public Methods
}
