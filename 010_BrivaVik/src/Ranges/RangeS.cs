/*
 * RangeS is an inclusive range of two shorts that keeps low <= high. The public constructors swap
 * reversed bounds, while the binary reader rejects them. Containment, clamping, overlap,
 * intersection and union are offered three ways: on RangeS itself, through IRange<short>, and
 * through the double-based IRange members implemented explicitly. Byte arithmetic stays in RangeS
 * and goes through the range-checked int constructor, while double arithmetic yields RangeD. Text
 * in the form "[a,b]" and two Int16 values from a BinaryReader are the two ways to load a range.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using BrivaVik.Units;

namespace BrivaVik.Ranges;



[TypeConverter(typeof(RangeSConverter))]
public struct RangeS : IRange<short>, IRange, IComparable<RangeS>, IComparable{

	/// <summary>
	/// Every constructor leaves low &lt;= high; a default RangeS is [0,0].
	/// </summary>
	private short low;
	private short high;


	// SECTION - Properties




	[Browsable(true),Description("Low limit of the range")]
	public short Low { get{ return low; } }

	[Browsable(true),Description("High limit of the range")]
	public short High { get{ return high; } }

	/// <summary>
	/// Length is int, so the widest range [-32768,32767] gives 65535 without overflow; bounds are
	/// inclusive, so [3,3] has length 0 yet includes 3.
	/// </summary>
	[Browsable(true),Description("Length of the range")]
	public int Length{ get{ return high - low; } }





	// SECTION - Constructors

	public RangeS(RangeS r)
		{ low = r.low; high = r.high; }

	/// <summary>
	/// Each bound is cast from double, dropping any fraction, with no reordering, unlike the other
	/// public constructors.
	/// </summary>
	public RangeS(IRange r)
	{
		if( r is null ) throw new ArgumentNullException("r");
		low = (short)r.Low;
		high = (short)r.High;
	}

	/// <summary>
	/// Reversed arguments are swapped, so (5,2) yields [2,5].
	/// </summary>
	public RangeS(short low, short high)
	{
		if(high >= low) { this.low = low; this.high = high;	}
		else   { this.low = high; this.high = low; }
	}

	/// <summary>
	/// Values are checked before the cast so an out-of-range result throws instead of wrapping; the
	/// byte operators depend on this, e.g. [20000,20000]*2 throws.
	/// </summary>
	public RangeS( int low, int high)
	{
		if(low<short.MinValue || low>short.MaxValue)
			throw new ArgumentOutOfRangeException("low");
		if(high<short.MinValue || high>short.MaxValue)
			throw new ArgumentOutOfRangeException("high");

		if(high >= low) { this.low = (short)low; this.high = (short)high;	}
		else   { this.low = (short)high; this.high = (short)low; }
	}


	/// <summary>
	/// Reads low then high; a reversed pair throws here rather than being swapped.
	/// </summary>
	private RangeS( BinaryReader br)
	{
		short tlow = br.ReadInt16();
		short thigh = br.ReadInt16();
		if(tlow > thigh) throw new Exception("RangeS() read error - Range missformed " + typeof(RangeS).Name + StringResources.GetString(8954));

		low  = tlow;
		high = thigh;
	}


	// SECTION - Range Functions

    public short Limit(short i)
    {
        // Clamps into the range: with [2,5], 7 gives 5 and -1 gives 2.
        if(i > high) return high;
        else if(i < low) return low;
        else return i;
    }







	public RangeS Clone(){ return new RangeS(this); }
    /// <summary>
    /// Both ends are inclusive.
    /// </summary>
    public bool Includes(short i){return (this.high < i) ? false : ((i < this.low) ? false : true); }
    public bool Excludes(short i){return (Includes(i)==false); }

    /// <summary>
    /// Containment, not overlap: true only when r lies wholly inside this range.
    /// </summary>
    public bool Includes(RangeS r){return (r.high > this.high) ? false : ((r.low < this.low) ? false : true); }
    public bool Includes(IRange<short> r){return (r.High > this.high) ? false : ((r.Low < this.low) ? false : true); }
                                    
    public bool Excludes(RangeS r){return (Includes(r)==false); }
    public bool Excludes(IRange<short> r){return (Includes(r)==false); }



    /// <summary>
    /// Overlap holds if either end of r falls in this range or r contains this range; touching
    /// counts, so [1,3] and [3,9] intersect.
    /// </summary>
    public bool Intersects(RangeS r)
	{ 	if((Includes(r.low)==true) || (Includes(r.high)==true) || (     r.Includes(this)==true)) return true;
		else return false;
	}

	public bool Intersects(IRange<short> r)
	{ 	if((Includes(r.Low)==true) || (Includes(r.High)==true) || (r.Includes(this)==true)) return true;
		else return false;
	}



    public RangeS Union(RangeS  r){ return Union(r, false);}
    public IRange<short> Union(IRange<short>  r){ return Union(r, false);}

	/// <summary>
	/// With strict false a gap is simply covered: [1,2] union [5,6] gives [1,6].
	/// </summary>
	public RangeS Union(RangeS r, bool strict)
	{
		if(strict==true && Intersects(r)==false) throw new NoIntersectionException();

		// The int casts select the range-checked int constructor; the values come from shorts, so
		// they always fit.
		return new RangeS((int)Math.Min(low, r.low), (int)Math.Max(high, r.high));
	}

	public IRange<short> Union(IRange<short> r, bool strict)
	{
		if(strict==true && Intersects(r)==false) throw new NoIntersectionException();

		return new RangeS((int)Math.Min(low, r.Low), (int)Math.Max(high, r.High));
	}



    /// <summary>
    /// Keeps the shared part, e.g. [1,5] with [3,9] gives [3,5]; disjoint ranges throw.
    /// </summary>
    public RangeS Intersection( RangeS r)
    {
		if(this.Intersects(r)==false) throw new NoIntersectionException();

		return new RangeS((int)Math.Max(this.low, r.low), (int)Math.Min(this.high, r.high));
    }

    public IRange<short> Intersection( IRange<short> r)
    {
        if(this.Intersects(r)==false) throw new NoIntersectionException();

        return new RangeS((int)Math.Max(this.low, r.Low), (int)Math.Min(this.high, r.High));
    }







	// SECTION - Operators 

	public static bool operator == ( RangeS r0, RangeS r1)
	{
		// Object.Equals boxes both values and calls the Equals override below, which compares the
		// same two bounds.
		if(Object.Equals(r0, r1)) return true;
		if(r0.low != r1.low)	  return false;
		if(r0.high != r1.high)	  return false;
										   
		return true; 
	}                                      
	public static bool operator != ( RangeS r0, RangeS r1)
	{
		if(Object.Equals(r0, r1)) return false;
		if(r0.low != r1.low)	  return true;
		if(r0.high != r1.high)	  return true;

		return false; 
	}


	/// <summary>
	/// Returns 1 when other is lower at both ends and -1 when higher at both; otherwise it orders
	/// by low, then high. E.g. [2,8] vs [3,5]: low 2 &lt; 3 gives -1.
	/// </summary>
	public int CompareTo( RangeS other)
	{
		if( other.high == this.high && other.low == this.low) return 0;
		if( other.high <  this.high && other.low  < this.low) return 1;
		if( other.high >  this.high && other.low  > this.low) return -1;

		return this.low != other.low ? this.low.CompareTo(other.low) : this.high.CompareTo(other.high);
	}



	// SECTION - Group Operators

	public static RangeS operator +( RangeS r, byte i){ return new RangeS( (int)r.low + i, (int)r.high + i); }
	/// <summary>
	/// Sums go through the int constructor, so [32700,32767]+100 throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static RangeS operator +( byte i, RangeS r){ return new RangeS( (int)r.low + i, (int)r.high + i); }
	public static RangeS operator -( RangeS r, byte i){ return new RangeS( (int)r.low - i, (int)r.high - i); }
	public static RangeS operator *( RangeS r, byte i){ return new RangeS( (int)r.low * i, (int)r.high * i); }
	public static RangeS operator *( byte i, RangeS r){ return new RangeS( (int)r.low * i, (int)r.high * i); }
	/// <summary>
	/// Integer division truncates toward zero, so [-5,5]/2 gives [-2,2]; a zero byte throws
	/// DivideByZeroException.
	/// </summary>
	public static RangeS operator /( RangeS r, byte i){ return new RangeS( (int)r.low / i, (int)r.high / i); }

	public static RangeD operator +( RangeS r, double d){ return new RangeD( r.low + d, r.high + d); }
	public static RangeD operator +( double d, RangeS r){ return new RangeD( r.low + d, r.high + d); }
	public static RangeD operator -( RangeS r, double d){ return new RangeD( r.low - d, r.high - d); }
	/// <summary>
	/// A negative d makes low*d exceed high*d; the two values reach RangeD in that order.
	/// </summary>
	public static RangeD operator *( RangeS r, double d){ return new RangeD( r.low * d, r.high * d); }
	public static RangeD operator *( double d, RangeS r){ return new RangeD( r.low * d, r.high * d); }
	public static RangeD operator /( RangeS r, double d){ return new RangeD( r.low / d, r.high / d); }



	// SECTION - Type Cast Operators

	public static explicit operator RangeI( RangeS r){ return new RangeI(r.low, r.high); }
	/// <summary>
	/// Bounds pass through unchanged.
	/// </summary>
	public static explicit operator RangeF( RangeS r){ return new RangeF(r.low, r.high); }
	public static explicit operator RangeD( RangeS r){ return new RangeD(r.low, r.high); }



	// SECTION - Parsing and Loading

	public static RangeS Parse(string str)
	{
		// An empty or all-whitespace string fails at str[0]. Text such as "[1,2,3]" or "1,2"
		// throws the message exception, and "[5,2]" becomes [2,5] through the short constructor.
		str = str.Trim();

		string[]? parts = null;
		if(str[0] == '[' && str[str.Length - 1] == ']')
			parts = StripBrackets(str).Split(',');

		if(parts is null || parts.Length != 2)
			throw new Exception(StringResources.GetString(8266) + typeof(RangeS).Name + StringResources.GetString(8596) + str + StringResources.GetString(8657));

		return new RangeS(short.Parse(parts[0]), short.Parse(parts[1]));
	}

	public static RangeS Load(BinaryReader br){ return new RangeS(br); }

	private static string StripBrackets(string s)
	{
		// Parse has already checked the brackets, so here it only removes them.
		if(s.Length > 1 && s[s.Length - 1] == ']' && s[0] == '[')
			return s.Substring(1, s.Length - 2);
		return s;
	}

	/// <summary>
	/// Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4; the short constructor
	/// then orders the bounds.
	/// </summary>
	public static RangeS Round(IRange range)
	{ return new RangeS((short)Math.Round(range.Low), (short)Math.Round(range.High)); }


	


	// SECTION - Overrides and Interface Implementation
	public override bool Equals(object? obj)
	{
		// Only a boxed RangeS can be equal; another IRange with the same bounds is not.
		if( obj is RangeS r)
		{
			if(r.low != this.low) return false;
			if(r.high != this.high) return false;
			return true;
		}
		else return false;
	}

	/// <summary>
	/// The hash is the product of the bounds, so [2,3] and [1,6] both hash to 6, and any range with
	/// a 0 bound hashes to 0.
	/// </summary>
	public override int GetHashCode(){return this.low * this.high; }


	public override string ToString()
	{ return "[" + this.low + "," + this.high + "]"; }


	/// <summary>
	/// The format applies to each bound, e.g. "D3" gives "[002,010]".
	/// </summary>
	public string ToString(string? format)
	{ return "[" + this.low.ToString(format) + "," + this.high.ToString(format) + "]"; }


	// SECTION - Explicit IRange interface implementation

	double IRange.Low              { get{ return this.low; } }
	double IRange.High             { get{ return this.high;} }
	double IRange.Length           { get{ return Length; } }
	IRange IRange.Clone()          { return new RangeS(this); }
	/// <summary>
	/// Inclusive double test: 2.5 lies in [2,3].
	/// </summary>
	bool IRange.Includes(double a) { return (a < this.low) ? false : ((a > this.high) ? false : true); }
	bool IRange.Includes(IRange a) 
	{ 
		// Both ends of a must lie within this range.
		if(a.Low < this.low) return false; if(a.Low > this.high) return false;
		if(a.High< this.low) return false; if(a.High> this.high) return false;
		return true;
	}

	bool IRange.Excludes(double a) { return (a < this.low) ? true : ((a > this.high) ? true : false); }
	/// <summary>
	/// Here Excludes means disjoint, unlike Excludes(RangeS), which is the negation of containment:
	/// [1,4] against [3,9] is excluded there but not here.
	/// </summary>
	bool IRange.Excludes(IRange a) 
	{ 
		if(a.Low  > this.high) return true; if(a.High < this.low) return true;
		return false;
	}

    double IRange.Limit(double a)
    {
		if(a > this.high) return this.high;
		else if(a < this.low) return this.low;
		else return a;
    }

    bool IRange.Intersects(IRange a)
	{ 
	   double al = a.Low;
	   double ah = a.High;

	   // Also covers a fully inside, since its low end then lies within.
	   if(al >= this.low  && al <= this.high) return true; //a at front
	   if(ah >= this.low  && ah <= this.high) return true; //a at back
	   if(ah >= this.high && al <= this.low) return true;  //a spans the range
	   return false;
	}

    IRange IRange.Intersection(IRange a)
    {
		// Ranges that only touch still intersect: [1,3] with [3,9] gives [3,3].
		if(a.Low > this.high || a.High < this.low)
		   throw new ArgumentOutOfRangeException("Argument", "Value: " + a + " is outside the range: " + this);
        return new RangeS( (int)Math.Max(this.low, a.Low), (int)Math.Min(this.high, a.High));
    }

    IRange IRange.Union(IRange a)
    {
		// The shared Range.UseStrictUnion setting decides strictness; when it is off, disjoint
		// ranges give the covering range, with each double bound truncated by the short cast.
		if(Range.UseStrictUnion==true && ((a.Low  > this.high) || (a.High < this.low))) 
		   throw new ArgumentOutOfRangeException("Argument", "Value: " + a + " is outside the range: " + this + " by more than 1");
		else return new RangeS( (short)Math.Min(this.low, a.Low), (short)Math.Max(this.high, a.High));
	}

    /// <summary>
    /// b plays the role of the strict flag in place of the shared setting.
    /// </summary>
    IRange IRange.Union(IRange a, bool b)
    {
		if(b==true && ((a.Low  > this.high) || (a.High < this.low))) 
		   throw new ArgumentOutOfRangeException("Argument", "Value: " + a + " is outside the range: " + this + " by more than 1");
		else return new RangeS( (short)Math.Min(this.low, a.Low), (short)Math.Max(this.high, a.High));
    }

	int IComparable.CompareTo( object? a) 
	{ 
		// Any other object, including null, falls through to the ArgumentException.
		if(a is RangeS r1) return this.CompareTo( r1);

		string w; Type? t = this.GetType(); if(t==null) w="Null" ; else w=t.ToString();
		throw new ArgumentException("RangeD::CompareTo(object)  Object not of same type : " + w, StringResources.GetString(9160));
	}
}
