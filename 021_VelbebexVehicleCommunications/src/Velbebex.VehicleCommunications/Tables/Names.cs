namespace Velbebex.VehicleCommunications;

/// <summary>
/// Names written into the trace.
/// </summary>
internal static class Names
{
    internal static class RadulCommon
    {
        internal const string RadulProductName = "Velbebex.VehicleCommunications";
    }
}
