using System;
using System.Globalization;


namespace BrivaVik.Ranges
{
    /// <summary>
    /// Interval of doubles whose endpoints are each open or closed. Bounds are stored as given and
    /// never reordered, so low may exceed high.
    /// </summary>
    public struct IntervalD : IRange
    {
        /// <summary>
        /// Determines if two objects are equivalent.
        /// </summary>
        public static bool operator ==(IntervalD r0, IntervalD r1)
        {
            // object.Equals boxes both values and calls the Equals override, which compares the
            // same four fields. The field comparison below only runs when that returns false.
            if (object.Equals(r0, r1))
            {
                return true;
            }
            return
                (r0.low == r1.low) &&
                (r0.high == r1.high) &&
                (r0.minType == r1.minType) &&
                (r0.maxType == r1.maxType);
        }

        /// <summary>
        /// Determines if two objects are different.
        /// </summary>
        public static bool operator !=(IntervalD r0, IntervalD r1)
        {
            if (object.Equals(r0, r1))
            {
                return false;
            }
            return
                (r0.low != r1.low) ||
                (r0.high != r1.high) ||
                (r0.minType != r1.minType) ||
                (r0.maxType != r1.maxType);
        }

        /// <summary>
        /// Offsets an interval.
        /// </summary>
        public static IntervalD operator +(IntervalD r, double v)
        {
            // Offsetting keeps both endpoint types, e.g. [1,3) + 2 gives [3,5).
            return new IntervalD(r.minType, r.low + v, r.high + v, r.maxType);
        }
        /// <summary>
        /// Offsets an interval.
        /// </summary>
        public static IntervalD operator +(double v, IntervalD r)
        {
            return new IntervalD(r.minType, r.low + v, r.high + v, r.maxType);
        }

        /// <summary>
        /// Offsets an interval.
        /// </summary>
        public static IntervalD operator -(IntervalD r, double v)
        {
            return new IntervalD(r.minType, r.low - v, r.high - v, r.maxType);
        }


        /// <summary>
        /// Scales an interval.
        /// </summary>
        public static IntervalD operator *(IntervalD r, double v)
        {
            // Scaling keeps endpoint types and does not swap bounds. A negative factor leaves low
            // above high, e.g. [1,3] * -2 gives low -2 and high -6.
            return new IntervalD(r.minType, r.low * v, r.high * v, r.maxType);
        }
        /// <summary>
        /// Scales an interval.
        /// </summary>
        public static IntervalD operator *(double v, IntervalD r)
        {
            return new IntervalD(r.minType, r.low * v, r.high * v, r.maxType);
        }

        /// <summary>
        /// Scales an interval.
        /// </summary>
        public static IntervalD operator /(IntervalD r, double v)
        {
            // Division follows IEEE rules, so a zero divisor yields infinities or NaN instead of
            // throwing.
            return new IntervalD(r.minType, r.low / v, r.high / v, r.maxType);
        }


        /// <summary>
        /// Converts an interval to a RangeF.
        /// </summary>
        public static explicit operator RangeF(IntervalD r)
        {
            // Endpoint types are dropped. Bounds are also narrowed to float.
            return new RangeF((float)r.low, (float)r.high);
        }

        /// <summary>
        /// Converts an interval to a RangeD.
        /// </summary>
        public static explicit operator RangeD(IntervalD r)
        {
            return new RangeD(r.low, r.high);
        }


        /// <summary>
        /// Creates an open interval.
        /// </summary>
        public static IntervalD OpenInterval(double low, double high)
        {
            return new IntervalD('(', low, high, ')');
        }

        /// <summary>
        /// Creates a closed interval.
        /// </summary>
        public static IntervalD ClosedInterval(double low, double high)
        {
            return new IntervalD('[', low, high, ']');
        }


        /// <summary>
        /// Gets the lower bound of the interval.
        /// </summary>
        public double Low
        {
            get { return low; }
            set { low = value; }
        }

        /// <summary>
        /// Gets the upper bound of the interval.
        /// </summary>
        public double High
        {
            get { return high; }
            set { high = value; }
        }

        /// <summary>
        /// Gets the length of the interval.
        /// </summary>
        public double Length
        {
            get { return high - low; }
            // Only high moves; low stays fixed. For example, Length = 4 on [1,2] gives high 5.
            set { high = low + value; }
        }


