using System.Resources;

namespace Velbebex.VehicleCommunications.Properties;

/// <summary>
/// The display names of the ISO 22900 protocols and pin types.
/// </summary>
internal static class Resources
{
    private static ResourceManager? resourceManager;

    internal static ResourceManager GetResourceManager() =>
        resourceManager ??= new ResourceManager("Velbebex.VehicleCommunications.Properties.Resources", typeof(Resources).Assembly);
}
