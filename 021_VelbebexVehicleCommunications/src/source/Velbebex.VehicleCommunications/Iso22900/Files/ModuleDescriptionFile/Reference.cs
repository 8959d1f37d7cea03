using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;

/// <summary>
/// Represents a reference to an item within the current file
/// </summary>
/// <see cref="SearchInModuleDescriptionFile" />
public record Reference
{
    /// <summary>
    /// Contains a reference in the current ModuleDescription file. The value of Reference shall match an Eid attribute of an applicable tag found in the ModuleDescription file.
    /// </summary>
    [XmlAttribute("IDREF")]
    public required string IdReference { get; init; }

    /// <summary>
    /// Examines items withinthe provided sequence, returning the first item that matches the <see cref="Reference.IdReference" />. If none are found, null is returned.
    /// </summary>
    /// <remarks>The expectation is that items applicable to a given reference shall exist within the applicable collection within the same file.</remarks>
    /// <typeparam name="T">The <see cref="Type" /> of item referred to by this reference.</typeparam>
    /// <param name="collection">Sequence of items to search</param>
    public T? FindReferencedItem<T>(IEnumerable<T> collection) where T : IReferenceItem
    {
        try
        {
            // Matching is an ordinal, case-sensitive string comparison against Eid; if several
            // items share an Eid, the first one in sequence order wins. A null collection throws
            // ArgumentNullException here, which is not caught.
            return collection.First(x => x.Eid == this.IdReference);
        }
        catch (InvalidOperationException)
        {
            // First throws InvalidOperationException when nothing matches or the sequence is
            // empty; this becomes null for reference-type T.
            return default;
        }
    }
}
