/*
 * ArrayTools exposes static array helpers for minimum, range, RMS, normalisation, copying into
 * complex arrays, crossings, in-range and out-of-range searches, and ForEach. Every one of them
 * only forwards its arguments to one shared ArrayToolsImpl instance held in a private static
 * field. The nested ArrayToolsImpl holds the work as virtual instance methods. The methods shown
 * here format arrays and enumerables into delimited strings, either capped at a maximum number of
 * items or limited to a start/count window. The formatting methods read only their arguments and a
 * local StringBuilder, so no call order is needed.
 */
using System;
using System.Collections;

using BrivaVik.Ranges;

namespace BrivaVik
{
	/// <summary>
	///  Operations on arrays of Reals and Integers
	/// </summary>
	public static partial class ArrayTools
	{
    #region --- Min----------------------------
		public static double Min(double[] a, out int index) { return implementation.Min(a, out index); }
		public static double Min(double[] a, int start, int end, out int index) { return implementation.Min(a, start, end, out index); }
	#endregion
    #region --- Range --------------------------
		/// <summary>
		/// Each element type has a whole-array overload and one bounded by start and end; both pass
		/// their arguments through unchanged, so how start and end are treated is decided by
		/// ArrayToolsImpl.
		/// </summary>
		public static RangeSB Range(sbyte[] a) { return implementation.Range(a); }
		public static RangeSB Range(sbyte[] a, int start, int end) { return implementation.Range(a, start, end); }
		public static RangeB Range(byte[] a) { return implementation.Range(a); }
		public static RangeB Range(byte[] a, int start, int end) { return implementation.Range(a, start, end); }
		
		public static RangeS Range(short[] a) { return implementation.Range(a); }
		public static RangeS Range(short[] a, int start, int end) { return implementation.Range(a, start, end); }
		public static RangeUS Range(ushort[] a) { return implementation.Range(a); }
		public static RangeUS Range(ushort[] a, int start, int end) { return implementation.Range(a, start, end); }
		
		public static RangeI Range(int[] a) { return implementation.Range(a); }
		public static RangeI Range(int[] a, int start, int end) { return implementation.Range(a, start, end); }
		
		public static RangeF Range(float[] a) { return implementation.Range(a); }
		public static RangeF Range(float[] a, int start, int end) { return implementation.Range(a, start, end); }
		public static RangeD Range(double[] a) { return implementation.Range(a); }
		public static RangeD Range(double[] a, int start, int end) { return implementation.Range(a, start, end); }
		/// <summary>
		/// PointD arrays also produce a RangeD, the same result type as double arrays.
		/// </summary>
		public static RangeD Range(PointD[] a) { return implementation.Range(a); }
		public static RangeD Range(PointD[] a, int start, int end) { return implementation.Range(a, start, end); }
		
		/// <summary>
		/// Arrays of ranges reduce to a single range of the same type as their elements.
		/// </summary>
		public static RangeSB Range(RangeSB[] a) { return implementation.Range(a); }
		public static RangeSB Range(RangeSB[] a, int start, int end) { return implementation.Range(a, start, end); }
		public static RangeS Range(RangeS[] a) { return implementation.Range(a); }
		public static RangeS Range(RangeS[] a, int start, int end) { return implementation.Range(a, start, end); }
		