        /// <summary>
        /// Gets the type of endpoint of the upper interval. 
        /// </summary>
        public IntervalD.EndpointTypes MaxType
        {
            get { return maxType; }
            set { maxType = value; }
        }

        /// <summary>
        /// Gets the type of endpoint of the lower interval.
        /// </summary>
        public IntervalD.EndpointTypes MinType
        {
            get { return minType; }
            set { minType = value; }
        }


        /// <summary>
        /// Defines the type endpoints for IntervalD.
        /// </summary>
        public enum EndpointTypes
        {
            /// <summary>
            /// Denotes open endpoint (values less that this endpoint are included, values >= are excluded). The endpoint is not included.
            /// </summary>
            Open = 0,

            /// <summary>
            /// Represents close endpoint (values greater that this endpoint are excluded, values <= are included). The endpoint is included.
            /// </summary>
            Closed = 1,
        }

        private double low, high;
        /// <summary>
        /// In default(IntervalD) both endpoints are Open (value 0) and both bounds are 0, so it
        /// includes no value.
        /// </summary>
        private EndpointTypes minType, maxType;

        /// <summary>
        /// Constructs an interval from a string. Format examples: (0, 1), [5.25, 10.1], [0,2).
        /// </summary>
        /// <param name="str"></param>
        public IntervalD(string str)
        {
            double f0 = 0.0f;
            double f1 = 0.0f;
            try
            {
                // The first and last characters must be endpoint markers. The text between them is
                // split at commas and parsed with the invariant culture. For example, "[0.5, 2)"
                // gives closed 0.5 and open 2. Parts after the second are ignored. Any failure,
                // including null, empty input or a missing comma, is rethrown as
                // ArgumentException.
                minType = interpretEndpoint(str[0]);
                maxType = interpretEndpoint(str[str.Length - 1]);
                str = str.Substring(1, str.Length - 2);
                string[] strs = str.Split(',');
                f0 = double.Parse(strs[0], CultureInfo.InvariantCulture);
                f1 = double.Parse(strs[1], CultureInfo.InvariantCulture);
                low = f0;
                high = f1;
            }
            catch (Exception ex) { throw new ArgumentException("Invalid parameters used to construct IntervalF object."); }
        }

        /// <summary>
        /// Construct an interval from another interval.
        /// </summary>
        public IntervalD(IntervalD i)
        {
            low = i.low;
            high = i.high;
            maxType = i.maxType;
            minType = i.minType;
        }

        /// <summary>
        /// Constructs an interval from its defining data.
        /// </summary>
        /// <param name="lowEndpointType">The type of endpoint of the lower limit of the interval. This must be either Open or Closed.</param>
        /// <param name="low">The lower limit of values in the interval.</param>
        /// <param name="high">The upper limit of values in the interval.</param>
        /// <param name="highEndpointType">The type of endpoint of the upper limit of the interval. This must be either Open or Closed.</param>
        public IntervalD(char lowEndpointType, double low, double high, char highEndpointType)
        {
            // Each side is mapped separately so the exception names the failing endpoint. Either
            // bracket of a pair is accepted on either side.
            try { this.minType = interpretEndpoint(lowEndpointType); }
            catch (Exception ex) { throw new ArgumentOutOfRangeException("Invalid lower endpoint passed to constructor."); }
    
            try { this.maxType = interpretEndpoint(highEndpointType); }
            catch (Exception ex) { throw new ArgumentOutOfRangeException("Invalid upper endpoint passed to constructor."); }

            this.low = low;
            this.high = high;
        }

        /// <summary>
        /// Constructs an interval from its defining data.
        /// </summary>
        /// <param name="lowEndpointType">The type of endpoint of the lower limit of the interval. This must be either Open or Closed.</param>
        /// <param name="low">The lower limit of values in the interval.</param>
        /// <param name="high">The upper limit of values in the interval.</param>
        /// <param name="highEndpointType">The type of endpoint of the upper limit of the interval. This must be either Open or Closed.</param>
        public IntervalD(EndpointTypes lowEndpointType, double low, double high, EndpointTypes highEndpointType)
        {
            // Guards against integers cast to the enum that are neither 0 nor 1.
            if (lowEndpointType != EndpointTypes.Closed && lowEndpointType != EndpointTypes.Open)
            {
                throw new ArgumentOutOfRangeException("Invalid lower endpoint passed to constructor.");
            }
            if (highEndpointType != EndpointTypes.Closed && highEndpointType != EndpointTypes.Open)
            {
                throw new ArgumentOutOfRangeException("Invalid upper endpoint passed to constructor.");
            }

            minType = lowEndpointType;
            maxType = highEndpointType;
            this.low = low;
            this.high = high;
        }

