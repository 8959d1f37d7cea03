/*
 * Rectangular window: a constant amplitude over the whole array, or over a span around a centre
 * index with zeros elsewhere.
 */
namespace BrivaVik
{
    public class RectangularWindow : Window
    {
        public override double[] ToArray(int length, double amplitude)
        {
            double[] res = new double[length];
            ArrayTools.SetValue(res, amplitude);
            return res;
        }

        public override double[] ToArray(int length, double amplitude, int center, int width)
        {
            double[] res = new double[length];

            // Example: center 1, width 6 gives low -2, clamped to 0, and high 4.
            int size2 = width / 2;

            int low = center - size2;
            if (low < 0)
                low = 0;

            int high = center + size2;
            if (high >= length)
                high = length - 1;

            ArrayTools.SetValue(res, low, high, amplitude);

            return res;
        }        
    }
}
