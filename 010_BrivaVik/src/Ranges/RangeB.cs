using System;
using System.Text;
using System.IO;
using System.ComponentModel;
namespace BrivaVik.Ranges
{
  /// <summary>
  /// Lets property grids and designers show and edit a RangeB as text through RangeBConverter.
  /// </summary>
  [TypeConverter(typeof(RangeBConverter))]
  public struct RangeB:IRange
  {
    /// <summary>
    /// Every constructor keeps low &lt;= high, including default(RangeB), which is (0.0), so Length
    /// is never negative.
    /// </summary>
    private byte low;
    private byte high;
    /// <summary>
    /// Compares 2 ranges for equality
    /// </summary>
    /// <param name="r0">Left range</param>
    /// <param name="r1">Right</param>
    /// <returns>True if the same</returns>
    public static bool operator ==(RangeB r0,RangeB r1)
    {
      // Boxes both values and defers to Equals, which compares the same two limits.
      if(object.Equals(r0,r1))
        return true;
      if(r0.low!=r1.low)
        return false;
      if(r0.high!=r1.high)
        return false;

      return true;
    }
    /// <summary>
    /// Compares 2 ranges for disequality
    /// </summary>
    /// <param name="r0">Left range</param>
    /// <param name="r1">Right</param>
    /// <returns>True if not the same</returns>
    public static bool operator !=(RangeB r0,RangeB r1)
    {
      if(object.Equals(r0,r1))
        return false;
      if(r0.low!=r1.low)
        return true;
      if(r0.high!=r1.high)
        return true;

      return false;
    }
    /// <summary>
  /// adds integer offset to range
    /// </summary>
    /// <param name="r">Range</param>
    /// <param name="i">Offset</param>
    /// <returns>New offset range</returns>
    public static RangeB operator +(RangeB r,byte i)
    {
      // byte + byte is int in C#, so this calls the int constructor, which throws instead of
      // wrapping: (250.252)+10 gives 260 and throws ArgumentOutOfRangeException.
      return new RangeB(r.low+i,r.high+i);
    }
    /// <summary>
    /// Adds integer offset to range
    /// </summary>
    /// <param name="i">Offset</param>
    /// <param name="r">Range</param>
    /// <returns>New offset range</returns>
    public static RangeB operator +(byte i,RangeB r)
    {
      return new RangeB(r.low+i,r.high+i);
    }
    /// <summary>
    /// Subtracts integer offset from range
    /// </summary>
    /// <param name="r">Range</param>
    /// <param name="i">Offset</param>
    /// <returns>New offset range</returns>
    public static RangeB operator -(RangeB r,byte i)
    {
      // (3.5)-4 gives -1 for the low limit and throws ArgumentOutOfRangeException.
      return new RangeB(r.low-i,r.high-i);
    }
    /// <summary>
    /// Multiplies range by scale value
    /// </summary>
    /// <param name="r">Range</param>
    /// <param name="i">scale</param>
    /// <returns>New scaled range</returns>
    public static RangeB operator *(RangeB r,byte i)
    {
      // Products above 255 throw: (100.200)*2 needs 400.
      return new RangeB(r.low*i,r.high*i);
    }
    /// <summary>
    /// Multiplies integer value by range
    /// </summary>
    /// <param name="i">scale</param>
    /// <param name="r">Range</param>
    /// <returns>New scaled range</returns>
    public static RangeB operator *(byte i,RangeB r)
    {
      return new RangeB(r.low*i,r.high*i);
    }
    /// <summary>
    /// Divides range by integer value
    /// </summary>
    /// <param name="r">Range</param>
    /// <param name="i">factor</param>
    /// <returns>New range</returns>
    public static RangeB operator /(RangeB r,byte i)
    {
      // Integer division truncates, e.g. (3.7)/2 gives (1.3); a zero divisor throws
      // DivideByZeroException.
      return new RangeB(r.low/i,r.high/i);
    }
    /// <summary>
    /// Adds a double offset to the range and returns new result
    /// </summary>
    /// <param name="r">range</param>
    /// <param name="d">number</param>
    public static RangeD operator +(RangeB r,double d)
    {
      // Mixing in a double yields a RangeD that is not bounded to 0..255, e.g. (250.252)+10.5
      // gives 260.5..262.5.
      return new RangeD(r.low+d,r.high+d);
    }
    /// <summary>
    /// Adds a double offset to the range and returns new result
    /// </summary>
    /// <param name="r">range</param>
    /// <param name="d">number</param>
    public static RangeD operator +(double d,RangeB r)
    {
      return new RangeD(r.low+d,r.high+d);
    }
    /// <summary>
    /// Subtracts a double offset from the range and returns new result
    /// </summary>
    /// <param name="r">range</param>
    /// <param name="d">number</param>
    public static RangeD operator -(RangeB r,double d)
    {
      return new RangeD(r.low-d,r.high-d);
    }
    /// <summary>
    /// Multiplies the range by a scale factor and returns new result
    /// </summary>
    /// <param name="r">range</param>
    /// <param name="d">scale</param>
    public static RangeD operator *(RangeB r,double d)
    {
      // A negative scale inverts the limits; the RangeD constructor swaps them back, so (2.4)*-1
      // gives -4..-2.
      return new RangeD(r.low*d,r.high*d);
    }
    /// <summary>
    /// Multiplies the range by a scale factor and returns new result
    /// </summary>
    /// <param name="d">scale</param>
    /// <param name="r">range</param>
    public static RangeD operator *(double d,RangeB r)
    {
      return new RangeD(r.low*d,r.high*d);
    }
    /// <summary>
    /// Divides the range by a scale factor
    /// </summary>
    /// <param name="r">range</param>
    /// <param name="d">factor</param>
    public static RangeD operator /(RangeB r,double d)
    {
      return new RangeD(r.low/d,r.high/d);
    }

