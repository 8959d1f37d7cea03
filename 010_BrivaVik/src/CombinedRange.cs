using System;
using BrivaVik.Ranges;
using Range = BrivaVik.Ranges.Range;

/// <summary>
/// Max/Min of Low/High
/// </summary>
internal sealed class CombinedRange: Range
{	private IRange r0;
	private IRange r1;

	/// <summary>
	/// Gets the lowest value in the range
	/// </summary>
	public double ReadLow()
	{	return getLow();
	}
	/// <summary>
	/// Setting the lowest value is not supported
	/// </summary>
	public void WriteLow(double value)
	{	throw new NotSupportedException();
	}
	/// <summary>
	/// Gets the highest value in the range
	/// </summary>
	public double ReadHigh()
	{	return getHigh();
	}
	/// <summary>
	/// Setting the highest value is not supported
	/// </summary>
	public void WriteHigh(double value)
	{	throw new NotSupportedException();
	}
	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="r">The range to copy</param>
	public CombinedRange(CombinedRange r)
	{	r0=r.r0;
		// The copy shares r0 and r1 with the source, so both follow the same inputs.
		r1=r.r1;
	}
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="r0">The first range</param>
	/// <param name="r1">The second range</param>
	public CombinedRange(IRange r0, IRange r1)
	{	this.r0=r0;
		this.r1=r1;
	}
	/// <summary>
	/// Return a copy of the range
	/// </summary>
	/// <returns>A copy of the current range</returns>
	public CombinedRange Copy()
	{	return (CombinedRange)clone();
	}
	protected override object clone()
	{	return new CombinedRange(this);
	}
	/// <summary>
	/// Bounds are read from r0 and r1 on every call, so later changes to either input show through.
	/// Without strict union the result spans any gap: [0,1] and [5,6] give Low 0 and High 6. With
	/// strict union, disjoint inputs throw instead.
	/// </summary>
	protected override double getLow()
	{	if (Range.UseStrictUnion==false) return Math.Min(r0.Low, r1.Low);
		else
		{	if (r0.Intersects(r1)==true) return Math.Min(r0.Low, r1.Low);

			throw new NoIntersectionException("strict union requested");
		}
	}
	protected override void setLow(double value)
	{	throw new NotSupportedException();
	}
	protected override double getHigh()
	{	if (Range.UseStrictUnion==false) return Math.Max(r0.High, r1.High);
		else
		{	if (r0.Intersects(r1)==true) return Math.Max(r0.High, r1.High);

			throw new NoIntersectionException("strict union requested");
		}
	}
	protected override void setHigh(double value)
	{	throw new NotSupportedException();
	}
}
