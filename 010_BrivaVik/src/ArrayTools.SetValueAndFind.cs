/*
 * Resizes, fills, searches and averages primitive and generic arrays, as virtual instance methods
 * on ArrayToolsImpl that a subclass can override. ExtendRight grows an array with Array.Resize and
 * then fills only the new tail through the matching SetValue overload, while TruncateLeft and
 * TruncateRight shrink it; all three replace the caller's array reference through ref. The typed
 * ranged SetValue overloads check their span against a RangeI before writing, while the generic
 * ones rely on the array's own bounds checks. Find returns the first exact match or throws,
 * FindAprox returns the first near match or -1, and Average reduces a span through a protected
 * float helper that splits long spans in half.
 */
using BrivaVik.Ranges;
using System;
using System.Collections.Generic;

namespace BrivaVik
{
    public static partial class ArrayTools
    {
        public partial class ArrayToolsImpl
        {
            /// <summary>
            /// Appends numSamples slots holding value, e.g. {1,2} extended by 3 with 7 becomes
            /// {1,2,7,7,7}. Array.Resize zero-fills the new slots, so the fill pass runs only when
            /// value is nonzero; the range oldLength..Length-1 is always valid here because
            /// numSamples is positive.
            /// </summary>
            public virtual void ExtendRight(ref short[] a, int numSamples, short value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException(nameof(numSamples));
                if (numSamples != 0)
                {
                    int oldLength = a.Length;
                    Array.Resize<short>(ref a, (int)(oldLength + numSamples));
                    if (value != (short)0)
                        SetValue(a, oldLength, a.Length - 1, value);
                }
            }
            public virtual void ExtendRight(ref int[] a, int numSamples, int value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException(nameof(numSamples));
                if (numSamples != 0)
                {
                    int oldLength = a.Length;
                    Array.Resize<int>(ref a, (int)(oldLength + numSamples));
                    if (value != (int)0)
                        SetValue(a, oldLength, a.Length - 1, value);
                }
            }
            public virtual void ExtendRight(ref float[] a, int numSamples, float value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException(nameof(numSamples));
                if (numSamples != 0)
                {
                    int oldLength = a.Length;
                    Array.Resize<float>(ref a, (int)(oldLength + numSamples));
                    if (value != (float)0)
                        SetValue(a, oldLength, a.Length - 1, value);
                }
            }
            public virtual void ExtendRight(ref double[] a, int numSamples, double value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException(nameof(numSamples));
                if (numSamples != 0)
                {
                    int oldLength = a.Length;
                    Array.Resize<double>(ref a, (int)(oldLength + numSamples));
                    if (value != (double)0)
                        SetValue(a, oldLength, a.Length - 1, value);
                }
            }
            /// <summary>
            /// Same as the typed overloads, but a null value is skipped because the new slots
            /// already hold default(T); for a non-nullable value type the comparison with null is
            /// never true, so the fill always runs.
            /// </summary>
            public virtual void ExtendRight<T>(ref T[] a, int numSamples, T value)
            {
                if (numSamples < 0)
                    throw new ArgumentOutOfRangeException(nameof(numSamples));
                if (numSamples != 0)
                {
                    int oldLength = a.Length;
                    Array.Resize<T>(ref a, (int)(oldLength + numSamples));
                    if (value != null)
                        this.SetValue<T>(a, oldLength, a.Length - 1, value);
                }
            }

