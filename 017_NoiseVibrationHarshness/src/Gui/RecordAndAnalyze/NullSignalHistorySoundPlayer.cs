/*
 * A sound player that does nothing, with a Dispose that has nothing to release.
 */
namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze;

public sealed class NullSignalHistorySoundPlayer : ISignalHistorySoundPlayer
{
    public void Dispose()
    {
    }
}
