namespace QuavoRix
{
    /// <summary>
    /// The messages of this library.
    /// </summary>
    internal static class Strings
    {
        internal const string MissingXmlSignalGroups = "The XML document does not hold the node to read.";
    }
}