            /// <summary>
            /// Drops the first numSamples elements by copying the rest into a new array. numSamples
            /// equal to or above the length throws, so at least one element always remains.
            /// </summary>
            public virtual void TruncateLeft<T>(ref T[] a, int numSamples)
            {
                if (numSamples < 0 || numSamples >= a.Length)
                    throw new ArgumentOutOfRangeException();
                if (numSamples != 0)
                {
                    T[] a2;
                    // a2 is assigned inside the argument list before a2.Length is read, since C#
                    // evaluates arguments left to right; the copy moves Length - numSamples
                    // elements starting at index numSamples.
                    Array.Copy(a, numSamples, a2 = new T[a.Length - numSamples], 0L, a2.Length);
                    a = a2;
                }
            }
            /// <summary>
            /// Drops the last numSamples elements; as with TruncateLeft, the result keeps at least
            /// one element, and zero leaves the array untouched.
            /// </summary>
            public virtual void TruncateRight<T>(ref T[] a, int numSamples)
            {
                if (numSamples < 0 || numSamples >= a.Length)
                    throw new ArgumentOutOfRangeException();
                if (numSamples != 0)
                    Array.Resize<T>(ref a, (int)(a.Length - numSamples));
            }
            public virtual void SetValue<T>(T[] a, T value)
            {
                for (int i = 0; i < a.Length; i += 1)
                    a[i] = value;
            }
            /// <summary>
            /// Inclusive range with no checks of its own: start &gt; end writes nothing, and an
            /// index outside the array fails on the first bad write with IndexOutOfRangeException.
            /// </summary>
            public virtual void SetValue<T>(T[] a, int start, int end, T value)
            {
                for (int i = start; i <= end; i += 1)
                    a[i] = value;
            }
            /// <summary>
            /// Chooses the typed overload from the runtime element type and converts value with an
            /// explicit cast, which truncates toward zero for short and int (e.g. 2.9 becomes 2,
            /// -2.9 becomes -2). Any other element type throws NotImplementedException.
            /// </summary>
            public virtual void SetValue(System.Array a, double value)
            {
                if (a is short[] a0)
                    SetValue(a0, (short)value);
                else if (a is int[] a1)
                    SetValue(a1, (int)value);
                else if (a is float[] a2)
                    SetValue(a2, (float)value);
                else if (a is double[] a3)
                    SetValue(a3, value);
                else throw new NotImplementedException("not implemented for "+ a.GetType().Name);
            }
            public virtual void SetValue(System.Array a, int start, int end, double value)
            {
                if (a is short[] a0)
                    SetValue(a0, start, end, (short)value);
                else if (a is int[] a1)
                    SetValue(a1, start, end, (int)value);
                else if (a is float[] a2)
                    SetValue(a2, start, end, (float)value);
                else if (a is double[] a3)
                    SetValue(a3, start, end, value);
                else throw new NotImplementedException("not implemented for " + a.GetType().Name);
            }
            public virtual void SetValue(short[] a, short value)
            {
                for (int i = 0; i < a.Length; i += 1)
                    a[i] = value;
            }
            /// <summary>
            /// Unlike the generic ranged overload, this checks before writing: start &gt; end
            /// throws ArgumentException, and either end lying outside 0..Length-1 throws
            /// ArgumentOutOfRangeException, so no element changes when the range is rejected.
            /// </summary>
            public virtual void SetValue(short[] a, int start, int end, short value)
            {
                if (start > end)
                    throw new ArgumentException();
                RangeI R = new RangeI(0, (int)(a.Length - 1));
                if (R.Excludes(start))
                    throw new ArgumentOutOfRangeException();
                if (R.Excludes(end))
                    throw new ArgumentOutOfRangeException();
                for (int i = start; i <= end; i += 1)
                    a[i] = value;
            }
            public virtual void SetValue(int[] a, int value)
            {
                for (int i = 0; i < a.Length; i += 1)
                    a[i] = value;
            }
            public virtual void SetValue(int[] a, int start, int end, int value)
            {
                if (start > end)
                    throw new ArgumentException();
                RangeI R = new RangeI(0, (int)(a.Length - 1));
                if (R.Excludes(start))
                    throw new ArgumentOutOfRangeException();
                if (R.Excludes(end))
                    throw new ArgumentOutOfRangeException();
                for (int i = start; i <= end; i += 1)
                    a[i] = value;
            }
            /// <summary>
            /// Delegates to the checked ranged overload with 0..Length-1; for an empty array end is
            /// -1, so the start &gt; end check throws ArgumentException, whereas the short and int
            /// full-array versions simply write nothing.
            /// </summary>
            public virtual void SetValue(float[] a, float value)
            {
                SetValue(a, 0, (int)(a.Length - 1), value);
            }
            public virtual void SetValue(float[] a, int start, int end, float value)
            {
                if (start > end)
                    throw new ArgumentException();
                RangeI R = new RangeI(0, (int)(a.Length - 1));
                if (R.Excludes(start))
                    throw new ArgumentOutOfRangeException();
                if (R.Excludes(end))
                    throw new ArgumentOutOfRangeException();
                for (int i = start; i <= end; i += 1)
                    a[i] = value;
            }
            public virtual void SetValue(double[] a, double value)
            {
                SetValue(a, 0, (int)(a.Length - 1), value);
            }
            public virtual void SetValue(double[] a, int start, int end, double value)
            {
                if (start > end)
                    throw new ArgumentException();
                RangeI R = new RangeI(0, (int)(a.Length - 1));
                if (R.Excludes(start))
                    throw new ArgumentOutOfRangeException();
                if (R.Excludes(end))
                    throw new ArgumentOutOfRangeException();
                for (int i = start; i <= end; i += 1)
                    a[i] = value;
            }
            /// <summary>
            /// Returns the index of the first exact match, scanning from index 0, and throws
            /// ArgumentException instead of returning a sentinel when nothing matches.
            /// </summary>
            public virtual int Find(short[] a, short value)
            {
                for (int i = 0; i < a.Length; i += 1)
                    if (a[i] == value)
                        return i;
                throw new ArgumentException("there is not "+ value.ToString() +" in this array");
            }
            public virtual int Find(int[] a, int value)
            {
                for (int i = 0; i < a.Length; i += 1)
                    if (a[i] == value)
                        return i;
                throw new ArgumentException("there is not " + value.ToString() + " in this array");
            }
            /// <summary>
            /// Exact float equality is used, so a NaN value never matches and always leads to the
            /// exception.
            /// </summary>
            public virtual int Find(float[] a, float value)
            {
                for (int i = 0; i < a.Length; i += 1)
                    if (a[i] == value)
                        return i;
                throw new ArgumentException("there is not " + value.ToString() + " in this array");
            }
            public virtual int Find(double[] a, double value)
            {
                for (int i = 0; i < a.Length; i += 1)
                    if (a[i] == value)
                        return i;
                throw new ArgumentException("there is not " + value.ToString() + " in this array");
            }
            /// <summary>
            /// Returns the first index whose distance from value is strictly below margin, or -1.
            /// For {1.0, 2.05, 2.0}, value 2 and margin 0.1 it returns 1, not 2. A margin of zero
            /// or less can never be met, so the result is then -1.
            /// </summary>
            public virtual int FindAprox(float[] a, float value, float margin)
            {
                for (int i = 0; i < a.Length; i += 1)
                    if (Math.Abs(a[i] - value) < margin)
                        return i;
                return -1;
            }
            public virtual int FindAprox(List<float> a, float value, float margin)
            {
                for (int i = 0; i < a.Count; i += 1)
                    if (Math.Abs(a[i] - value) < margin)
                        return i;
                return -1;
            }
            public virtual int FindAprox(double[] a, double value, double margin)
            {
                for (int i = 0; i < a.Length; i += 1)
                    if (Math.Abs(a[i] - value) < margin)
                        return i;
                return -1;
            }
            public virtual int FindAprox(List<double> a, double value, double margin)
            {
                for (int i = 0; i < a.Count; i += 1)
                    if (Math.Abs(a[i] - value) < margin)
                        return i;
                return -1;
            }


