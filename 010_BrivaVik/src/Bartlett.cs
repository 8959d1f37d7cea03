/*
 * Produces a Bartlett window by handing float buffers to the IWindowingFunctions implementation
 * resolved from SimpleIoC, and samples that window into an array of doubles; centered windows are
 * rejected.
 */
using System;

using Velbebex.Interfaces.Performance;
using Velbebex;

namespace BrivaVik {
public class BartlettWindow : Window {
  public override void Apply(float[] a) {
    SimpleIoC.Current.Resolve<IWindowingFunctions>().ApplyBartlettWindowing(a);
  }
  public void Apply(double[] a, int length) {
    this.Apply(a, 0, length);
  }
  public override double[] ToArray(int length, double amplitude) {
    double[] b;
    var a = new float[length];
    // The window is applied to a buffer of ones, so the buffer ends up holding the window
    // coefficients, which are then scaled by amplitude.
    ArrayTools.SetValue(a, 1.0);
    Apply(a);
    b = new double[a.Length];
    for (var i = 0; i < a.Length; i++)
      b[i] = a[i] * amplitude;
    return b;
  }
  public override double[] ToArray(int length, double amplitude, int center, int width) {
    throw new Exception("Bartlett windows cannot be centered.");
  }
} }
