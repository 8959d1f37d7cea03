/*
 * Defines a double-precision complex number stored as two adjacent fields, with arithmetic
 * operators, polar construction, modulus, argument, conjugate and normalization. It also
 * implements the generic and untyped IComplex accessors, cloning, and an ordering based only on
 * modulus. Equality compares both parts exactly, and IsEqual compares them within a tolerance.
 */
using System;
using System.Runtime.InteropServices;

namespace BrivaVik {
/// <summary>
/// Sequential layout with Pack=1 places Re directly before Im, 16 bytes in all.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct ComplexDouble : IComplex<double>, IComplex, IComparable, ICloneable {
  #region Variables
  public double Re;
  public double Im;
  #endregion

  #region Conversions
  public static explicit operator ComplexDouble(ComplexSingle z) { return new ComplexDouble(z.Re, z.Im); }
  #endregion

  #region Operators
  #region Addition / Subtraction
  public static ComplexDouble operator +(ComplexDouble a) { return a; }
  public static ComplexDouble operator -(ComplexDouble a) { return new ComplexDouble(-a.Re, -a.Im); }
  /// <summary>
  /// Because the struct is passed by value, changing a.Re alters only the local copy and leaves the
  /// caller's value untouched.
  /// </summary>
  public static ComplexDouble operator +(ComplexDouble a, double f) { a.Re += f; return a; }
  public static ComplexDouble operator +(double d, ComplexDouble a) { a.Re += d; return a; }
  public static ComplexDouble operator +(ComplexDouble a, ComplexDouble b) { return new ComplexDouble(a.Re + b.Re, a.Im + b.Im); }
  public static ComplexDouble operator -(ComplexDouble a, double d) { a.Re -= d; return a; }
  public static ComplexDouble operator -(double d, ComplexDouble a) { return new ComplexDouble(d - a.Re, -a.Im); }
  public static ComplexDouble operator -(ComplexDouble a, ComplexDouble b) { return new ComplexDouble(a.Re - b.Re, a.Im - b.Im); }
  #endregion
  #region Multiplication
  public static ComplexDouble operator *(ComplexDouble a, double d) { return new ComplexDouble(a.Re * d, a.Im * d); }
  public static ComplexDouble operator *(double d, ComplexDouble a) { return new ComplexDouble(a.Re * d, a.Im * d); }
  /// <summary>
  /// Uses (a+bi)(c+di) = (ac-bd) + (bc+ad)i, so for example (1+2i)(3+4i) gives x=3, y=8, z=6, w=4,
  /// which yields -5+10i.
  /// </summary>
  public static ComplexDouble operator *(ComplexDouble a, ComplexDouble b) {
    var x = a.Re * b.Re;
    var y = a.Im * b.Im;
    var z = a.Im * b.Re;
    var w = a.Re * b.Im;
    return new ComplexDouble(x - y, z + w);
  }
  #endregion
  #region Division
  public static ComplexDouble operator /(ComplexDouble a, double d) { return new ComplexDouble(a.Re / d, a.Im / d); }
  /// <summary>
  /// Multiplies f by the conjugate of b and divides by |b|²; for example, 1/(0+1i) gives 0-1i. When
  /// b is zero, the results are infinite or NaN.
  /// </summary>
  public static ComplexDouble operator /(double f, ComplexDouble b) {
    var modSquared = b.Re * b.Re + b.Im * b.Im;
    return new ComplexDouble(f * b.Re / modSquared, -f * b.Im / modSquared);
  }
  /// <summary>
  /// Divides a times conj(b) by |b|²; for example, (1+2i)/(3+4i) has modSquared=25, which gives
  /// (3+8)/25=0.44 and (6-4)/25=0.08.
  /// </summary>
  public static ComplexDouble operator /(ComplexDouble a, ComplexDouble b) {
    var ar = a.Re;
    var ai = a.Im;
    var br = b.Re;
    var bi = b.Im;
    var modSquared = br * br + bi * bi;
    return new ComplexDouble((ar * br + ai * bi) / modSquared, (ai * br - ar * bi) / modSquared);
  }
  #endregion
  #region Equality
  /// <summary>
  /// double.Equals treats NaN as equal to NaN, so unlike ==, NaN values compare equal here.
  /// </summary>
  public static bool operator ==(ComplexDouble a, ComplexDouble b) { return a.Re.Equals(b.Re) && a.Im.Equals(b.Im); }
  public static bool operator !=(ComplexDouble a, ComplexDouble b) { return !a.Re.Equals(b.Re) || !a.Im.Equals(b.Im); }
  #endregion
  #endregion
  #region Properties
  #region Statics
  public static ComplexDouble Zero { get { return new ComplexDouble(0f, 0f); } }
  public static ComplexDouble NaN { get { return new ComplexDouble(double.NaN, double.NaN); } }
  #endregion
  #endregion
  #region Constructors
  public ComplexDouble(double re, double im) {
    Re = re;
    Im = im;
  }
  public static ComplexDouble FromPolar(double modulus, double argument) {
    return new ComplexDouble(modulus * Math.Cos(argument), modulus * Math.Sin(argument));
  }
  #endregion
  #region From IComplex
  double IComplex<double>.Re {
    get {
      return Re;
    }
    set {
      Re = value;
    }
  }
  double IComplex<double>.Im {
    get {
      return Im;
    }
    set {
      Im = value;
    }
  }
  /// <summary>
  /// The setter casts directly to double, so assigning a boxed value of any other type, such as a
  /// float, throws InvalidCastException.
  /// </summary>
  object IComplex.Re {
    get {
      return Re;
    }
    set {
      Re = (double)value;
    }
  }
  object IComplex.Im {
    get {
      return Im;
    }
    set {
      Im = (double)value;
    }
  }
  #endregion
  #region From IComparable
  int IComparable.CompareTo(object a) {
    return CompareTo(a);
  }
  #endregion
  #region From ICloneable
  public ComplexDouble Clone() { return new ComplexDouble(Re, Im); }
  object ICloneable.Clone() { return Clone(); }
  #endregion
  #region Functions
  /// <summary>
  /// The comparison is strict, so a tolerance of zero or less never reports equality.
  /// </summary>
  public static bool IsEqual(ComplexDouble a, ComplexDouble b, double tolerance) {
    return Math.Abs(a.Re - b.Re) < tolerance && Math.Abs(a.Im - b.Im) < tolerance;
  }

