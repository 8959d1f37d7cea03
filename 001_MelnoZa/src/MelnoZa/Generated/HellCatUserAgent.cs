/*
 * Supplies this application's identity to the UserAgentHelper base: a product name from resources,
 * the version of the assembly holding this code, a fixed device value, and a local data folder
 * that callers can override.
 */
using System;
using System.IO;
using System.Reflection;
using Velbebex.Common;
using Velbebex.Common.Preferences;
using Velbebex.WebServices;

sealed class HellCatUserAgent : UserAgentHelper<HellCatUserAgent>
{
    private string localDataPath;

    private HellCatUserAgent()
    {
    }

    public string GetLocalDataPath()
    {
        // A null or empty path, including one passed to SetLocalDataPath, makes the next call
        // rebuild the default under the local user data folder and cache it.
        if (string.IsNullOrEmpty(localDataPath))
        {
            localDataPath = Path.Combine(ApplicationPaths.LocalUserData, "HellCatLastProduct");
        }
        return localDataPath;
    }

    public void SetLocalDataPath(string path)
    {
        localDataPath = path;
    }

    override public string AppName()
    {
        return AppResources.GetString("HellCat_ProductName", assemblyType: false, useFullName: true);
    }

    override public Version AppVersion()
    {
        Version version = Assembly.GetExecutingAssembly().GetName().Version;
        if (version == null)
        {
            throw new InvalidOperationException("Could not get assembly version number");
        }
        return version;
    }

    override protected int LoadDeviceInt()
    {
        return -1;
    }
}
