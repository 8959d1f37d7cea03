/*
 * Represents a closed interval of floats whose constructor puts the smaller bound in low and the
 * larger in high. Arithmetic operators shift or scale both bounds and rebuild the result through
 * that constructor; mixing in a double yields a RangeD instead. Containment, clamping,
 * intersection and union all read the two private fields. The explicit IRange members repeat these
 * checks with double inputs, so this range can be tested against ranges of other numeric types.
 */
using System;

namespace BrivaVik.Ranges
{

    public struct RangeF : IRange
    {
        #region Static members

        /// <summary>
        /// Boxes both values and calls the Equals override, then repeats the same field
        /// comparisons; ranges holding NaN therefore compare unequal, even to themselves.
        /// </summary>
        public static bool operator ==(RangeF r0, RangeF r1)
        {
            if (object.Equals(r0, r1)) return true;
            if (r0.low != r1.low) return false;
            if (r0.high != r1.high) return false;
            return true;
        }

        public static bool operator !=(RangeF r0, RangeF r1)
        {
            if (object.Equals(r0, r1)) return false;
            if (r0.low != r1.low) return true;
            if (r0.high != r1.high) return true;
            return false;
        }

        public static RangeF operator +(RangeF r, float v)
        {
            return (new RangeF(r.low + v, r.high + v));
        }

        public static RangeF operator +(float v, RangeF r)
        {
            return (new RangeF(r.low + v, r.high + v));
        }

        public static RangeF operator -(RangeF r, float v)
        {
            return (new RangeF(r.low - v, r.high - v));
        }

        public static RangeF operator *(RangeF r, float v)
        {
            // A negative factor flips the bounds, and the constructor reorders them: (1~3) * -2
            // gives -2 and -6, stored as -6~-2.
            return (new RangeF(r.low * v, r.high * v));
        }

        public static RangeF operator *(float v, RangeF r)
        {
            return (new RangeF(r.low * v, r.high * v));
        }

        public static RangeF operator /(RangeF r, float v)
        {
            // As with multiplication, a negative divisor is reordered by the constructor.
            return (new RangeF(r.low / v, r.high / v));
        }


        /// <summary>
        /// Each float bound is widened to double before the arithmetic, so the result keeps double
        /// precision.
        /// </summary>
        public static RangeD operator +(RangeF r, double v)
        {
            return (new RangeD(r.low + v, r.high + v));
        }

        public static RangeD operator +(double v, RangeF r)
        {
            return (new RangeD(r.low + v, r.high + v));
        }

        public static RangeD operator -(RangeF r, double v)
        {
            return (new RangeD(r.low - v, r.high - v));
        }

        public static RangeD operator *(RangeF r, double v)
        {
            return (new RangeD(r.low * v, r.high * v));
        }

        public static RangeD operator *(double v, RangeF r)
        {
            return (new RangeD(r.low * v, r.high * v));
        }

        public static RangeD operator /(RangeF r, double v)
        {
            return (new RangeD(r.low / v, r.high / v));
        }


        public static explicit operator RangeS(RangeF r)
        {
            // The casts truncate toward zero, so -1.7~2.9 becomes -1~2.
            return (new RangeS((short)r.low, (short)r.high));
        }

        public static explicit operator RangeI(RangeF r)
        {
            return (new RangeI((int)r.low, (int)r.high));
        }

        public static explicit operator RangeD(RangeF r)
        {
            return (new RangeD(r.low, r.high));
        }


        public static RangeF NaN
        {
            get
            {
                float n = float.NaN;
                return (new RangeF(n, n));
            }
        }

        #endregion


        #region Constructors

        public RangeF(RangeF r)
        {
            low = r.low;
            high = r.high;
        }

        /// <summary>
        /// Bounds may be passed in either order: RangeF(5, 2) stores low 2 and high 5. Equal bounds
        /// take the else branch, which gives the same result.
        /// </summary>
        public RangeF(float low, float high)
        {
            if (low < high)
            {
                this.low = low;
                this.high = high;
            }
            else
            {
                this.high = low;
                this.low = high;
            }
        }

        #endregion


        #region Properties

        /// <summary>
        /// These setters write the fields directly and do not reorder, so a caller can leave low
        /// above high.
        /// </summary>
        public float Low { get { return (low); } set { low = value; } }

        public float High { get { return (high); } set { high = value; } }

        /// <summary>
        /// Setting Length keeps low and moves high: with low 2, a Length of 3 sets high to 5, and a
        /// negative value puts high below low.
        /// </summary>
        public float Length { get { return (high - low); } set { high = low + value; } }

        #endregion


        #region Methods

        public RangeF Clone()
        {
            return (new RangeF(this));
        }

        /// <summary>
        /// Both bounds are inclusive. A NaN argument fails both comparisons, so it is reported as
        /// included.
        /// </summary>
        public bool Includes(float f)
        {
            if (f > high) return false;
            if (f < low) return false;
            return true;
        }

