/*
 * Describes a WWH-OBD data identifier: its numeric ID, whether it goes to the first or to all ECUs
 * supporting it, and its kind. SetPropertiesFromSerializableObject copies the number and flags
 * from the JSON form. It maps the trimmed type text to a WwhObdDidType, leaving Unknown when
 * nothing matches. DeepClone copies all four values into a new object.
 */
namespace Velbebex.Automotive.Configuration.Iso15765;

public class WwhObdDataIdentifier
{
    private int dataIdentifier;

    public int DataIdentifier
    {
        get
        {
            return dataIdentifier;
        }
        set
        {
            dataIdentifier = value;
        }
    }

    /// <summary>
    /// Defaults are first-ECU true and all-ECUs false; nothing here keeps the two flags mutually
    /// exclusive.
    /// </summary>
    private bool sendToFirstDidSupportingEcu = true;

    public bool SendToFirstDidSupportingEcu
    {
        get
        {
            return sendToFirstDidSupportingEcu;
        }
        set
        {
            sendToFirstDidSupportingEcu = value;
        }
    }

    private bool sendToAllDidSupportingEcus;

    public bool SendToAllDidSupportingEcus
    {
        get
        {
            return sendToAllDidSupportingEcus;
        }
        set
        {
            sendToAllDidSupportingEcus = value;
        }
    }

    /// <summary>
    /// New instances default to Custom, while the serializable loader starts from Unknown instead.
    /// </summary>
    private WwhObdDidType type = WwhObdDidType.Custom;

    public WwhObdDidType Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    public static void SetPropertiesFromSerializableObject(
        JsonSerializable.WwhObdDataIdentifier source,
        WwhObdDataIdentifier destination)
    {
        destination.DataIdentifier = source.DataIdentifier;
        destination.SendToAllDidSupportingEcus = source.SendToAllDidSupportingEcus;
        destination.SendToFirstDidSupportingEcu = source.SendToFirstDidSupportingEcu;
        // Set before matching so unrecognized type text ends as Unknown rather than keeping the
        // earlier value.
        destination.Type = WwhObdDidType.Unknown;

        // Trimming lets surrounding whitespace still match a known type name.
        string typeText = source.Type.Trim();
        // The comparison mode comes from the shared integer table cast to StringComparison, and
        // all four checks use it.
        System.StringComparison comparison = (System.StringComparison)global::IntTable.bai(9);

        // The checks are independent ifs, not else-if, so if two table entries matched the same
        // text the later assignment would win.
        if (string.Equals(typeText, global::StringTable.Lookup(30912), comparison))
        {
            destination.Type = WwhObdDidType.Custom;
        }

        if (string.Equals(typeText, global::StringTable.Lookup(30953), comparison))
        {
            destination.Type = WwhObdDidType.Vin;
        }

        if (string.Equals(typeText, global::StringTable.Lookup(30879), comparison))
        {
            destination.Type = WwhObdDidType.RoadSpeed;
        }

        if (string.Equals(typeText, global::StringTable.Lookup(30857), comparison))
        {
            destination.Type = WwhObdDidType.EngineSpeed;
        }
    }

    public WwhObdDataIdentifier DeepClone()
    {
        WwhObdDataIdentifier destination = new WwhObdDataIdentifier
        {
            DataIdentifier = DataIdentifier,
            SendToFirstDidSupportingEcu = SendToFirstDidSupportingEcu,
            SendToAllDidSupportingEcus = SendToAllDidSupportingEcus,
            Type = Type
        };

        return destination;
    }
}
