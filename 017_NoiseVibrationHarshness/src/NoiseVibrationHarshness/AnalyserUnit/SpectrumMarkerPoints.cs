using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    /// <summary>
    /// Represents a marker point on the spectrum chart
    /// </summary>
    /// <param name="Key">The <see cref="Vibration"/> behind the spectrum peak that is being marked</param>
    /// <param name="Frequency">The frequency that is being detected by this <see cref="Vibration"/></param>
    public readonly record struct SpectrumMarkerPoints(Vibration Key, float Frequency)
    {
        public string TagId => Key.Tag;
    }
}
