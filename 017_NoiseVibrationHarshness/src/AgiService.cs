/*
 * Keeps a parsed AdvancedConfiguration from a settings file in the local user data folder and
 * reloads it when the file changes. The constructor remembers the current file text, quietly loads
 * the startup configuration, then starts a FileSystemWatcher. Each watcher event is passed to the
 * UI thread, where it restarts a 48 ms WinForms timer. A burst of events therefore ends in one
 * reload once the burst settles. On the tick the file is read again and parsed only when its text
 * differs from the last text seen; success or failure is then reported through the changed or
 * failed events.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MelnoZa.Common;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Tach;
using Velbebex.Automotive.Configuration;
using Velbebex.Common;
using Velbebex.Common.Preferences;
using Velbebex.Windows.Forms;

/// <summary>
/// Singleton that owns watching the OEM settings.json file.
/// </summary>
internal sealed class ConfigFileWatcher : IDisposable
{
    private static readonly System.Threading.Lock containerLock = new();
    private static ConfigFileWatcher? container;
    private readonly System.Windows.Forms.Timer timer;
    private readonly string settingsFileName;
    private readonly string? launcherTempFolder;
    private readonly string settingsFilePath;
    private bool disposed;
    private FileSystemWatcher? settingsWatcher;
    private string? latestFileContents;
    private AdvancedConfiguration? settings;
    private event EventHandler? SettingsChangedEvent;
    private event EventHandler? DeserialisationErrorEvent;
    private ConfigFileWatcher()
    {
        settingsFileName = $"{AgiCommunicationsConstants.AdvancedDiagnosticTool_PackedResourcePrefix}{AgiCommunicationsConstants.oemSettingsJson}";
        launcherTempFolder = ApplicationPaths.LocalUserData;
        settingsFilePath = Path.Combine(launcherTempFolder, settingsFileName);
        timer = new() { Interval = 48, Enabled = false };
        timer.Tick += TimerOnTick;
        latestFileContents = ReadSettingsFile();
        LoadStartupConfiguration();
        CreateWatcherIfDirectoryExists();
    }

    public void AddChanged(EventHandler callback) => SettingsChangedEvent += callback;
    public void RemoveChanged(EventHandler callback) => SettingsChangedEvent -= callback;
    public void AddFailed(EventHandler callback) => DeserialisationErrorEvent += callback;
    public void RemoveFailed(EventHandler callback) => DeserialisationErrorEvent -= callback;
    /// <summary>
    /// The first call builds the instance inside the lock, so the file reads and watcher creation
    /// happen once, on that caller's thread.
    /// </summary>
    public static ConfigFileWatcher GetInstance() { using (containerLock.EnterScope()) { if (container is null) container = new(); return container; } }
    public bool IsWatching() => settingsWatcher is not null;
    public void SetWatching(bool enabled)
    {
        if (enabled) CreateWatcherIfDirectoryExists();
        else DestroyWatcher();
    }
    /// <summary>
    /// Reads the field once into a local so the null check and the clone see the same object.
    /// Returns null until some parse has succeeded. Callers get a deep clone, so changing it never
    /// alters the shared settings.
    /// </summary>
    public AdvancedConfiguration? GetConfigurationCopy()
    {
        var config = settings;
        if (config is null) return null;
        return config.DeepClone();
    }
    public void Dispose()
    {
        DisposeInternal(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Events are switched off before the handlers are detached and the watcher disposed. The null
    /// check makes repeated calls harmless.
    /// </summary>
    private void DestroyWatcher()
    {
        if (settingsWatcher is null) return;
        settingsWatcher.EnableRaisingEvents = false;
        settingsWatcher.Created -= OnFileCreatedOrChanged;
        settingsWatcher.Changed -= OnFileCreatedOrChanged;
        settingsWatcher.Dispose();
        settingsWatcher = null;
    }
    private void CreateWatcherIfDirectoryExists()
    {
        if (settingsWatcher is not null) return;
        // Creating the folder first means a watcher is created even on a fresh profile; an
        // existing folder is left as it is.
        Directory.CreateDirectory(launcherTempFolder!);
        settingsWatcher = new FileSystemWatcher(launcherTempFolder!)
        {
            NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName,
            Filter = settingsFileName
        };
        settingsWatcher.Created += OnFileCreatedOrChanged;
        settingsWatcher.Changed += OnFileCreatedOrChanged;
        settingsWatcher.EnableRaisingEvents = true;
    }
    private string? ReadSettingsFile()
    {
        try
        {
            return File.ReadAllText(settingsFilePath);
        }
        catch (Exception)
        {
            return null;
        }
    }
    private void StartSearchForFile()
    {
        // Until the main form exists, change notifications are dropped and no reload is scheduled.
        if (HellCatHelp.MainForm is not Form form) return;
        // The watcher raises events on a worker thread, but a WinForms timer must be started on
        // the UI thread. For example, events at 0, 20 and 40 ms produce a single tick at about 88
        // ms.
        form.ExecuteOnUiThread(RestartTimer);
    }
    private void TimerOnTick(object? sender, EventArgs e)
    {
        // Stopping first makes each debounce window fire exactly once.
        timer.Stop();
        OnFileModified();
    }
    private void OnFileModified()
    {
        var latestFile = ReadSettingsFile();
        // If the file can't be read, for example while it is still being written, the previous
        // settings stay and the next event retries.
        if (latestFile is null) return;
        // Identical text, such as a second Changed event for one save, raises nothing.
        if (latestFile == latestFileContents) return;
        // The text is recorded before parsing, so re-saving the same invalid JSON does not raise
        // the failure event again.
        latestFileContents = latestFile;
        DeserialiseJsonSettings(latestFileContents);
    }
    private void DeserialiseJsonSettings(string contents, bool isStartupCheck = false)
    {
        // The flag is already true inside the catch when the exception came from a changed-event
        // handler. In that case the new settings are kept, the failure event still fires, and no
        // failure line is logged.
        var deserialisationSucceeded = false;
        try
        {
            var config = AdvancedConfiguration.FromJson(contents);
            deserialisationSucceeded = true;
            settings = config;
            // During startup the constructor is still running, so no subscriber can have been
            // added yet.
            if (!isStartupCheck) SettingsChangedEvent?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception)
        {
            if (!isStartupCheck) DeserialisationErrorEvent?.Invoke(this, EventArgs.Empty);
            if (!deserialisationSucceeded) Tracer.WriteInfo($"Advanced Diagnostics tool has failed to reload options from file... {settingsFilePath}", caller_name: nameof(DeserialiseJsonSettings));
        }
        Tracer.WriteInfo($"Advanced Diagnostics tool has finished reloading options from file... {settingsFilePath}", caller_name: nameof(DeserialiseJsonSettings));
    }
    private void LoadStartupConfiguration()
    {
        try
        {
            // If the file is missing, the read throws and settings stays null until a later change
            // parses.
            var info = File.ReadAllText(settingsFilePath);
            DeserialiseJsonSettings(info, true);
        }
        catch (Exception)
        {
            // Ignore non-present file, just go with the default settings since we can't accurate load or deserialise the file we might find...
        }
    }
    private void OnFileCreatedOrChanged(object sender, FileSystemEventArgs e) => StartSearchForFile();
    private void DisposeInternal(bool disposing)
    {
        if (disposed) return;
        // When called with false, only the disposed flag is set.
        if (disposing)
        {
            SetWatching(false);
            timer.Dispose();
        }
        disposed = true;
    }
    private void RestartTimer()
    {
        // Stop followed by Start resets the full 48 ms interval.
        timer.Stop();
        timer.Start();
    }
}