            /// <summary>
            /// An empty array passes the span 0..-1, which the ranged overload rejects with
            /// ArgumentOutOfRangeException.
            /// </summary>
            public virtual sbyte Average(sbyte[] a )
            {
                if (a == null)
                    throw new ArgumentNullException();
                return Average(a, 0, a.Length - 1);
            }

            /// <summary>
            /// Only x0 &gt; x1 is checked here; indexes outside the array fail inside average with
            /// IndexOutOfRangeException. The float mean is cast back to sbyte, truncating toward
            /// zero, so -2.5 becomes -2.
            /// </summary>
            public virtual sbyte Average(sbyte[] a, int x0, int x1)
            {
                if (a == null)
                    throw new ArgumentNullException();
                if (x0 > x1)
                    throw new ArgumentOutOfRangeException();
                sbyte value = (sbyte)average(a, x0, x1);
                return value;
            }
            /// <summary>
            /// Computes the mean of a[x0..x1] in float. Spans up to 1024 elements are summed in an
            /// int, which cannot overflow at that size; longer spans are split at the midpoint,
            /// each half is averaged recursively, and the two means are recombined weighted by
            /// their lengths.
            /// </summary>
            protected virtual float average(sbyte[] a, int x0, int x1)
            {
                int l = x1 - x0 + 1;
                if (l == 1)
                    return a[x0];
                if (l == 2)
                    return ((float)a[x0] + (float)a[x1]) / 2;
                if (l <= 1024)
                {
                    int sum = 0;
                    for (int i = x0; i <= x1; i += 1)
                        sum += a[i];
                    // Returning 0 for a zero sum gives the same result as dividing, since 0 / l is
                    // 0.
                    if (sum != 0)
                        return ((float)sum) / ((float)l);
                    else return 0;
                }
                else
                {
                    // For x0 = 0 and x1 = 2047, half is 1023, giving two spans of 1024 that each
                    // take the summing branch; l1 + l2 always equals the full length, so the
                    // weighted combination equals sum / length up to float rounding.
                    int half = (x1 + x0) / 2;
                    float front = average(a, x0, half);
                    float back = average(a, half + 1, x1);
                    int l1 = (half - x0 + 1);
                    int l2 = (x1 - (half + 1) + 1);
                    return (front * ((float)l1) + back * ((float)l2)) / ((float)(l1 + l2));
                }
            }

