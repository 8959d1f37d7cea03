/// <summary>
/// The password of the embedded vehicle PDU definitions archive.
/// </summary>
internal static class LookupText
{
    /// <summary>
    /// String literals are interned, so every call returns the same instance.
    /// </summary>
    internal static string GetText() => "Velbebex.VehiclePduDefinitions";
}
