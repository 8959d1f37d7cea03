/*
 * Converts rectangle edges and ranges between float and double forms, and builds linear maps from
 * one range onto another, as used for axis scaling.
 */
using BrivaVik.Ranges;

using System;
using System.Drawing;

namespace MelnoZa.Common
{
	public static class RangeExtensions
	{
		public static RangeF XAxisRange(this RectangleF rect) => new RangeF(rect.Left, rect.Right);
		/// <summary>
		/// Runs from Top to Bottom, so in screen coordinates, where Y grows downward, Low is the
		/// upper edge.
		/// </summary>
		public static RangeF YAxisRange(this RectangleF rect) => new RangeF(rect.Top, rect.Bottom);

		public static RangeF ToRangeF(this RangeD range) => new RangeF((float)range.Low, (float)range.High);
		public static RangeD ToRangeD(this RangeF range) => new RangeD((double)range.Low, (double)range.High);

		/// <summary>
		/// Source [0,10] onto [100,200]: d=5 gives 100+5*100/10=150. A zero-length source range
		/// gives infinity or NaN.
		/// </summary>
		public static Func<double, double> MappingToRange(this RangeD range, RangeD other) => (d) => other.Low + (d - range.Low) * other.Length / range.Length;
		public static Func<float, float> MappingToRange(this RangeF range, RangeF other) => (d) => other.Low + (d - range.Low) * other.Length / range.Length;

		/// <summary>
		/// Flips direction: with the ranges above, d=0 gives 200 and d=10 gives 100.
		/// </summary>
		public static Func<double, double> MappingToReverseRange(this RangeD range, RangeD other) => (d) => other.High - (d - range.Low) * other.Length / range.Length;
		public static Func<float, float> MappingToReverseRange(this RangeF range, RangeF other) => (d) => other.High - (d - range.Low) * other.Length / range.Length;
	}
}
