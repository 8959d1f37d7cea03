using BrivaVik.Ranges;
using System;
using System.Linq;

namespace BrivaVik
{
    public static partial class ArrayTools
    {
        public partial class ArrayToolsImpl 
        {
            #region Abs

            /// <summary>
            /// Absolute value of array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void AbsI(Int16[] a)
            {
                // Int16.MinValue has no positive counterpart in short: -(-32768) is 32768 as an
                // int, which cannot be narrowed back to a positive short. That one value is
                // therefore clamped to Int16.MaxValue (32767), and every other negative value is
                // negated exactly.
                for (int i = 0; i < a.Length; i++)
                    if (a[i] < 0)
                        if (a[i] == Int16.MinValue)
                            a[i] = Int16.MaxValue;
                        else
                            a[i] = (short)-a[i];
            } 

            /// <summary>
            /// Absolute value of array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void AbsI(Int32[] a)
            {
                // Walks from the end, but each element is handled independently, so the direction
                // does not change the result. Zero and positive values are not written at all.
                for (int i = a.Length - 1; i >= 0; i--)
                    if (a[i] < 0) a[i] = -a[i];
            }

            /// <summary>
            /// Absolute value of array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void AbsI(float[] a)
            {
                // The < 0 test is false for NaN and for negative zero, so both keep their bits.
                // For example, -2.5f becomes 2.5f, but -0.0f stays -0.0f.
                for (int i = 0; i < a.Length; i++)
                    if (a[i] < 0) a[i] = -a[i];
            }
 
            /// <summary>
            /// Absolute value of array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void AbsI(double[] a)
            {
                // Same rule as the float overload: NaN and -0.0 fail the < 0 test and are left in
                // place.
                for (int i = 0; i < a.Length; i++)
                    if (a[i] < 0) a[i] = -a[i];
            }

            // Value return

            /// <summary>
            /// Returns a new array with absolute value of elements
            /// </summary>
            /// <param name="a"></param>
            public virtual Int16[] Abs(Int16[] a)
            {
                // The input is only read; the result is a separate array of the same length, and
                // an empty input yields an empty result.
                Int16[] res = new Int16[a.Length];

                // Same clamping as AbsI: {-5, -32768, 7} gives {5, 32767, 7}.
                for (int i = 0; i < a.Length; i++)
                    if (a[i] < 0)
                        if (a[i] == Int16.MinValue)
                            res[i] = Int16.MaxValue;
                        else
                            res[i] = (Int16)(-a[i]);
                    else
                        res[i] = a[i];

                return res;
            }

            /// <summary>
            /// Returns a new array with absolute value of elements
            /// </summary>
            /// <param name="a"></param>
            public virtual Int32[] Abs(Int32[] a)
            {
                Int32[] res = new Int32[a.Length];
                // Non-negative values are copied across unchanged, so every slot of the new array
                // is written.
                for (int i = 0; i < a.Length; i++)
                    if (a[i] < 0)
                        res[i] = -a[i];
                    else
                        res[i] = a[i];

                return res;
            }

            /// <summary>
            /// Returns a new array with absolute value of elements
            /// </summary>
            /// <param name="a"></param>
            public virtual float[] Abs(float[] a)
            {
                float[] res = new float[a.Length];
                // NaN and -0.0f fail the comparison and are copied as they are.
                for (int i = 0; i < a.Length; i++)
                    if(a[i]<0)
                        res[i] = -a[i];
                    else
                        res[i] = a[i];

                return res;
            }
            
            /// <summary>
            /// Returns a new array with absolute value of elements
            /// </summary>
            /// <param name="a"></param>
            public virtual double[] Abs(double[] a) 
            {
                double[] res = new double[a.Length];
                // Same copy-or-negate rule as the float overload, producing a new double array.
                for (int i = 0; i < a.Length; i++)
                    if (a[i] < 0)
                        res[i] = -a[i];
                    else
                        res[i] = a[i];

                return res;
            }
            #endregion

            #region Invert

            /// <summary> 
            /// Inverts array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void InvertI(Array a)
            {
                // Chooses the typed overload from the array's runtime type: Int16[], Int32[],
                // float[] and double[] are supported. Any other array type, for example byte[],
                // throws NotImplementedException naming that type. A null argument fails every
                // is-test and reaches a.GetType(), which throws NullReferenceException.
                if (a is Int16[]) InvertI((Int16[])a);
                else if (a is Int32[]) InvertI((Int32[])a);
                else if (a is float[]) InvertI((float[])a);
                else if (a is double[]) InvertI((double[])a);
                else throw new NotImplementedException("InvertI(" + a.GetType().Name + ")!");
            }

