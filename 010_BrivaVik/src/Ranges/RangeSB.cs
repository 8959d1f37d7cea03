using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;


using BrivaVik.Signals;

namespace BrivaVik.Ranges;

[TypeConverter(typeof(RangeSbTypeConverter))]
public struct RangeSB : IRange<sbyte>, IRange, IComparable<RangeSB>, IComparable
{
  private sbyte ki;

  private sbyte kj;

  public static bool operator ==(RangeSB r0, RangeSB r1)
  {
    if (!object.Equals(r0, r1))
      return false;
    if (r0.ki != r1.ki)
      return false;
    return r0.kj == r1.kj;
  }

  public static bool operator !=(RangeSB r0, RangeSB r1)
  {
    if (!object.Equals(r0, r1))
      return true;
    if (r0.ki != r1.ki)
      return true;
    return r0.kj != r1.kj;
  }

  public static RangeSB operator +(RangeSB r, sbyte i) => new RangeSB(r.ki + i, r.kj + i);

  public static RangeSB operator +(sbyte i, RangeSB r) => new RangeSB(r.ki + i, r.kj + i);

  public static RangeSB operator -(RangeSB r, sbyte i) => new RangeSB(r.ki - i, r.kj - i);

  public static RangeSB operator *(RangeSB r, sbyte i) => new RangeSB(r.ki * i, r.kj * i);

  public static RangeSB operator *(sbyte i, RangeSB r) => new RangeSB(r.ki * i, r.kj * i);

  public static RangeSB operator /(RangeSB r, sbyte i) => new RangeSB(r.ki / i, r.kj / i);

  public static RangeD operator +(RangeSB r, double d) => new RangeD(r.ki + d, r.kj + d);

  public static RangeD operator +(double d, RangeSB r) => new RangeD(r.ki + d, r.kj + d);

  public static RangeD operator -(RangeSB r, double d) => new RangeD(r.ki - d, r.kj - d);

  public static RangeD operator *(RangeSB r, double d) => new RangeD(r.ki * d, r.kj * d);

  public static RangeD operator *(double d, RangeSB r) => new RangeD(r.ki * d, r.kj * d);

  public static RangeD operator /(RangeSB r, double d) => new RangeD(r.ki / d, r.kj / d);

  public static explicit operator RangeSB(RangeS r) => new RangeSB((sbyte) r.Low, (sbyte) r.High);

  public static explicit operator RangeSB(RangeI r) => new RangeSB((sbyte) r.Low, (sbyte) r.High);

  public static explicit operator RangeSB(RangeF r) => new RangeSB((sbyte) r.Low, (sbyte) r.High);

  public static explicit operator RangeSB(RangeD r) => new RangeSB((sbyte) r.Low, (sbyte) r.High);

  public static RangeSB Parse(string str)
  {
    str = str.Trim();
    if (str[0] != '[')
      throw new Exception("Format exception in " + typeof (RangeSB).Name + ":\nInput string '" + str + "' has no preceding '['!");
    if (str[str.Length - 1] != ']')
      throw new Exception("Format exception in " + typeof (RangeSB).Name + ":\nInput string '" + str + "' has no trailing ']'!");
    string[] strArray = RangeSB.RemoveSurroundingBrackets(str).Split(',');
    if (strArray.Length != 2)
      throw new Exception("Format exception in " + typeof (RangeSB).Name + ":\nInput string '" + str + "' hasn't two values!");
    return new RangeSB(sbyte.Parse(strArray[0]), sbyte.Parse(strArray[1]));
  }

  public static RangeSB Load(BinaryReader br) => new RangeSB(br);

  private static string RemoveSurroundingBrackets(string a)
  {
    if (a.Length > 1)
    {
      if (a[0] == '[' && a[a.Length - 1] == ']')
        return a.Substring(1, a.Length - 2);
    }
    return a;
  }

  public static RangeSB Round(IRange range) => new RangeSB((sbyte) Math.Round(range.Low), (sbyte) Math.Round(range.High));

  [Browsable(true)]
  [Description("Low limit of the range")]
  public sbyte Low => this.ki;

  [Browsable(true)]
  [Description("High limit of the range")]
  public sbyte High => this.kj;

  [Browsable(true)]
  [Description("Length of the range")]
  public byte Length => (byte) (this.kj - this.ki);

  public RangeSB(RangeSB r)
  {
    this.ki = r.ki;
    this.kj = r.kj;
  }

  public RangeSB(IRange r)
  {
    if (r == null)
      throw new ArgumentNullException(nameof (r));
    this.ki = (sbyte) r.Low;
    this.kj = (sbyte) r.High;
  }

  public RangeSB(sbyte low, sbyte high)
  {
    if (high > low)
    {
      this.ki = low;
      this.kj = high;
    }
    else
    {
      this.ki = high;
      this.kj = low;
    }
  }

  public RangeSB(int low, int high)
  {
    if (low < sbyte.MinValue || sbyte.MaxValue < low)
      throw new ArgumentOutOfRangeException(nameof (low));
    if (high < sbyte.MinValue || sbyte.MaxValue < high)
      throw new ArgumentOutOfRangeException(nameof (high));
    if (high > low)
    {
      this.ki = (sbyte) low;
      this.kj = (sbyte) high;
    }
    else
    {
      this.ki = (sbyte) high;
      this.kj = (sbyte) low;
    }
  }

