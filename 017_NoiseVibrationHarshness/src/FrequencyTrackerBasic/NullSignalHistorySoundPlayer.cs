/*
 * Implements ISignalHistorySoundPlayer with nothing to release, so disposing it does nothing.
 */
namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic;

public sealed class NullSignalHistorySoundPlayer : ISignalHistorySoundPlayer
{
    #region IDisposable Support

    public void Dispose()
    {
    }

    #endregion IDisposable Support
}