            /// <summary>
            /// Inverts array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void InvertI(Int16[] a)
            {
                // Negation happens in int arithmetic and is narrowed back to short by the explicit
                // cast.
                for (int i = 0; i < a.Length; i++)
                    a[i] = (short)-a[i];
            }

            /// <summary>
            /// Inverts array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void InvertI(Int32[] a)
            {
                // Each element's sign is flipped in place; applying InvertI twice restores the
                // original values.
                for (int i = 0; i < a.Length; i++)
                    a[i] = -a[i];
            }

            /// <summary>
            /// Inverts array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void InvertI(float[] a)
            {
                // Negating +0.0f gives -0.0f, and NaN stays NaN.
                for (int i = 0; i < a.Length; i++)
                    a[i] = -a[i];
            }

            /// <summary>
            /// Inverts array elements
            /// </summary>
            /// <param name="a"></param>
            public virtual void InvertI(double[] a)
            {
                // Same in-place sign flip for double, with the same zero and NaN behaviour as the
                // float overload.
                for (int i = 0; i < a.Length; i++)
                    a[i] = -a[i];
            }
            #endregion 

            #region Add

            /// <summary>
            /// Adds scalar to all elements, returns new array.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="n"></param>
            public virtual T[] Add<T>(T[] a, T n)
            {
                // The result has the same length as a; a itself is not modified.
                T[] c  = new T[a.Length];
                int length = a.Length;
                // Each element and n are converted to Number<T>, added with its + operator, and
                // converted back to T. This overload therefore depends on those conversions
                // existing for the chosen T.
                for (int i = 0; i < length; i++)
                    c[i] = (T)((Number<T>)a[i] + (Number<T>)n);

                return c;
            }

#region Add double[]
            /// <summary>
            /// Adds scalar to all elements.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="d"></param>
            public virtual double[] Add(double[] a, double d) 
            {
                // Adds the scalar to each element into a new array; for example, {1, 2} with d =
                // 0.5 gives {1.5, 2.5}.
                double[] r = new double[a.Length];
                for (int i = 0; i < a.Length; i++)
                    r[i] = a[i] + d;

                return r;
            }

            /// <summary>
            /// Adds two arrays.
            /// </summary>
            /// <param name="a0"></param>
            /// <param name="a1"></param>
            public virtual double[] Add(double[] a0, double[] a1)
            {
                // The result is only as long as the shorter input: lengths 5 and 3 give a
                // 3-element array, and the extra elements of the longer one are ignored. Unlike
                // Subtract(double[], double[]), a length mismatch does not throw.
                int length = Math.Min(a0.Length, a1.Length);
                double[] r = new double[length];
                for (int i = 0; i < length; i++)
                    r[i] = a0[i] + a1[i];

                return r;
            }
#endregion

#region AddI
            /// <summary>
            /// Adds second array's elements to first one's elements. This is an inline function.
            /// </summary>
            /// <param name="srcdest">First array to add into</param>
            /// <param name="src">Second array</param>
            public virtual sbyte[] AddI(sbyte[] srcdest, sbyte[] src)
            {
                // Only the first len elements of srcdest change. Elements past the end of src keep
                // their values, and src elements past the end of srcdest are ignored.
                int len = Math.Min(srcdest.Length, src.Length);
                // Compound += narrows the int sum back to sbyte, so a sum outside -128..127 (for
                // example 100 + 100) does not fit the element type.
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }

