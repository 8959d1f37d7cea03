/*
 * Sweep progress: none started (value 0, the default), running, or paused.
 */
namespace NoiseVibrationHarshness.Gui.FunctionGenerator;

public enum SweepState
{
    NoSweepStarted,
    SweepInProgress,
    SweepPaused
}
