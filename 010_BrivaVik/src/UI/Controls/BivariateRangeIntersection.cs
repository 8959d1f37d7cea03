/*
 * BivariateRangeIntersection is a read-only range whose ends come from the overlap of two other
 * ranges. The ends are recomputed on every read, so they follow any later change to those ranges.
 * Every setter throws NotSupportedException.
 */
using System;
using BrivaVik.Ranges;

sealed class BivariateRangeIntersection : BrivaVik.Ranges.Range
{
  private IRange range0;
  private IRange range1;

  public double Low0
  {
    get { return getLow(); }
    set { throw new NotSupportedException(); }
  }
  public double High0
  {
    get { return getHigh(); }
    set { throw new NotSupportedException(); }
  }
  public double Length0
  {
    get { return High0-Low0; }
  }

  /// <summary>
  /// The copy shares the same two range objects rather than copying them.
  /// </summary>
  public BivariateRangeIntersection (BivariateRangeIntersection i)
  {
    range0 = i.range0;
    range1 = i.range1;
  }
  public BivariateRangeIntersection (IRange range0, IRange range1)
  {
    this.range0 = range0;
    this.range1 = range1;
  }

  public BivariateRangeIntersection Clone ()
  {
    return (BivariateRangeIntersection)clone();
  }

  protected override object clone()
  {
    return new BivariateRangeIntersection(this);
  }

  /// <summary>
  /// For ranges 1..5 and 3..8 the low end is 3 and the high end is 5. Reading either end throws
  /// when the two ranges do not overlap.
  /// </summary>
  protected override double getLow()
  {
    if (range0.Intersects(range1))
      return Math.Max(range0.Low, range1.Low);
    throw new NoIntersectionException("No intersection");
  }

  protected override void setLow(double a)
  {
    throw new NotSupportedException();
  }

  protected override double getHigh()
  {
    if (range0.Intersects(range1))
      return Math.Min(range0.High, range1.High);
    throw new NoIntersectionException("No intersection");
  }

  protected override void setHigh(double a)
  {
    throw new NotSupportedException();
  }
}
