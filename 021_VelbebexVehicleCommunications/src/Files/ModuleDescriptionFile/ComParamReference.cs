using System.Collections.Generic;
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// A fully qualified name for a <see cref="ComparamSpecificationFile.ComParam"/>
/// contained in a comparam specification document.
/// </summary>
public record ComParamReference
{
    /// <summary>
    /// Gets the <see cref="ComparamSpecificationFile.ComParam"/> that this
    /// <see cref="ComParamReference"/> is referencing.
    /// </summary>
    /// <param name="pool">
    /// The pool of comparam definitions which may be referenced by comparam
    /// instances.
    /// </param>
    /// <returns>
    /// The <see cref="ComparamSpecificationFile.ComParam"/> if found in the
    /// <paramref name="pool"/>; otherwise <c>null</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="pool"/> is <c>null</c>.
    /// </exception>
    public ComParam GetComParam(IEnumerable<ComParam> pool) =>
        ComParam.FindReferencedItem(pool);

    /// <summary>
    /// Gets the default value.
    /// </summary>
    [XmlElement("DEFAULT_VALUE")]
    public required string DefaultValue { get; init; }

    /// <summary>
    /// Gets the minimum value.
    /// </summary>
    [XmlElement("MIN_VALUE")]
    public required string Min { get; init; }

    /// <summary>
    /// Gets the maximum value.
    /// </summary>
    [XmlElement("MAX_VALUE")]
    public required string Max { get; init; }

    /// <summary>
    /// Gets the common parameter that is being referenced.
    /// </summary>
    [XmlElement("COMPARAM")]
    public required Reference ComParam { get; init; }
}