		public static RangeF Range(RangeF[] a) { return implementation.Range(a); }
		public static RangeF Range(RangeF[] a, int start, int end) { return implementation.Range(a, start, end); }
		public static RangeD Range(RangeD[] a) { return implementation.Range(a); }
		public static RangeD Range(RangeD[] a, int start, int end) { return implementation.Range(a, start, end); }
	#endregion
	#region -- RMS ---------------------
		/// <summary>
		/// The whole-array forms supply offset 0 and count a.Length themselves, so a null array
		/// throws NullReferenceException here before ArrayToolsImpl is reached; the offset/count
		/// forms pass the caller's values straight through.
		/// </summary>
		public static double Rms(short[] a) { return implementation.Rms(a, 0, a.Length); }
		public static double Rms(short[] a, int offset, int count) { return implementation.Rms(a, offset, count); }
		public static double Rms(int[] a) { return implementation.Rms(a, 0, a.Length); }
		public static double Rms(int[] a, int offset, int count) { return implementation.Rms(a, offset, count); }
		public static double Rms(Int64[] a) { return implementation.Rms(a, 0, a.Length); }
		public static double Rms(Int64[] a, int offset, int count) { return implementation.Rms(a, offset, count); }
		public static double Rms(float[] a) { return implementation.Rms(a, 0, a.Length); }
		public static double Rms(float[] a, int offset, int count) { return implementation.Rms(a, offset, count); }
		public static double Rms(double[] a) { return implementation.Rms(a, 0, a.Length); }
		public static double Rms(double[] a, int offset, int count) { return implementation.Rms(a, offset, count); }
	#endregion
	#region -- Normalise  ------------------
		/// <summary>
		/// These return nothing, so any result can only show up in a itself or, for the two
		/// overloads with out parameters, in offset and scale.
		/// </summary>
		public static void NormaliseI(Array a, double min, double max) { implementation.NormaliseI(a, min, max); }
		public static void NormaliseI(short[] a, short min, short max) { implementation.NormaliseI(a, min, max); }
		public static void NormaliseI(int[] a, int min, int max) { implementation.NormaliseI(a, min, max); }

		public static void NormaliseI(float[] a, float min, float max) { implementation.NormaliseI(a, min, max); }
		public static void NormaliseI(float[] a, float min, float max, out float offset, out float scale) { implementation.NormaliseI(a, min, max, out offset, out scale); }
		public static void NormaliseI(double[] a, double min, double max) { implementation.NormaliseI(a, min, max); }
		public static void NormaliseI(double[] a, double min, double max, out double offset, out double scale) { implementation.NormaliseI(a, min, max, out offset, out scale); }
	#endregion
    #region --- Copy, Cast, and modify  -------
		public static void Copy(float[] src, float[] dst) { implementation.Copy(src, dst); }
		public static void Copy(float[] src, float[] dst, int count) { implementation.Copy(src, dst, count);}
		public static void Copy(float[] src, ComplexSingle[] dst) { implementation.Copy(src, dst); }
		public static void Copy(float[] src, ComplexSingle[] dst, int count) { implementation.Copy(src, dst, count); }
		public static void Copy(double[] src, double[] dst) { implementation.Copy(src, dst); }
		public static void Copy(double[] src, double[] dst, int count) { implementation.Copy(src, dst, count); }
		public static void Copy(double[] src, ComplexDouble[] dst) { implementation.Copy(src, dst); }
		public static void Copy(double[] src, ComplexDouble[] dst, int count) { implementation.Copy(src, dst, count); }

		public static ComplexSingle[] ToComplexArray(float[] re, float[] im) { return implementation.ToComplexArray(re, im); }
		public static ComplexSingle[] ToComplexArray(float[] re) { return implementation.ToComplexArray(re); }
		public static ComplexDouble[] ToComplexArray(double[] re, double[] im) { return implementation.ToComplexArray(re, im); }
		public static ComplexDouble[] ToComplexArray(double[] re) { return implementation.ToComplexArray(re); }
	#endregion
	#region --- ForEach, Crossings, InRange, OutRange -----------------
		public static int[] Crossings(float[] a, float value, CrossingTypes types) { return implementation.Crossings(a, value, types); }

		public static RangeI[] InRange(sbyte[] a, RangeSB range) { return implementation.InRange(a,range); }
		public static RangeI[] InRange(byte[] a, RangeB range) { return implementation.InRange(a, range); }
		public static RangeI[] InRange(short[] a, RangeS range) { return implementation.InRange(a,range); }
		public static RangeI[] InRange(ushort[] a, RangeUS range) { return implementation.InRange(a,range); }
		public static RangeI[] InRange(int[] a, RangeI range) { return implementation.InRange(a,range); }

		public static RangeI[] InRange(float[] a, RangeF range) { return implementation.InRange(a,range); }
		public static RangeI[] InRange(double[] a, RangeD range) { return implementation.InRange(a,range); }

