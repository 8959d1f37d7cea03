using System.Collections.Generic;

namespace AtfxTools;

/// <summary>
/// Ids are counted separately for each element name and start at 1 for a name not seen before.
/// </summary>
public class IdTracker
{
    private readonly Dictionary<string, int> _lastUsedIdPerXmlElementName = [];

    /// <summary>
    /// Use this method to retrieve a unique Id for an XML element.
    /// <para>
    /// Once retrieved, the Id should be used when writing an element of the
    /// specified type out to the output ATFX file.
    /// </para>
    /// <para>
    /// This method may be used for any element, including those that contain
    /// only a single element instance (e.g. files);
    /// </para>
    /// </summary>
    /// <param name="elementName">
    /// The name of the element; e.g. "model".
    /// </param>
    /// <returns>
    /// A unique ATFX ID for the specified element name.
    /// </returns>
    public int GetNextId(string elementName)
    {
        int nextId = PreviewNextId(elementName);
        // The dictionary holds the next free Id, not the last one used.
        _lastUsedIdPerXmlElementName[elementName] = nextId + 1;
        return nextId;
    }

    /// <summary>
    /// Use this method to see what the Id for an XML element will be after
    /// the next call to GetNextId.
    /// </summary>
    /// <param name="elementName">
    /// The name of the type (or class) of the element; e.g. "model" or "cattr".
    /// </param>
    /// <returns>
    /// The Id that will be returned by the next call to GetNextId for the
    /// specified element name.
    /// </returns>
    public int PreviewNextId(string elementName)
    {
        return _lastUsedIdPerXmlElementName.TryGetValue(elementName, out int value)
            ? value
            : 1;
    }

    /// <summary>
    /// Increments the Id that is to be used next for the specified element name.
    /// </summary>
    /// <param name="elementName">
    /// The name of the type (or class) of the element; e.g. "model" or "cattr".
    /// </param>
    public void ConsumeId(string elementName, int elementId)
    {
        // Only the Id PreviewNextId would return is accepted; any other throws and leaves the
        // counter unchanged.
        int nextId = PreviewNextId(elementName);
        if (nextId != elementId)
            throw new AtfxWriterException("Id to specified to ConsumeId() does not match expected id, for element name " + elementName);
        _lastUsedIdPerXmlElementName[elementName] = nextId + 1;
    }

}
