namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public enum ExistingPidsLocation
{
    Library,
    CapturingList,

    // the other names the callers give the same values
    ForCapturing = CapturingList,
    /// <summary>
    /// InPidListCollectionForLogging equals Library, not CapturingList.
    /// </summary>
    InPidListCollectionForLogging = Library
}
