namespace NoiseVibrationHarshness;

public enum FileSavingDestination
{
    /// <summary>
    /// There are only two distinct values, so a switch can list only one name per value.
    /// </summary>
    SavingToCustomSettingsFile,
    SavingToPddataFile,

    // the other names the callers give the same values
    None = SavingToCustomSettingsFile,
    Disk = SavingToCustomSettingsFile,
    Server = SavingToPddataFile,
    VelbebexLog = SavingToPddataFile
}