    public static explicit operator RangeB(RangeS r)
    {
      // Casts are unchecked by default, so integral limits outside 0..255 wrap (300 becomes 44);
      // the byte constructor then reorders the pair.
      return new RangeB((byte)r.Low,(byte)r.High);
    }
    public static explicit operator RangeB(RangeI r)
    {
      return new RangeB((byte)r.Low,(byte)r.High);
    }
    public static explicit operator RangeB(RangeF r)
    {
      // Fractional limits are truncated toward zero, e.g. 2.7 becomes 2.
      return new RangeB((byte)r.Low,(byte)r.High);
    }
    public static explicit operator RangeB(RangeD r)
    {
      return new RangeB((byte)r.Low,(byte)r.High);
    }
    /// <summary>
    /// Gets range from the bracketed string form written by ToString
    /// </summary>
    /// <param name="str">Text to parse</param>
    /// <returns>Parsed range</returns>
    public static RangeB Parse(string str)
    {
      // Reads the "(low.high)" text that ToString writes. A null str throws at Trim and an empty
      // string throws at str[0].
      string[] s;
      // trim
      str=str.Trim();

      if(str[0]!='(')
        throw ParseError(str);
      if(str[str.Length-1]!=')')
        throw ParseError(str);

      // Splitting on '.' requires exactly one separator, so text with decimals such as "(1.5.3)"
      // is rejected.
      s=StripBrackets(str).Split(new char[]{'.'});

      if(s.Length!=2)
        throw ParseError(str);

      // byte.Parse rejects values outside 0..255; reversed limits such as "(250.3)" are reordered
      // to (3.250).
      return new RangeB(byte.Parse(s[0]),byte.Parse(s[1]));
    }
    /// <summary>
    /// Builds the exception for text that is not a valid range
    /// </summary>
    /// <param name="str">Invalid text</param>
    /// <returns>Exception to throw</returns>
    private static Exception ParseError(string str)
    {
      // The message is built from resource strings placed around the rejected text.
      return new Exception(
        StringResources.GetString(15605)+typeof(RangeI).Name+
        StringResources.GetString(15555)+str+
        StringResources.GetString(16047));
    }
    /// <summary>
    /// Strips out round brackets from string
    /// </summary>
    /// <param name="text">input</param>
    /// <returns>Text without the enclosing brackets</returns>
    private static string StripBrackets(string text)
    {
      // Without the length check, a lone "(" would be treated as both the opening and the closing
      // bracket.
      if(text.Length>1)
      {
        if((text[0]=='(')&&(text[text.Length-1]==')'))
          return text.Substring(1,text.Length-2);
      }
      return text;
    }
    /// <summary>
    /// Loads range from binary reader
    /// </summary>
    /// <param name="br">Reader to load from</param>
    /// <returns>Loaded range</returns>
    public static RangeB Load(BinaryReader br)
    {
      // Reads low, then high, one byte each, in the order they are expected on the stream.
      return new RangeB(br);
    }
    /// <summary>
    /// Rounds as integer range
    /// </summary>
    /// <param name="range">Range to round</param>
    /// <returns>Rounded range</returns>
    public static RangeB Round(IRange range)
    {
      // Math.Round rounds midpoints to even, so 2.5 becomes 2 and 3.5 becomes 4; a result outside
      // 0..255, such as 255.6 rounding to 256, throws.
      return new RangeB(
        (int)Math.Round(range.Low),
        (int)Math.Round(range.High));
    }