            /// <summary>
            /// Adds second array's elements to first one's elements. This is an inline function.
            /// </summary>
            /// <param name="srcdest">First array to add into</param>
            /// <param name="src">Second array</param>
            public virtual Int16[] AddI(Int16[] srcdest, Int16[] src)
            {
                // Same shorter-length rule; sums outside -32768..32767 do not fit after the
                // narrowing done by +=.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }


            /// <summary>
            /// Adds second array's elements to first one's elements. This is an inline function.
            /// </summary>
            /// <param name="srcdest">First array to add into</param>
            /// <param name="src">Second array</param>
            public virtual UInt16[] AddI(UInt16[] srcdest, UInt16[] src)
            {
                // Same shorter-length rule; UInt16 elements hold only 0..65535, so larger sums do
                // not fit after narrowing.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }

            public virtual UInt16[] AddI(UInt16[] srcdest, Int32[] src)
            {
                // The sum is formed as int and then cast, so negative src values lower the
                // element: 10 + (-3) = 7. A sum below 0 or above 65535 does not fit UInt16.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] = (UInt16)(srcdest[i] + src[i]);

                return srcdest;
            }


            public virtual Int32[] AddI(Int32[] srcdest, Int32 src)
            {
                // Every element of srcdest receives the scalar; an empty array is returned as is.
                for (int i = 0; i < srcdest.Length; i++)
                    srcdest[i] += src;

                return srcdest;
            }
            /// <summary>
            /// Adds second array's elements to first one's elements. This is an inline function.
            /// </summary>
            /// <param name="srcdest">First array to add into</param>
            /// <param name="src">Second array</param>
            public virtual Int32[] AddI(Int32[] srcdest, Int32[] src)
            {
                // Same shorter-length rule as the other AddI overloads, with int elements.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }

            /// <summary>
            /// Adds second array's elements to first one's elements. This is an inline function.
            /// </summary>
            /// <param name="srcdest">First array to add into</param>
            /// <param name="src">Second array</param>
            public virtual Int32[] AddI(Int32[] srcdest, Int16[] src)
            {
                // Each short is widened to int before the add, so every Int16 value is added
                // exactly; only the int sum itself can exceed the int range.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }

            /// <summary>
            /// Adds second array's elements to first one's elements. This is an inline function.
            /// </summary>
            /// <param name="srcdest">First array to add into</param>
            /// <param name="src">Second array</param>
            public virtual Int32[] AddI(Int32[] srcdest, UInt16[] src)
            {
                // UInt16 values widen to int as 0..65535 before being added.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }

            public virtual float[] AddI(float[] srcdest, float d)
            {
                // Scalar addition applied to every float element in place.
                for (int i = 0; i < srcdest.Length; i++)
                    srcdest[i] += d;

                return srcdest;

            }
            /// <summary>
            /// Adds second array's elements to first one's elements. This is an inline function.
            /// </summary>
            /// <param name="srcdest">First array</param>
            /// <param name="src">Second array</param>
            public virtual float[] AddI(float[] srcdest, float[] src)
            {
                // Pairs srcdest[i] with src[i] over the shorter length and accumulates into
                // srcdest.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }

            public virtual double[] AddI(double[] srcdest, double d)
            {
                // Scalar addition applied to every double element in place.
                for (int i = 0; i < srcdest.Length; i++)
                    srcdest[i] += d;

                return srcdest;
            }
            /// <summary>
            /// Adds second array's elements to first one's elements. This is an inline function.
            /// </summary>
            /// <param name="srcdest">First array</param>
            /// <param name="src">Second array</param>
            public virtual double[] AddI(double[] srcdest, double[] src)
            {
                // Same shorter-length accumulation as the float overload, with doubles.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }

            public virtual RangeF[] AddI(RangeF[] srcdest, float f) 
            {
                // Uses RangeF's + operator with a float and stores each resulting RangeF back into
                // the array.
                for (int i = 0; i < srcdest.Length; i++)
                    srcdest[i] += f;

                return srcdest;
            }

            public virtual RangeF[] AddI(RangeF[] srcdest, float[] src)
            {
                // Each range is paired with the float at the same index, over the shorter of the
                // two lengths.
                int len = Math.Min(srcdest.Length, src.Length);
                for (int i = 0; i < len; i++)
                    srcdest[i] += src[i];

                return srcdest;
            }
#endregion

#endregion

            public virtual Int16[] Subtract(Int16[] a, Int16 d)
            {
                // The difference is computed as int and cast back to Int16, for example 5 - 7 =
                // -2. The source array is not changed.
                Int16[] t = new Int16[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = (Int16)(a[i] - d);

                return t;
            }

            /// <summary>
            /// The operands are reversed compared with the overload above, computing d - a[i]: d =
            /// 10 and a = {3, 12} give {7, -2}.
            /// </summary>
            public virtual Int16[] Subtract(Int16 d, Int16[] a)
            {
                Int16[] t = new Int16[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = (Int16)(d - a[i]);

                return t;
            }

            public virtual Int16[] Subtract(Int16[] a0, Int16[] a1) 
            {
                // Array-by-array subtraction demands equal lengths and throws ArgumentException
                // otherwise, unlike Add, which truncates to the shorter array.
                if (a0.Length != a1.Length)
                   throw new ArgumentException("a0.Length != a1.Length");

                Int16[] r = new Int16[a0.Length];
                for (int i = 0; i < a0.Length; i++)
                    r[i] = (Int16)(a0[i] - a1[i]);

                return r;
            }

            public virtual UInt16[] Subtract(UInt16[] a, UInt16 d)
            {
                // The difference is computed as int before the cast, so a result below zero (for
                // example 3 - 5 = -2) does not fit the unsigned range.
                UInt16[] t = new UInt16[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = (UInt16)(a[i] - d);

                return t;
            }

            /// <summary>
            /// Computes d - a[i] into a new UInt16 array; it is subject to the same unsigned range
            /// limits as the overload above.
            /// </summary>
            public virtual UInt16[] Subtract(UInt16 d, UInt16[] a)
            {
                UInt16[] t = new UInt16[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = (UInt16)(d - a[i]);

                return t;
            }

            /// <summary>
            /// Requires equal lengths, then stores each int difference cast to UInt16.
            /// </summary>
            public virtual UInt16[] Subtract(UInt16[] a0, UInt16[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                UInt16[] r = new UInt16[a0.Length];
                for (int i = 0; i < a0.Length; i++)
                    r[i] = (UInt16)(a0[i] - a1[i]);

                return r;
            }

            public virtual Int32[] Subtract(Int32[] a, Int32 d)
            {
                // Element minus scalar, written into a new int array.
                Int32[] t = new Int32[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = a[i] - d;

                return t;
            }

            /// <summary>
            /// Scalar minus element, for example d = 0 gives the negation of each element.
            /// </summary>
            public virtual Int32[] Subtract(Int32 d, Int32[] a)
            {
                Int32[] t = new Int32[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = d - a[i]; 

                return t;
            }

            /// <summary>
            /// Equal lengths are required before the element-wise difference is built.
            /// </summary>
            public virtual Int32[] Subtract(Int32[] a0, Int32[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                Int32[] r = new Int32[a0.Length];
                for (int i=0; i<a0.Length; i++)
                    r[i] = a0[i] - a1[i];

                return r;
            }


            public virtual float[] Subtract(float[] a, float d)
            {
                // Element minus scalar for floats into a new array; a is left unchanged.
                float[] t = new float[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = (float)(a[i] - d);

                return t;
            }

            /// <summary>
            /// Computes d - a[i] for every element.
            /// </summary>
            public virtual float[] Subtract(float d, float[] a)
            {
                float[] t = new float[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = (float)(d - a[i]);

                return t;
            }

            /// <summary>
            /// Checks for equal lengths before allocating, so nothing is allocated on a mismatch.
            /// </summary>
            public virtual float[] Subtract(float[] a0, float[] a1) 
            {
                if (a0.Length != a1.Length)
                   throw new ArgumentException("a0.Length != a1.Length");

                float[] r = new float[a0.Length];
                for (int i = 0; i < a0.Length; i++)
                    r[i] = (float)(a0[i] - a1[i]);

                return r;
            }

            public virtual double[] Subtract(double[] a, double d)
            {
                // Element minus scalar for doubles into a new array.
                double[] t = new double[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = a[i] - d;

                return t;
            }

            /// <summary>
            /// Computes d - a[i] for every element, with double precision throughout.
            /// </summary>
            public virtual double[] Subtract(double d, double[] a)
            {
                double[] t = new double[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = d - a[i];

                return t;
            }

            /// <summary>
            /// Equal lengths are required; the element-wise difference goes into a new array.
            /// </summary>
            public virtual double[] Subtract(double[] a0, double[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                double[] r = new double[a0.Length];
                for (int i = 0; i < a0.Length; i++)
                    r[i] = a0[i] - a1[i];

                return r;
            }

            public virtual Int16[] SubtractI(Int16[] a0, Int16[] a1)
            {
                // The length check runs before any write, so a0 is untouched when it throws;
                // otherwise a0 is overwritten with a0 - a1 and returned.
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                for (int i = 0; i < a0.Length; i++)
                    a0[i] -= a1[i]; 

                return a0;
            }

            /// <summary>
            /// Compound -= narrows the difference back to UInt16, so results below zero do not fit
            /// the element type.
            /// </summary>
            public virtual UInt16[] SubtractI(UInt16[] a0, UInt16[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                for (int i = 0; i < a0.Length; i++)
                    a0[i] -= a1[i];

                return a0;
            }

            /// <summary>
            /// Same in-place rule for sbyte; differences outside -128..127 do not fit after
            /// narrowing.
            /// </summary>
            public virtual sbyte[] SubtractI(sbyte[] a0, sbyte[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                for (int i = 0; i < a0.Length; i++)
                    a0[i] -= a1[i];

                return a0;
            }

            public virtual UInt16[] SubtractI(UInt16[] a0, Int32[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                // The int difference is cast to UInt16, so a negative a1 value raises the element:
                // 10 - (-3) = 13.
                for (int i = 0; i < a0.Length; i++)
                    a0[i] = (UInt16)(a0[i] - a1[i]);

                return a0;
            }

            public virtual Int32[] SubtractI(Int32[] a0, Int32[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                // In-place int subtraction after the equal-length check.
                for (int i = 0; i < a0.Length; i++)
                    a0[i] -= a1[i];

                return a0;
            }

            public virtual Int32[] SubtractI(Int32[] a0, UInt16[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                // Each UInt16 widens to int (0..65535) before being subtracted from the int
                // element.
                for (int i = 0; i < a0.Length; i++)
                    a0[i] -= a1[i];

                return a0;
            }

            public virtual float[] SubtractI(float[] a0, float[] a1)
            {
                // Only requires a1 to be at least as long as a0; a longer a1 is accepted and its
                // extra elements are ignored. For example, a0 of length 3 and a1 of length 5
                // subtracts a1[0..2].
                if (a0.Length > a1.Length)
                    throw new ArgumentException("a0.Length > a1.Length");

                // Delegates to the ranged overload, starting both arrays at index 0 and covering
                // all of a0.
                return SubtractI(a0, 0, a1, 0, a0.Length);
            }
            /// <summary>
            /// Subtracts a1[index1 .. index1+length-1] from a0[index0 .. index0+length-1] in place
            /// and returns a0. The checks test only the upper end of each range, and index + length
            /// may equal the array's length.
            /// </summary>
            public virtual float[] SubtractI(float[] a0, int index0, float[] a1, int index1, int length)
            {
                if (a0.Length < index0 + length)
                    throw new ArgumentException("a0.Length must be longer than index0 + length!");
                if (a1.Length < index1 + length)
                    throw new ArgumentException("a1.Length must be longer than index1 + length!");
                
                // With equal start indexes a single counter serves both arrays; otherwise two
                // counters advance together. Both walk forward, so if a0 and a1 are the same array
                // with overlapping ranges and index1 < index0, later steps read values already
                // reduced.
                if (index0 == index1)
                    for (int i = index0; i < index0 + length; i++)
                        a0[i] -= a1[i];
                else
                {
                    // end is exclusive. For example, index0 = 2, index1 = 0 and length = 3 gives
                    // a0[2] -= a1[0], a0[3] -= a1[1] and a0[4] -= a1[2].
                    int end = index0 + length;
                    for (int i0 = index0, i1 = index1; i0 < end; i0++, i1++)
                        a0[i0] -= a1[i1];
                }

                return a0;
            }
            /// <summary>
            /// Subtracts two arrays
            /// </summary>
            public virtual double[] SubtractI(double[] a0, double[] a1)
            {
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                // In-place double subtraction after the equal-length check.
                for (int i = 0; i < a0.Length; i++)
                    a0[i] -= a1[i];

                return a0;
            }

            #region Magnitude
            /// <summary>
            /// Computes magnitude of first count element of source array. 
            /// </summary>
            /// <param name="src">Source array.</param>
            /// <param name="dst">Destination array.</param>
            /// <param name="count"></param>
            public virtual void Magnitude(ComplexSingle[] src, float[] dst, int count)
            {
                // Only the first count elements are processed, using each element's GetModulus.
                // Both arrays need at least count elements, or an IndexOutOfRangeException is
                // raised after the earlier entries have already been written; a count of 0 writes
                // nothing.
                for (int i = 0; i < count; i++)
                    dst[i] = src[i].GetModulus();

            }

            /// <summary>
            /// Computes magnitude of all elements of source array into a new array.
            /// </summary>
            /// <param name="src"></param>
            /// <returns></returns>
            public virtual float[] Magnitude(ComplexSingle[] src)
            {
                // Covers the whole source by passing its length to the count overload, which
                // allocates the result.
                return Magnitude(src, src.Length);
            }

            /// <summary>
            /// Computes magnitude of first count elements of source array into a new array
            /// that is count long.
            /// </summary>
            /// <param name="src"></param>
            /// <param name="count"></param>
            /// <returns></returns>
            public virtual float[] Magnitude(ComplexSingle[] src, int count)
            {
                // The result is exactly count long; the fill then goes through the in-place
                // overload above.
                float[] res = new float[count];
                Magnitude(src, res, count);
                return res;
            }

            /// <summary>
            /// Computes magnitude of first count element of source array into destination array. 
            /// </summary>
            /// <param name="src">Source array.</param>
            /// <param name="dst">Destination array.</param>
            /// <param name="count"></param>
            public virtual void Magnitude(ComplexDouble[] src, double[] dst, int count)
            {
                // Same first-count rule for double-precision complex values; dst must hold at
                // least count entries.
                for (int i = 0; i < count; i++)
                    dst[i] = src[i].GetModulus();

            }

            /// <summary>
            /// Computes magnitude of all elements of source array into a new array. 
            /// </summary>
            /// <param name="a">Source array.</param>
            public virtual double[] Magnitude(ComplexDouble[] a)
            {
                // Loops directly over every element instead of delegating, so the result always
                // matches a.Length.
                double[] t = new double[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = a[i].GetModulus();

                return t;
            }

            /// <summary>
            /// Computes magnitude of all elements of source array into a new array.
            /// </summary>
            /// <param name="a"></param>
            /// <returns></returns>
            public virtual T[] Magnitude<T>(IComplex<T>[] a) 
            {
                var t = new T[a.Length];
                // Each element's GetModulus already returns T, so no conversion is needed; a null
                // entry in the interface array throws NullReferenceException.
                for (var i = 0; i < a.Length; i++)
                    t[i] = a[i].GetModulus();

                return t;
            }

            #endregion
            // Multiply

            #region Multiply float[]
            public virtual float[] Multiply(float[] a, float d)
            {
                // Scales into a new array, for example {1, 2, 3} with d = 2 gives {2, 4, 6}.
                float[] t = new float[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = (float)(a[i] * d);

                return t;
            }

            public virtual float[] Multiply(float d, float[] a)
            {
                // Swaps the operands and reuses the overload above, so both argument orders give
                // the same result.
                return Multiply(a, d);
            }

            public virtual float[] Multiply(float[] a0, float[] a1) 
            {
                // Requires equal lengths; the product is element-wise, not a dot product.
                if (a0.Length != a1.Length)
                   throw new ArgumentException("a0.Length != a1.Length");

                float[] r = new float[a0.Length];
                for (int i = 0; i < a0.Length; i++)
                    r[i] = a0[i] * a1[i];

                return r;
            }
#endregion
            // Multiply double[]
            public virtual double[] Multiply(double[] a, double d)
            {
                // Scales each double into a new array and leaves a unchanged.
                double[] t = new double[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = a[i] * d;

                return t;
            }

            public virtual double[] Multiply(double d, double[] a)
            {
                // Reuses the array-first overload with the operands swapped.
                return Multiply(a, d);
            }

            public virtual double[] Multiply(double[] a0, double[] a1)
            {
                // Requires equal lengths before forming the element-wise product.
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                double[] r = new double[a0.Length];
                for (int i = 0; i < a0.Length; i++)
                    r[i] = a0[i] * a1[i];

                return r;
            }
#region Multiply I 
            /// <summary>
            /// Multiplies array by scalar - inline function.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="m"></param>
            public virtual Int16[] MultiplyI(Int16[] a, Int16 m)
            {
                // Null is rejected explicitly with ArgumentNullException naming the parameter,
                // unlike the non-I overloads above.
                if (a == null)
                    throw new ArgumentNullException("a");

                // Compound *= narrows the product to Int16, so a product such as 200 * 200 = 40000
                // exceeds 32767 and does not fit.
                for (int i = 0; i < a.Length; i++)
                    a[i] *= m;

                return a;
            }

            /// <summary>
            /// Multiplies array by scalar - inline function.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="m"></param>
            public virtual Int16[] MultiplyI(Int16[] a, double m)
            {
                if (a == null)
                    throw new ArgumentNullException("a");

                // The product is computed in double and the cast truncates toward zero: 7 * 0.5 =
                // 3.5 gives 3, and -7 * 0.5 = -3.5 gives -3.
                for (int i = 0; i < a.Length; i++)
                    a[i] = (Int16)(a[i] * m); 

                return a;
            }

            /// <summary>
            /// Multiplies array by scalar - inline function.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="m"></param>
            public virtual Int32[] MultiplyI(Int32[] a, Int32 m)
            {
                if (a == null)
                    throw new ArgumentNullException("a");

                // The product stays in int arithmetic, so values beyond the int range do not fit.
                for (int i = 0; i < a.Length; i++)
                    a[i] *= m;
 
                return a;
            }

            /// <summary>
            /// Multiplies array by scalar - inline function.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="m"></param>
            public virtual Int32[] MultiplyI(Int32[] a, double m)
            {
                if (a == null)
                    throw new ArgumentNullException("a");

                // Truncates toward zero after the double product, for example 10 * 0.25 = 2.5
                // gives 2.
                for (int i = 0; i < a.Length; i++)
                    a[i] = (int)(a[i] * m); 

                return a;
            }

            /// <summary>
            /// Multiplies array by scalar - inline function.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="m"></param>
            public virtual float[] MultiplyI(float[] a, float m)
            {
                if (a == null)
                    throw new ArgumentNullException("a");

                // In-place float scaling after the null check.
                for (int i = 0; i < a.Length; i++)
                    a[i] *= m;
 
                return a;
            }

            /// <summary>
            /// Multiplies array by scalar - inline function.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="m"></param>
            public virtual float[] MultiplyI(float[] a, double m)
            {
                if (a == null)
                    throw new ArgumentNullException("a");

                // The product is computed in double and rounded to float once when stored.
                for (int i = 0; i < a.Length; i++)
                    a[i] = (float)(a[i] * m);

                return a;
            }

            /// <summary>
            /// Multiplies array by scalar - inline function.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="m"></param>
            public virtual double[] MultiplyI(double[] a, double m)
            {
                if (a == null)
                    throw new ArgumentNullException("a");

                // In-place double scaling after the null check.
                for (int i = 0; i < a.Length; i++)
                    a[i] *= m;

                return a;
            }
            public virtual RangeF[] MultiplyI(RangeF[] srcdest, float m)
            {
                if (srcdest == null)
                    throw new ArgumentNullException("srcdest");

                // Uses RangeF's * operator with a float and stores each resulting range back into
                // the array.
                for (int i = 0; i < srcdest.Length; i++)
                    srcdest[i] *= m;

                return srcdest;
            }
#endregion

            #region Divide float[]

            public virtual float[] Divide(float[] a, float d)
            {
                // Follows floating-point rules, so division by zero does not throw: 1f / 0f gives
                // +Infinity and 0f / 0f gives NaN.
                float[] t = new float[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = a[i] / d;

                return t;
            }

            public virtual float[] Divide(float d, float[] a)
            {
                // Divides the scalar by each element; d = 1 gives reciprocals, so {2, 4} becomes
                // {0.5, 0.25}.
                float[] t = new float[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = d / a[i];

                return t;
            }

            public virtual float[] Divide(float[] a0, float[] a1)
            {
                // Equal lengths are required; each a0[i] is divided by a1[i] into a new array.
                if (a0.Length != a1.Length)
                    throw new ArgumentException("a0.Length != a1.Length");

                float[] r = new float[a0.Length];
                for (int i = 0; i < a0.Length; i++)
                    r[i] = a0[i] / a1[i];

                return r;
            }

#endregion

#region Divide double[]

            public virtual double[] Divide(double[] a, double d)
            {
                // Element divided by scalar into a new double array; dividing by zero yields
                // Infinity or NaN rather than an exception.
                double[] t = new double[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = a[i] / d;

                return t;
            }

            public virtual double[] Divide(double d, double[] a)
            {
                // Scalar divided by each element; a zero element produces ±Infinity, or NaN when d
                // is also zero.
                double[] t = new double[a.Length];
                for (int i = 0; i < a.Length; i++)
                    t[i] = d / a[i];

                return t;
            }
#endregion
        }
    }

}
