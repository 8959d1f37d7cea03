/*
 * Remaps a spectrum onto a fixed grid of 236 points spanning orders 0 to largestOrder+1, using the
 * speed n to turn each bin's x position into an order.
 */
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP.Spectrum;

public class SpectrumRPMAccumulator
{
    public static SignalF Process(SignalF signal, float n, int largestOrder)
    {
        SignalF result = new SignalF(236, new RangeD(0, largestOrder + 1));
        float rpm = n;
        int index = 0;

        for (int i = 0; i < signal.Length - 1; ++i)
        {
            // At n=3600 the divisor is 1, so order equals i*ScaleX; n of 0 gives NaN or infinity,
            // which are skipped.
            double order = i * signal.ScaleX / (rpm / 3600);
            if (double.IsNaN(order) || double.IsInfinity(order))
            {
                continue;
            }
            if (order >= result.RangeX.High)
            {
                break;
            }
            index = (int)(order / result.ScaleX + 0.5);
            if (index >= 0)
                result.Data[index] = signal.Data[i];
            else
                break;
        }

        // Trims the grid to the last written point.
        if (index > 0 && index != 236)
        {
            result = new(result, 0, index);
        }
        result.Invalidate();
        return result;
    }
}
