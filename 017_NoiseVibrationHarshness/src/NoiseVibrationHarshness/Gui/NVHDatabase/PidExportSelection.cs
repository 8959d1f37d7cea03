namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public enum PidExportSelection
{
    AllPids,
    SelectedPids
}
