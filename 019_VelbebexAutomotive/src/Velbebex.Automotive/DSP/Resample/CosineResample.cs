/*
 * Blends two samples with a raised-cosine weight taken from the sub-index.
 */
using BrivaVik;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP.Resample;

public static class CosineResample
{
    public static float InterpolatePoint(float low, float high, float subIndex)
    {
        float mu = (1 - (float)Math.Cos(subIndex * Math.PI)) / 2;
        // When the weight is zero and high is infinite, 0 is returned rather than the NaN that 0
        // times infinity would give.
        if (mu != 0 || !float.IsInfinity(high))
            return (low * (1 - mu)) + (high * mu);
        return 0;
    }
}
