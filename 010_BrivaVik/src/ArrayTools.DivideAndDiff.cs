/*
 * Provides element-wise array arithmetic for the numeric types: division, first differences, and
 * padding at the front. Divide and Diff allocate and return a new array and leave their inputs
 * untouched. DivideI and DiffI overwrite their first array argument and return that same instance,
 * so callers holding another reference see the change. ExtendLeft cannot grow an array in place,
 * so it swaps the caller's variable for a longer copy through a ref parameter. The methods share
 * no state and can be called in any order.
 */
using System;


namespace BrivaVik
{
    public static partial class ArrayTools
    {
        public partial class ArrayToolsImpl
        {
            /// <summary>
            /// Both operands must have equal length; the quotient goes to a fresh array. Floating
            /// division by zero yields infinity or NaN instead of throwing.
            /// </summary>
            public virtual double[] Divide(double[] a0, double[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("MetaCommon.Divide(): operands must have same length");

                double[] res = new double[a0.Length];

                for (int i = 0; i < a0.Length; ++i)
                    res[i] = a0[i] / a1[i];

                return res;
            }

            /// <summary>
            /// Divides each element of a by d in place. The operands are promoted to int, divided,
            /// then narrowed back to short. Integer division truncates toward zero, so -7 / 2 gives
            /// -3. A d of zero throws DivideByZeroException on the first element, or does nothing
            /// if a is empty.
            /// </summary>
            public virtual short[] DivideI(short[] a, short d)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (short)(a[i] / d);

                return a;
            }

            /// <summary>
            /// Reverse form: each element is replaced by d divided by that element. A zero element
            /// throws at its index, and elements before it have already been overwritten.
            /// </summary>
            public virtual short[] DivideI(short d, short[] a)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (short)(d / a[i]);

                return a;
            }

            /// <summary>
            /// srcdest receives the quotients and is returned; src is only read. The length check
            /// runs before any element is written.
            /// </summary>
            public virtual short[] DivideI(short[] srcdest, short[] src)
            {
                if (srcdest.Length != src.Length)
                    throw new ArgumentException("MetaCommon.Divide(): operands must have same length");

                for (int i = 0; i < srcdest.Length; ++i)
                    srcdest[i] = (short)(srcdest[i] / src[i]);

                return srcdest;
            }

            /// <summary>
            /// Unsigned values never go negative, so truncation here matches floor division: 7 / 2
            /// gives 3.
            /// </summary>
            public virtual ushort[] DivideI(ushort[] a, ushort d)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (ushort)(a[i] / d);

                return a;
            }

            /// <summary>
            /// Any zero element throws DivideByZeroException partway through, leaving earlier
            /// elements already replaced.
            /// </summary>
            public virtual ushort[] DivideI(ushort d, ushort[] a)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (ushort)(d / a[i]);

