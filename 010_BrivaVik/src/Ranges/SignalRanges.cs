using System;
using BrivaVik.Units;

namespace BrivaVik.Ranges
{
    /// <summary>
    /// A range is a low/high pair of values.
    /// The first value must be smaller or equal to the second.
    /// </summary>
    public struct RangeL : IRange
    {
        /// <summary>
        /// The two-value constructor sets up _low &lt;= _high. The Low, High and Length setters and
        /// the IRange constructor assign without reordering, so callers of those must keep the
        /// order themselves.
        /// </summary>
        private long _low;
        private long _high;

        /// <summary>
        /// A match from Object.Equals, which boxes and calls the Equals override, returns true at
        /// once. The field checks decide every other case.
        /// </summary>
        static public bool operator ==( RangeL r0, RangeL r1 )
        {
            if ( Object.Equals( r0, r1 ) )
                return true;
            if ( r0._low != r1._low )
                return false;
            if ( r0._high != r1._high )
                return false;

            return true;
        }
        static public bool operator !=( RangeL r0, RangeL r1 )
        {
            if ( Object.Equals( r0, r1 ) )
                return false;
            if ( r0._low != r1._low )
                return true;
            if ( r0._high != r1._high )
                return true;

            return false;
        }

        /// <summary>
        /// long converts to double exactly only up to 2^53: 9007199254740993 becomes
        /// 9007199254740992 in the resulting RangeD.
        /// </summary>
        static public RangeD operator +( RangeL r, double d )
        {
            return new RangeD( r._low + d, r._high + d );
        }
        static public RangeD operator +( double d, RangeL r )
        {
            return new RangeD( r._low + d, r._high + d );
        }

        static public RangeD operator -( RangeL r, double d )
        {
            return new RangeD( r._low - d, r._high - d );
        }

        static public RangeD operator *( RangeL r, double d )
        {
            return new RangeD( r._low * d, r._high * d );
        }
        static public RangeD operator *( double d, RangeL r )
        {
            return new RangeD( r._low * d, r._high * d );
        }

        static public RangeD operator /( RangeL r, double d )
        {
            return new RangeD( r._low / d, r._high / d );
        }

        /// <summary>Returns the low end of the range.</summary>
        public long Low { get { return _low; } set { _low = value; } }
        /// <summary>Returns the high end of the range.</summary>
        public long High { get { return _high; } set { _high = value; } }
        /// <summary>Gets the size of the range; the high minus the low.</summary>
        public long Length { get { return _high - _low; } set { _high = _low + value; } }

        /// <summary>Creates a new range with the same values as the range supplied.</summary>
        /// <param name="r">The range to copy.</param>
        public RangeL( RangeL r )
        {
            _low = r._low;
            _high = r._high;
        }
        /// <summary>Creates a new range with the same values as the range supplied.</summary>
        /// <param name="r">The range to copy.</param>
        public RangeL( IRange r )
        {
            // There is no null check, so a null r throws NullReferenceException. Casting double to
            // long truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
            _low = (long)r.Low;
            _high = (long)r.High;
        }
        /// <summary>Creates a new range between the values supplied.</summary>
        /// <param name="low">The low end of the range.</param>
        /// <param name="high">The high end of the range.</param>
        public RangeL( long low, long high )
        {
            // Equal limits are kept as given; otherwise the smaller value goes to _low.
            if ( low <= high )
            {
                _low = low;
                _high = high;
            }
            else
            {
                _low = high;
                _high = low;
            }
        }

        /// <summary>Returns a new range with the same values as this one.</summary>
        /// <returns>A copy of this range.</returns>
        public RangeL Clone()
        {
            return new RangeL( this );
        }

        /// <summary>Returns if the value supplied is within the range we represent, inclusive of the ends.</summary>
        /// <param name="i">The integer value we need to see is inside our range, or not.</param>
        /// <returns>Returns true only if the integer is within our range.</returns>
        public bool Includes( long i )
        {
            if ( _high < i )
                return false;
            if ( i < _low )
                return false;
            return true;
        }
        public bool Excludes( long i )
        {
            return Includes( i ) == false;
        }
        /// <summary>Returns if the range supplied is within the range we represent, inclusive of the ends.</summary>
        /// <param name="r">The range we need to see is inside our range, or not.</param>
        /// <returns>Returns true only if the range is within our range.</returns>
        public bool Includes( RangeL r )
        {
            if ( r._high > _high )
                return false;
            if ( r._low < _low )
                return false;
            return true;
        }
        public bool Excludes( RangeL r )
        {
            return Includes( r ) == false;
        }

        public long Limit( long i )
        {
            if ( i > _high )
                return _high;
            if ( i < _low )
                return _low;
            return i;
        }

        /// <summary>
        /// The ranges overlap if either end of r lies in this range or r encloses this one;
        /// touching ends count.
        /// </summary>
        public bool Intersects( RangeL r )
        {
            if ( Includes( r._low ) == false )
                if ( Includes( r._high ) == false )
                    if ( r.Includes( this ) == false )
                        return false;
            return true;
        }

