namespace MelnoZa.Common
{
    /// <summary>The stored answer of a "do not show this warning again" choice.</summary>
    internal enum DisablingWarnings
    {
        False,
        True
    }
}
