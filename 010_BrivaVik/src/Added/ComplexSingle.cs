using System;
using System.Runtime.InteropServices;

namespace BrivaVik {
/// <summary>Single-precision twin of <see cref="ComplexDouble"/>; laid out as two floats (the IPP Ipp32fc layout).</summary>
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct ComplexSingle {
  public float Re;
  public float Im;

  public static explicit operator ComplexSingle(ComplexDouble z) { return new ComplexSingle((float)z.Re, (float)z.Im); }

  public ComplexSingle(float re, float im) {
    Re = re;
    Im = im;
  }

  public float GetModulus() { var a = Re; var b = Im; return (float)Math.Sqrt(a * a + b * b); }

  public override string ToString() {
    return string.Format("{0}{1}{2}i", Re, Im < 0 ? "" : "+", Im);
  }
}}