		/// <summary> For each element of a that is greater than the lower limit, and less than the upper limit, return
		/// a range defining a continogues block of text that is within the limits.</summary>
		public static RangeI[] InRange(RangeS[] a, RangeS rangeY) { return implementation.InRange(a, rangeY); }
		/// <summary> For each element of a that is greater than the lower limit, and less than the upper limit, return
		/// a range defining a continogues block of text that is within the limits and within rangeX.</summary>
		public static RangeI[] InRange(RangeS[] a, RangeS rangeY, RangeI rangeX) { return implementation.InRange(a, rangeY, rangeX); }

		/// <summary>
		/// OutRange is offered for fewer element types than InRange: short, int, float and double
		/// only.
		/// </summary>
		public static RangeI[] OutRange(short[] a, RangeS range) { return implementation.OutRange(a, range); }
		public static RangeI[] OutRange(int[] a, RangeI range) { return implementation.OutRange(a, range); }

		public static RangeI[] OutRange(float[] a, RangeF range) { return implementation.OutRange(a, range); }
		public static RangeI[] OutRange(double[] a, RangeD range) { return implementation.OutRange(a, range); }

		public static void ForEach<T>(T[] a, ForEachProcessFunction<T> process) { implementation.ForEach(a, process); }
	#endregion

		/// <summary>
		/// Single instance behind every static method above; because it is set by a static field
		/// initialiser, it exists before any of those methods runs, and since ArrayToolsImpl
		/// members are virtual, the instance type held here decides which implementation every
		/// forwarded call reaches.
		/// </summary>
		private static ArrayToolsImpl implementation = new ArrayToolsImpl();

		// default impl, which others can derive from and specialise
		public partial class ArrayToolsImpl
		{
		// ARRAY/Collection TOSTRING Conversion -------------------------
		// -- Truncated if too long
        public virtual string ToString(IEnumerable a, int maxLen, char start, char delimiter, char end)
		{
			var sb = new System.Text.StringBuilder();

			var enm = a.GetEnumerator();

			sb.Append(start);

			// maxLen-- is tested before MoveNext, so the enumerator is never advanced past the
			// limit and at most maxLen items are written: with maxLen 3 the tests see 3, 2 and 1
			// and pass, then see 0 and stop. maxLen 0 gives just start and end, while a negative
			// maxLen in practice never counts down to zero, so every item is written. Nothing
			// marks that items were cut off.
			if (maxLen-- != 0 && enm.MoveNext())
			{
				// Append(object) writes each item's ToString(); a null item adds no text, but its
				// delimiter is still written.
				sb.Append(enm.Current);
				while (maxLen-- != 0 && enm.MoveNext())
				{
					sb.Append(delimiter);
					sb.Append(enm.Current);
				}
			}

			sb.Append(end);
			return sb.ToString();
		}

        public virtual string ToString(IEnumerable a, int maxLen, string start, string delimiter, string end)
		{
			var sb = new System.Text.StringBuilder();

			var enm = a.GetEnumerator();

			sb.Append(start);

			// Counting works as in the char overload above; a null start, delimiter or end string
			// appends nothing.
			if (maxLen-- != 0 && enm.MoveNext())
			{
				sb.Append(enm.Current);
				while (maxLen-- != 0 && enm.MoveNext())
				{
					sb.Append(delimiter);
					sb.Append(enm.Current);
				}
			}

			sb.Append(end);
			return sb.ToString();
		}

        public virtual string ToString<T>(T[] a, int start, int count, char tokStart, char tokDel, char tokEnd)
		{
			var sb = new System.Text.StringBuilder();
			// tokStart is written only inside this test, so when start is at or past a.Length the
			// result is tokEnd alone. Inside it, a[start] is always written, even when count is
			// zero or negative, followed by items up to start + count - 1. For example, {1,2,3,4}
			// with start 1, count 2 and '[' ',' ']' gives "[2,3]". If start + count passes
			// a.Length, IndexOutOfRangeException is thrown.
			if (a.Length > start)
            {
				sb.Append(tokStart);
				sb.Append(a[start]);
				var end = start + count;
				for (var i = start + 1; i < end; i++)
                {
					sb.Append(tokDel);
					sb.Append(a[i]);
				}
			}
			sb.Append(tokEnd);
			return sb.ToString();
		}

