using System;
using BrivaVik.Ranges;

namespace BrivaVik.Ranges
{	/// <summary>
	/// A range of unsigned short values
	/// </summary>
	public struct RangeUS : IRange
	{	/// <summary>
		/// Equality operator
		/// </summary>
		/// <param name="r0">The first range to compare</param>
		/// <param name="r1">The second range to compare</param>
		/// <returns>True if the ranges are equal</returns>
		public static Boolean operator ==(RangeUS r0, RangeUS r1)
		{
			// Object.Equals boxes both values and calls the Equals override. Whenever it returns
			// false the result is false, so the outcome rests on Equals alone.
			if (!Object.Equals(r0, r1))
			{
				if (r0.lowLimit != r1.lowLimit) return false;
				if (r0.highLimit != r1.highLimit) return false;

				return false;
			}
			else return true;
		}
		/// <summary>
		/// Inequality operator
		/// </summary>
		/// <param name="r0">The first range to compare</param>
		/// <param name="r1">The second range to compare</param>
		/// <returns>True if the ranges are not equal</returns>
		public static Boolean operator !=(RangeUS r0, RangeUS r1)
		{
			// As with ==, the result is decided by Object.Equals alone.
			if (!Object.Equals(r0, r1))
			{
				if (r0.lowLimit != r1.lowLimit) return true;
				if (r0.highLimit != r1.highLimit) return true;

				return true;
			}
			else return false;
		}
		/// <summary>
		/// Add value to range operator
		/// </summary>
		/// <param name="r">The range value</param>
		/// <param name="d">The value to add</param>
		/// <returns>The new range</returns>
		public static RangeD operator +(RangeUS r, double d)
		{
			// All arithmetic goes through double into a RangeD, so negative results or results
			// above 65535 are representable there.
			return new RangeD(r.lowLimit + d, r.highLimit + d);
		}
		/// <summary>
		/// Add range to value operator
		/// </summary>
		/// <param name="d">The value</param>
		/// <param name="r">The range to add</param>
		/// <returns>The new range</returns>
		public static RangeD operator +(double d, RangeUS r)
		{
			return new RangeD(r.lowLimit + d, r.highLimit + d);
		}
		/// <summary>
		/// Subtract value from range operator
		/// </summary>
		/// <param name="r">The range value</param>
		/// <param name="d">The value to subtract</param>
		/// <returns>The new range</returns>
		public static RangeD operator -(RangeUS r, double d)
		{
			return new RangeD(r.lowLimit - d, r.highLimit - d);
		}
		/// <summary>
		/// Multiply range by scalar operator
		/// </summary>
		/// <param name="r">The range value</param>
		/// <param name="d">The value to multiply by</param>
		/// <returns>The new range</returns>
		public static RangeD operator *(RangeUS r, double d)
		{
			return new RangeD(r.lowLimit * d, r.highLimit * d);
		}
		/// <summary>
		/// Multiply scalar by range operator
		/// </summary>
		/// <param name="d">The value to multiply by</param>
		/// <param name="r">The range value</param>
		/// <returns>The new range</returns>
		public static RangeD operator *(double d, RangeUS r)
		{
			return new RangeD(r.lowLimit * d, r.highLimit * d);
		}
		/// <summary>
		/// Divide range by scalar operator
		/// </summary>
		/// <param name="r">The range value</param>
		/// <param name="d">The value to divide by</param>
		/// <returns>The new range</returns>
		public static RangeD operator /(RangeUS r, double d)
		{
			return new RangeD(r.lowLimit / d, r.highLimit / d);
		}
		/// <summary>
		/// Explicit conversion operator
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The converted range</returns>
		public static explicit operator RangeUS(RangeS r)
		{
			// The casts to UInt16 happen before the constructor sorts, so only limits within
			// 0..65535 convert unchanged.
			return new RangeUS((UInt16)r.Low, (UInt16)r.High);
		}
		/// <summary>
		/// Explicit conversion operator
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The converted range</returns>
		public static explicit operator RangeUS(RangeI r)
		{
			return new RangeUS((UInt16)r.Low, (UInt16)r.High);
		}
		/// <summary>
		/// Explicit conversion operator
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The converted range</returns>
		public static explicit operator RangeUS(RangeF r)
		{
			return new RangeUS((UInt16)r.Low, (UInt16)r.High);
		}
		/// <summary>
		/// Explicit conversion operator
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The converted range</returns>
		public static explicit operator RangeUS(RangeD r)
		{
			return new RangeUS((UInt16)r.Low, (UInt16)r.High);
		}
		/// <summary>
		/// Static constructor for strings. Accepts the same formats as the ToString() method
		/// </summary>
		/// <param name="str">The string containing the range</param>
		/// <returns>The range extracted from the string</returns>
		public static RangeUS Parse(string str)
		{	str=str.Trim();
			// Empty input after Trim fails here with IndexOutOfRangeException, not with the format
			// exception.
			if (str[0]!='[' || str[str.Length-1]!=']') throw new Exception("<"+str+"> is not a valid range format");

			// This splits on every comma. Text from ToString(format) with a format that adds group
			// separators, such as "N0" on 1000, therefore does not parse back.
			string[] split=normalize(str).Split(new char[] { ',' });

			// UInt16.Parse throws OverflowException for negative numbers or values over 65535. The
			// constructor then sorts, so "[9,2]" gives [2,9].
			if (split.Length==2)
			{	return new RangeUS(UInt16.Parse(split[0]), UInt16.Parse(split[1]));
			}
			else throw new Exception("<"+str+"> is not a valid range format");
		}
		/// <summary>
		/// Strips one leading '[' and one trailing ']' only when both are present. Strings of
		/// length 0 or 1 come back unchanged.
		/// </summary>
		static string normalize(string a)
		{	if (a.Length>1)
			{	if (a[0]=='[' && a[a.Length-1]==']')
				{	return a.Substring(1, a.Length-2);
				}
			}
			return a;
		}
		/// <summary>
		/// Rounds a range
		/// </summary>
		/// <param name="range">The range to round</param>
		/// <returns>The rounded range</returns>
		public static RangeUS Round(IRange range)
		{	return new RangeUS((UInt16)Math.Round(range.Low), (UInt16)Math.Round(range.High));
		}
		/// <summary>
		/// The constructors keep lowLimit &lt;= highLimit, but the Low, High and Length setters
		/// below write without reordering.
		/// </summary>
		private UInt16 lowLimit;
		private UInt16 highLimit;

