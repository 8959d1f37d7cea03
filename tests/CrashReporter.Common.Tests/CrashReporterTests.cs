using System.Globalization;
using System.IO;
using CrashReporter.Common.CrashPreferences;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CrashReporter.Common.Tests;

/// <summary>
/// The assembly runs its tests one at a time because a test here sets XDG_DATA_HOME for the whole
/// process.
/// </summary>
public class CrashReporterTests
{
    [Fact]
    public void RestartPreference_IsSavedAndReadOnTheNextStart()
    {
        var dataHome = Path.Combine(Path.GetTempPath(), "crash-prefs-" + Guid.NewGuid().ToString("N"));
        // Preferences live under XDG_DATA_HOME. A fresh folder starts from the defaults and leaves
        // the user's own file alone.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        try
        {
            Bootstrap.InitialiseResources();
            var preferences = new CrashReporterPreferences();
            Assert.True(preferences.RestartApp);

            preferences.RestartApp = false;
            preferences.SavePreferences();

            // Initialised again, as on the next start, so the value must come from the saved file.
            Bootstrap.InitialiseResources();
            Assert.False(new CrashReporterPreferences().RestartApp);
            Assert.StartsWith(dataHome, new CrashReporterPreferences().GetFilePath());
        }
        finally
        {
            // Cleared before the folder goes, so later code does not use a deleted path.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(dataHome, true);
        }
    }

    [Fact]
    public void Resources_ComeFromTheOemAssemblyElseFromTheFallback()
    {
        var oem = new CrashReporterResourceManager(CultureInfo.InvariantCulture);
        // "Missing.dll" gives no resources, so text comes from the fallback. The image has no
        // fallback and comes back null.
        var fallback = new CrashReporterResourceManager(CultureInfo.InvariantCulture, "Missing.dll");

        Assert.Equal("MelnoZa stopped responding and was closed. We are sorry for the inconvenience.", oem.GetLocalisedObject(CrashReporterResourceManager.ResIdAppHangDetectedMsg));
        Assert.IsType<byte[]>(oem.GetLocalisedObject("app_crash.png"));
        Assert.Equal("Don't Send", fallback.GetLocalisedObject(CrashReporterResourceManager.ResIdDontSend));
        Assert.Null(fallback.GetLocalisedObject("app_crash.png"));
    }
}
