using System;

namespace NoiseVibrationHarshness;

public partial class InterfaceManager
{
    /// <summary>
    /// Ends the capture. With <paramref name="snapSelectedRegion"/> and no selection yet, the last scan time of the
    /// recording becomes the selection, so the analysis shows the end of the capture.
    /// </summary>
    public void Stop(bool snapSelectedRegion)
    {
        Capturing = false;

        if (snapSelectedRegion && CurrentSelection is null && SignalHistory?.Range is { } range && range.Length > 0)
        {
            double duration = Math.Min(_advancedOptions.ScanTime, range.Length);
            ScrollData(range.End - duration, duration);
        }

        InvalidateUiRequested?.Invoke(this, EventArgs.Empty);
    }
}