  public double GetModulus() { var a = Re; var b = Im; return Math.Sqrt(a * a + b * b); }
  public double GetModulusSquared() { var a = Re; var b = Im; return a * a + b * b; }
  public double GetArgument() { return Math.Atan2(Im, Re); }
  public ComplexDouble GetConjugate() { return new ComplexDouble(Re, -Im); }

  /// <summary>
  /// For a zero value, the modulus is 0 and both parts become NaN.
  /// </summary>
  public void Normalize() {
    var m = GetModulus();
    Re /= m;
    Im /= m;
  }
  #endregion
  #region Overrides
  /// <summary>
  /// XOR of the part hashes means that swapping Re and Im gives the same hash.
  /// </summary>
  public override int GetHashCode() {
    return Re.GetHashCode() ^ Im.GetHashCode();
  }
  public override bool Equals(object o) {
    if (!(o is ComplexDouble))
      return false;
    var c = (ComplexDouble)o;
    return this == c;
  }

  /// <summary>
  /// Orders by modulus alone, so 3+4i and 5+0i compare as 0 even though == reports them unequal.
  /// Any type other than the four listed throws ArgumentException.
  /// </summary>
  public int CompareTo(object o) {
    if (o == null)
      return 1;
    if (o is ComplexSingle)
      return GetModulus().CompareTo(((ComplexSingle)o).GetModulus());
    if (o is float)
      return GetModulus().CompareTo((float)o);
    if (o is ComplexDouble)
      return GetModulus().CompareTo(((ComplexDouble)o).GetModulus());
    if (o is double)
      return GetModulus().CompareTo((double)o);
    throw new ArgumentException();
  }

  public override string ToString() {
    // A negative Im prints its own minus sign, so the result is 1-2i or 1+2i. A NaN imaginary part
    // gets a "+".
    return string.Format("{0}{1}{2}i", Re, Im < 0 ? "" : "+", Im);
  }
  #endregion
}}
