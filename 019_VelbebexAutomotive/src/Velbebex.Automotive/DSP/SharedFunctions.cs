/*
 * Helpers for signal and measurement data build a ripple signal from sample differences,
 * adjacent-difference arrays and time lists of turning points.
 */
using BrivaVik.Measurements;
using BrivaVik.Signals;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Automotive
{
    public static class SharedFunctions
    {
        public static SignalF FilterAcRippleToPeaks(SignalF s, double t0)
        {
            SignalF ret=new SignalF();
            // The time t0 becomes a sample lag, so both comparisons look this many samples away.
            int start=(int)(t0/s.ScaleX);

            float delta_x;
            float delta_t = 0;
            int i = start;
            ret = s.CloneEmpty();
            ret.Data=new float[s.Data.Length];
            for (; i < s.Data.Length - start; i += 1)
            {
                delta_x = s.Data[i - start] - s.Data[i];
                // A sample gets a nonzero product only when it is below the sample start before it
                // and the sample start after it.
                if (delta_x > 0)
                {
                    delta_t = s.Data[i + start] - s.Data[i];
                    if (delta_t > 0)
                    {
                        ret.Data[i] = delta_x * delta_t;
                    }
                }
            }
            return ret;
        }
        public static float[] ArrayDelta(double[] data)
        {
             ArrayList ret=new ArrayList();
            float[] dataf = data.Select(d => (float)d).ToArray();
            // n inputs give n-1 differences, so [1,4,6] gives [3,2].
            for (int i = 0; i < dataf.Length - 1; i++)
            {
                double delta = dataf[i + 1] - dataf[i];
                ret.Add((float)delta);
            }
            return (float[])ret.ToArray(typeof(float));
        }

        public static IList<double> ExtractTimes(IEnumerable<TurningPoint> points)
        {
            var xList=new List<double>();
            foreach (TurningPoint item in points)
            {
                // X values are added in enumeration order.
                xList.Add(item.X);
            }
            return xList;
        }
    }
}
