namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="NoiseFloor" />
/// </summary>
public static class NoiseFloor
{
    /// <summary>
    /// The CalculateNoiseFloor.
    /// </summary>
    /// <param name="signal">The signal<see cref="BrivaVik.Signals.SignalF"/>.</param>
    /// <returns>The <see cref="double"/>.</returns>
    public static double CalculateNoiseFloor(BrivaVik.Signals.SignalF signal)
    {
        float min = float.MaxValue;
        float max = float.MinValue;

        float[] block = signal.Data;
        for (int i = 0; i < block.Length; i++)
        {
            float value = block[i];

            // Infinite samples are skipped so they cannot set either extreme.
            if (float.IsInfinity(value))
            {
                continue;
            }

            min = Math.Min(value, min);
            max = Math.Max(max, value);
        }

        // The floor sits a tenth of the way up the range: min -80 and max -20 give -74. With no
        // finite samples the result is negative infinity.
        return (max - min) / 10f + min;
    }
}
