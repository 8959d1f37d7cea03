using System;

namespace NoiseVibrationHarshness;

/// <summary>
/// Whether the WPF assemblies (PresentationFramework, WindowsFormsIntegration) can be loaded: under Mono they
/// cannot, and the plug-in then leaves out its WPF views (the tachometer page, the panel powertrain editor, the
/// advanced-options, calibration and audio dialogs, the tacho wizard stages). Code that names a WPF type is
/// kept in methods of its own that are only called when this is true, since the runtime loads the types a
/// method names when the method is first compiled.
/// </summary>
public static class WpfSupport
{
    private static readonly Lazy<bool> available = new(() =>
        Type.GetType("System.Windows.Controls.UserControl, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false) is not null
        && Type.GetType("System.Windows.Forms.Integration.ElementHost, WindowsFormsIntegration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false) is not null);

    /// <summary>Gets a value indicating whether WPF views can be shown.</summary>
    public static bool IsAvailable => available.Value;
}
