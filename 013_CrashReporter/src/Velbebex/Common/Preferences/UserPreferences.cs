using System.IO;

namespace Velbebex.Common.Preferences;

/// <summary>
/// The user's preferences, kept in one XML file in the local user data folder.
/// </summary>
public static class UserPreferences
{
    /// <summary>
    /// Gets the preferences read from the preference file.
    /// </summary>
    public static PreferencesFile PreferencesFile { get; private set; } = new PreferencesFile();

    /// <summary>
    /// Gets the full path of the preference file.
    /// </summary>
    public static string PreferencesPath { get; private set; }

    /// <summary>
    /// Sets the preference file (a name in the local user data folder, or a full path) and reads it.
    /// </summary>
    /// <param name="fileName">The preference file.</param>
    public static void SetPreferenceFile(string fileName)
    {
        PreferencesPath = Path.Combine(ApplicationPaths.LocalUserData, fileName);
        PreferencesFile = PreferencesFile.Load(PreferencesPath);
    }

    /// <summary>
    /// Writes the preferences to the preference file.
    /// </summary>
    public static void Save()
    {
        PreferencesFile.Save(PreferencesPath);
    }
}