        public bool Excludes(float f)
        {
            return (Includes(f) == false);
        }

        /// <summary>
        /// True only when r lies entirely inside this range, endpoints included.
        /// </summary>
        public bool Includes(RangeF r)
        {
            if (r.high > high) return false;
            if (r.low < low) return false;
            return true;
        }

        public bool Excludes(RangeF r)
        {
            return (Includes(r) == false);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RangeF)) return false;
            RangeF r = (RangeF)obj;
            if (r.low != low) return false;
            if (r.high != high) return false;
            return true;
        }

        public float Limit(float f)
        {
            if (f > high) return high;
            if (f < low) return low;
            return f;
        }

        /// <summary>
        /// The third test covers the case where r contains this range without either of r's ends
        /// falling inside it: for 2~3 against 1~5, neither 1 nor 5 is in 2~3, but 1~5 includes 2~3.
        /// Ranges that only touch at an endpoint count as intersecting.
        /// </summary>
        public bool Intersects(RangeF r)
        {
            if (Includes(r.low) || Includes(r.high) || r.Includes(this)) return true;
            return false;
        }

        /// <summary>
        /// Only overlapping or touching ranges merge: 1~4 with 3~6 gives 1~6, while 1~2 with 5~6
        /// throws.
        /// </summary>
        public RangeF Union(RangeF r)
        {
            if (Intersects(r)) return new RangeF(Math.Min(low, r.low), Math.Max(high, r.high));
            else throw new ArgumentOutOfRangeException("r", "no intersection");
        }

        public RangeF Intersection(RangeF r)
        {
            if (Intersects(r)) return new RangeF(Math.Max(low, r.low), Math.Min(high, r.high));
            else throw new ArgumentOutOfRangeException("r", "no intersection");
        }

        /// <summary>
        /// Equal ranges give equal hashes: 2~3 hashes to 6.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)(low * high);
        }

        public override string ToString()
        {
            return (low.ToString() + "~" + high.ToString());
        }

        public string ToString(string format)
        {
            return (low.ToString(format) + "~" + high.ToString(format));
        }

        #endregion


        #region IRange Members

        double IRange.Low { get { return (low); } }

        double IRange.High { get { return (high); } }

        double IRange.Length { get { return (Length); } }

        IRange IRange.Clone()
        {
            return ((IRange)new RangeF(this));
        }

        bool IRange.Includes(double a)
        {
            if (a < low) return false;
            if (a > high) return false;
            return true;
        }

        /// <summary>
        /// Both of a's ends must lie within this range.
        /// </summary>
        bool IRange.Includes(IRange a)
        {
            if (a.Low < low) return false;
            if (a.Low > high) return false;
            if (a.High < low) return false;
            if (a.High > high) return false;
            return true;
        }

        bool IRange.Excludes(double a)
        {
            if (a < low) return true;
            if (a > high) return true;
            return false;
        }

        /// <summary>
        /// True only when the ranges are disjoint. The struct's own Excludes(RangeF) is the
        /// negation of full containment, so for 1~5 and 4~8 this returns false while
        /// Excludes(RangeF) returns true.
        /// </summary>
        bool IRange.Excludes(IRange a)
        {
            if (a.Low > high) return true;
            if (a.High < low) return true;
            return false;
        }

        double IRange.Limit(double a)
        {
            if (a > high) return high;
            if (a < low) return low;
            return a;
        }

        bool IRange.Intersects(IRange a)
        {
            if (a.Low > high) return false;
            if (a.High < low) return false;
            return true;
        }

        IRange IRange.Intersection(IRange a)
        {
            if ((a.Low <= high) && (a.High >= low))
                return ((IRange)new RangeF((float)Math.Max(low, a.Low), (float)Math.Min(high, a.High)));
            throw new ArgumentOutOfRangeException("a", "no intersection");
        }

        IRange IRange.Union(IRange a)
        {
            // When the static Range.UseStrictUnion flag is set, this follows the same rule as
            // Union(a, true); otherwise it delegates to the non-strict overload.
            if (Range.UseStrictUnion)
            {
                if (a.Low <= high)
                {
                    if (a.High >= low) return ((IRange)new RangeF((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High)));
                }
                throw new ArgumentOutOfRangeException("a", "no intersection");
            }
            return (((IRange)this).Union(a, false));
        }

        IRange IRange.Union(IRange a, bool strict)
        {
            if (strict)
            {
                if (a.Low <= high)
                {
                    if (a.High >= low) return ((IRange)new RangeF((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High)));
                }
                throw new ArgumentOutOfRangeException("a", "no intersection");
            }
            // The non-strict path spans any gap between the two ranges: 1~2 with 5~6 gives 1~6.
            return ((IRange)new RangeF((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High)));
        }

        #endregion


        #region Private fields

        /// <summary>
        /// The constructors keep low no greater than high, but the property setters do not enforce
        /// it.
        /// </summary>
        float low, high;

        #endregion
    }

}