                return a;
            }

            public virtual ushort[] DivideI(ushort[] srcdest, ushort[] src)
            {
                if (srcdest.Length != src.Length)
                    throw new ArgumentException("MetaCommon.Divide(): operands must have same length");

                for (int i = 0; i < srcdest.Length; ++i)
                    srcdest[i] = (ushort)(srcdest[i] / src[i]);

                return srcdest;
            }

            public virtual int[] DivideI(int[] a, int d)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (a[i] / d);

                return a;
            }

            public virtual int[] DivideI(int d, int[] a)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (d / a[i]);

                return a;
            }

            public virtual int[] DivideI(int[] srcdest, int[] src)
            {
                if (srcdest.Length != src.Length)
                    throw new ArgumentException("MetaCommon.Divide(): operands must have same length");

                for (int i = 0; i < srcdest.Length; ++i)
                    srcdest[i] = (srcdest[i] / src[i]);

                return srcdest;
            }

            /// <summary>
            /// Each short divisor is widened to int, so the result keeps the full int range of
            /// srcdest.
            /// </summary>
            public virtual int[] DivideI(int[] srcdest, short[] src)
            {
                if (srcdest.Length != src.Length)
                    throw new ArgumentException("MetaCommon.Divide(): operands must have same length");

                for (int i = 0; i < srcdest.Length; ++i)
                    srcdest[i] = (srcdest[i] / src[i]);

                return srcdest;
            }

            /// <summary>
            /// Each ushort divisor is widened to int before dividing, and the quotient stays in
            /// srcdest.
            /// </summary>
            public virtual int[] DivideI(int[] srcdest, ushort[] src)
            {
                if (srcdest.Length != src.Length)
                    throw new ArgumentException("MetaCommon.Divide(): operands must have same length");

                for (int i = 0; i < srcdest.Length; ++i)
                    srcdest[i] = (srcdest[i] / src[i]);

                return srcdest;
            }

            /// <summary>
            /// Float division never throws: a zero d turns finite elements into infinities and zero
            /// elements into NaN.
            /// </summary>
            public virtual float[] DivideI(float[] a, float d)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (a[i] / d);

                return a;
            }

            public virtual float[] DivideI(float d, float[] a)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (d / a[i]);

                return a;
            }

            public virtual float[] DivideI(float[] srcdest, float[] src)
            {
                if (srcdest.Length != src.Length)
                    throw new ArgumentException("MetaCommon.Divide(): operands must have same length");

                for (int i = 0; i < srcdest.Length; ++i)
                    srcdest[i] = (srcdest[i] / src[i]);

                return srcdest;
            }

            public virtual double[] DivideI(double[] a, double d)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (a[i] / d);

                return a;
            }

            /// <summary>
            /// A zero element becomes positive or negative infinity, or NaN when d is also zero.
            /// </summary>
            public virtual double[] DivideI(double d, double[] a)
            {
                for (int i = 0; i < a.Length; ++i)
                    a[i] = (d / a[i]);

                return a;
            }

            public virtual double[] DivideI(double[] srcdest, double[] src)
            {
                if (srcdest.Length != src.Length)
                    throw new ArgumentException("MetaCommon.Divide(): operands must have same length");

                for (int i = 0; i < srcdest.Length; ++i)
                    srcdest[i] = (srcdest[i] / src[i]);

                return srcdest;
            }

            /// <summary>
            /// Covers the whole array by passing x1 = a.Length - 1, so the result is one element
            /// shorter than a. An empty array gives x1 = -1 &lt; x0 and throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public virtual short[] Diff(short[] a)
            {
                return Diff(a, 0, a.Length - 1);
            }

            /// <summary>
            /// Returns the x1 - x0 forward differences d[j] = a[x0+j+1] - a[x0+j], reading a[x0]
            /// through a[x1] inclusive. For a = {1,4,9,16}, x0 = 1 and x1 = 3, the result is {5,7}.
            /// When x0 equals x1 the result is an empty array.
            /// </summary>
            public virtual short[] Diff(short[] a, int x0, int x1)
            {
                if ((x1 < x0) || (x1 >= a.Length) || (x0 < 0))
                    throw new ArgumentOutOfRangeException();

                short[] d = new short[x1 - x0];

                // The subtraction happens in int, and the result is narrowed back to short.
                for (int i = x0; i < x1; ++i)
                    d[i - x0] = (short)(a[i + 1] - a[i]);

                return d;
            }

            public virtual int[] Diff(int[] a)
            {
                return Diff(a, 0, a.Length - 1);
            }

            /// <summary>
            /// Same contract as the short overload: for a = {2,2,5}, Diff(a) returns {0,3}.
            /// </summary>
            public virtual int[] Diff(int[] a, int x0, int x1)
            {
                if ((x1 < x0) || (x1 >= a.Length) || (x0 < 0))
                    throw new ArgumentOutOfRangeException();

                int[] d = new int[x1 - x0];

                for (int i = x0; i < x1; ++i)
                    d[i - x0] = a[i + 1] - a[i];

                return d;
            }

            public virtual float[] Diff(float[] a)
            {
                return Diff(a, 0, a.Length - 1);
            }

            public virtual float[] Diff(float[] a, int x0, int x1)
            {
                if ((x1 < x0) || (x1 >= a.Length) || (x0 < 0))
                    throw new ArgumentOutOfRangeException();

                float[] d = new float[x1 - x0];

                for (int i = x0; i < x1; ++i)
                    d[i - x0] = (float)(a[i + 1] - a[i]);

                return d;
            }

            public virtual double[] Diff(double[] a)
            {
                return Diff(a, 0, a.Length - 1);
            }

            public virtual double[] Diff(double[] a, int x0, int x1)
            {
                if ((x1 < x0) || (x1 >= a.Length) || (x0 < 0))
                    throw new ArgumentOutOfRangeException();

                double[] d = new double[x1 - x0];

                for (int i = x0; i < x1; ++i)
                    d[i - x0] = a[i + 1] - a[i];

                return d;
            }

            /// <summary>
            /// Replaces the array with its forward differences while keeping its length. A forward
            /// loop works because a[i+1] still holds its original value when a[i] is overwritten.
            /// Example: {1,4,9} becomes {3,5,5}. For a single-element or empty array, a[l - 1]
            /// indexes -1 and throws IndexOutOfRangeException.
            /// </summary>
            public virtual short[] DiffI(short[] a)
            {
                int l = a.Length - 1;

                for (int i = 0; i < l; ++i)
                    a[i] = (short)(a[i + 1] - a[i]);

                // The last slot has no successor, so it repeats the final difference.
                a[l] = a[l - 1];
                return a;
            }

            /// <summary>
            /// Same in-place scheme as the short overload: {10,7,7} becomes {-3,0,0}.
            /// </summary>
            public virtual int[] DiffI(int[] a)
            {
                int l = a.Length - 1;

                for (int i = 0; i < l; ++i)
                    a[i] = (int)(a[i + 1] - a[i]);

                a[l] = a[l - 1];
                return a;
            }

            public virtual float[] DiffI(float[] a)
            {
                int l = a.Length - 1;

                for (int i = 0; i < l; ++i)
                    a[i] = (float)(a[i + 1] - a[i]);

                a[l] = a[l - 1];
                return a;
            }

            /// <summary>
            /// Double overload of the in-place difference. The last slot copies the previous
            /// difference, so {0.5,2.0} becomes {1.5,1.5}.
            /// </summary>
            public virtual double[] DiffI(double[] a)
            {
                int l = a.Length - 1;

                for (int i = 0; i < l; ++i)
                    a[i] = (a[i + 1] - a[i]);

                a[l] = a[l - 1];
                return a;
            }


            #region ExtendLeft

            /// <summary>
            /// Prepends numSamples copies of value by building a larger array, copying the old
            /// contents at offset numSamples, and assigning it back through ref. Other references
            /// to the old array keep seeing the old, shorter contents. Example: a = {7,8},
            /// numSamples 3 and value 5 give {5,5,5,7,8}. A numSamples of zero leaves the caller's
            /// reference untouched.
            /// </summary>
            public virtual void ExtendLeft(ref short[] a, int numSamples, short value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException("MultiBandSignalProcessing.ExtendLeft(): numSamples must be non-negative");

                if (numSamples > 0)
                {
                    short[] newA = new short[a.Length + numSamples];

                    a.CopyTo(newA, numSamples);
                    a = newA;

                    // The runtime zero-fills new arrays, so the leading slots only need writing
                    // when value is nonzero.
                    if (value != 0)
                    {
                        for (int i = 0; i < numSamples; ++i)
                            a[i] = value;
                    }
                }
            }

            public virtual void ExtendLeft(ref int[] a, int numSamples, int value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException("MultiBandSignalProcessing.ExtendLeft(): numSamples must be non-negative");

                if (numSamples > 0)
                {
                    int[] newA = new int[a.Length + numSamples];

                    // CopyTo places the old elements after the padding, at indices numSamples
                    // through numSamples + old length - 1.
                    a.CopyTo(newA, numSamples);
                    a = newA;

                    if (value != 0)
                    {
                        for (int i = 0; i < numSamples; ++i)
                            a[i] = value;
                    }
                }
            }

            public virtual void ExtendLeft(ref float[] a, int numSamples, float value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException("ArrayTools.ExtendLeft(): numSamples must be non-negative");

                if (numSamples > 0)
                {
                    float[] newA = new float[a.Length + numSamples];

                    a.CopyTo(newA, numSamples);
                    a = newA;

                    // -0.0f compares equal to 0.0f, so for negative zero the slots keep positive
                    // zero. NaN compares unequal, so NaN is written.
                    if (value != 0.0f)
                    {
                        for (int i = 0; i < numSamples; i++)
                            a[i] = value;
                    }
                }
            }

            public virtual void ExtendLeft(ref double[] a, int numSamples, double value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException("ArrayTools.ExtendLeft(): numSamples must be non-negative");

                if (numSamples > 0)
                {
                    double[] newA = new double[a.Length + numSamples];

                    a.CopyTo(newA, numSamples);
                    a = newA;

                    // Same zero test as the float overload: -0.0 is treated as zero and skipped,
                    // while NaN is copied into every leading slot.
                    if (value != 0.0)
                    {
                        for (int i = 0; i < numSamples; ++i)
                            a[i] = value;
                    }
                }
            }

            /// <summary>
            /// The struct overload fills every leading slot unconditionally, since there is no zero
            /// comparison. Each slot receives a copy of value.
            /// </summary>
            public virtual void ExtendLeft(ref Ranges.RangeS[] a, int numSamples, Ranges.RangeS value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException("ArrayTools.ExtendLeft(): numSamples must be non-negative");

                if (numSamples > 0)
                {
                    Ranges.RangeS[] newA = new Ranges.RangeS[a.Length + numSamples];

                    a.CopyTo(newA, numSamples);
                    a = newA;

                    for (int i = 0; i < numSamples; ++i)
                        a[i] = value;
                }
            }

            #endregion // ExtendLeft

        }
    }
}
