/*
 * Builds the path of the plug-in's data file, a fixed file name under the user's local application
 * data folder.
 */
using System.IO;
using Velbebex.Common.Preferences;

static class DataFileLocator
{
    private const string filename = "CylinderBalance.data";

    public static string GetDataFilePath()
    {
        return System.IO.Path.Combine(ApplicationPaths.LocalUserData, filename);
    }
}
