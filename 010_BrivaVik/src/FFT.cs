/*
 * Static helpers that round a size up to a power of two and convert signal values in place to a
 * 20·log10 scale, using IMaths routines resolved from SimpleIoC.
 */
using System;

using Velbebex;
using Velbebex.Interfaces.Performance;
using BrivaVik.Signals;

namespace BrivaVik {
public static class FFT {
  #region Funcitons
  /// <summary>
  /// Gets the nearest power 2.
  /// </summary>
  /// <returns>The nearest power 2.</returns>
  public static int GetNearestPow2(int num) {
    if (num > (1 << 25))
      throw new ArgumentOutOfRangeException("Number is too big.");
    // The loop doubles from 1, so 1000 gives 1024, an exact power returns itself, and 0 or a
    // negative number gives 1.
    var pow = 1;
    while (pow < num)
      pow <<= 1;
    return pow;
  }
  public static SignalF ToDecibel(SignalF s, float vRef) {
    var ret = s.Clone();
    ToDecibelI(ret.Data, vRef);
    ret.Invalidate();
    return ret;
  }
  public static void ToDecibelI(float[] values, float vRef) {
    if (vRef == 0f)
      throw new ArgumentException("The reference value can't be zero", "vRef");
    var m = SimpleIoC.Current.Resolve<IMaths>();
    // Values are scaled by 2/vRef before the log is taken, so a value of vRef/2 maps to 0 dB.
    m.MultiplyConstant(values, 2f / vRef);
    m.Log10(values);
    m.MultiplyConstant(values, 20f);
  }
  #endregion
}}