    // IRange
    #region IRange
    [Browsable(true),Description("Low limit of the range")]
    public byte Low
    {
      get{return this.low;}
    }
    [Browsable(true),Description("High limit of the range")]
    public byte High
    {
      get{return this.high;}
    }
    [Browsable(true),Description("Length of the range")]
    public byte Length
    {
      get{return (byte)(high-low);}
    }
    /// <summary>
    /// Creates a copy of the range
    /// </summary>
    /// <param name="r">Range to copy</param>
    public RangeB(RangeB r)
    {
      this.low=r.low;
      this.high=r.high;
    }
    /// <summary>
    /// Creates a new range by copying the limits
    /// </summary>
    /// <param name="r">Range to be copied</param>
    public RangeB(IRange r)
    {
      // Limits are cast without a range check or reordering, and fractions are truncated.
      if(r==null)
        throw new ArgumentNullException(StringResources.GetString(16087));
      this.low=(byte)r.Low;
      this.high=(byte)r.High;
    }
    /// <summary>
    /// Creates a new range from (low...high)
    /// </summary>
    /// <param name="low">Lower limit</param>
    /// <param name="high">Upper limit</param>
    public RangeB(byte low,byte high)
    {
      // Equal limits take the else branch and give the same result, an empty range such as (4.4).
      if(high>low)
      {
	      this.low=low;
	      this.high=high;
      }
      else
      {
	      this.low=high;
	      this.high=low;
      }
    }
    /// <summary>
    /// Creates a new range from (low...high)
    /// </summary>
    /// <param name="low">Lower limit</param>
    /// <param name="high">Upper limit</param>
    public RangeB(int low,int high)
    {
      // Validation happens before the cast, so out-of-range arithmetic results throw instead of
      // wrapping modulo 256.
      if((low<0)||(255<low))
        throw new ArgumentOutOfRangeException(StringResources.GetString(15922));
      if((high<0)||(255<high))
        throw new ArgumentOutOfRangeException(StringResources.GetString(15922));

      if(high>low)
      {
	      this.low=(byte)low;
	      this.high=(byte)high;
      }
      else
      {
	      this.low=(byte)high;
	      this.high=(byte)low;
      }
    }
    /// <summary>
    /// Creates a new range by load from binary reader
    /// </summary>
    /// <param name="reader">Reader to load from</param>
    private RangeB(BinaryReader reader)
    {
      // The value constructors swap reversed limits, but stored data with low > high is rejected;
      // equal limits are accepted.
      byte L=reader.ReadByte();
      byte H=reader.ReadByte();
      if(L<=H)
      {
        this.low=L;
        this.high=H;
      }
      else
        throw new Exception(StringResources.GetString(15948));
    }
    /// <summary>
    /// Deepcopies a range
    /// </summary>
    /// <returns>Range copy</returns>
    public RangeB Clone()
    {
      return new RangeB(this);
    }
    /// <summary>
    /// Checks if a value is included in the range
    /// </summary>
    /// <param name="i">Value to check</param>
    /// <returns>True if included</returns>
    public bool Includes(byte i)
    {
      // Both ends are inclusive, so (2.5) includes 2 and 5.
      if(this.high<i)
        return false;
      if(i<this.low)
        return false;
      return true;
    }
    /// <summary>
    /// Converse of Includes
    /// </summary>
    /// <param name="i">value to check</param>
    /// <returns>True if not included</returns>
    public bool Excludes(byte i){return(Includes(i)==false);}
    /// <summary>
    /// Checks if a range is included in the range
    /// </summary>
    /// <param name="r">Range to check</param>
    /// <returns>True if included</returns>
    public bool Includes(RangeB r)
    {
      // Equal ranges include each other.
      if(r.high>this.high)
        return false;
      if(r.low<this.low)
        return false;
      return true;
    }
    /// <summary>
    /// Converse of Includes
    /// </summary>
    /// <param name="r">value to check</param>
    /// <returns>True if not included</returns>
    public bool Excludes(RangeB r)
    {
      return(Includes(r)==false);
    }
    /// <summary>
    /// Limits a value to the range
    /// </summary>
    /// <param name="i">Value to limit</param>
    /// <returns>Limited value</returns>
    public byte Limit(byte i)
    {
      if(i>this.high)
        return this.high;
      if(i<this.low)
        return this.low;
      return i;
    }
    /// <summary>
    /// Checks if the range intersects another range.
    /// handles equality as well as inclusion situations.
    /// </summary>
    /// <param name="r">Range to check with</param>
    /// <returns>True if they intersect</returns>
    public bool Intersects(RangeB r)
    {
      // The endpoint checks miss the case where r fully contains this, e.g. this=(5.6) and
      // r=(0.10), so the last check covers it. Ranges that share only an endpoint, such as (1.3)
      // and (3.8), count as intersecting.
      if(Includes(r.low)==true)
        return true;
      if(Includes(r.high)==true)
        return true;
      if(r.Includes(this)==true)
        return true;

      return false;
    }
    /// <summary>
    /// Calculates the union (encompassing range) of the two ranges
    /// </summary>
    /// <param name="r">Range to compare</param>
    /// <returns>New encompassing range</returns>
    public RangeB Union(RangeB r)
    {
      // Disjoint ranges throw rather than span the gap; touching ranges such as (1.3) and (3.8)
      // give (1.8).
      if(Intersects(r)==false)
        throw new ArgumentOutOfRangeException(
          StringResources.GetString(16276),
          StringResources.GetString(16347));

      return new RangeB(
        Math.Min(this.low,r.low),
        Math.Max(this.high,r.high));
    }
    /// <summary>
    /// Calculates the intersection (overlap) of the two ranges
    /// </summary>
    /// <param name="r">Range to compare</param>
    /// <returns>New overlapping range</returns>
    public RangeB Intersection(RangeB r)
    {
      if(Intersects(r)==false)
        throw new ArgumentOutOfRangeException(
          StringResources.GetString(16328),
          StringResources.GetString(16174));

      // Touching ranges give a zero-length result: (1.3) and (3.8) give (3.3).
      return new RangeB(
        Math.Max(this.low,r.low),
        Math.Min(this.high,r.high));
    }
    // object
    /// <summary>
    /// Checks if this object equals obj
    /// </summary>
    /// <param name="obj">other object</param>
    /// <returns>Returns true if logically equal</returns>
    public override bool Equals(object obj)
    {
      // Only a boxed RangeB can be equal; another IRange with the same limits is not.
      if(obj is RangeB)
      {
        RangeB a;
        a=(RangeB)obj;
        if(a.low!=this.low)
          return false;
        if(a.high!=this.high)
          return false;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Gets hash code for this range
    /// </summary>
    /// <returns>Hash code</returns>
    public override int GetHashCode()
    {
      // Equal ranges give equal codes. Different ranges can share one, e.g. (2.6) and (3.4) both
      // give 12, and any range starting at 0 gives 0.
      return low*high;
    }
    /// <summary>
    /// Prints range as (low.high) format
    /// </summary>
    /// <returns>Descriptive string</returns>
    public override string ToString()
    {
      // This is the form Parse reads back.
      return '('+low.ToString()+'.'+high.ToString()+')';
    }
    /// <summary>
    /// Returns string formatted by given format information
    /// </summary>
    /// <param name="format">format</param>
    /// <returns>Formatted string</returns>
    public string ToString(string format)
    {
      return '('+low.ToString(format)+'.'+high.ToString(format)+')';
    }
    #region IRange Interface Members

    /// <summary>
    /// Explicit interface members widen the byte limits to double.
    /// </summary>
    double IRange.Low
    {
      get { return this.low; }
    }

    double IRange.High
    {
      get { return this.high; }
    }

    double IRange.Length
    {
      get { return this.Length; }
    }

    IRange IRange.Clone()
    {
      return new RangeB(this);
    }

    bool IRange.Includes(double value)
    {
      if(value<this.low)
        return false;
      if(value>this.high)
        return false;
      return true;
    }

    /// <summary>
    /// Both limits of other must lie within this range, with both ends inclusive.
    /// </summary>
    bool IRange.Includes(IRange other)
    {
      if(other.Low<this.low)
        return false;
      if(other.Low>this.high)
        return false;
      if(other.High<this.low)
        return false;
      if(other.High>this.high)
        return false;
      return true;
    }

    bool IRange.Excludes(double value)
    {
      if(value<this.low)
        return true;
      if(value>this.high)
        return true;
      return false;
    }

    /// <summary>
    /// Unlike Excludes(RangeB), which is the negation of Includes, this returns true only for
    /// disjoint ranges, so a partial overlap is neither included nor excluded.
    /// </summary>
    bool IRange.Excludes(IRange other)
    {
      if(other.Low>this.high)
        return true;
      if(other.High<this.low)
        return true;
      return false;
    }

    /// <summary>
    /// Fractional values inside the range pass through unchanged, e.g. 3.7 in (2.5).
    /// </summary>
    double IRange.Limit(double value)
    {
      if(value>this.high)
        return this.high;
      if(value<this.low)
        return this.low;
      return value;
    }

    bool IRange.Intersects(IRange other)
    {
      if(other.Low>this.high)
        return false;
      if(other.High<this.low)
        return false;

      return true;
    }

    /// <summary>
    /// Fractional limits are truncated by the cast: (2.10) with 3.5..20 gives (3.10).
    /// </summary>
    IRange IRange.Intersection(IRange other)
    {
      if((other.Low>this.high)||(other.High<this.low))
        throw new ArgumentOutOfRangeException(
          StringResources.GetString(16254),
          StringResources.GetString(8423));

      return new RangeB(
        (byte)Math.Max(this.low,other.Low),
        (byte)Math.Min(this.high,other.High)
        );
    }

    IRange IRange.Union(IRange other)
    {
      // When the global switch is off, disjoint ranges merge across the gap, e.g. (1.3) and (7.9)
      // give (1.9).
      if(Range.UseStrictUnion==true)
      {
        if((other.Low>this.high)||(other.High<low))
          throw new ArgumentOutOfRangeException(
            StringResources.GetString(8384),
            StringResources.GetString(8598));
      }
      return new RangeB(
        (byte)Math.Min(this.low,other.Low),
        (byte)Math.Max(this.high,other.High)
        );
    }

    /// <summary>
    /// The same as above, but strictness comes from the argument instead of Range.UseStrictUnion.
    /// </summary>
    IRange IRange.Union(IRange other, bool strstrict)
    {
      if(strstrict==true)
      {
        if((other.Low>this.high)||(other.High<low))
          throw new ArgumentOutOfRangeException(
            StringResources.GetString(8493),
            StringResources.GetString(8560));
      }
      return new RangeB(
        (byte)Math.Min(this.low,other.Low),
        (byte)Math.Max(this.high,other.High)
        );
    }
    #endregion
  #endregion
}
}
