/*
 * Decodes a vehicle identification J1939 message, accepted for PGN 0xFEEC or 0xFEEB, into a text
 * identification number extracted once in the constructor. The text comes from the data bytes that
 * GetMainMessage returns, decoded with code page 1252. Invalid data gives an empty string rather
 * than null.
 */
using System.Text;

using static Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received.RawJ1939MessageTools;

namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

public class VehicleIdentificationMessage : ReceivedJ1939Message
{
    private static readonly Encoding Encoding = Encoding.GetEncoding(1252);
    private readonly string vehicleIdentificationNumber;
    private readonly string acronym = "VI";
    private readonly string longName = "Vehicle Identification Message";

    public string VehicleIdentificationNumber => vehicleIdentificationNumber;

    public VehicleIdentificationMessage(byte[] rawMessageData, int numberOfBytesUsedInMessageData, bool echoModeIsOn) : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
        var mainMessage = GetMainMessage();
        vehicleIdentificationNumber = mainMessage != null ?

                                            ExtractVehicleIdentificationNumberFromMainMessage(mainMessage)

                                        :

                                            string.Empty;
    }

    public override string Acronym => acronym;
    protected override string LongName => longName;

    public static VehicleIdentificationMessage CreateVehicleIdentificationMessage(int numberOfBytesUsedInMessageBuffer, byte[] messageInputBuffer, bool echoModeIsOn)
    {
        var parameterGroupNumber = GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        if (parameterGroupNumber.HasValue &&
            (parameterGroupNumber.Value == 0xFEEC || parameterGroupNumber ==  0xFEEB))
        {
            return new VehicleIdentificationMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        }

        return null;
    }

    /// <summary>
    /// Decodes one byte at a time and stops at the first '*', which is left out: bytes for "1AB*XY"
    /// give "1AB". With no '*' the whole data block is used, and an empty block gives an empty
    /// string.
    /// </summary>
    private static string ExtractVehicleIdentificationNumberFromMainMessage(byte[] message)
    {
        var sb = new StringBuilder(message.Length);
        for (var i = 0; i < message.Length; i++)
        {
            var s = Encoding.GetString(message, i, 1);
            if (s == "*")
                break;
            sb.Append(s);
        }
        return sb.ToString();
    }
}
