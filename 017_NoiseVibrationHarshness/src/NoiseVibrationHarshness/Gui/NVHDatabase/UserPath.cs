/*
 * Builds per-user file paths: the pulley data and the user database file sit in a looked-up
 * subfolder of the personal folder, and the rest sit in local user data.
 */
using System.IO;
using Velbebex.Common.Preferences;

namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public static class UserPath
{
    private const string UserDatabaseFilenameOld = "NVHdatabase_UserV2.xls";
    private const string UserShardName = "NVH_VehicleDatabase";
    private const string UserPulleyDataName = "pullyData.data";
    private const string SpecialUserDatabaseFilename = "SpecialUserDatabase.xml";
    private const string CustomSettingsName = "CustomSettings.xml";

    public static string UserPulleyDataPath => Path.Combine(UserBaseFolder, UserPulleyDataName);

    internal static string GetUserDataPath() => Path.Combine(UserBaseFolder, UserDatabaseFilenameOld);

    public static string ShardUserDatabaseFilename => Path.Combine(ApplicationPaths.LocalUserData, UserShardName);

    public static string CustomSettingsFilename => Path.Combine(ApplicationPaths.LocalUserData, CustomSettingsName);

    /// <summary>
    /// This is recomputed on each access, so every dependent path calls the string lookup again.
    /// </summary>
    private static string UserBaseFolder => Path.Combine(ApplicationPaths.PersonalFolder, StringLookup.itb(91492));
}