		/// <summary>
		/// Lowest range value
		/// </summary>
		public UInt16 Low
		{	get{return lowLimit;}
			// This does not reorder, so callers must keep Low <= High themselves. Otherwise Length
			// wraps: Low 10 with High 5 reads as 65531.
			set{lowLimit=value;}
		}
		/// <summary>
		/// Highest range value
		/// </summary>
		public UInt16 High
		{	get{return highLimit;}
			set{highLimit=value;}
		}
		/// <summary>
		/// The high value minus the low value
		/// </summary>
		public UInt16 Length
		{	get{return (UInt16)(highLimit-lowLimit);}
			// The sum is cast back to UInt16, which wraps modulo 65536 in an unchecked context.
			// Low 65000 with Length 1000 stores High 464.
			set{highLimit=(UInt16)(lowLimit+value);}
		}
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="r">The range to copy</param>
		public RangeUS(RangeUS r)
		{	lowLimit=r.lowLimit;
			highLimit=r.highLimit;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="low">The lowest value in the range</param>
		/// <param name="high">The highest value in the range</param>
		public RangeUS(UInt16 low, UInt16 high)
		{	lowLimit=low;
			highLimit=high;
			
			// Sorting the limits makes (9,2) and (2,9) build the same range.
			if (highLimit<lowLimit) {var temp=highLimit; highLimit=lowLimit; lowLimit=temp;}
		}
		/// <summary>
		/// Return a copy of the range
		/// </summary>
		/// <returns>A copy of the current range</returns>
		public RangeUS Clone()
		{	return new RangeUS(this);
		}
		/// <summary>
		/// Determines if a value is in the range
		/// </summary>
		/// <param name="i">The value to check</param>
		/// <returns>True if the range includes the value</returns>
		public Boolean Includes(UInt16 i)
		{	if (highLimit<i) return false;
			if (i<lowLimit) return false;
			
			return true;
		}
		/// <summary>
		/// Determines if a value is not in the range
		/// </summary>
		/// <param name="i">The value to check</param>
		/// <returns>True if the range does not include the value</returns>
		public Boolean Excludes(UInt16 i)
		{	return Includes(i)==false;
		}
		/// <summary>
		/// Determines if a range is entirely in the current range
		/// </summary>
		/// <param name="r">The range to check</param>
		/// <returns>True if the range includes the range</returns>
		public Boolean Includes(RangeUS r)
		{	if (r.highLimit>highLimit) return false;
			if (r.lowLimit<lowLimit) return false;

			return true;
		}
		/// <summary>
		/// Determines if a range is not entirely in the current range
		/// </summary>
		/// <param name="r">The range to check</param>
		/// <returns>True if the range does not include the range</returns>
		public Boolean Excludes(RangeUS r)
		{	return Includes(r)==false;
		}
		/// <summary>
		/// Restrict a value to this range
		/// </summary>
		/// <param name="i">The value to restrict</param>
		/// <returns>The value or the nearest limit of the range</returns>
		public UInt16 Limit(UInt16 i)
		{	if (i>highLimit) return highLimit;
			if (i<lowLimit) return lowLimit;
			return i;
		}
		/// <summary>
		/// Determines if two ranges intersect
		/// </summary>
		/// <param name="r">The sample to compare with</param>
		/// <returns>True if the ranges intersect</returns>
		public Boolean Intersects(RangeUS r)
		{	return Includes(r.lowLimit) || Includes(r.highLimit) || r.Includes(this);
		}
		/// <summary>
		/// Generates a new range that includes both ranges
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The union of the ranges</returns>
		public RangeUS Union(RangeUS r)
		{	if (Intersects(r)==true) return new RangeUS(Math.Min(lowLimit, r.lowLimit), Math.Max(highLimit, r.highLimit));
			else throw new ArgumentOutOfRangeException("this and r", "this range does not intersect range r");
		}
		/// <summary>
		/// Generates a new range that includes only where the two ranges intersect
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The intersection of the ranges</returns>
		public RangeUS Intersection(RangeUS r)
		{	if (Intersects(r)==true) return new RangeUS(Math.Max(lowLimit, r.lowLimit), Math.Min(highLimit, r.highLimit));
			else throw new ArgumentOutOfRangeException("this and r", "this range does not intersect range r");
		}
		/// <summary>
		/// Tests if an object is equal to the range
		/// </summary>
		/// <param name="obj">The object to compare with</param>
		/// <returns>True if equal to the object</returns>
		public override bool Equals(Object obj)
		{	if (obj is RangeUS)
			{	RangeUS r=(RangeUS)obj;
				if (r.lowLimit!=lowLimit) return false;
				if (r.highLimit!=highLimit) return false;

				return true;
			}
			return false;
		}
		/// <summary>
		/// Creates a hash of the current xxxRange
		/// </summary>
		/// <returns>The hash</returns>
		public override int GetHashCode()
		{	return lowLimit*highLimit;
		}
		/// <summary>
		/// Converts the current xxxRange to a string
		/// </summary>
		/// <returns>A string describing the range</returns>
		public override String ToString()
		{	return "["+lowLimit+","+highLimit+"]";
		}
		/// <summary>
		/// Converts the current xxxRange to a string
		/// </summary>
		/// <param name="format">The format string. Each number will be formatted using this string</param>
		/// <returns>A string describing the xxxRange</returns>
		public String ToString(String format)
		{	return "["+lowLimit.ToString(format)+","+highLimit.ToString(format)+"]";
		}
		/// <summary>
		/// This is exact, since every UInt16 value fits a double.
		/// </summary>
		double IRange.Low
		{	get{return (double)lowLimit;}
		}
		double IRange.High
		{	get{return (double)highLimit;}
		}
		double IRange.Length
		{	get{return (double)Length;}
		}
		IRange IRange.Clone()
		{	return new RangeUS(this);
		}
		Boolean IRange.Includes(double a)
		{	if (a<lowLimit) return false;
			if (a>highLimit) return false;
			
			return true;
		}
		/// <summary>
		/// a counts as included only if both of its ends lie within this range, ends inclusive.
		/// </summary>
		Boolean IRange.Includes(IRange a)
		{	if (a.Low<lowLimit) return false;
			if (a.Low>highLimit) return false;
			if (a.High<lowLimit) return false;
			if (a.High>highLimit) return false;
			
			return true;
		}
		Boolean IRange.Excludes(double a)
		{	if (a<lowLimit) return true;
			if (a>highLimit) return true;
			
			return false;
		}
		/// <summary>
		/// This tests full separation, not the negation of Includes(IRange). A range that overlaps
		/// but sticks out is neither included nor excluded.
		/// </summary>
		Boolean IRange.Excludes(IRange a)
		{	if (a.Low>highLimit) return true;
			if (a.High<lowLimit) return true;
			
			return false;
		}
		double IRange.Limit(double a)
		{	if (a>highLimit) return (double)highLimit;
			if (a<lowLimit) return (double)lowLimit;
			
			return a;
		}
		Boolean IRange.Intersects(IRange a)
		{	if (a.Low>highLimit) return false;
			if (a.High<lowLimit) return false;
			
			return true;
		}
		/// <summary>
		/// The UInt16 casts truncate a fractional limit: [2,10] intersected with [3.7,20] gives
		/// [3,10].
		/// </summary>
		IRange IRange.Intersection(IRange a)
		{	if (a.Low<=highLimit && a.High>=lowLimit) return new RangeUS((UInt16)Math.Max((double)lowLimit, a.Low), (UInt16)Math.Min((double)highLimit, a.High));
			else throw new ArgumentOutOfRangeException("this and a", "this range does not intersect range r");
		}
		/// <summary>
		/// Range.UseStrictUnion decides on each call whether disjoint ranges throw or merge into
		/// their bounding range, gap included. The limits of a must fit 0..65535 for the casts to
		/// hold them.
		/// </summary>
		IRange IRange.Union(IRange a)
		{	if (Range.UseStrictUnion==false)
			{	return new RangeUS((UInt16)Math.Min((double)lowLimit, a.Low), (UInt16)Math.Max((double)highLimit, a.High));
			}
			else
			{	if (a.High>=lowLimit && a.Low<=highLimit) return new RangeUS((UInt16)Math.Min((double)lowLimit, a.Low), (UInt16)Math.Max((double)highLimit, a.High));
				else throw new ArgumentOutOfRangeException("this and a", "this range does not intersect range a using strict union assumptions");
			}
		}
		/// <summary>
		/// Same as the overload above, except the caller passes the strictness instead of reading
		/// Range.UseStrictUnion.
		/// </summary>
		IRange IRange.Union(IRange a, Boolean isStrictUnion)
		{	if (isStrictUnion==false)
			{	return new RangeUS((UInt16)Math.Min((double)lowLimit, a.Low), (UInt16)Math.Max((double)highLimit, a.High));
			}
			else
			{	if (a.High>=lowLimit && a.Low<=highLimit) return new RangeUS((UInt16)Math.Min((double)lowLimit, a.Low), (UInt16)Math.Max((double)highLimit, a.High));
				else throw new ArgumentOutOfRangeException("this and a", "this range does not intersect range a using strict union assumptions");
			}
		}
	}	
}
