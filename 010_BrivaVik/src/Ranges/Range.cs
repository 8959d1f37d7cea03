/*
 * Closed interval of doubles whose bounds and copying come from subclasses through the protected
 * abstract accessors, and every check reads the bounds only through them. Intersection and Union
 * return a new RangeD, and the explicit IRange members forward to the same code.
 */
namespace BrivaVik.Ranges
{
	public abstract class Range : IRange
	{//methods
		protected abstract object clone();
		protected abstract double getLow();
		protected abstract void setLow(double v);
		protected abstract double getHigh();
		protected abstract void setHigh(double v);

		public Range Clone()
			{ return (Range) clone(); }
		public virtual bool Includes(double d)
		{ if (double.IsNaN(d)) return false;
			if (d > getHigh()) return false;
			if (d < getLow()) return false;
			return true;
		}
		public virtual bool Excludes(double d)
			{ return Includes(d) == false; }
		/// <summary>
		/// True when r lies wholly inside, with both ends inclusive: {0:10} includes {0:4} but not
		/// {-1:4}.
		/// </summary>
		public virtual bool Includes(IRange r)
		{ if (r.High > getHigh()) return false;
			if (r.Low < getLow()) return false;
			return true;
		}
		public virtual bool Excludes(IRange r)
			{ return Includes(r) == false; }
		public virtual double Limit(double d)
		{ if (d > getHigh()) return getHigh();
			if (d < getLow()) return getLow();
			return d; }
		/// <summary>
		/// The third test catches r covering this entirely, e.g. this {2:3} and r {0:10}, where
		/// neither end of r falls inside.
		/// </summary>
		public virtual bool Intersects(IRange r)
		{ if (Includes(r.Low)) return true;
			if (Includes(r.High)) return true;
			if (r.Includes(this)) return true;
			return false;
		}
		/// <summary>
		/// Takes the larger low and the smaller high: {0:5} with {3:8} gives {3:5}, and disjoint
		/// ranges throw.
		/// </summary>
		public RangeD Intersection(IRange r)
		{ if (Intersects(r)) return new RangeD(
			System.Math.Max(getLow(), r.Low),
			System.Math.Min(getHigh(), r.High));
			throw new NoIntersectionException();
		}
		public RangeD Union(IRange r)
			{ return Union(r, UseStrictUnion); }
		/// <summary>
		/// Without strict, a gap is bridged: {0:1} with {4:5} gives {0:5}. With strict, it throws
		/// unless the ranges intersect.
		/// </summary>
		public RangeD Union(IRange r, bool strict)
		{ if (strict == false || Intersects(r)) return new RangeD(
			System.Math.Min(getLow(), r.Low),
			System.Math.Max(getHigh(), r.High));
			throw new NoIntersectionException();
		}
		public override bool Equals(object obj)
		{ if (obj is IRange a)
			{ if (a.Low != getLow()) return false;
				return (a.High == getHigh());
			}
			return false;
		}

		public override int GetHashCode()
		{ return (int) (getLow() * getHigh()); }
		public override string ToString()
		{ var sa = new [] {
			"{", $"{getLow()}", ":", $"{getHigh()}", "}"};
			return string.Concat(sa);
		}
		public virtual string ToString(string format)
		{ var sa = new [] {
			"{", $"{getLow().ToString(format)}", ":", $"{getHigh().ToString(format)}", "}"};
			return string.Concat(sa);
		}

		/// <summary>
		/// Static, so it is shared by all ranges and decides how the one-argument Union behaves.
		/// </summary>
		public static bool UseStrictUnion = false;

		double IRange.Low
			{ get { return getLow(); } }
		double IRange.High
			{ get { return getHigh(); } }
		double IRange.Length
			{ get { return getHigh() - getLow(); } }
		IRange IRange.Clone()
			{ return (IRange) clone(); }
		IRange IRange.Intersection(IRange a)
			{ return (IRange) Intersection(a); }
		IRange IRange.Union(IRange a)
			{ return (IRange) Union(a); }
		IRange IRange.Union(IRange a, bool b)
			{ return (IRange) Union(a, b); }
	}
}
