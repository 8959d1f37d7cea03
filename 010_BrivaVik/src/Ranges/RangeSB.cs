/*
 * An immutable closed interval of signed bytes whose public constructors put the smaller value in
 * low. Arithmetic with an sbyte goes through the int constructor, so results are range-checked and
 * reordered, while arithmetic with a double yields a RangeD instead. Text in the form "[low,high]"
 * is read by Parse and binary pairs by Load; the IRange members do the same interval tests on
 * double limits so ranges of other element types can be mixed.
 */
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
  private sbyte low;

  private sbyte high;

  /// <summary>
  /// Both operands are boxed and compared through the Equals override, which already checks both
  /// limits, so the later field checks repeat that result.
  /// </summary>
  public static bool operator ==(RangeSB r0, RangeSB r1)
  {
    if (!object.Equals(r0, r1))
      return false;
    if (r0.low != r1.low)
      return false;
    return r0.high == r1.high;
  }

  public static bool operator !=(RangeSB r0, RangeSB r1)
  {
    if (!object.Equals(r0, r1))
      return true;
    if (r0.low != r1.low)
      return true;
    return r0.high != r1.high;
  }

  /// <summary>
  /// Sums promote to int and use the checked int constructor, so [100,120] + 10 throws
  /// ArgumentOutOfRangeException for high = 130 instead of wrapping.
  /// </summary>
  public static RangeSB operator +(RangeSB r, sbyte i) => new RangeSB(r.low + i, r.high + i);

  public static RangeSB operator +(sbyte i, RangeSB r) => new RangeSB(r.low + i, r.high + i);

  public static RangeSB operator -(RangeSB r, sbyte i) => new RangeSB(r.low - i, r.high - i);

  /// <summary>
  /// A negative factor flips the limits and the constructor swaps them back: [2,5] * -1 gives -2
  /// and -5, stored as [-5,-2].
  /// </summary>
  public static RangeSB operator *(RangeSB r, sbyte i) => new RangeSB(r.low * i, r.high * i);

  public static RangeSB operator *(sbyte i, RangeSB r) => new RangeSB(r.low * i, r.high * i);

  /// <summary>
  /// Integer division truncates toward zero, and a divisor of zero throws DivideByZeroException.
  /// </summary>
  public static RangeSB operator /(RangeSB r, sbyte i) => new RangeSB(r.low / i, r.high / i);

  public static RangeD operator +(RangeSB r, double d) => new RangeD(r.low + d, r.high + d);

  public static RangeD operator +(double d, RangeSB r) => new RangeD(r.low + d, r.high + d);

  public static RangeD operator -(RangeSB r, double d) => new RangeD(r.low - d, r.high - d);

  public static RangeD operator *(RangeSB r, double d) => new RangeD(r.low * d, r.high * d);

  public static RangeD operator *(double d, RangeSB r) => new RangeD(r.low * d, r.high * d);

  public static RangeD operator /(RangeSB r, double d) => new RangeD(r.low / d, r.high / d);

  /// <summary>
  /// Each limit is cast on its own and then passed to the sbyte constructor, which reorders them if
  /// needed.
  /// </summary>
  public static explicit operator RangeSB(RangeS r) => new RangeSB((sbyte) r.Low, (sbyte) r.High);

  public static explicit operator RangeSB(RangeI r) => new RangeSB((sbyte) r.Low, (sbyte) r.High);

  public static explicit operator RangeSB(RangeF r) => new RangeSB((sbyte) r.Low, (sbyte) r.High);

  public static explicit operator RangeSB(RangeD r) => new RangeSB((sbyte) r.Low, (sbyte) r.High);

  /// <summary>
  /// Requires surrounding brackets and exactly one comma; "[7,-3]" yields [-3,7] because the
  /// constructor reorders, while "[]" fails the two-value check.
  /// </summary>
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

  /// <summary>
  /// Reads two sbytes in low, high order, the same order the fields are declared in.
  /// </summary>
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

  /// <summary>
  /// Math.Round uses banker's rounding by default, so a limit of 2.5 becomes 2 and 3.5 becomes 4.
  /// </summary>
  public static RangeSB Round(IRange range) => new RangeSB((sbyte) Math.Round(range.Low), (sbyte) Math.Round(range.High));

  [Browsable(true)]
  [Description("Low limit of the range")]
  public sbyte Low => this.low;

  [Browsable(true)]
  [Description("High limit of the range")]
  public sbyte High => this.high;

  /// <summary>
  /// The difference fits in a byte because it is at most 127 - (-128) = 255.
  /// </summary>
  [Browsable(true)]
  [Description("Length of the range")]
  public byte Length => (byte) (this.high - this.low);

  public RangeSB(RangeSB r)
  {
    this.low = r.low;
    this.high = r.high;
  }

  /// <summary>
  /// Limits are cast without being reordered, so this relies on the source range already having Low
  /// not above High.
  /// </summary>
  public RangeSB(IRange r)
  {
    if (r == null)
      throw new ArgumentNullException(nameof (r));
    this.low = (sbyte) r.Low;
    this.high = (sbyte) r.High;
  }

  /// <summary>
  /// Equal arguments give a zero-length range such as [4,4].
  /// </summary>
  public RangeSB(sbyte low, sbyte high)
  {
    if (high > low)
    {
      this.low = low;
      this.high = high;
    }
    else
    {
      this.low = high;
      this.high = low;
    }
  }

  public RangeSB(int low, int high)
  {
    // Both arguments are checked before the swap, so a value outside -128..127 throws even when
    // the other argument is valid.
    if (low < sbyte.MinValue || sbyte.MaxValue < low)
      throw new ArgumentOutOfRangeException(nameof (low));
    if (high < sbyte.MinValue || sbyte.MaxValue < high)
      throw new ArgumentOutOfRangeException(nameof (high));
    if (high > low)
    {
      this.low = (sbyte) low;
      this.high = (sbyte) high;
    }
    else
    {
      this.low = (sbyte) high;
      this.high = (sbyte) low;
    }
  }

  private RangeSB(BinaryReader br)
  {
    sbyte low = br.ReadSByte();
    sbyte high = br.ReadSByte();
    // Equal limits are accepted; only low above high is rejected, matching what the constructors
    // can produce.
    if (low > high)
      throw new Exception("Lower limit equal to/greater higher limit!");
    this.low = low;
    this.high = high;
  }

  public RangeSB Clone() => new RangeSB(this);

  /// <summary>
  /// Both limits are inclusive.
  /// </summary>
  public bool Includes(sbyte i)
  {
    if (this.high < i)
      return false;
    return i >= this.low;
  }

  public bool Excludes(sbyte i) => !this.Includes(i);

  public bool Includes(RangeSB r)
  {
    if (r.high > this.high)
      return false;
    return r.low >= this.low;
  }

  public bool Includes(IRange<sbyte> r)
  {
    if (r.High > this.high)
      return false;
    return r.Low >= this.low;
  }

  public bool Excludes(RangeSB r) => !this.Includes(r);

  public bool Excludes(IRange<sbyte> r) => !this.Includes(r);

  public sbyte Limit(sbyte i)
  {
    if (i > this.high)
      return this.high;
    return i < this.low ? this.low : i;
  }

  /// <summary>
  /// Overlap holds if either end of r lies inside this range or r encloses this one; [0,10] and
  /// [3,4] intersect through the first test, [3,4] and [0,10] through the third.
  /// </summary>
  public bool Intersects(RangeSB r) => this.Includes(r.low) || this.Includes(r.high) || r.Includes(this);

  public bool Intersects(IRange<sbyte> r) => this.Includes(r.Low) || this.Includes(r.High) || r.Includes((IRange<sbyte>) this);

  public RangeSB Union(RangeSB r) => this.Union(r, false);

  public IRange<sbyte> Union(IRange<sbyte> r) => this.Union(r, false);

  /// <summary>
  /// Without strict, disjoint ranges are joined across the gap: [0,2] and [5,7] give [0,7].
  /// </summary>
  public RangeSB Union(RangeSB r, bool strict)
  {
    if (strict && !this.Intersects(r))
      throw new NoIntersectionException();
    return new RangeSB(Math.Min(this.low, r.low), Math.Max(this.high, r.high));
  }

  public IRange<sbyte> Union(IRange<sbyte> r, bool strict)
  {
    if (strict && !this.Intersects(r))
      throw new NoIntersectionException();
    return new RangeSB(Math.Min(this.low, r.Low), Math.Max(this.high, r.High));
  }

  /// <summary>
  /// Touching ranges such as [0,3] and [3,5] intersect and give the single-point range [3,3].
  /// </summary>
  public RangeSB Intersection(RangeSB r) => this.Intersects(r) ? new RangeSB(Math.Max(this.low, r.low), Math.Min(this.high, r.high)) : throw new NoIntersectionException();

  public IRange<sbyte> Intersection(IRange<sbyte> r) => this.Intersects(r) ? new RangeSB(Math.Max(this.low, r.Low), Math.Min(this.high, r.High)) : throw new NoIntersectionException();

  /// <summary>
  /// Returns 1 only when both limits are strictly greater and -1 only when both are strictly
  /// smaller; [1,5] against [2,6] gives -1, but [1,5] against [1,6] throws because they share a
  /// limit.
  /// </summary>
  public int CompareTo(RangeSB other)
  {
    if (this.high == other.high && this.low == other.low)
      return 0;
    if (this.high > other.high && this.low > other.low)
      return 1;
    if (this.high >= other.high || this.low >= other.low)
      throw new InvalidOperationException("Overlapping ranges cannot be ordered.");
    return -1;
  }

  public override bool Equals(object obj) => obj is RangeSB b && b.low == this.low && b.high == this.high;

  /// <summary>
  /// Equal ranges multiply to the same product, so the hash stays consistent with Equals.
  /// </summary>
  public override int GetHashCode() => this.low * this.high;

  public override string ToString() => $"[{this.low},{this.high}]";

  public string ToString(string format) => $"[{this.low.ToString(format)},{this.high.ToString(format)}]";

  double IRange.Low => this.low;

  double IRange.High => this.high;

  double IRange.Length => this.high - this.low;

  IRange IRange.Clone() => new RangeSB(this);

  bool IRange.Includes(double a)
  {
    if (a < this.low)
      return false;
    return a <= this.high;
  }

  /// <summary>
  /// True only when a lies entirely within this range, with both ends inclusive.
  /// </summary>
  bool IRange.Includes(IRange a)
  {
    if (a.Low < this.low || a.Low > this.high || a.High < this.low)
      return false;
    return a.High <= this.high;
  }

  bool IRange.Excludes(double a) => a < this.low || a > this.high;

  bool IRange.Excludes(IRange a) => a.Low > this.high || a.High < this.low;

  double IRange.Limit(double a)
  {
    if (a > this.high)
      return this.high;
    return a < this.low ? this.low : a;
  }

  bool IRange.Intersects(IRange a) => a.Low <= this.high && a.High >= this.low;

  /// <summary>
  /// Math.Max and Math.Min work on doubles here, and the sbyte cast truncates: [0,10] with [2.7,20]
  /// gives [2,10].
  /// </summary>
  IRange IRange.Intersection(IRange a) => a.Low <= this.high && a.High >= this.low ? new RangeSB((sbyte) Math.Max(this.low, a.Low), (sbyte) Math.Min(this.high, a.High)) : throw new ArgumentOutOfRangeException("r.Intersection(a)", "Intersection is empty.");

  IRange IRange.Union(IRange a)
  {
    // The strict check is controlled by the shared Range.UseStrictUnion setting instead of a
    // parameter, so the same call may throw or join across a gap depending on that setting.
    if (Range.UseStrictUnion)
    {
      if (a.Low > this.high)
        throw new ArgumentOutOfRangeException("a", "Range passed has no intersection with this range.");
      if (a.High < this.low)
        throw new ArgumentOutOfRangeException("a", "Range passed has no intersection with this range.");
    }
    return new RangeSB((sbyte) Math.Min(this.low, a.Low), (sbyte) Math.Max(this.high, a.High));
  }

  IRange IRange.Union(IRange a, bool strict)
  {
    if (strict)
    {
      if (a.High < this.low)
        throw new ArgumentOutOfRangeException("a", "Range passed has no intersection with this range.");
      if (a.Low > this.high)
        throw new ArgumentOutOfRangeException("a", "Range passed has no intersection with this range.");
    }
    return new RangeSB((sbyte) Math.Min(this.low, a.Low), (sbyte) Math.Max(this.high, a.High));
  }

  /// <summary>
  /// Any argument that is not a RangeSB, including null, throws ArgumentException.
  /// </summary>
  int IComparable.CompareTo(object a) => a is RangeSB range ? this.CompareTo(range) : throw new ArgumentException("Type '" + this.GetType().ToString(), nameof (a));
}
