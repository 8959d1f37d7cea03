using System.IO;

namespace NoiseVibrationHarshness.Help;

/// <summary>Where the plug-in's help pages lie: in Help/&lt;topic&gt; beside the program.</summary>
internal static class HelpFiles
{
    public static string GetHelpFilePath(string topic, string fileName)
        => Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.ExecutableDirectory, "Help", topic, fileName);
}