        /// <summary>
        /// This is always strict: disjoint ranges throw ArgumentOutOfRangeException rather than
        /// merging.
        /// </summary>
        public RangeL Union( RangeL r )
        {
            if ( Intersects( r ) )
                return new RangeL( Math.Min( _low, r._low ), Math.Max( _high, r._high ) );
            throw new ArgumentOutOfRangeException( "r0", "The ranges don't intersect, cannot perform the union operation." );
        }
        public RangeL Intersection( RangeL r )
        {
            if ( Intersects( r ) )
                return new RangeL( Math.Max( _low, r._low ), Math.Min( _high, r._high ) );
            throw new ArgumentOutOfRangeException( "r0", "The ranges don't intersect, cannot perform the intersection operation." );
        }

        public override bool Equals( object? obj )
        {
            if ( obj is RangeL r )
            {
                if ( r._low != _low )
                    return false;
                if ( r._high != _high )
                    return false;
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The long product is truncated to its low 32 bits. [2,3] hashes to 6, and any range
            // with a zero limit hashes to 0.
            return (int)( _low * _high );
        }

        public override string ToString()
        {
            // This uses a hyphen rather than the comma RangeSB and RangeUS print, so negative
            // limits read like [-5--3] for -5..-3.
            return $"[{_low}-{_high}]";
        }
        public string ToString( string format )
        {
            return $"[{_low.ToString( format )}-{_high.ToString( format )}]";
        }

        // IRange interface
        double IRange.Low { get { return _low; } }
        /// <summary>
        /// Limits beyond 2^53 in magnitude lose precision when read through IRange.
        /// </summary>
        double IRange.High { get { return _high; } }
        double IRange.Length { get { return Length; } }
        IRange IRange.Clone()
        {
            return new RangeL( this );
        }
        bool IRange.Includes( double a )
        {
            if ( a < _low )
                return false;
            if ( a > _high )
                return false;
            return true;
        }
        bool IRange.Includes( IRange a )
        {
            if ( a.Low < _low )
                return false;
            if ( a.Low > _high )
                return false;
            if ( a.High < _low )
                return false;
            if ( a.High > _high )
                return false;
            return true;
        }
        bool IRange.Excludes( double a )
        {
            if ( a < _low )
                return true;
            if ( a > _high )
                return true;
            return false;
        }
        /// <summary>
        /// This tests full separation, so a partly overlapping range is neither included nor
        /// excluded.
        /// </summary>
        bool IRange.Excludes( IRange a )
        {
            if ( a.Low > _high )
                return true;
            if ( a.High < _low )
                return true;
            return false;
        }
        double IRange.Limit( double a )
        {
            if ( a > _high )
                return _high;
            if ( a < _low )
                return _low;
            return a;
        }
        bool IRange.Intersects( IRange a )
        {
            if ( a.Low > _high )
                return false;
            if ( a.High < _low )
                return false;
            return true;
        }
        /// <summary>
        /// Math.Max and Math.Min run on doubles here, and the cast back to long truncates a
        /// fractional limit taken from a.
        /// </summary>
        IRange IRange.Intersection( IRange a )
        {
            if ( a.Low <= _high )
                if ( a.High >= _low )
                    return new RangeL( (long)Math.Max( _low, a.Low ), (long)Math.Min( _high, a.High ) );
            throw new ArgumentOutOfRangeException( "r0", "The ranges don't intersect, cannot perform the intersection operation." );
        }
        IRange IRange.Union( IRange a )
        {
            // With Range.UseStrictUnion off, disjoint ranges merge into their bounding range:
            // [1,2] and [5,6] give [1,6].
            if ( Range.UseStrictUnion == false )
                return new RangeL( (long)Math.Min( _low, a.Low ), (long)Math.Max( _high, a.High ) );
            if ( a.Low <= _high )
                if ( a.High >= _low )
                    return new RangeL( (long)Math.Min( _low, a.Low ), (long)Math.Max( _high, a.High ) );
            throw new ArgumentOutOfRangeException( "r0", "The ranges don't intersect, cannot perform the union operation." );
        }
        /// <summary>
        /// The strictness comes from the argument here, not from Range.UseStrictUnion.
        /// </summary>
        IRange IRange.Union( IRange a, bool strict )
        {
            if ( strict == false )
                return new RangeL( (long)Math.Min( _low, a.Low ), (long)Math.Max( _high, a.High ) );
            if ( a.High >= _low )
                if ( a.Low <= _high )
                    return new RangeL( (long)Math.Min( _low, a.Low ), (long)Math.Max( _high, a.High ) );
            throw new ArgumentOutOfRangeException( "r0", "The ranges don't intersect, cannot perform the union operation." );
        }
        // end IRange interface
    }
}