        /// <summary>
        /// Opening and closing forms map to the same type, so the character's position is not
        /// checked.
        /// </summary>
        private EndpointTypes interpretEndpoint(char a)
        {
            switch (a)
            {
                case '[': return EndpointTypes.Closed;
                case ']': return EndpointTypes.Closed;
                case '(': return EndpointTypes.Open;
                case ')': return EndpointTypes.Open;
                default:
                    {
                        throw new ArgumentOutOfRangeException("Invalid endpoint character given.");
                    }
            }
        }


        /// <summary>
        /// Returns a copy in the form of an IntervalD object.
        /// </summary>
        /// <returns>IntervalD</returns>
        public IntervalD Clone()
        {
            // IntervalD is a struct, so this copy is independent of the original.
            return new IntervalD(this);
        }

        /// <summary>
        /// Returns true if the given value falls within the intervale.
        /// </summary>
        /// <param name="f">Value to test.</param>
        /// <returns>True if value falls in the interval, false otherwise.</returns>
        public bool Includes(double f)
        {
            // A value equal to a bound is decided by that bound's endpoint type. For example, in
            // [0,1) the value 0 is included and 1 is excluded.
            if (f < low)
            {
                return false;
            }
            if (f == low)
            {
                if (minType == IntervalD.EndpointTypes.Open)
                {
                    return false;
                }
            }
            if (high < f)
            {
                return false;
            }
            if (high == f)
            {
                if (maxType == IntervalD.EndpointTypes.Open)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true if the given value DOES NOT fall within the interval.
        /// </summary>
        /// <param name="f">Value to test.</param>
        /// <returns>True if value DOES NOT fall in the interval, false otherwise.</returns>
        public bool Excludes(double f)
        {
            return (Includes(f) == false);
        }


        /// <summary>
        /// Tests if one interval is the same as another.
        /// </summary>
        /// <param name="obj">Interval to compare against this interval.</param>
        /// <returns>True if the intervals are the same, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (obj is IntervalD)
            {
                IntervalD i = (IntervalD)obj;
                if (i.minType != minType)
                {
                    return false;
                }
                if (i.low != low)
                {
                    return false;
                }
                if (i.high != high)
                {
                    return false;
                }
                return (i.maxType == maxType);

            }
            return false;
        }

        /// <summary>
        /// Generates basic hash code.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Equal intervals give equal hashes, as the Equals contract requires; endpoint types
            // are ignored. The product is truncated, e.g. [2,3.5] hashes to 7, and every interval
            // with a zero bound hashes to 0.
            return (int)(low * high);
        }

        /// <summary>
        /// Generates a string representation of this interval.
        /// </summary>
        /// <returns>String representation of this interval.</returns>
        public override string ToString()
        {
            // The invariant culture makes the output readable again by the string constructor,
            // e.g. "[0.5,2)".
            object[] tmp = [minType == EndpointTypes.Closed ? '[' : '(', low.ToString(CultureInfo.InvariantCulture), ',', high.ToString(CultureInfo.InvariantCulture), maxType == EndpointTypes.Closed ? ']' : ')'];
            return string.Concat(tmp);
        }

        /// <summary>
        /// Generates a string representation of this interval using the supplied format string to convert the number as strings.
        /// </summary>
        /// <returns>String representation of this interval.</returns>
        public string ToString(string format)
        {
            // Uses the current culture. Where that culture's decimal separator is a comma, the
            // result cannot be parsed back by the string constructor.
            object[] tmp = [minType == EndpointTypes.Closed ? '[' : '(', low.ToString(format), ',', high.ToString(format), maxType == EndpointTypes.Closed ? ']' : ')'];
            return string.Concat(tmp);
        }


