namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public enum ExistingPidsLocation
{
    Library,
    CapturingList
}
