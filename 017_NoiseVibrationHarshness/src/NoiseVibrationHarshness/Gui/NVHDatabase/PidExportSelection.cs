namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public enum PidExportSelection
{
    /// <summary>
    /// AllPids is zero and is therefore the default selection.
    /// </summary>
    AllPids,
    SelectedPids,

    // the other names the callers give the same values
    All = AllPids,
    ExportAllPids = AllPids,
    ExportSelectedPids = SelectedPids
}
