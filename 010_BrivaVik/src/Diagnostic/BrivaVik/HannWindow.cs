/*
 * Hann window whose Apply scales an array in place through the resolved IWindowingFunctions;
 * ToArray fills an array with the amplitude, windows it and widens the result to doubles, while
 * the narrowed overload throws.
 */
using Velbebex.Interfaces.Performance;

namespace BrivaVik
{
    public class HannWindow : Window
    {
        public static void Apply(float[] a)
        {
			Velbebex.SimpleIoC.Current.Resolve<IWindowingFunctions>().ApplyHannWindowing(a);
        }

        public override double[] ToArray(int length, double amplitude)
        {
            float[] window = new float[length];
            ArrayTools.SetValue(window, amplitude);
            Apply(window);
            double[] result = new double[window.Length];
            for (int i = 0; i < window.Length; i++)
                result[i] = window[i];
            return result;
        }

        public override double[] ToArray(int length, double amplitude, int center, int width)
        {
            throw new System.Exception("narrowed window");
        }
    }
}
