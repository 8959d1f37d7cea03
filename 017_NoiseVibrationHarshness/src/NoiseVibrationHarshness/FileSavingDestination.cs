namespace NoiseVibrationHarshness;

public enum FileSavingDestination
{
    SavingToCustomSettingsFile,
    SavingToPddataFile
}