        public virtual string ToString<T>(T[] a, int start, int count, string tokStart, string tokDel, string tokEnd)
		{
			var sb = new System.Text.StringBuilder();
			// Same window rules as the char overload above: tokStart only when start is inside the
			// array, and a[start] written whatever count is.
			if (a.Length > start)
			{
				sb.Append(tokStart);
				sb.Append(a[start]);
				var end = start + count;
				for (var i = start + 1; i < end; i++)
				{
					sb.Append(tokDel);
					sb.Append(a[i]);
				}
			}
			sb.Append(tokEnd);
			return sb.ToString();
		}

        public virtual string ToString<T>(T[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append(tokStart);
			if (a.Length !=0 )
			{
				sb.Append(a[0]);
				// count caps the items shown, but a[0] is already written, so even a maxCount of
				// zero or less still shows it.
				var count = System.Math.Min(a.Length, maxCount);
				for (var i = 1; i < count; i++)
                {
					sb.Append(tokDel);
					sb.Append(a[i]);
				}
				// When items were cut off and showDots is set, "--" is added followed by the
				// single item right after the last one shown, not the array's final item. For
				// example, {5,6,7,8,9} with maxCount 3 and '[' ',' ']' gives "[5,6,7--8]".
				if (a.Length > count && showDots)
				{
					sb.Append("--");
					sb.Append(a[count]);
				}
			}
			sb.Append(tokEnd);
			return sb.ToString();
		}

        public virtual string ToString<T>(T[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append(tokStart);
			if (a.Length != 0)
			{
				sb.Append(a[0]);
				var count = System.Math.Min(a.Length, maxCount);
				for (var i = 1; i < count; i++)
				{
					sb.Append(tokDel);
					sb.Append(a[i]);
				}
				// Unlike the char overload, the marker here is "..", so the same example gives
				// "[5,6,7..8]".
				if (a.Length > count && showDots)
				{
					sb.Append("..");
					sb.Append(a[count]);
				}
			}
			sb.Append(tokEnd);
			return sb.ToString();
		}

        public virtual string ToString(byte[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append(tokStart);
			// tokStart is written before the bounds test here, so a start at or past a.Length
			// yields tokStart followed directly by tokEnd.
			if (a.Length > start)
			{
				// As in the generic window overloads, a[start] is written whatever count is, and
				// an end past a.Length throws IndexOutOfRangeException.
				var end = start + count;
				// The format test is made once, outside the loop. A null format uses Append(byte),
				// which writes the decimal value; otherwise byte.ToString(format) applies a
				// numeric format string such as "X2", which writes 255 as "FF".
				if (format == null) 
				{
					sb.Append(a[start]); 
					for (var i = start + 1; i < end; i++)
					{
						sb.Append(tokDel);
						sb.Append(a[i]);
					}
				}
				else
                {
					sb.Append(a[start].ToString(format)); 
					for (var i = start + 1; i < end; i++)
					{
						sb.Append(tokDel);
						sb.Append(a[i].ToString(format));
					}
				}
			}
			sb.Append(tokEnd);
			return sb.ToString();
		}

        public virtual string ToString(byte[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append(tokStart);
			if (a.Length > start)
			{
				var end = start + count;

				// Same null-format choice as the char overload above, with string tokens instead
				// of chars.
				if (format == null)
				{
					sb.Append(a[start]);
					for (var i = start + 1; i < end; i++)
					{
						sb.Append(tokDel);
						sb.Append(a[i]);
					}
				}
				else
                {
					sb.Append(a[start].ToString(format));
					for (var i = start + 1; i < end; i++)
					{
						sb.Append(tokDel);
						sb.Append(a[i].ToString(format));
					}
				}
			}
			sb.Append(tokEnd);
			return sb.ToString();
		}
		}
    }
}
