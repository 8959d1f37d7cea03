/*
 * Builds a window that ramps linearly from zero up to the amplitude over the first fifth of the
 * samples and mirrors that ramp onto the last fifth.
 */
namespace BrivaVik
{
    public class TriangularWindow : Window
    {
        public override double[] ToArray(int length, double amplitude)
        {
            double[] w = new double[length];
            int width = length / 5;
            int i = width;
            for (; i >= 0 && i < length; i--)
            {
                // For length 10, width is 2, so indexes 0–2 get 0, a/2, a and indexes 9–7 mirror
                // them; length below 5 sets only both ends.
                double d; w[i] = d = width == 0 ? amplitude : amplitude * i / width; w[length - i - 1] = d;
            }
            return w;
        }

        public override double[] ToArray(int length, double amplitude, int center, int width)
        {
            throw new System.Exception("Triangular windows cannot be centered.");
        }
    }
}
