/*
 * Applies the Blackman routine of the resolved IWindowingFunctions in place to float buffers; both
 * ToArray overloads throw, so windowing goes through Apply only.
 */
using System;

using Velbebex.Interfaces.Performance;
using Velbebex;

namespace BrivaVik {
public class BlackmanWindow : Window {
  public override void Apply(float[] a) {
    SimpleIoC.Current.Resolve<IWindowingFunctions>().ApplyStandardBlackmanWindowing(a);
  }
  public override double[] ToArray(int length, double amplitude) {
    throw new Exception("Built-in Blackman windowing is normalized and offset to [0,2]");
  }
  public override double[] ToArray(int length, double amplitude, int center, int width) {
    throw new Exception("Blackman windows cannot be centered.");
  }
} }
