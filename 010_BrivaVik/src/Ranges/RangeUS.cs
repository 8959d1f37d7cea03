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
			if (!Object.Equals(r0, r1))
			{
				if (r0.kl != r1.kl) return false;
				if (r0.km != r1.km) return false;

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
			if (!Object.Equals(r0, r1))
			{
				if (r0.kl != r1.kl) return true;
				if (r0.km != r1.km) return true;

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
			return new RangeD(r.kl + d, r.km + d);
		}
		/// <summary>
		/// Add range to value operator
		/// </summary>
		/// <param name="d">The value</param>
		/// <param name="r">The range to add</param>
		/// <returns>The new range</returns>
		public static RangeD operator +(double d, RangeUS r)
		{
			return new RangeD(r.kl + d, r.km + d);
		}
		/// <summary>
		/// Subtract value from range operator
		/// </summary>
		/// <param name="r">The range value</param>
		/// <param name="d">The value to subtract</param>
		/// <returns>The new range</returns>
		public static RangeD operator -(RangeUS r, double d)
		{
			return new RangeD(r.kl - d, r.km - d);
		}
		/// <summary>
		/// Multiply range by scalar operator
		/// </summary>
		/// <param name="r">The range value</param>
		/// <param name="d">The value to multiply by</param>
		/// <returns>The new range</returns>
		public static RangeD operator *(RangeUS r, double d)
		{
			return new RangeD(r.kl * d, r.km * d);
		}
		/// <summary>
		/// Multiply scalar by range operator
		/// </summary>
		/// <param name="d">The value to multiply by</param>
		/// <param name="r">The range value</param>
		/// <returns>The new range</returns>
		public static RangeD operator *(double d, RangeUS r)
		{
			return new RangeD(r.kl * d, r.km * d);
		}
		/// <summary>
		/// Divide range by scalar operator
		/// </summary>
		/// <param name="r">The range value</param>
		/// <param name="d">The value to divide by</param>
		/// <returns>The new range</returns>
		public static RangeD operator /(RangeUS r, double d)
		{
			return new RangeD(r.kl / d, r.km / d);
		}
		/// <summary>
		/// Explicit conversion operator
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The converted range</returns>
		public static explicit operator RangeUS(RangeS r)
		{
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
			if (str[0]!='[' || str[str.Length-1]!=']') throw new Exception("<"+str+"> is not a valid range format");

			string[] split=normalize(str).Split(new char[] { ',' });

			if (split.Length==2)
			{	return new RangeUS(UInt16.Parse(split[0]), UInt16.Parse(split[1]));
			}
			else throw new Exception("<"+str+"> is not a valid range format");
		}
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
		private UInt16 kl;
		private UInt16 km;

		/// <summary>
		/// Lowest range value
		/// </summary>
		public UInt16 Low
		{	get{return kl;}
			set{kl=value;}
		}
		/// <summary>
		/// Highest range value
		/// </summary>
		public UInt16 High
		{	get{return km;}
			set{km=value;}
		}
		/// <summary>
		/// The high value minus the low value
		/// </summary>
		public UInt16 Length
		{	get{return (UInt16)(km-kl);}
			set{km=(UInt16)(kl+value);}
		}
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="r">The range to copy</param>
		public RangeUS(RangeUS r)
		{	kl=r.kl;
			km=r.km;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="low">The lowest value in the range</param>
		/// <param name="high">The highest value in the range</param>
		public RangeUS(UInt16 low, UInt16 high)
		{	kl=low;
			km=high;
			
			if (km<kl) {var temp=km; km=kl; kl=temp;}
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
		{	if (km<i) return false;
			if (i<kl) return false;
			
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
		{	if (r.km>km) return false;
			if (r.kl<kl) return false;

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
		{	if (i>km) return km;
			if (i<kl) return kl;
			return i;
		}
		/// <summary>
		/// Determines if two ranges intersect
		/// </summary>
		/// <param name="r">The sample to compare with</param>
		/// <returns>True if the ranges intersect</returns>
		public Boolean Intersects(RangeUS r)
		{	return Includes(r.kl) || Includes(r.km) || r.Includes(this);
		}
		/// <summary>
		/// Generates a new range that includes both ranges
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The union of the ranges</returns>
		public RangeUS Union(RangeUS r)
		{	if (Intersects(r)==true) return new RangeUS(Math.Min(kl, r.kl), Math.Max(km, r.km));
			else throw new ArgumentOutOfRangeException("this and r", "this range does not intersect range r");
		}
		/// <summary>
		/// Generates a new range that includes only where the two ranges intersect
		/// </summary>
		/// <param name="r">The range</param>
		/// <returns>The intersection of the ranges</returns>
		public RangeUS Intersection(RangeUS r)
		{	if (Intersects(r)==true) return new RangeUS(Math.Max(kl, r.kl), Math.Min(km, r.km));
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
				if (r.kl!=kl) return false;
				if (r.km!=km) return false;

				return true;
			}
			return false;
		}
		/// <summary>
		/// Creates a hash of the current xxxRange
		/// </summary>
		/// <returns>The hash</returns>
		public override int GetHashCode()
		{	return kl*km;
		}
		/// <summary>
		/// Converts the current xxxRange to a string
		/// </summary>
		/// <returns>A string describing the range</returns>
		public override String ToString()
		{	return "["+kl+","+km+"]";
		}
		/// <summary>
		/// Converts the current xxxRange to a string
		/// </summary>
		/// <param name="format">The format string. Each number will be formatted using this string</param>
		/// <returns>A string describing the xxxRange</returns>
		public String ToString(String format)
		{	return "["+kl.ToString(format)+","+km.ToString(format)+"]";
		}
		double IRange.Low
		{	get{return (double)kl;}
		}
		double IRange.High
		{	get{return (double)km;}
		}
		double IRange.Length
		{	get{return (double)Length;}
		}
		IRange IRange.Clone()
		{	return new RangeUS(this);
		}
		Boolean IRange.Includes(double a)
		{	if (a<kl) return false;
			if (a>km) return false;
			
			return true;
		}
		Boolean IRange.Includes(IRange a)
		{	if (a.Low<kl) return false;
			if (a.Low>km) return false;
			if (a.High<kl) return false;
			if (a.High>km) return false;
			
			return true;
		}
		Boolean IRange.Excludes(double a)
		{	if (a<kl) return true;
			if (a>km) return true;
			
			return false;
		}
		Boolean IRange.Excludes(IRange a)
		{	if (a.Low>km) return true;
			if (a.High<kl) return true;
			
			return false;
		}
		double IRange.Limit(double a)
		{	if (a>km) return (double)km;
			if (a<kl) return (double)kl;
			
			return a;
		}
		Boolean IRange.Intersects(IRange a)
		{	if (a.Low>km) return false;
			if (a.High<kl) return false;
			
			return true;
		}
		IRange IRange.Intersection(IRange a)
		{	if (a.Low<=km && a.High>=kl) return new RangeUS((UInt16)Math.Max((double)kl, a.Low), (UInt16)Math.Min((double)km, a.High));
			else throw new ArgumentOutOfRangeException("this and a", "this range does not intersect range r");
		}
		IRange IRange.Union(IRange a)
		{	if (Range.UseStrictUnion==false)
			{	return new RangeUS((UInt16)Math.Min((double)kl, a.Low), (UInt16)Math.Max((double)km, a.High));
			}
			else
			{	if (a.High>=kl && a.Low<=km) return new RangeUS((UInt16)Math.Min((double)kl, a.Low), (UInt16)Math.Max((double)km, a.High));
				else throw new ArgumentOutOfRangeException("this and a", "this range does not intersect range a using strict union assumptions");
			}
		}
		IRange IRange.Union(IRange a, Boolean isStrictUnion)
		{	if (isStrictUnion==false)
			{	return new RangeUS((UInt16)Math.Min((double)kl, a.Low), (UInt16)Math.Max((double)km, a.High));
			}
			else
			{	if (a.High>=kl && a.Low<=km) return new RangeUS((UInt16)Math.Min((double)kl, a.Low), (UInt16)Math.Max((double)km, a.High));
				else throw new ArgumentOutOfRangeException("this and a", "this range does not intersect range a using strict union assumptions");
			}
		}
	}	
}
