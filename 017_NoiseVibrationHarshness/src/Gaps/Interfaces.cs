using System;

namespace NoiseVibrationHarshness.Gui
{
    /// <summary>
    /// Plays back the microphone channels of a signal history; disposing of it stops the sound.
    /// </summary>
    public interface ISignalHistorySoundPlayer : IDisposable
    {
    }
}

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    /// <summary>
    /// An object that makes a copy of itself that shares nothing with it.
    /// </summary>
    public interface IDeepCopyable<out T>
    {
        T DeepCopy();
    }
}

namespace NoiseVibrationHarshness.Views.Tachometer
{
    /// <summary>
    /// A view with a title for the page that shows it.
    /// </summary>
    public interface IHeaderProvider
    {
        string Header { get; }
    }
}

/// <summary>
/// Where the custom settings take their default values from when they are saved.
/// </summary>
internal interface ISettingsSource
{
    void ApplyDefaultValuesIfDisabled();
}

/// <summary>
/// A drawn item that can be shown or hidden.
/// </summary>
internal interface IVisible
{
    bool Visible { get; set; }
}
