/*
 * Numeric helpers on arrays, held as instance methods of a nested class, most of them virtual so a
 * subclass can replace any one. Normalisation rescales values in place, or only reports the offset
 * and scale, using the Low and High returned by Range. Copies fill the real parts of complex
 * arrays, and conversion builds complex arrays from separate real and imaginary parts. Crossing
 * detection and run finding each scan an array once and return indices or index ranges. The
 * methods share no state, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using BrivaVik.Ranges;

namespace BrivaVik
{
	public static partial class ArrayTools
	{
		public partial class ArrayToolsImpl
		{

/// <summary>
/// Returns RMS (root mean square) of the given range of signal.
/// </summary>
public double Rms(double[] a, int offset, int count)
{
	double sum = 0;

	// Sums the squares of count elements starting at offset, so offset + count must stay within
	// the array.
	for (int i = offset; i < offset + count; i += 1)
		sum += Math.Pow(a[i], 2);

	// With count zero the division is 0/0, giving NaN.
	return (float) Math.Sqrt(sum / count);
}
			/// <summary>
			/// Dispatches on the runtime element type and casts min and max to it, so for short and
			/// int any fractional part is truncated; other array types throw NotSupportedException.
			/// </summary>
			public virtual void NormaliseI(Array a, double min, double max)
			{
				if (a is short[])
					NormaliseI((short[]) a, (short) min, (short) max);
				else if (a is int[])
					NormaliseI((int[]) a, (int) min, (int) max);
				else if (a is float[])
					NormaliseI((float[]) a, (float) min, (float) max);
				else if (a is double[])
					NormaliseI((double[]) a, min, max);
				else
					throw new NotSupportedException();
			}

			public virtual void NormaliseI(short[] a, short min, short max)
			{
				var range = Range(a);
				// Maps Low to min and High to max linearly. With min 0, max 10, Low 2 and High 6
				// the scale is 2.5, so 4 becomes 0 + 2 × 2.5 = 5. The float cast makes this a
				// float division rather than an integer one.
				var scale = (float) (max - min) / (range.High - range.Low);

				for (int i = 0; i < a.Length; i += 1)
					a[i] = (short) (min + (a[i] - range.Low) * scale);
			}

			public virtual void NormaliseI(int[] a, int min, int max)
			{
				var range = Range(a);
				var scale = ((float) max - (float) min) / ((float) range.High - (float) range.Low);

				for (int i = 0; i < a.Length; i += 1)
					a[i] = (int) (min + (a[i] - range.Low) * scale);
			}

			public virtual void NormaliseI(float[] a, float min, float max)
			{
				var range = Range(a);
				var scale = (float) (max - min) / (range.High - range.Low);

				for (int i = 0; i < a.Length; i += 1)
					a[i] = (float) (min + (a[i] - range.Low) * scale);
			}

			/// <summary>
			/// Computes the same mapping as the in-place overload but leaves the array untouched,
			/// so value × scale + offset gives the normalised value. With the numbers above, offset
			/// = 0 − 2 × 2.5 = −5.
			/// </summary>
			public virtual void NormaliseI(float[] a, float min, float max, out float offset, out float scale)
			{
				var range = Range(a);

				scale = (float) (max - min) / (range.High - range.Low);
				offset = (float) (min - range.Low * scale);
			}

			public virtual void NormaliseI(double[] a, double min, double max)
			{
				var range = Range(a);
				var scale = (double) (max - min) / (range.High - range.Low);

				for (int i = 0; i < a.Length; i += 1)
					a[i] = min + (a[i] - range.Low) * scale;
			}

			/// <summary>
			/// Double counterpart of the float overload that returns offset and scale.
			/// </summary>
			public virtual void NormaliseI(double[] a, double min, double max, out double offset, out double scale)
			{
				var range = Range(a);

				scale = (double) (max - min) / (range.High - range.Low);
				offset = min - range.Low * scale;
			}

			public virtual void Copy(float[] src, float[] dst)
			{
				// Copies dst.Length elements, so src must be at least as long as dst or Array.Copy
				// throws.
				Copy(src, dst, dst.Length);
			}

			public virtual void Copy(float[] src, float[] dst, int len)
			{
				Array.Copy(src, dst, len);
			}

			public virtual void Copy(float[] src, ComplexSingle[] dst)
			{
				Copy(src, dst, dst.Length);
			}

			public virtual void Copy(float[] src, ComplexSingle[] dst, int count)
			{
				// Only the real part of each element is written; any imaginary part already in dst
				// is kept.
				for (int i = 0; i < count; i += 1)
					dst[i].Re = src[i];
			}

			public virtual void Copy(double[] src, double[] dst)
			{
				Copy(src, dst, dst.Length);
			}

			public virtual void Copy(double[] src, double[] dst, int len)
			{
				Array.Copy(src, dst, len);
			}

			public virtual void Copy(double[] src, ComplexDouble[] dst)
			{
				Copy(src, dst, dst.Length);
			}

			public virtual void Copy(double[] src, ComplexDouble[] dst, int count)
			{
				for (int i = 0; i < count; i += 1)
					dst[i].Re = src[i];
			}

			public virtual ComplexSingle[] ToComplexArray(float[] re, float[] im)
			{
				// At least one component must be given. A missing component is filled with zeros,
				// and when both are given their lengths must match.
				if (re == null && im == null)
					throw new ArgumentNullException("both re and im cannot be null");

				if (re != null && im != null && re.Length != im.Length)
					throw new ArgumentException("both re and im do not have the same number of elements");

				ComplexSingle[] dst = null;

				if (im != null)
				{
					if (re == null)
					{
						dst = new ComplexSingle[im.Length];

						for (int i = 0; i < im.Length; i += 1)
							dst[i] = new ComplexSingle(0, im[i]);
					}
					else
					{
						dst = new ComplexSingle[re.Length];

						for (int i = 0; i < re.Length; i += 1)
							dst[i] = new ComplexSingle(re[i], im[i]);
					}
				} else {
					dst = new ComplexSingle[re.Length];

					for (int i = 0; i < re.Length; i += 1)
						dst[i] = new ComplexSingle(re[i], 0);
				}

				return dst;
			}

			public virtual ComplexSingle[] ToComplexArray(float[] re)
			{
				return ToComplexArray(re, null);
			}

			/// <summary>
			/// Converts a real and imaginary component double arrays into a complex arrray.
			/// </summary>
			/// <returns>The complex array.</returns>
			/// <param name="re">Real component.</param>
			/// <param name="im">Imaginary component.</param>
			public virtual ComplexDouble[] ToComplexArray(double[] re, double[] im)
			{
				if (re == null && im == null)
					throw new ArgumentNullException("both re and im cannot be null");

				if (re != null && im != null && re.Length != im.Length)
					throw new ArgumentException("both re and im do not have the same number of elements");

				ComplexDouble[] dst = null;

				if (im != null)
				{
					if (re == null)
					{
						dst = new ComplexDouble[im.Length];

						for (int i = 0; i < im.Length; i += 1)
							dst[i] = new ComplexDouble(0, im[i]);
					}
					else
					{
						dst = new ComplexDouble[re.Length];

						for (int i = 0; i < re.Length; i += 1)
							dst[i] = new ComplexDouble(re[i], im[i]);
					}
				} else {
					dst = new ComplexDouble[re.Length];

					for (int i = 0; i < re.Length; i += 1)
						dst[i] = new ComplexDouble(re[i], 0);
				}

				return dst;
			}

			public virtual ComplexDouble[] ToComplexArray(double[] re)
			{
				return ToComplexArray(re, null);
			}

			/// <summary>
			/// Reports indices where the values pass through value. lb and ub hold the latest
			/// indices below and above it. A sample below, following a more recent sample above, is
			/// a downward crossing, and the reverse is an upward one. The reported index is the
			/// midpoint, so samples equal to value in between are passed over: for {0, 5, 5, 10}
			/// and value 5, i = 3 finds lb = 0 and adds (3 + 0) / 2 = 1.
			/// </summary>
			public virtual int[] Crossings(float[] a, float value, CrossingTypes types)
			{
				// Because both start at -1, the first sample can never report a crossing.
				int ub = -1;
				int lb = -1;
				var list = new List<int>();

				for (int i = 0; i < a.Length; i += 1)
				{
					if (a[i] < value)
					{
						if ((types & CrossingTypes.Down) == CrossingTypes.Down)
							if (ub > lb)
								list.Add((i + ub) / 2);

						lb = i;
					}
					else if (a[i] > value)
					{
						if ((types & CrossingTypes.Up) == CrossingTypes.Up)
							if (lb > ub)
								list.Add((i + lb) / 2);

						ub = i;
					}
				}

				return list.ToArray();
			}

			/// <remarks>
			/// This function is inclusive at the beginning and exclusive at the end.
			/// </remarks>
			public virtual RangeI[] InRange(short[] a, RangeS range)
			{
				var rv = new List<RangeI>();
				// e is the start of the open run, or -1 when no run is open.
				int e = -1;

				for (int i = 0; i < a.Length; i += 1)
				{
					if (e < 0)
						if (range.Includes(a[i]))
						{
							e = i;
							// Skipping the exclusion check for the starting element keeps a run
							// from closing at its own start.
							continue;
						}

					if (e >= 0)
						if (range.Excludes(a[i]))
						{
							// The end index is the first excluded element. For {1, 5, 6, 2}, with
							// a range that includes 5 and 6 but excludes 2, the run is (1, 3).
							rv.Add(new RangeI(e, i));
							e = -1;
						}
				}

				// A run still open at the end of the array closes at a.Length.
				if (e >= 0)
					rv.Add(new RangeI(e, a.Length));

				return rv.ToArray();
			}
		}
	}
}
