using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.CableDescriptionFile;

/// <summary>
/// Links one DLC pin to one module pin; an absent element leaves that pin at 0.
/// </summary>
public record Mapping
{
    /// <summary>
    ///     DLC pin number, e.g. 6.
    /// </summary>
    [XmlElement("PIN_ON_DLC")]
    public int PinOnDlc { get; init; }

    /// <summary>
    ///     Vehicle interface module pin number, e.g. 3.
    /// </summary>
    [XmlElement("PIN_ON_MODULE")]
    public int PinOnModule { get; init; }
}