            public virtual byte Average(byte[] a)
            {
                if (a == null)
                    throw new ArgumentNullException();
                return Average(a, 0, a.Length - 1);
            }

            /// <summary>
            /// Same as the sbyte version; the cast to byte truncates, so a mean of 2.5 becomes 2.
            /// </summary>
            public virtual byte Average(byte[] a, int x0, int x1)
            {
                if (a == null)
                    throw new ArgumentNullException();
                if (x0 > x1)
                    throw new ArgumentOutOfRangeException();
                byte value = (byte)average(a, x0, x1);
                return value;
            }
            protected virtual float average(byte[] a, int x0, int x1)
            {
                int l = x1 - x0 + 1;
                if (l == 1)
                    return a[x0];
                if (l == 2)
                    return ((float)a[x0] + (float)a[x1]) / 2;
                if (l <= 1024)
                {
                    int sum = 0;
                    for (int i = x0; i <= x1; i += 1)
                        sum += a[i];
                    if (sum != 0)
                        return ((float)sum) / ((float)l);
                    else return 0;
                }
                else
                {
                    int half = (x1 + x0) / 2;
                    float front = average(a, x0, half);
                    float back = average(a, half + 1, x1);
                    int l1 = (half - x0 + 1);
                    int l2 = (x1 - (half + 1) + 1);
                    return (front * ((float)l1) + back * ((float)l2)) / ((float)(l1 + l2));
                }
            }




            public virtual short Average(short[] a)
            {
                if (a == null)
                    throw new ArgumentNullException();
                return Average(a, 0, a.Length - 1);
            }

            /// <summary>
            /// Casts the float result of average to short, truncating toward zero; an empty array
            /// reaches here from the one-argument overload as 0..-1 and is rejected by the x0 &gt;
            /// x1 check.
            /// </summary>
            public virtual short Average(short[] a, int x0, int x1)
            {
                if (a == null)
                    throw new ArgumentNullException();
                if (x0 > x1)
                    throw new ArgumentOutOfRangeException();
                short value = (short)average(a, x0, x1);
                return value;
            }
        }
    }
}