  private RangeSB(BinaryReader br)
  {
    sbyte num1 = br.ReadSByte();
    sbyte num2 = br.ReadSByte();
    if (num1 > num2)
      throw new Exception("Lower limit equal to/greater higher limit!");
    this.ki = num1;
    this.kj = num2;
  }

  public RangeSB Clone() => new RangeSB(this);

  public bool Includes(sbyte i)
  {
    if (this.kj < i)
      return false;
    return i >= this.ki;
  }

  public bool Excludes(sbyte i) => !this.Includes(i);

  public bool Includes(RangeSB r)
  {
    if (r.kj > this.kj)
      return false;
    return r.ki >= this.ki;
  }

  public bool Includes(IRange<sbyte> r)
  {
    if (r.High > this.kj)
      return false;
    return r.Low >= this.ki;
  }

  public bool Excludes(RangeSB r) => !this.Includes(r);

  public bool Excludes(IRange<sbyte> r) => !this.Includes(r);

  public sbyte Limit(sbyte i)
  {
    if (i > this.kj)
      return this.kj;
    return i < this.ki ? this.ki : i;
  }

  public bool Intersects(RangeSB r) => this.Includes(r.ki) || this.Includes(r.kj) || r.Includes(this);

  public bool Intersects(IRange<sbyte> r) => this.Includes(r.Low) || this.Includes(r.High) || r.Includes((IRange<sbyte>) this);

  public RangeSB Union(RangeSB r) => this.Union(r, false);

  public IRange<sbyte> Union(IRange<sbyte> r) => this.Union(r, false);

  public RangeSB Union(RangeSB r, bool strict)
  {
    if (strict && !this.Intersects(r))
      throw new NoIntersectionException();
    return new RangeSB(Math.Min(this.ki, r.ki), Math.Max(this.kj, r.kj));
  }

  public IRange<sbyte> Union(IRange<sbyte> r, bool strict)
  {
    if (strict && !this.Intersects(r))
      throw new NoIntersectionException();
    return new RangeSB(Math.Min(this.ki, r.Low), Math.Max(this.kj, r.High));
  }

  public RangeSB Intersection(RangeSB r) => this.Intersects(r) ? new RangeSB(Math.Max(this.ki, r.ki), Math.Min(this.kj, r.kj)) : throw new NoIntersectionException();

  public IRange<sbyte> Intersection(IRange<sbyte> r) => this.Intersects(r) ? new RangeSB(Math.Max(this.ki, r.Low), Math.Min(this.kj, r.High)) : throw new NoIntersectionException();

  public int CompareTo(RangeSB other)
  {
    if (this.kj == other.kj && this.ki == other.ki)
      return 0;
    if (this.kj > other.kj && this.ki > other.ki)
      return 1;
    if (this.kj >= other.kj || this.ki >= other.ki)
      throw new InvalidOperationException("Overlapping ranges cannot be ordered.");
    return -1;
  }

  public override bool Equals(object obj) => obj is RangeSB b && b.ki == this.ki && b.kj == this.kj;

  public override int GetHashCode() => this.ki * this.kj;

  public override string ToString() => $"[{this.ki},{this.kj}]";

  public string ToString(string format) => $"[{this.ki.ToString(format)},{this.kj.ToString(format)}]";

  double IRange.Low => this.ki;

  double IRange.High => this.kj;

  double IRange.Length => this.kj - this.ki;

  IRange IRange.Clone() => new RangeSB(this);

  bool IRange.Includes(double a)
  {
    if (a < this.ki)
      return false;
    return a <= this.kj;
  }

  bool IRange.Includes(IRange a)
  {
    if (a.Low < this.ki || a.Low > this.kj || a.High < this.ki)
      return false;
    return a.High <= this.kj;
  }

  bool IRange.Excludes(double a) => a < this.ki || a > this.kj;

  bool IRange.Excludes(IRange a) => a.Low > this.kj || a.High < this.ki;

  double IRange.Limit(double a)
  {
    if (a > this.kj)
      return this.kj;
    return a < this.ki ? this.ki : a;
  }

  bool IRange.Intersects(IRange a) => a.Low <= this.kj && a.High >= this.ki;

  IRange IRange.Intersection(IRange a) => a.Low <= this.kj && a.High >= this.ki ? new RangeSB((sbyte) Math.Max(this.ki, a.Low), (sbyte) Math.Min(this.kj, a.High)) : throw new ArgumentOutOfRangeException("r.Intersection(a)", "Intersection is empty.");

  IRange IRange.Union(IRange a)
  {
    if (Range.UseStrictUnion)
    {
      if (a.Low > this.kj)
        throw new ArgumentOutOfRangeException("a", "Range passed has no intersection with this range.");
      if (a.High < this.ki)
        throw new ArgumentOutOfRangeException("a", "Range passed has no intersection with this range.");
    }
    return new RangeSB((sbyte) Math.Min(this.ki, a.Low), (sbyte) Math.Max(this.kj, a.High));
  }

  IRange IRange.Union(IRange a, bool strict)
  {
    if (strict)
    {
      if (a.High < this.ki)
        throw new ArgumentOutOfRangeException("a", "Range passed has no intersection with this range.");
      if (a.Low > this.kj)
        throw new ArgumentOutOfRangeException("a", "Range passed has no intersection with this range.");
    }
    return new RangeSB((sbyte) Math.Min(this.ki, a.Low), (sbyte) Math.Max(this.kj, a.High));
  }

  int IComparable.CompareTo(object a) => a is RangeSB range ? this.CompareTo(range) : throw new ArgumentException("Type '" + this.GetType().ToString(), nameof (a));
}
