using Velbebex.Common.Preferences;
using Velbebex.Common;

namespace CrashReporter.Common;

/// <summary>
/// Helper class that initialises the resources.
/// </summary>
public static class Bootstrap
{
    /// <summary>
    /// Initialises the language/resource manager singletons.
    /// </summary>
    public static void InitialiseResources()
    {
        // Loads localised resources from Oem.dll and points user preferences at Preferences.xml,
        // both by relative path.
        AppResources.Initialise("Oem.dll", "RESOURCE_PLACEHOLDER");
        UserPreferences.SetPreferenceFile("Preferences.xml");
    }
}
