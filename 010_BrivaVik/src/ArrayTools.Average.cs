/*
 * Computes the arithmetic mean of an inclusive index span x0..x1 of numeric arrays, of the Y
 * values of PointD arrays, and of the Low/High midpoints of range structs. Each public overload
 * checks for a null array and for x0 > x1, then passes the work to a protected virtual average and
 * casts that floating result to its own return type. The helpers share one scheme: spans of one or
 * two elements are answered directly, spans shorter than 20 are summed in a loop, and longer spans
 * are split at the midpoint and recombined as a length-weighted mean. Because every helper is
 * virtual, a subclass can replace how any element type is averaged.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Ranges = BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik
{
	public static partial class ArrayTools
	{
		#region Nested class ArrayToolsImpl

		public partial class ArrayToolsImpl
		{
			#region Average (as Int16)

			/// <summary>
			/// Mean of a[x0..x1] as a float. The loop adds into a long, and the division is done in
			/// float, so 1, 2, 2 gives 1.666… rather than a truncated 1.
			/// </summary>
			protected virtual float average(short[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return a[x0];
				if (l == 2)
					return ((float)a[x0] + (float)a[x1]) / 2;

				long Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						Sum += a[x];
					return (Sum == 0) ? 0 : (float)Sum / (float)l;
				}

				// For spans of 20 or more, the span is halved at xm. For x0=0 and x1=29, xm is 14,
				// so each half holds 15 elements and is summed directly. The result is (left*15 +
				// right*15) / 30, which is the same as an unweighted mean of the whole span.
				int xm = (x1 + x0) / 2;
				return (average(a, x0, xm) * (xm - x0 + 1) + average(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			/// <summary>
			/// Public counterpart of the Int16 helper that follows the same scheme, but keeps the
			/// result and the recursive combination in double instead of float.
			/// </summary>
			public virtual double AverageAsDouble(short[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return a[x0];
				if (l == 2)
					return ((double)a[x0] + (double)a[x1]) / 2;

				long Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						Sum += a[x];
					return (Sum == 0) ? 0 : (double)Sum / (double)l;
				}

				int xm = (x1 + x0) / 2;
				return (AverageAsDouble(a, x0, xm) * (xm - x0 + 1) + AverageAsDouble(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			#endregion

			#region Average (as UInt16)

			public virtual UInt16 Average(UInt16[] a)
			{
				if (a == null)
					throw new ArgumentNullException();
				// For an empty array, x1 becomes -1, so the range overload throws
				// ArgumentOutOfRangeException rather than returning a value.
				return Average(a, 0, a.Length - 1);
			}

			public virtual UInt16 Average(UInt16[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				if (x0 > x1)
					throw new ArgumentOutOfRangeException("x0");
				// The float mean is converted to UInt16 by a cast, which drops any fraction.
				return (UInt16)average(a, x0, x1);
			}

			protected virtual float average(UInt16[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return a[x0];
				if (l == 2)
					return ((float)a[x0] + (float)a[x1]) / 2;

				long Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						Sum += a[x];
					// Sum / l is an integer division of long by int, so the fraction is lost
					// before the value becomes a float: 1, 2, 2 gives 1, not 1.666….
					return (Sum == 0) ? 0 : Sum / l;
				}

				int xm = (x1 + x0) / 2;
				// Each half may already be truncated by the integer division above before the two
				// halves are weighted and combined in float.
				return (average(a, x0, xm) * (xm - x0 + 1) + average(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			#endregion

			#region Average (as Int32)

			public virtual int Average(int[] a)
			{
				if (a == null)
					throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}

			public virtual int Average(int[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				if (x0 > x1)
					throw new ArgumentOutOfRangeException("x0");
				return (int)average(a, x0, x1);
			}

			protected virtual float average(int[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return a[x0];
				if (l == 2)
					return ((float)a[x0] + (float)a[x1]) / 2;

				long Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						Sum += a[x];
					// Here too the division is integral, so the mean of a short span is truncated
					// toward zero before it is widened to float.
					return (Sum == 0) ? 0 : Sum / l;
				}

				int xm = (x1 + x0) / 2;
				return (average(a, x0, xm) * (xm - x0 + 1) + average(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			#endregion

			#region Average (as Int64)

			public virtual Int64 Average(Int64[] a)
			{
				if (a == null)
					throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}

			public virtual Int64 Average(Int64[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				if (x0 > x1)
					throw new ArgumentOutOfRangeException("x0");
				return (Int64)average(a, x0, x1);
			}

			#endregion

			#region Average (as Single)

			public virtual Single Average(Single[] a)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				return Average(a, 0, a.Length - 1);
			}

			public virtual Single Average(Single[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				if (x0 > x1)
					throw new ArgumentOutOfRangeException("x0");
				return average(a, x0, x1);
			}

			/// <summary>
			/// The direct sum uses a double accumulator, and the mean is narrowed back to float
			/// only when it is returned.
			/// </summary>
			protected virtual float average(Single[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return a[x0];
				if (l == 2)
					return (a[x0] + a[x1]) / 2;

				double Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						Sum += a[x];
					return (Sum == 0) ? 0 : (float)(Sum / l);
				}

				int xm = (x1 + x0) / 2;
				return (average(a, x0, xm) * (xm - x0 + 1) + average(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			#endregion

			#region Average (as Double)

			public virtual Double Average(Double[] a)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				return Average(a, 0, a.Length - 1);
			}

			public virtual Double Average(Double[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				if (x0 > x1)
					throw new ArgumentOutOfRangeException("x0");
				return average(a, x0, x1);
			}

			protected virtual Double average(Double[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return a[x0];
				if (l == 2)
					return (a[x0] + a[x1]) / 2;

				double Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						Sum += a[x];
					return (Sum == 0) ? 0 : (Sum / l);
				}

				int xm = (x1 + x0) / 2;
				return (average(a, x0, xm) * (xm - x0 + 1) + average(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			#endregion

			#region Average (as PointD)

			public virtual Double Average(PointD[] a)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				return Average(a, 0, a.Length - 1);
			}

			public virtual Double Average(PointD[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				if (x0 > x1)
					throw new ArgumentOutOfRangeException("x0");
				return average(a, x0, x1);
			}

			/// <summary>
			/// Only the Y coordinate of each point takes part in the mean; X is ignored.
			/// </summary>
			protected virtual Double average(PointD[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return a[x0].Y;
				if (l == 2)
					return (a[x0].Y + a[x1].Y) / 2;

				double Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						Sum += a[x].Y;
					// The short-span mean is passed through float before it is returned as a
					// double, so it keeps only single precision.
					return (Sum == 0) ? 0 : (float)(Sum / l);
				}

				int xm = (x1 + x0) / 2;
				return (average(a, x0, xm) * (xm - x0 + 1) + average(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			#endregion

			#region Average (as Ranges.RangeSB)

			public virtual SByte Average(Ranges.RangeSB[] a)
			{
				if (a == null)
					throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}

			/// <exception cref="ArgumentOutOfRangeException">
			///		 <c>x0</c> is > <c>x1</c>.
			/// </exception>
			public virtual SByte Average(Ranges.RangeSB[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				if (x0 > x1)
					throw new ArgumentOutOfRangeException("x0");
				return (SByte)average(a, x0, x1);
			}

			/// <summary>
			/// Each range counts as the midpoint of Low and High. A single element returns that
			/// midpoint directly, and there is no separate two-element case: two elements fall into
			/// the summing loop.
			/// </summary>
			protected virtual float average(Ranges.RangeSB[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return ((float)a[x0].Low + (float)a[x0].High) / 2;

				long Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						{ Sum += a[x].Low; Sum += a[x].High; }
					// The loop adds both bounds of every range, so the total is halved after
					// dividing by the count. For example, (0,4) and (2,6) give 12 / 2 / 2 = 3.
					return (float)Sum / (float)l / 2;
				}

				int xm = (x1 + x0) / 2;
				return (average(a, x0, xm) * (xm - x0 + 1) + average(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			#endregion

			#region Average (as Ranges.RangeS)

			public virtual Int16 Average(Ranges.RangeS[] a)
			{
				if (a == null)
					throw new ArgumentNullException();
				return Average(a, 0, a.Length - 1);
			}

			/// <exception cref="ArgumentOutOfRangeException">
			///		 <c>x0</c> is > <c>x1</c>.
			/// </exception>
			public virtual Int16 Average(Ranges.RangeS[] a, int x0, int x1)
			{
				if (a == null)
					throw new ArgumentNullException("a");
				if (x0 > x1)
					throw new ArgumentOutOfRangeException("x0");
				return (Int16)average(a, x0, x1);
			}

			/// <summary>
			/// Same midpoint scheme as the RangeSB helper, and the public overload casts the result
			/// to Int16.
			/// </summary>
			protected virtual float average(Ranges.RangeS[] a, int x0, int x1)
			{
				int l = x1 - x0 + 1;
				if (l == 1)
					return ((float)a[x0].Low + (float)a[x0].High) / 2;

				long Sum;
				if (l < 20)
				{
					Sum = 0;
					for (int x = x0; x <= x1; x++)
						{ Sum += a[x].Low; Sum += a[x].High; }
					return (float)Sum / (float)l / 2;
				}

				int xm = (x1 + x0) / 2;
				return (average(a, x0, xm) * (xm - x0 + 1) + average(a, xm + 1, x1) * (x1 - (xm + 1) + 1)) / (x1 - x0 + 1);
			}

			#endregion
		}
		#endregion
	}
}
