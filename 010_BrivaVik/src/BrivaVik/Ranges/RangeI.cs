using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.ComponentModel;
using Velbebex.Numerics;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BrivaVik.Ranges
{
    /// <summary>
    /// An integer range. 
    /// </summary>
    [TypeConverter(typeof(RangeIConverter))]
    public struct RangeI : IRange, IChangeable
    {
        private int lowLimit;
        private int highLimit;
        private EventHandler changedHandler;

        [Browsable(true)]
        [Description("Low limit of the range")]
        public int Low
        {
            get { return lowLimit; }

            set 
            {
                if (lowLimit != value)
                {
                    // The length is taken before low moves, so it can be kept if the new low
                    // passes high. The difference goes through uint so a span wider than
                    // int.MaxValue survives: [-2147483648-2147483647] gives 4294967295.
                    uint l = (uint)(highLimit - lowLimit);
                    lowLimit = value;
                    // Only when the new low passes high does high move up by the old length: [2-5]
                    // with Low = 10 becomes [10-13]. Otherwise high stays and the length changes.
                    if (highLimit < lowLimit)
                        highLimit = (int)(lowLimit + l);
                    OnChanged(this, null);
                }
            }
        }

        [Browsable(true)]
        [Description("High limit of the range")]
        public int High
        {
            get { return highLimit; }

            set
            {
                if (highLimit != value)
                {
                    // The old length is taken before high moves, for the same reason as in the Low
                    // setter.
                    uint l = (uint)(highLimit - lowLimit);
                    highLimit = value;
                    // Only when the new high drops below low does low move down by the old length:
                    // [2-5] with High = 1 becomes [-2-1].
                    if (highLimit < lowLimit)
                        lowLimit = (int)(highLimit - l);
                    OnChanged(this, null);
                }
            }
        }

        [Browsable(true)]
        [Description("Length of the range")]
        public uint Length
        {
            get { return (uint)(highLimit - lowLimit); }

            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "The length of a Range cannot be negative");
                // Only the high limit moves; the low limit stays fixed.
                highLimit = (int)(lowLimit + value);
            }
        }

        /// <summary>
        /// Copy constructor. 
        /// </summary>
        /// <param name="r"> Range to be copied. </param>
        public RangeI(RangeI r)
        {
            lowLimit = r.lowLimit;
            highLimit = r.highLimit;
            // Subscribers are not copied, so a copy never raises events to the original's
            // handlers.
            changedHandler = null;
        }

        /// <summary>
        /// Conversion constructor. 
        /// </summary>
        /// <param name="r"> Range to be converted. </param>
        public RangeI(IRange r)
        {
            if (r == null)
                throw new ArgumentNullException("r");
            lowLimit = (int)r.Low;
            highLimit = (int)r.High;
            changedHandler = null;
        }

        /// <summary>
        /// Standard constructor. 
        /// </summary>
        /// <param name="low"> Low limit of the range. </param>
        /// <param name="high"> High limit of the range. </param>
        public RangeI(int low, int high)
        {
            // Reversed arguments are swapped, so low <= high always holds here. Equal arguments
            // give a zero-length range.
            if (high > low)
            {
                lowLimit = low;
                highLimit = high;
            }
            else
            {
                lowLimit = high;
                highLimit = low;
            }
            changedHandler = null;
        }

        /// <summary>
        /// Constructor from a serialized stream. 
        /// </summary>
        /// <param name="br"> Input stream. </param>
        private RangeI(BinaryReader br)
        {
            int x = br.ReadInt32();
            int y = br.ReadInt32();
            // Unlike the public constructor, reversed limits in the stream are rejected rather
            // than swapped. Equal limits are accepted.
            if (x <= y)
            {
                lowLimit = x;
                highLimit = y;
            }
            else
                throw new Exception("In stream low limit is greater than high limit");
            changedHandler = null;
        }

        /// <summary>
        /// Creates a deep copy of this RangeI instance.
        /// </summary>
        /// <returns>
        /// This method returns a deep copy of this RangeI instance.
        /// </returns>
        public RangeI Clone()
        {
            return new RangeI(this);
        }

        /// <summary>
        /// Determines whether this RangeI instance contains the specified integer. 
        /// </summary>
        /// <param name="i"> Integer value to be tested. </param>
        /// <returns>
        /// <b>true</b> if this RangeI object contains the specified integer, otherwise it returns <b>false</b>.
        /// </returns>
        public bool Includes(int i)
        {
            if (i > highLimit)
                return false;
            if (i < lowLimit)
                return false;
            return true;
        }

        /// <summary>
        /// This is the exact negation of Includes, so a partial overlap counts as excluded.
        /// </summary>
        public bool Excludes(int i)
        {
            return !Includes(i);
        }

        public bool Includes(RangeI r)
        {
            if (r.highLimit > highLimit)
                return false;
            if (r.lowLimit < lowLimit)
                return false;
            return true;
        }

        public bool Excludes(RangeI r)
        {
            return !Includes(r);
        }

        public int Limit(int i)
        {
            if (i > highLimit)
                return highLimit;
            if (i < lowLimit)
                return lowLimit;
            return i;
        }

        /// <summary>
        /// Both ends are inclusive, so touching ranges such as [0-2] and [2-5] intersect. The third
        /// test covers r containing this entirely: [3-4] against [0-10] has neither end of r inside
        /// this.
        /// </summary>
        public bool Intersects(RangeI r)
        {
            return Includes(r.lowLimit) || Includes(r.highLimit) || r.Includes(this);
        }

        public RangeI Union(RangeI r)
        {
            // Disjoint ranges throw, so the result never bridges a gap.
            if (!Intersects(r))
                throw new ArgumentOutOfRangeException("r", "Union cannot be determined if ranges don't intersect");
            return new RangeI(Math.Min(lowLimit, r.lowLimit), Math.Max(highLimit, r.highLimit));
        }

        public RangeI Intersection(RangeI r)
        {
            if (!Intersects(r))
                throw new ArgumentOutOfRangeException("r", "Intersection cannot be determined if ranges don't intersect");
            return new RangeI(Math.Max(lowLimit, r.lowLimit), Math.Min(highLimit, r.highLimit));
        }

        /// <summary>
        /// Tests if this RangeI instance is equal to another object instance. 
        /// </summary>
        /// <param name="obj"> Object instance to be tested for equality. </param>
        /// <returns>
        /// <b>true</b> if the object supplied is a RangeI instance an  has the same low and high limits, otherwise it returns <b>false</b>.
        /// </returns>
        public override bool Equals(Object obj)
        {
            if (!(obj is RangeI))
                return false;
            RangeI r = (RangeI)obj;
            if (r.lowLimit != lowLimit)
                return false;
            if (r.highLimit != highLimit)
                return false;
            return true;
        }

        /// <summary>
        /// Gets a hash code for this RangeI instance. 
        /// </summary>
        /// <returns>
        /// Returns 32-bit integer hash code of this RangeI instance.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal ranges give equal products, which keeps this consistent with Equals.
            return lowLimit * highLimit;
        }

        /// <summary>
        /// Converts this RangeI object to a <see cref="String"/>. 
        /// </summary>
        /// <returns>
        /// Returns a string representation of this RangeI object.
        /// </returns>
        public override string ToString()
        {
            return "[" + lowLimit.ToString() + "-" + highLimit.ToString() + "]";
        }

        /// <summary>
        /// Converts this RangeI object to a <see cref="String"/> using the specified format. 
        /// </summary>
        /// <param name="format"> Format to be applied. </param>
        /// 
        /// <returns>
        /// Returns a string representation of this RangeI object using the specified format.
        /// </returns>
        public string ToString(string format)
        {
            return "[" + lowLimit.ToString(format) + "-" + highLimit.ToString(format) + "]";
        }

        /// <summary>
        /// RangeI multiplied by an integer. 
        /// </summary>
        /// <param name="r"> Range to multiply. </param>
        /// <param name="i"> Integer to multiply range by. </param>
        /// <returns>
        /// RangeI multiplied by an integer.
        /// </returns>
        public static RangeI operator *(RangeI r, int i)
        {
            // A negative factor reverses the limits, and the constructor swaps them back: [1-3] *
            // -2 gives [-6--2].
            return new RangeI(r.lowLimit * i, r.highLimit * i);
        }

        public static RangeI operator *(int i, RangeI r)
        {
            return new RangeI(r.lowLimit * i, r.highLimit * i);
        }

        public static RangeI operator /(RangeI r, int i)
        {
            // Integer division truncates toward zero: [-3-3] / 2 gives [-1-1]. A divisor of zero
            // throws DivideByZeroException.
            return new RangeI(r.lowLimit / i, r.highLimit / i);
        }

        public static RangeI operator +(RangeI r, int i)
        {
            return new RangeI(r.lowLimit + i, r.highLimit + i);
        }

        public static RangeD operator +(RangeI r, double d)
        {
            return new RangeD(r.lowLimit + d, r.highLimit + d);
        }

        public static RangeD operator +(double d, RangeI r)
        {
            return new RangeD(r.lowLimit + d, r.highLimit + d);
        }

        public static RangeI operator +(int i, RangeI r)
        {
            return new RangeI(r.lowLimit + i, r.highLimit + i);
        }

        public static RangeI operator -(RangeI r, int i)
        {
            return new RangeI(r.lowLimit - i, r.highLimit - i);
        }

        public static RangeD operator -(RangeI r, double d)
        {
            return new RangeD(r.lowLimit - d, r.highLimit - d);
        }

        public static RangeD operator *(RangeI r, double d)
        {
            return new RangeD(r.lowLimit * d, r.highLimit * d);
        }

        public static RangeD operator *(double d, RangeI r)
        {
            return new RangeD(r.lowLimit * d, r.highLimit * d);
        }

        public static RangeD operator /(RangeI r, double d)
        {
            return new RangeD(r.lowLimit / d, r.highLimit / d);
        }

        public static bool operator ==(RangeI r0, RangeI r1)
        {
            if (Equals(r0, r1))
                return true;
            if (r0.lowLimit != r1.lowLimit)
                return false;
            if (r0.highLimit != r1.highLimit)
                return false;
            return true;
        }

        public static bool operator !=(RangeI r0, RangeI r1)
        {
            if (Equals(r0, r1))
                return false;
            if (r0.lowLimit != r1.lowLimit)
                return true;
            if (r0.highLimit != r1.highLimit)
                return true;
            return false;
        }

        public static explicit operator RangeS(RangeI r)
        {
            return new RangeS((short)r.lowLimit, (short)r.highLimit);
        }

        public static explicit operator RangeF(RangeI r)
        {
            return new RangeF((float)r.lowLimit, (float)r.highLimit);
        }

        public static explicit operator RangeD(RangeI r)
        {
            return new RangeD(r.lowLimit, r.highLimit);
        }

        public static RangeI Parse(string str)
        {
            str = str.Trim();
            if (str[0] == '[' && str[str.Length - 1] == ']')
            {
                string inner = TrimBrackets(str);
                // The search for the separator starts at index 1, so a minus sign on the low value
                // is not taken as the separator. "[-5-3]" splits at index 2 into -5 and 3, and
                // "[-5--3]" gives -5 and -3.
                int separator = inner.Length > 1 ? inner.IndexOf('-', 1) : -1;
                if (separator > 0)
                    return new RangeI(int.Parse(inner.Substring(0, separator)), int.Parse(inner.Substring(separator + 1)));
            }
            throw new Exception(string.Concat(new string[]
            {
                "String not in valid format for ",
                typeof(RangeI).Name,
                " '",
                str,
                "'"
            }));
        }

        /// <summary>
        /// The stream must hold two Int32 values, low first and then high.
        /// </summary>
        public static RangeI Load(BinaryReader br)
        {
            return new RangeI(br);
        }

        private static string TrimBrackets(string a)
        {
            if (a.Length <= 1)
                return a;
            if (a[0] != '[')
                return a;
            if (a[a.Length - 1] != ']')
                return a;
            return a.Substring(1, a.Length - 2);
        }

        /// <summary>
        /// Create a new integer range using the rounded low and high limits of the supplied range.
        /// </summary>
        /// <param name="range"> Range from which range is to be rounded. </param>
        /// <returns>
        /// New range.
        /// </returns>
        public static RangeI Round(IRange range)
        {
            // Math.Round rounds midpoints to even by default, so 2.5 gives 2 and 3.5 gives 4.
            return new RangeI((int)Math.Round(range.Low), (int)Math.Round(range.High));
        }

        /// <summary>
        /// Event indicating that the range has changed.
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                EventHandler v;
                EventHandler w = changedHandler;
                // This is a lock-free update. The combine is retried until no other thread has
                // replaced the handler between the read and the swap.
                do
                {
                    v = w;
                    EventHandler v2 = (EventHandler)Delegate.Combine(v, value);
                    w = Interlocked.CompareExchange(ref changedHandler, v2, v);
                }
                while (w != v);
            }
            remove
            {
                EventHandler v;
                EventHandler w = changedHandler;
                do
                {
                    v = w;
                    EventHandler v2 = (EventHandler)Delegate.Remove(v, value);
                    w = Interlocked.CompareExchange(ref changedHandler, v2, v);
                }
                while (w != v);
            }
        }

        private void OnChanged(object sender, EventArgs a)
        {
            // Exceptions from handlers are swallowed, so a throwing subscriber cannot abort a
            // setter. Handlers later in the invocation list do not run after one throws.
            try
            {
                if (changedHandler != null)
                    changedHandler(sender, a);
            }
            catch (Exception) { }
        }


        #region IRange Members

        double IRange.Low 
        { 
            get { return lowLimit; }
        }

        double IRange.High 
        { 
            get { return highLimit; }
        }

        double IRange.Length 
        { 
            // The uint length is widened to double, so a span wider than int.MaxValue is still
            // reported correctly.
            get { return Length; }
        }

        IRange IRange.Clone()
        {
            return new RangeI(this);
        }

        bool IRange.Includes(double a)
        {
            if (a < lowLimit)
                return false;
            if (a > highLimit)
                return false;
            return true;
        }

        /// <summary>
        /// Both ends of a must lie inside this range, inclusively.
        /// </summary>
        bool IRange.Includes(IRange a)
        {
            if (a.Low < lowLimit)
                return false;
            if (a.Low > highLimit)
                return false;
            if (a.High < lowLimit)
                return false;
            if (a.High > highLimit)
                return false;
            return true;
        }

        bool IRange.Excludes(double a)
        {
            if (a < lowLimit)
                return true;
            if (a > highLimit)
                return true;
            return false;
        }

        /// <summary>
        /// This is not the negation of Includes. It is true only when the ranges are disjoint, so
        /// [5-15] against [0-10] is neither included nor excluded.
        /// </summary>
        bool IRange.Excludes(IRange a)
        {
            if (a.Low > highLimit)
                return true;
            if (a.High < lowLimit)
                return true;
            return false;
        }

        double IRange.Limit(double a)
        {
            if (a > highLimit)
                return highLimit;
            if (a < lowLimit)
                return lowLimit;
            return a;
        }

        bool IRange.Intersects(IRange a)
        {
            if (a.Low > highLimit)
                return false;
            if (a.High < lowLimit)
                return false;
            return true;
        }

        IRange IRange.Intersection(IRange a)
        {
            if (a.Low > highLimit || a.High < lowLimit)
                throw new ArgumentOutOfRangeException(nameof(a), "Instersection cannot be determined if ranges don't intersect");
            // The (int) cast truncates toward zero, so a = [2.7-8.9] against [0-10] gives [2-8].
            return new RangeI((int)Math.Max((double)lowLimit, a.Low), (int)Math.Min((double)highLimit, a.High));
        }

        IRange IRange.Union(IRange a)
        {
            // In strict mode disjoint ranges throw. Otherwise the result spans the gap: [0-2] and
            // [5-7] give [0-7].
            if (Range.UseStrictUnion)
            {
                if (a.Low > highLimit || a.High < lowLimit)
                    throw new ArgumentOutOfRangeException(nameof(a), "Union cannot be determined if ranges don't intersect");
                return new RangeI((int)Math.Min((double)lowLimit, a.Low), (int)Math.Max((double)highLimit, a.High));
            }

            return new RangeI((int)Math.Min(lowLimit, a.Low), (int)Math.Max(highLimit, a.High));
        }

        IRange IRange.Union(IRange a, bool fourQuadrant)
        {
            // Both branches return the same span; the flag only decides whether disjoint ranges
            // throw.
            if (fourQuadrant)
            {
                if (a.Low > highLimit || a.High < lowLimit)
                    throw new ArgumentOutOfRangeException(nameof(a), "Union cannot be determined if ranges don't intersect");
                return new RangeI((int)Math.Min(lowLimit, a.Low), (int)Math.Max(highLimit, a.High));
            }

            return new RangeI((int)Math.Min(lowLimit, a.Low), (int)Math.Max(highLimit, a.High));
        }

        #endregion

        }
}
