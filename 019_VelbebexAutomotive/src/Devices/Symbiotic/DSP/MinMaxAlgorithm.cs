using Velbebex.Interfaces.Performance;

namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="MinMaxAlgorithm" />
/// </summary>
public static class MinMaxAlgorithm
{
    /// <summary>
    /// The MinMaxData.
    /// </summary>
    /// <param name="data">The data<see cref="short[]" />.</param>
    /// <param name="start">The start<see cref="int" />.</param>
    /// <param name="end">The end<see cref="int" />.</param>
    /// <param name="step">The step<see cref="int" />.</param>
    /// <returns>The <see cref="short[]" />.</returns>
    public static short[] MinMaxData(short[] data, int start, int end, int step)
    {
        // Integer division drops any remainder. With start 0, end 1000 and step 300 there are 3
        // segments, and samples 900 to 999 are ignored. A step of 0 throws DivideByZeroException.
        int segmentCount = (end - start) / step;

        short[] buffer = new short[segmentCount * 2];

        for (int i = 0; i < segmentCount; ++i)
        {
            SimpleIoC.Current.Resolve<ILevels>().MinMax(start + i * step, step, data, out short min, out short max);

            // The output is interleaved max then min for each segment.
            buffer[2 * i] = max;
            buffer[(2 * i) + 1] = min;
        }

        return buffer;
    }
}
