/*
 * Hamming window that weights an array in place through an IWindowingFunctions resolved from the
 * IoC container on each call; both ToArray overloads throw.
 */
using System;
using Velbebex.Interfaces.Performance;

namespace BrivaVik
{
    public class HammingWindow : Window
    {
        public override void Apply(float[] a)
        {
            Velbebex.SimpleIoC.Current.Resolve<IWindowingFunctions>().ApplyHammingWindowing(a);
        }
      
        public override double[] ToArray(int length, double amplitude)
        {
            throw new Exception("narrowed window");
        }

        public override double[] ToArray(int length, double amplitude, int center, int width)
        {
            throw new Exception("narrowed window");
        }
    }
}
