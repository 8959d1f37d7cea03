/*
 * Stretches or shrinks a sample array to a new length by straight-line blending of the two source
 * samples around each output position.
 */
namespace Velbebex.Automotive.DSP.Resample;

public class LinearResample
{
    public static float[] Resample(float[] signal, int size)
    {
        float ratio;
        int floor;
        int index;

        float[] result = new float[size];
        ratio = ((float)size) / signal.Length;
        for (int i = 0; i < size - 1; i++)
        {
            // Output i maps to source position i/ratio: 4 samples to 8 gives ratio 2, so i=3
            // blends samples 1 and 2 with mu 0.5.
            float mu = i / ratio - (float)Math.Floor(i / ratio);
            floor = (int)Math.Floor((i / ratio));
            if (floor >= signal.Length)
                continue;
            index = floor + 1;
            if (index >= signal.Length)
                index = signal.Length - 1;
            result[i] = InterpolatePoint(signal[floor], signal[index], mu);
        }
        // The loop skips the last output, so both ends copy their neighbour; size must be at least
        // 2.
        result[result.Length - 1] = result[result.Length - 2];
        result[0] = result[1];
        return result;
    }

    public static double InterpolatePoint(double y1, double y2, double mu) => ((y1 * (1 - mu)) + (y2 * mu));

    public static float InterpolatePoint(float y1, float y2, float mu) => ((y1 * (1 - mu)) + (y2 * mu));
}
