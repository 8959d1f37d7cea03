/*
 * Fallback message type that accepts any buffer without checking its PGN or fields. The dispatcher
 * returns it when no specific factory matches or when the common fields are invalid, and its
 * Acronym and LongName mark it as unknown.
 */
namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

public class UnknownJ1939Message : ReceivedJ1939Message
{
    private readonly string acronym = "Unknown";
    private readonly string longName = "Unknown Message";

    public UnknownJ1939Message(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn) : 
        base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
    }

    public override string Acronym => acronym;
    protected override string LongName => longName;

    public static ReceivedJ1939Message CreateUnknownMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
    {
        return new UnknownJ1939Message(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
    }
}
