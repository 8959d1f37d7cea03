/*
 * Five answers to a conflict prompt. Cancel is 0, so it is the default value.
 */
namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public enum ConflictDialogResponse
{
    Cancel,
    Yes,
    No,
    YesToAll,
    NoToAll
}
