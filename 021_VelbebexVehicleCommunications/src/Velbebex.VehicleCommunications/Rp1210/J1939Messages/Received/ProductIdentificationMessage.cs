/*
 * Decodes a received J1939 product identification message into a text string. The static factory
 * builds the object only when the parameter group number read from the raw buffer is 0xFEEB. The
 * constructor converts the main message byte by byte as ASCII, and gives an empty string when the
 * base class supplies no main message.
 */
using System.Text;

namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

public class ProductIdentificationMessage : ReceivedJ1939Message
{
    /// <summary>
    /// The .NET ASCII encoding replaces bytes above 0x7F with a question mark, so such bytes in the
    /// payload show up as '?' in the text.
    /// </summary>
    private static readonly Encoding RawValueEncoding = Encoding.GetEncoding("us-ascii");

    #region Constructors

    public ProductIdentificationMessage(byte[] rawMessageData,
                                        int numberOfBytesUsedInMessageData,
                                        bool echoModeIsOn)
        : base(rawMessageData, numberOfBytesUsedInMessageData, echoModeIsOn)
    {
        var mainMessage = GetMainMessage();
        ProductIdentificationNumber = !(mainMessage is not null) ? (string.Empty) : (GetProductIdentificationText(mainMessage));
    }

    #endregion Constructors

    #region Public Properties / Indexers

    public override string Acronym => "PI";

    public string ProductIdentificationNumber { get; }

    #endregion

    #region Protected Properties / Indexers

    protected override string LongName => "Product Identification";

    #endregion protected Properties / Indexers

    #region Public Methods

    public static ProductIdentificationMessage? CreateProductIdentificationMessage(int numberOfBytesUsedInMessageBuffer,
                                                                                   byte[] messageInputBuffer,
                                                                                   bool echoModeIsOn)
    {

        var pgn = RawJ1939MessageTools.GetParameterGroupNumber(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn);
        return (pgn is not null) && (pgn.Value == 0xFEEB) ? (new ProductIdentificationMessage(messageInputBuffer, numberOfBytesUsedInMessageBuffer, echoModeIsOn)) : (null);
    }

    #endregion Public Methods

    #region Private Methods

    private static string GetProductIdentificationText(byte[] rawBitsDataToConvert)
    {
        var returnValue = new StringBuilder(rawBitsDataToConvert.Length);
        // Only the first 29 bytes are ever converted, even when the array is longer.
        var maximumBytesUsed = 29;
        var index = 0;

        while (index < maximumBytesUsed && index < rawBitsDataToConvert.Length)
            {
                // Each byte is decoded on its own, so every byte kept becomes exactly one
                // character.
                var characterAsString = RawValueEncoding.GetString(rawBitsDataToConvert, index, 1);

                // A 0xFF byte ends the text and is not appended, so bytes 0x41, 0x42, 0xFF, 0x43
                // yield "AB". With no 0xFF, the text runs to 29 bytes or to the end of the array,
                // whichever comes first.
                if (rawBitsDataToConvert[index] == 0xFF)
                    {
                        break;
                    }

                returnValue.Append(characterAsString);

                ++index;
            }

        return returnValue.ToString();
    }

    #endregion Private Methods
}
