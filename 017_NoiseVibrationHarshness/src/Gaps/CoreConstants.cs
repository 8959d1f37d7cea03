namespace NoiseVibrationHarshness;

/// <summary>
/// The constants of the signal history, its file sections and the analysis.
/// </summary>
internal static class CoreConstants
{
    /// <summary>The sample rate of a signal history made without one, and the lowest rate of the audio exports, in Hz.</summary>
    public const int DefaultFs = 8000;

    /// <summary>The highest sample rate the capture asks for, in Hz (the sensors may need less).</summary>
    public const int OptimalSampleRate = 20000;

    /// <summary>Metres per second in one mile per hour.</summary>
    public const double MilesPerHourToMeterPerSecond = 0.44704;

    /// <summary>Standard gravity, in m/s² per g.</summary>
    public const double GraviationalAcceleration = 9.80665;

    /// <summary>The minor version of the signal history section this version writes (above 5: one signal per channel and the microphone flag).</summary>
    public const int MinorVersion = 6;

    /// <summary>The name of the embedded file that holds the PIDs captured from the vehicle.</summary>
    public const string ObdiiCapturedRpmFilename = "CapturedObdiiData.bin";

    /// <summary>The samples taken on each side of a section that is filtered (as many as the filter has taps).</summary>
    public const double MicFMax = Velbebex.Automotive.DSP.FilterController.FilterParameters.TapCount;

    /// <summary>How many signals an older (version 2) history holds at most: one per valid channel.</summary>
    public const int MinClampValue = int.MaxValue;

    /// <summary>The calibration value of the microphone signals (their samples are in pascals already).</summary>
    public const double MicCalibrationValue = 1.0;

    /// <summary>The values an overview signal holds per aggregated block (its maximum and minimum): its sample interval is the block's time over this.</summary>
    public const double MinutesToSeconds = 2.0;

    /// <summary>The section signatures of the view state that is saved with the data.</summary>
    public const string SignalDisplayRangesFileSignature = "SignalDisplayRanges";
    public const string FrequencyDisplayRangesFileSignature = "FrequencyDisplayRanges";
    public const string SignalDisplayRangeFileSignature = "SignalDisplayRange";
    public const string FrequencyViewRangeFileSignature = "FrequencyViewRange";
}