        double IRange.Low
        {
            get
            {
                return low;
            }
        }
        double IRange.High
        {
            get
            {
                return high;
            }
        }
        double IRange.Length
        {
            get
            {
                return Length;
            }
        }

        
        /// <summary>
        /// Returns a copy in the form of an IRange object.
        /// </summary>
        /// <returns>IRange</returns>
        IRange IRange.Clone()
        {
            return (new IntervalD(this));
        }

        /// <summary>
        /// Returns true if the given value falls within the interval.
        /// </summary>
        bool IRange.Includes(double a)
        {
            // Values outside the bounds are rejected first; the endpoint-aware Includes settles
            // the boundary cases.
            if (a < low)
            {
                return false;
            }
            if (a > high)
            {
                return false;
            }
            return Includes(a);
        }

        /// <summary>
        /// Returns true if the given range falls completely within the interval.
        /// </summary>
        bool IRange.Includes(IRange a)
        {
            // Compares bounds only and ignores this interval's endpoint types, so (0,1) reports
            // [0,1] as included.
            if (a.Low < low)
            {
                return false;
            }
            if (a.Low > high)
            {
                return false;
            }
            if (a.High < low)
            {
                return false;
            }
            if (a.High > high)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true if a given value falls outside the interval.
        /// </summary>
        bool IRange.Excludes(double a)
        {
            if (a < low)
            {
                return true;
            }
            if (a > high)
            {
                return true;
            }
            return Excludes(a);
        }

        /// <summary>
        /// Returns true if a given range falls completely outside the interval.
        /// </summary>
        bool IRange.Excludes(IRange a)
        {
            // True only when the range lies wholly past one bound. A range that touches an open
            // endpoint still counts as overlapping.
            if (a.Low > high)
            {
                return true;
            }
            if (a.High < low)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Generate point in range by adjusting value by the minimum number necessary to keep it within the range.
        /// </summary>
        double IRange.Limit(double a)
        {
            // Clamps to the bounds whatever the endpoint types, so the result can equal an open
            // endpoint that Includes rejects.
            if (a > high)
            {
                return high;
            }
            else if (a < low)
            {
                return low;
            }
            return a;
        }

        /// <summary>
        /// Returns true if this range intersects another range
        /// </summary>
        bool IRange.Intersects(IRange a)
        {
            // Touching bounds count as intersecting, whatever the endpoint types.
            if (a.Low > high)
            {
                return false;
            }
            if (a.High < low)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the intersection of this range and another range.
        /// </summary>
        IRange IRange.Intersection(IRange a)
        {
            // The result is a RangeD, so endpoint types are lost. For example, (0,5) and [3,8]
            // give 3..5.
            if ((a.Low <= high) && (a.High >= low))
            {
                return new RangeD(Math.Max(low, a.Low), Math.Min(high, a.High));
            }
            throw new NoIntersectionException();
        }

        /// <summary>
        /// Returns the union of this range and an other range.
        /// </summary>
        IRange IRange.Union(IRange a)
        {
            // The global Range.UseStrictUnion flag decides whether disjoint ranges throw or are
            // bridged. Non-strict, [0,1] and [3,4] give 0..4.
            if (Range.UseStrictUnion == true)
            {
                if (a.High >= low)
                {
                    if (a.Low <= high)
                    {
                        return new RangeD(Math.Min(low, a.Low), Math.Max(high, a.High));
                    }
                    throw new NoIntersectionException();
                }
                throw new NoIntersectionException();
            }
            return (IRange)new RangeD(Math.Min(low, a.Low), Math.Max(high, a.High));
        }

        /// <summary>
        /// Returns the union of this range and an other range using the given strictness flag.
        /// </summary>
        IRange IRange.Union(IRange a, bool strict)
        {
            // Same rules as Union(IRange), with strictness passed in instead of read from
            // Range.UseStrictUnion.
            if (strict == true)
            {
                if (a.High >= low)
                {
                    if (a.Low <= high)
                    {
                        return new RangeD(Math.Min(low, a.Low), Math.Max(high, a.High));
                    }
                    throw new NoIntersectionException();
                }
                throw new NoIntersectionException();
            }
            return new RangeD(Math.Min(low, a.Low), Math.Max(high, a.High));
        }
    }
}
