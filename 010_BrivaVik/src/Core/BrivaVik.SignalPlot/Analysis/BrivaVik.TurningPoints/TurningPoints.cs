/*
 * Finds extreme values in sampled signals: a single maximum or minimum over an x range, lists of
 * local peaks or valleys, and alternating turning points. Public entry points take a signal and an
 * x range in signal units. Typed overloads turn that range into sample indices using OffsetX and
 * ScaleX, scan the raw Data array, then map the chosen index and sample back as OffsetX + index *
 * ScaleX and OffsetY + value * ScaleY. Overloads that take the base Signal test for each concrete
 * sample type and forward to the typed overload, converting any other type first. Single extremes
 * come from generic linear scans, while local extremes come from a small slope state machine that
 * walks the differences between adjacent samples.
 */
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BrivaVik.Measurements
{
	/// <summary>
	/// Class to find maxima and minima in <see cref="Signal"/> data.
	/// </summary>
	public static partial class TurningPoints
	{
	    /// <summary>
	    /// Find the maximum in the complete signal.
	    /// </summary>
	    /// <param name="s"><see cref="Signal"/></param>
	    /// <returns>The maximum in the complete signal.</returns>
	    public static PointD FindMaximum(Signal s)
		{
			// Searches the signal's whole RangeX; the range overload unpacks Low and High, and the
			// start/end overload then dispatches by sample type.
			return FindMaximum(s, s.RangeX);
		}

	    /// <summary>
	    /// Find the maximum within the specified range.
	    /// </summary>
	    /// <param name="s"><see cref="Signal"/></param>
	    /// <param name="rangeX">range on the horizontal axis</param>
	    /// <returns>The maximum within the specified range.</returns>
	    public static PointD FindMaximum(Signal s, RangeD rangeX)
		{
			return FindMaximum(s, rangeX.Low, rangeX.High);
		}

        /// <summary>
        /// For signals whose samples are RangeS entries; the maximum is taken over each entry's
        /// High value.
        /// </summary>
        public static PointD FindMaximum(SignalRS signal, RangeD rangeX)
        {
            return FindMaximum(signal, rangeX.Low, rangeX.High);
        }


        public static PointD FindMaximum(SignalRS signal, double start, double end)
        {
            
            short maxY;
            int maxX;
            // Each bound becomes a sample index by subtracting OffsetX, dividing by ScaleX and
            // truncating toward zero, with no clamping, so both bounds must already map inside
            // Data. Example: OffsetX 2, ScaleX 0.5 and start 3.2 give (3.2 - 2) / 0.5 = 2.4, which
            // becomes index 2.
            FindMaximum(signal.Data,
                (int)((start - signal.OffsetX) / signal.ScaleX),
                (int)((end - signal.OffsetX) / signal.ScaleX),
                out maxY, out maxX);
            // Maps the winning index back to x, so the reported x is that sample's own position
            // and not the requested bound; in the example above, index 2 gives x = 2 + 2 * 0.5 =
            // 3.0.
            return new PointD(signal.OffsetX + maxX * signal.ScaleX, signal.OffsetY + maxY * signal.ScaleY);

        }

        /// <summary>
        /// Inclusive scan over start..end in which min receives the largest High and i receives its
        /// index. An entry replaces the current one only when its High is strictly greater, so ties
        /// keep the earliest index.
        /// </summary>
        public static void FindMaximum(RangeS[] a, int start, int end, out Int16 min, out int i)
        {
            // Seeding from a[start] requires start to be a valid index even when end < start; in
            // that case the loop never runs and the seed is returned as is.
            min = a[start].High;
            i = start;
            for (var j = start; j <= end; j++)
            {
                if (min.CompareTo(a[j].High) < 0)
                {
                    min = a[j].High;
                    i = j;

                }
            }
        }

        /// <summary>
        /// Tests concrete sample types in a fixed order and calls the first typed overload that
        /// matches.
        /// </summary>
        public static PointD FindMaximum(Signal s, double start, double end)
	    {
	        if (s is SignalSB)
	        {
	            return FindMaximum((SignalSB) s, start, end);
	        }
	        if (s is SignalB)
	        {
	            return FindMaximum((SignalB) s, start, end);
	        }
	        if (s is SignalS)
	        {
	            return FindMaximum((SignalS) s, start, end);
	        }
	        if (s is SignalUS)
	        {
	            return FindMaximum((SignalUS) s, start, end);
	        }
	        if (s is SignalI)
	        {
	            return FindMaximum((SignalI) s, start, end);
	        }
	        if (s is SignalF)
	        {
	            return FindMaximum((SignalF) s, start, end);
	        }
	        if (s is SignalD)
	        {
	            return FindMaximum((SignalD) s, start, end);
	        }
	        // Any other sample type is converted with SignalD.Convert and searched as doubles,
	        // going through the double overload, which validates the bounds.
	        var sConverted = SignalD.Convert(s);
	        return FindMaximum(sConverted, start, end);
	    }


		/// <summary>
		/// Find the maximum in the complete 16-bit signed signal.
		/// </summary>
		/// <param name="signal"><see cref="SignalS"/></param>
		/// <returns>The maximum in the complete signal.</returns>
		public static PointD FindMaximum(SignalS signal)
		{
			// Rejects null before RangeX is read, because the start/end overload reads Data
			// without any null check.
			if (signal == null)
				throw new ArgumentNullException(nameof(signal));
			var rangeX = signal.RangeX;
			return FindMaximum(signal, rangeX.Low, rangeX.High);
		}

		/// <summary>
		/// Find the maximum within the specified range.
		/// </summary>
		/// <param name="signal"><see cref="SignalS"/></param>
		/// <param name="start">start in <paramref name="signal"/> unit</param>
		/// <param name="end">end in <paramref name="signal"/> unit</param>
		/// <returns>The maximum within the specified range.</returns>
		public static PointD FindMaximum(SignalS signal, double start, double end)
		{
			short maxY;
			int maxX;
			// Uses the same truncating, unclamped index conversion as the RangeS overload.
			FindMaximum(signal.Data,
                (int)((start - signal.OffsetX)/signal.ScaleX),
                (int)((end - signal.OffsetX) / signal.ScaleX),
                out maxY, out maxX);
			return new PointD(signal.OffsetX + maxX * signal.ScaleX, signal.OffsetY + maxY * signal.ScaleY);
		}

	    /// <summary>
        /// Find the maximum in the complete 32-bit signed signal.
	    /// </summary>
        /// <param name="signal"><see cref="SignalI"/></param>
	    /// <returns>The maximum in the complete signal.</returns>
	    public static PointD FindMaximum(SignalI signal)
		{
			if (signal == null)
				throw new ArgumentNullException(nameof(signal));
			var rangeX = signal.RangeX;
			return FindMaximum(signal, rangeX.Low, rangeX.High);
		}

	    /// <summary>
	    /// Find the maximum within the specified range.
	    /// </summary>
	    /// <param name="signal"><see cref="SignalI"/></param>
	    /// <param name="start">start in <paramref name="signal"/> unit</param>
	    /// <param name="end">end in <paramref name="signal"/> unit</param>
	    /// <returns>The maximum within the specified range.</returns>
	    public static PointD FindMaximum(SignalI signal, double start, double end)
		{
			int maxY;
			int maxX;
			FindMaximum(signal.Data,
                (int)((start - signal.OffsetX)/signal.ScaleX),
                (int)((end - signal.OffsetX) /signal.ScaleX),
                out maxY, out maxX);
			return new PointD(signal.OffsetX + maxX * signal.ScaleX, signal.OffsetY + maxY * signal.ScaleY);
		}

	    /// <summary>
        /// Find the maximum in the complete 32-bit floating point signal.
	    /// </summary>
        /// <param name="signal"><see cref="SignalF"/></param>
	    /// <returns>The maximum in the complete signal.</returns>
	    public static PointD FindMaximum(SignalF signal)
		{
			if (signal == null)
				throw new ArgumentNullException(nameof(signal));
			var rangeX = signal.RangeX;
			return FindMaximum(signal, rangeX.Low, rangeX.High);
		}

	    /// <summary>
	    /// Find the maximum within the specified range.
	    /// </summary>
	    /// <param name="signal"><see cref="SignalF"/></param>
	    /// <param name="start">start in <paramref name="signal"/> unit</param>
	    /// <param name="end">end in <paramref name="signal"/> unit</param>
	    /// <returns>The maximum within the specified range.</returns>
	    public static PointD FindMaximum(SignalF signal, double start, double end)
		{
			float maxY;
			int maxX;
			// The float search clamps the index range to 0..Length-1 before scanning, so a range
			// wider than the signal still searches every sample. Example: OffsetX 0, ScaleX 0.5,
			// Data.Length 8, start -1 and end 10 give raw indices -2 and 20, which are clamped to
			// 0 and 7.
			FindMaximum(signal.Data,
				(int)Math.Max((start - signal.OffsetX) / signal.ScaleX, 0),
				(int)Math.Min(((end - signal.OffsetX) / signal.ScaleX), signal.Data.Length - 1),
				out maxY, out maxX);
			return new PointD(signal.OffsetX + maxX * signal.ScaleX, signal.OffsetY + maxY * signal.ScaleY);
		}

	    /// <summary>
        /// Find the maximum in the complete 64-bit floating point signal.
	    /// </summary>
        /// <param name="signal"><see cref="SignalD"/></param>
	    /// <returns>The maximum in the complete signal.</returns>
	    public static PointD FindMaximum(SignalD signal)
		{
			if (signal == null)
				throw new ArgumentNullException(nameof(signal));
			var rangeX = signal.RangeX;
			return FindMaximum(signal, rangeX.Low, rangeX.High);
		}

	    /// <summary>
	    /// Find the maximum within the specified range.
	    /// </summary>
	    /// <param name="signal"><see cref="SignalD"/></param>
	    /// <param name="start">start in <paramref name="signal"/> unit</param>
	    /// <param name="end">end in <paramref name="signal"/> unit</param>
	    /// <returns>The maximum within the specified range.</returns>
	    public static PointD FindMaximum(SignalD signal, double start, double end)
		{
		    // Validates before any indexing. An inverted range raises ArgumentException, and a
		    // start or end that maps outside Data raises ArgumentOutOfRangeException, so the scan
		    // below never reads past the array.
		    if (start > end)
		    {
		        throw new ArgumentException("start may not be larger than end");
		    }
            
            if (signal.ConvertX(start) < 0)
                throw new ArgumentOutOfRangeException("start is out of range for the signal"); 
            if (signal.ConvertX(end) >= signal.Data.Length)
                throw new ArgumentOutOfRangeException("end is out of range for the signal");
			double maxY;
            int maxX;
            // ConvertX supplies both indices here, while the other typed overloads compute (x -
            // OffsetX) / ScaleX inline.
            FindMaximum(signal.Data, signal.ConvertX(start), signal.ConvertX(end), out maxY, out maxX);
            return new PointD(signal.OffsetX + maxX * signal.ScaleX, signal.OffsetY + maxY * signal.ScaleY);
		}

        /// <summary>
        /// Whole-array search; the seed reads a[0], so an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void FindMaximum<T>(T[] a, out T max, out int i) where T : IComparable
        {
            FindMaximum(a, 0, a.Length - 1, out max, out i);
        }

        /// <summary>
        /// Returns the largest element in a[start..end], including both ends, along with its index.
        /// Only a strictly greater element replaces the current one, so ties resolve to the
        /// earliest index: {2, 7, 7, 1} gives max 7 at i = 1.
        /// </summary>
        public static void FindMaximum<T>(T[] a, int start, int end, out T max, out int i) where T : IComparable
        {
            max = a[start];
            i = start;
            for (var j = start; j <= end; j++)
            {
                if (max.CompareTo(a[j]) < 0)
                {
                    max = a[j];
                    i = j;
                }
            }
        }

        /// <summary>
        /// Takes the maximum over the High end of every range in the list; the value comes back in
        /// min and the position in i.
        /// </summary>
        public static void FindMaximum<T>(IList<IRange<T>> a, out T min, out int i) where T : IComparable, IComparable<T>, IEquatable<T>
        {
            FindMaximum(a, 0, a.Count - 1, out min, out i);
        }

        /// <summary>
        /// Same inclusive scan as the array version, but it compares each range's High and keeps
        /// the earliest index on ties.
        /// </summary>
        public static void FindMaximum<T>(IList<IRange<T>> a, int start, int end, out T max, out int i) where T : IComparable, IComparable<T>, IEquatable<T>
        {
            max = a[start].High;
            i = start;
            for (var j = start; j <= end; j++)
            {
                if (max.CompareTo(a[j].High) < 0)
                {
                    max = a[j].High;
                    i = j;
                }
            }
        }

        /// <summary>
        /// Minimum counterpart of FindMaximum(Signal): the whole RangeX is passed to the range
        /// overload, which unpacks the bounds and dispatches by type.
        /// </summary>
        public static PointD FindMinimum(Signal s)
		{
			return FindMinimum(s, s.RangeX);
		}

		public static PointD FindMinimum(Signal s, RangeD rangeX)
		{
			return FindMinimum(s, rangeX.Low, rangeX.High);
		}

		/// <summary>
		/// Dispatch mirrors FindMaximum and tests the concrete sample types in the same order.
		/// </summary>
		public static PointD FindMinimum(Signal s, double start, double end)
		{
            if (s is SignalSB)
            {
                return FindMinimum((SignalSB)s, start, end);
            }
            if (s is SignalB)
            {
                return FindMinimum((SignalB)s, start, end);
            }
            if (s is SignalS)
            {
                return FindMinimum((SignalS)s, start, end);
            }
            if (s is SignalUS)
            {
                return FindMinimum((SignalUS)s, start, end);
            }
            if (s is SignalI)
            {
                return FindMinimum((SignalI)s, start, end);
            }
            if (s is SignalF)
            {
                return FindMinimum((SignalF)s, start, end);
            }
            if (s is SignalD)
            {
                return FindMinimum((SignalD)s, start, end);
            }
            // Other types are converted to SignalD and reach the double overload, which computes
            // indices inline without validating or clamping them.
            var sConverted = SignalD.Convert(s);
            return FindMinimum(sConverted, start, end);
        }

        public static PointD FindMinimum(SignalS signal, RangeD rangeX)
        {
            return FindMinimum(signal, rangeX.Low, rangeX.High);
        }

        public static PointD FindMinimum(SignalS signal, double start, double end)
        {
            short minY;
            int minX;
            // Truncating index conversion without clamping, as in the maximum overload; start and
            // end must map inside Data.
            FindMinimum(signal.Data,
                (int)((start - signal.OffsetX) / signal.ScaleX),
                (int)((end - signal.OffsetX) / signal.ScaleX),
                out minY, out minX);
            return new PointD(signal.OffsetX + minX * signal.ScaleX, signal.OffsetY + minY * signal.ScaleY);
        }


        public static PointD FindMinimum(SignalRS signal, RangeD rangeX)
        {
            return FindMinimum(signal, rangeX.Low, rangeX.High);
        }


        public static PointD FindMinimum(SignalRS signal, double start, double end)
        {

            Int16 minY;
            int minX;
            // Takes the minimum over each RangeS entry's Low value; mapping the index back to x
            // and y matches FindMaximum(SignalRS).
            FindMinimum(signal.Data,
                (int)((start - signal.OffsetX) / signal.ScaleX),
                (int)((end - signal.OffsetX) / signal.ScaleX),
                out minY, out minX);
            return new PointD(signal.OffsetX + minX * signal.ScaleX, signal.OffsetY + minY * signal.ScaleY);

        }

        public static PointD FindMinimum(SignalI signal, RangeD rangeX)
        {
            return FindMinimum(signal, rangeX.Low, rangeX.High);
        }

        public static PointD FindMinimum(SignalI signal, double start, double end)
        {
            int minY;
            int minX;
            FindMinimum(signal.Data,
                (int)((start - signal.OffsetX) / signal.ScaleX),
                (int)((end - signal.OffsetX) / signal.ScaleX),
                out minY, out minX);
            return new PointD(signal.OffsetX + minX*signal.ScaleX, signal.OffsetY + minY*signal.ScaleY);
        }

        public static PointD FindMinimum(SignalF signal, RangeD rangeX)
		{
			return FindMinimum(signal, rangeX.Low, rangeX.High);
		}

		public static PointD FindMinimum(SignalF signal, double start, double end)
		{
			float minY;
			int minX;
			// Clamped to 0..Length-1 like FindMaximum(SignalF), so bounds outside the signal are
			// pulled to its first and last samples.
			FindMinimum(signal.Data,
				(int)Math.Max((start - signal.OffsetX) / signal.ScaleX, 0),
				(int)Math.Min(((end - signal.OffsetX) / signal.ScaleX), signal.Data.Length - 1),
				out minY, out minX);
			return new PointD(signal.OffsetX + minX*signal.ScaleX, signal.OffsetY + minY*signal.ScaleY);
		}

		public static PointD FindMinimum(SignalD signal, RangeD rangeX)
		{
			return FindMinimum(signal, rangeX.Low, rangeX.High);
		}

		public static PointD FindMinimum(SignalD signal, double start, double end)
		{
			double minY;
			int minX;
			// Computes indices inline with no check on their range, so start and end must map
			// inside Data.
			FindMinimum(signal.Data,
                (int)((start - signal.OffsetX)/signal.ScaleX),
                (int)((end - signal.OffsetX) / signal.ScaleX),
                out minY, out minX);
			return new PointD(signal.OffsetX + minX * signal.ScaleX, signal.OffsetY + minY * signal.ScaleY);
		}

        /// <summary>
        /// Whole-array minimum over RangeS Low values; an empty array throws because the seed reads
        /// a[0].
        /// </summary>
        public static void FindMinimum(RangeS[] a, out Int16 min, out int i)
        {
            FindMinimum(a, 0, a.Length - 1, out min, out i);
        }

        public static void FindMinimum(RangeS[] a, int start, int end, out Int16 min, out int i)
        {
            // Takes the smallest Low in the inclusive range. A later entry wins only when it is
            // strictly smaller, so ties keep the first index.
            min = a[start].Low;
            i = start;
            for (var j = start; j <= end; j++)
            {

                if (min.CompareTo(a[j].Low) > 0)
                {
                    min = a[j].Low;
                    i = j;
                }
            }

        }
        public static void FindMinimum<T>(T[] a, out T min, out int i) where T : IComparable
        {
            FindMinimum(a, 0, a.Length - 1, out min, out i);
        }

        /// <summary>
        /// Returns the smallest element in a[start..end] and its index. For example, {4, 1, 3, 1}
        /// gives min 1 at i = 1, because the later 1 is not strictly smaller.
        /// </summary>
        public static void FindMinimum<T>(T[] a, int start, int end, out T min, out int i) where T : IComparable
        {
            min = a[start];
            i = start;
            for (var j = start; j <= end; j++)
            {
                if (min.CompareTo(a[j]) > 0)
                {
                    min = a[j];
                    i = j;
                }
            }
        }

        public static void FindMinimum<T>(IList<IRange<T>> a, out T min, out int i) where T : IComparable, IComparable<T>, IEquatable<T>
        {
            FindMinimum(a, 0, a.Count - 1, out min, out i);
        }

        /// <summary>
        /// Takes the minimum over the Low end of each range, including both bounds; on ties the
        /// earliest index is kept.
        /// </summary>
        public static void FindMinimum<T>(IList<IRange<T>> a, int start, int end, out T min, out int i) where T : IComparable, IComparable<T>, IEquatable<T>
        {
            min = a[start].Low;
            i = start;
            for (var j = start; j <= end; j++)
            {
                if (min.CompareTo(a[j].Low) > 0)
                {
                    min = a[j].Low;
                    i = j;
                }
            }
        }

        /// <summary>
        /// When the caller gives no threshold, these three short overloads all forward 18 as
        /// minValue.
        /// </summary>
        public static PointD[] FindMaxima(Signal s)
        {return FindMaxima(s, 18);}

        public static PointD[] FindMaxima(Signal s, RangeD rangeX)
        {
            return FindMaxima(s, rangeX, 18);
        }

        public static PointD[] FindMaxima(Signal s, double start, double end)
        { return FindMaxima(s, start, end, 18);}

        /// <summary>
        /// A single double argument here is the threshold, not a position; the whole RangeX is
        /// searched.
        /// </summary>
        public static PointD[] FindMaxima(Signal s, double minValue)
        { return FindMaxima(s, s.RangeX, minValue);}

        public static PointD[] FindMaxima(Signal s, RangeD rangeX, double minValue)
        {
            return FindMaxima(s, rangeX.Low, rangeX.High, minValue);
        }

        /// <summary>
        /// Dispatches by concrete sample type in the same order as FindMaximum. Any other type is
        /// converted to SignalD.
        /// </summary>
        public static PointD[] FindMaxima(Signal s, double start, double end, double minValue)
        {
            if (s is SignalSB)
            {
                return FindMaxima((SignalSB) s, start, end, minValue);
            }
            if (s is SignalB)
            {
                return FindMaxima((SignalB) s, start, end, minValue);
            }
            if (s is SignalS)
            {
                return FindMaxima((SignalS) s, start, end, minValue);
            }
            if (s is SignalUS)
            {
                return FindMaxima((SignalUS) s, start, end, minValue);
            }
            if (s is SignalI)
            {
                return FindMaxima((SignalI) s, start, end, minValue);
            }
            if (s is SignalF)
            {
                return FindMaxima((SignalF) s, start, end, minValue);
            }
            if (s is SignalD)
            {
                return FindMaxima((SignalD) s, start, end, minValue);
            }
            var sConverted = SignalD.Convert(s);
            return FindMaxima(sConverted, start, end, minValue);
        }

        /// <summary>
        /// Slope direction for the FindMinima scan over float samples. A non-positive step moves it
        /// from Rising to Falling, and a positive step moves it back.
        /// </summary>
        enum SlopeState
        {
            Rising,
            Falling
        }

        public static PointF[] FindMaxima(SignalS s, double minValue)
        {
            // Searches the whole RangeX with the given threshold.
            return FindMaxima(s, s.RangeX, minValue);
        }

		/// <summary>
		/// Find the maxima within the specified range.
		/// </summary>
		public static PointF[] FindMaxima(SignalS s, RangeD rangeX, double minValue)
		{
			var points = new List<PointF>();
			// Both bounds go through ConvertX. The initial direction is read before the loop, so
			// start + 1 must also lie inside Data.
			var start = s.ConvertX(rangeX.Low);
			var end = s.ConvertX(rangeX.High);
			// Three states over adjacent differences: 0 rising, 1 meaning the last step fell so
			// sample i - 1 was a peak, and 2 falling. A peak is recorded one iteration after its
			// fall is seen, which is why the recording step reads index i - 1.
			var f = 0;
			// A signal that is already falling at start begins in state 2, so its first sample is
			// never reported as a peak.
			if (s.Data[start + 1] - s.Data[start] < 0)
			{
				f = 2;
			}
			// Trace with Data {1, 3, 5, 4, 2, 6}, start 0 and end 5. At i = 2 the step from 5 to 4
			// falls, so the state becomes 1. At i = 3, index 2 (value 5) is recorded and the state
			// becomes 2. At i = 4 the step from 2 to 6 rises, so the state returns to 0. The loop
			// stops before i = end.
			for (var i = start; i < end; i++)
			{
				switch (f)
				{
					case 0:
						// A zero step leaves the state unchanged, so on a plateau such as {1, 5,
						// 5, 4} the peak reported is the last sample of the flat top, index 2.
						if (s.Data[i + 1] - s.Data[i] < 0)
						{
							f = 1;
						}
						//increase i
						break;
					case 1:
						// The threshold is compared with the raw stored sample, before ScaleY and
						// OffsetY are applied, and must be strictly exceeded.
						if (s.Data[i - 1] > minValue)
						{
							// ConvertX applied to an index gives back its x position, the reverse
							// of its use on the bounds. Both coordinates are narrowed to float for
							// PointF.
							points.Add(new PointF((float)s.ConvertX(i - 1), (float)(s.OffsetY + s.Data[i - 1] * s.ScaleY)));
						}
						// The recording step does not test the slope at i, so a turn that begins
						// exactly at i is only seen from i + 1 on. For example, in {1, 3, 2, 4, 1}
						// only the peak at index 1 is reported.
						f = 2;
						break;
					case 2:
						if (s.Data[i + 1] - s.Data[i] > 0)
						{
							f = 0;
						}
						//increase i
						break;
				}
			}
			return points.ToArray();
		}

        public static PointD[] FindMaxima(SignalF s)
        {
            // Searches the whole range with no threshold.
            return FindMaxima(s, s.RangeX);
        }

        public static PointD[] FindMaxima(SignalF s, RangeD rangeX)
        {
            // Same peak state machine as the 16-bit version but without a threshold, so every
            // detected peak is returned as a PointD in signal units.
            var points = new List<PointD>();
            var start = s.ConvertX(rangeX.Low);
            var end = s.ConvertX(rangeX.High);
            var f = 0;
            if (s.Data[start + 1] - s.Data[start] < 0)
            {
                f = 2;
            }
            for (var i = start; i < end; i++)
            {
                switch (f)
                {
                    case 0:
                        if (s.Data[i + 1] - s.Data[i] < 0)
                        {
                            f = 1;
                        }
                        //increase i
                        break;
                    case 1:
                        points.Add(new PointD(s.ConvertX(i - 1), s.OffsetY + s.Data[i - 1] * s.ScaleY));
                        f = 2;
                        break;
                    case 2:
                        if (s.Data[i + 1] - s.Data[i] > 0)
                        {
                            f = 0;
                        }
                        //increase i
                        break;
                }
            }
            return points.ToArray();
        }

        public static PointD[] FindMaxima(SignalF s, double minValue)
        {
            // Searches the whole RangeX with the given threshold.
            return FindMaxima(s, s.RangeX, minValue);
        }

		public static PointD[] FindMaxima(SignalF s, RangeD rangeX, double minValue)
		{
			var points = new List<PointD>();
			var start = s.ConvertX(rangeX.Low);
			var end = s.ConvertX(rangeX.High);
			var f = 0;
			if (s.Data[start + 1] - s.Data[start] < 0)
			{
				f = 2;
			}
			// This loop runs through i == end, one step further than the other scans, and guards
			// each lookahead with i + 1 < Length. The extra step lets a peak whose fall begins at
			// end - 1 be recorded at i = end.
			for (var i = start; i <= end; i++)
			{
				switch (f)
				{
					case 0:
						if (i + 1 < s.Data.Length && s.Data[i + 1] - s.Data[i] < 0)
						{
							f = 1;
						}
						//increase i
						break;
					case 1:
						// Compares the raw sample with minValue; the value must be strictly
						// greater to be kept.
						if (s.Data[i - 1] > minValue)
						{
							points.Add(new PointD(s.ConvertX(i - 1), s.OffsetY + s.Data[i - 1] * s.ScaleY));
						}
						f = 2;
						break;
					case 2:
						if (i + 1 < s.Data.Length && s.Data[i + 1] - s.Data[i] > 0)
						{
							f = 0;
						}
						//increase i
						break;
				}
			}
			return points.ToArray();
		}

        public static PointD[] FindMaxima(SignalD s, double minValue)
        {
            return FindMaxima(s, s.RangeX, minValue);
        }

        public static PointD[] FindMaxima(SignalD s, RangeD rangeX, double minValue)
        {
            // Same thresholded peak scan as the 16-bit version, but the coordinates stay double in
            // PointD instead of being narrowed to float.
            var points = new List<PointD>();
            var start = s.ConvertX(rangeX.Low);
            var end = s.ConvertX(rangeX.High);
            var f = 0;
            if (s.Data[start + 1] - s.Data[start] < 0)
            {
                f = 2;
            }
            for (var i = start; i < end; i++)
            {
                switch (f)
                {
                    case 0:
                        if (s.Data[i + 1] - s.Data[i] < 0)
                        {
                            f = 1;
                        }
                        //increase i
                        break;
                    // Reached one iteration after the fall was detected; sample i - 1 is the peak.
                    case 1:
                        if (s.Data[i - 1] > minValue)
                        {
                            points.Add(new PointD(s.ConvertX(i - 1), s.OffsetY + s.Data[i - 1] * s.ScaleY));
                        }
                        f = 2;
                        break;
                    case 2:
                        if (s.Data[i + 1] - s.Data[i] > 0)
                        {
                            f = 0;
                        }
                        //increase i
                        break;
                }
            }
            return points.ToArray();
        }

		/// <summary>
		/// Whole-array form. The initial direction reads a[1], so the array needs at least two
		/// elements.
		/// </summary>
		public static int[] FindMaximaX(float[] a)
		{
			return FindMaximaX(a, 0, a.Length - 1);
		}

		public static int[] FindMaximaX(float[] a, int start, int end)
		{
			// The threshold is fixed at zero, so only peaks strictly above 0 are kept.
			var minValue = 0.0f;
			var indices = new List<int>();
			var f = 0;
			// Same three-state peak machine as FindMaxima, run directly on array indices.
			if (a[start + 1] - a[start] < 0)
			{
				f = 2;
			}
			for (var i = start; i < end; i++)
			{
				switch (f)
				{
					case 0:
						if (a[i + 1] - a[i] < 0)
						{
							f = 1;
						}
						//increase i
						break;
					case 1:
						if (a[i - 1] > minValue)
						{
							// Array indices are returned here, not x positions.
							indices.Add(i - 1);
						}
						f = 2;
						break;
					case 2:
						if (a[i + 1] - a[i] > 0)
						{
							f = 0;
						}
						//increase i
						break;
				}
			}
			return indices.ToArray();
		}

        /// <summary>
        /// Returns peak x positions over the whole range, with no threshold.
        /// </summary>
        public static double[] FindMaximaX(Signal s)
        {
            return FindMaximaX(s, s.RangeX);
        }

		/// <summary>
		/// Dispatch FindMaximaX.
		/// </summary>
		public static double[] FindMaximaX(Signal s, RangeD rangeX)
		{
			// Only the 16-bit, float and double types have direct overloads here.
			if (s is SignalS)
			{
				return FindMaximaX(s as SignalS, rangeX);
			}
			if (s is SignalF)
			{
				return FindMaximaX(s as SignalF, rangeX);
			}
			if (s is SignalD)
			{
				return FindMaximaX(s as SignalD, rangeX);
			}
			// Any other type is converted with SignalF.Convert, whereas the FindMaximum dispatch
			// converts to SignalD.
			return FindMaximaX(SignalF.Convert(s), rangeX);
		}

		/// <summary>
		/// Dispatch FindMaximaX.
		/// </summary>
		public static double[] FindMaximaX(Signal s, double minValue)
		{
			return FindMaximaX(s, s.RangeX, minValue);
		}

		/// <summary>
		/// Dispatch FindMaximaX.
		/// </summary>
		public static double[] FindMaximaX(Signal s, RangeD rangeX, double minValue)
		{
			// Thresholded dispatch with the same type order and the same SignalF fallback.
			if (s is SignalS)
			{
				return FindMaximaX(s as SignalS, rangeX, minValue);
			}
			if (s is SignalF)
			{
				return FindMaximaX(s as SignalF, rangeX, minValue);
			}
			if (s is SignalD)
			{
				return FindMaximaX(s as SignalD, rangeX, minValue);
			}
			return FindMaximaX(SignalF.Convert(s), rangeX, minValue);
		}

		public static double[] FindMaximaX(SignalS s)
        {
            return FindMaximaX(s, s.RangeX);
        }

		/// <summary>
		/// Uses the same state machine and late recording as FindMaxima, but keeps only ConvertX(i
		/// - 1), the x of each peak, with no threshold.
		/// </summary>
		public static double[] FindMaximaX(SignalS s, RangeD rangeX)
		{
			var points = new List<double>();
			var start = s.ConvertX(rangeX.Low);
			var end = s.ConvertX(rangeX.High);
			var f = 0;
			if (s.Data[start + 1] - s.Data[start] < 0)
			{
				f = 2;
			}
			for (var i = start; i < end; i++)
			{
				switch (f)
				{
					case 0:
						if (s.Data[i + 1] - s.Data[i] < 0)
						{
							f = 1;
						}
						//increase i
						break;
					case 1:
						points.Add(s.ConvertX(i - 1));
						f = 2;
						break;
					case 2:
						if (s.Data[i + 1] - s.Data[i] > 0)
						{
							f = 0;
						}
						//increase i
						break;
				}
			}
			return points.ToArray();
		}

		public static double[] FindMaximaX(SignalS s, double minValue)
		{
			return FindMaximaX(s, s.RangeX, minValue);
		}

		/// <summary>
		/// Keeps the x of each peak whose raw sample strictly exceeds minValue.
		/// </summary>
		public static double[] FindMaximaX(SignalS s, RangeD rangeX, double minValue)
		{
			var points = new List<double>();
			var start = s.ConvertX(rangeX.Low);
			var end = s.ConvertX(rangeX.High);
			var f = 0;
			if (s.Data[start + 1] - s.Data[start] < 0)
			{
				f = 2;
			}
			for (var i = start; i < end; i++)
			{
				switch (f)
				{
					case 0:
						if (s.Data[i + 1] - s.Data[i] < 0)
						{
							f = 1;
						}
						//increase i
						break;
					case 1:
						// Compares the raw sample, before scaling, with the threshold.
						if (s.Data[i - 1] > minValue)
						{
							points.Add(s.ConvertX(i - 1));
						}
						f = 2;
						break;
					case 2:
						if (s.Data[i + 1] - s.Data[i] > 0)
						{
							f = 0;
						}
						//increase i
						break;
				}
			}
			return points.ToArray();
		}

		public static double[] FindMaximaX(SignalF s)
		{
			return FindMaximaX(s, s.RangeX);
		}

		/// <summary>
		/// Unthresholded peak x positions over float samples.
		/// </summary>
		public static double[] FindMaximaX(SignalF s, RangeD rangeX)
		{
			var points = new List<double>();
			var start = s.ConvertX(rangeX.Low);
			var end = s.ConvertX(rangeX.High);
			var f = 0;
			if (s.Data[start + 1] - s.Data[start] < 0)
			{
				f = 2;
			}
			for (var i = start; i < end; i++)
			{
				switch (f)
				{
					case 0:
						if (s.Data[i + 1] - s.Data[i] < 0)
						{
							f = 1;
						}
						//increase i
						break;
					case 1:
						points.Add(s.ConvertX(i - 1));
						f = 2;
						break;
					case 2:
						if (s.Data[i + 1] - s.Data[i] > 0)
						{
							f = 0;
						}
						//increase i
						break;
				}
			}
			return points.ToArray();
		}

		public static double[] FindMaximaX(SignalF s, double minValue)
		{
			return FindMaximaX(s, s.RangeX, minValue);
		}

		/// <summary>
		/// Thresholded peak x positions over float samples; the comparison uses the raw stored
		/// value.
		/// </summary>
		public static double[] FindMaximaX(SignalF s, RangeD rangeX, double minValue)
		{
			var points = new List<double>();
			var start = s.ConvertX(rangeX.Low);
			var end = s.ConvertX(rangeX.High);
			var f = 0;
			if (s.Data[start + 1] - s.Data[start] < 0)
			{
				f = 2;
			}
			for (var i = start; i < end; i++)
			{
				switch (f)
				{
					case 0:
						if (s.Data[i + 1] - s.Data[i] < 0)
						{
							f = 1;
						}
						//increase i
						break;
					case 1:
						if (s.Data[i - 1] > minValue)
						{
							points.Add(s.ConvertX(i - 1));
						}
						f = 2;
						break;
					case 2:
						if (s.Data[i + 1] - s.Data[i] > 0)
						{
							f = 0;
						}
						//increase i
						break;
				}
			}
			return points.ToArray();
		}

		public static double[] FindMaximaX(SignalD s)
        {
            return FindMaximaX(s, s.RangeX);
        }

		/// <summary>
		/// Unthresholded peak x positions over double samples.
		/// </summary>
		public static double[] FindMaximaX(SignalD s, RangeD rangeX)
		{
            var points = new List<double>();
            var start = s.ConvertX(rangeX.Low);
            var end = s.ConvertX(rangeX.High);
            var f = 0;
            if (s.Data[start + 1] - s.Data[start] < 0)
            {
                f = 2;
            }
			for (var i = start; i < end; i++)
			{
				switch (f)
				{
					case 0:
						if (s.Data[i + 1] - s.Data[i] < 0)
						{
							f = 1;
						}
						//increase i
						break;
					case 1:
						points.Add(s.ConvertX(i - 1));
						f = 2;
						break;
					case 2:
						if (s.Data[i + 1] - s.Data[i] > 0)
						{
							f = 0;
						}
						//increase i
						break;
				}
			}
			return points.ToArray();
		}

        public static double[] FindMaximaX(SignalD s, double minValue)
        {
            return FindMaximaX(s, s.RangeX, minValue);
        }

        /// <summary>
        /// Thresholded peak x positions over double samples.
        /// </summary>
        public static double[] FindMaximaX(SignalD s, RangeD rangeX, double minValue)
        {
            var points = new List<double>();
            var start = s.ConvertX(rangeX.Low);
            var end = s.ConvertX(rangeX.High);
            var f = 0;
            if (s.Data[start + 1] - s.Data[start] < 0)
            {
                f = 2;
            }
            for (var i = start; i < end; i++)
            {
                switch (f)
                {
                    case 0:
                        if (s.Data[i + 1] - s.Data[i] < 0)
                        {
                            f = 1;
                        }
                        //increase i
                        break;
                    case 1:
                        if (s.Data[i - 1] > minValue)
                        {
                            points.Add(s.ConvertX(i - 1));
                        }
                        f = 2;
                        break;
                    case 2:
                        if (s.Data[i + 1] - s.Data[i] > 0)
                        {
                            f = 0;
                        }
                        //increase i
                        break;
                }
            }
            return points.ToArray();
        }

        public static double[] FindMaximaY(SignalS s)
        {
            // Copies the Y of each point returned by FindMaxima for this signal, in the same
            // order.
            var points = FindMaxima(s);
            //looping to convert to Y
            double[] y = new double[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                y[i] = points[i].Y;
            }
            return y;
        }


        public static double[] FindMaximaY(SignalI s)
        {
            // Same Y extraction for 32-bit signed samples.
            var points = FindMaxima(s);
            //looping to convert to Y
            double[] y = new double[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                y[i] = points[i].Y;
            }
            return y;
        }

        public static double[] FindMaximaY(SignalF s)
        {
            // Same Y extraction for float samples.
            var points = FindMaxima(s);
            //looping to convert to Y
            double[] y = new double[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                y[i] = points[i].Y;
            }
            return y;
        }

        public static double[] FindMaximaY(SignalD s)
        {
            // Same Y extraction for double samples.
            var points = FindMaxima(s);
            //looping to convert to Y
            double[] y = new double[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                y[i] = points[i].Y;
            }
            return y;
        }
        
		/// <summary>
		/// When the caller gives no threshold, these three short overloads forward 18 as maxValue.
		/// </summary>
		public static PointD[] FindMinima(Signal s)
        {
            return FindMinima(s, 18);
        }

        public static PointD[] FindMinima(Signal s, RangeD rangeX)
        {
            return FindMinima(s, rangeX, 18);
        }

        public static PointD[] FindMinima(Signal s, double start, double end)
        {
            return FindMinima(s, start, end, 18);
        }

        /// <summary>
        /// A single double argument here is the threshold, not a position.
        /// </summary>
        public static PointD[] FindMinima(Signal s, double maxValue)
        {
            return FindMinima(s, s.RangeX, maxValue);
        }

        public static PointD[] FindMinima(Signal s, RangeD rangeX, double maxValue)
        {
            return FindMinima(s, rangeX.Low, rangeX.High, maxValue);
        }

        /// <summary>
        /// Dispatches by concrete sample type in the same order as FindMaxima, with conversion to
        /// SignalD as the fallback.
        /// </summary>
        public static PointD[] FindMinima(Signal s, double start, double end, double maxValue)
        {
            if (s is SignalSB)
            {
                return FindMinima((SignalSB) s, start, end, maxValue);
            }
            if (s is SignalB)
            {
                return FindMinima((SignalB) s, start, end, maxValue);
            }
            if (s is SignalS)
            {
                return FindMinima((SignalS) s, start, end, maxValue);
            }
            if (s is SignalUS)
            {
                return FindMinima((SignalUS) s, start, end, maxValue);
            }
            if (s is SignalI)
            {
                return FindMinima((SignalI) s, start, end, maxValue);
            }
            if (s is SignalF)
            {
                return FindMinima((SignalF) s, start, end, maxValue);
            }
            if (s is SignalD)
            {
                return FindMinima((SignalD) s, start, end, maxValue);
            }
            var sConverted = SignalD.Convert(s);
            return FindMinima(sConverted, start, end, maxValue);
        }

        /// <summary>
        /// The float overloads form a chain: the default threshold 18 and the whole RangeX are
        /// filled in, and the range is split into start and end before the scan.
        /// </summary>
        public static PointD[] FindMinima(SignalF s)
        {
            return FindMinima(s, 18);
        }

        public static PointD[] FindMinima(SignalF s, RangeD rangeX)
        {
            return FindMinima(s, rangeX, 18);
        }

        public static PointD[] FindMinima(SignalF s, double start, double end)
        {
            return FindMinima(s, start, end, 18);
        }

        public static PointD[] FindMinima(SignalF s, double maxValue)
        {
            return FindMinima(s, s.RangeX, maxValue);
        }

        public static PointD[] FindMinima(SignalF s, RangeD rangeX, double maxValue)
        {
            return FindMinima(s, rangeX.Low, rangeX.High, maxValue);
        }

		public static PointD[] FindMinima(SignalF s, double start, double end, double maxValue)
		{
			var points = new List<PointD>();
			// Bounds are mapped to indices with ConvertX. Data[i + 1] is read up to i = endIndex -
			// 1, so endIndex must lie inside Data.
			var startIndex = s.ConvertX(start);
			var endIndex = s.ConvertX(end);
			// Begins in Rising whatever the first step is. A zero step counts as falling, so a
			// flat stretch followed by a rise ends in a valley at its last flat sample.
			SlopeState f = SlopeState.Rising;
			for (var i = startIndex; i < endIndex; i++)
			{
				var dd = s.Data[i + 1] - s.Data[i];
				if (f == SlopeState.Rising)
				{
					if (dd <= 0)
					{
						f = SlopeState.Falling;
					}
				}
				else if (f == SlopeState.Falling)
				{
					if (dd > 0)
					{
						// A valley is the sample where the slope turns positive, kept only if its
						// raw value is strictly below maxValue. Example: Data {5, 3, 1, 2}, start
						// 0 and end 3. Steps of -2 move the state to Falling, then at i = 2 the
						// step from 1 to 2 rises, and index 2 (value 1) is recorded when 1 <
						// maxValue.
						if (s.Data[i] < maxValue)
						{
							// Here x is computed as RangeX.Low + i * ScaleX and y as Data[i] *
							// ScaleY.
							points.Add(new PointD(s.RangeX.Low + i * s.ScaleX, s.Data[i] * s.ScaleY));
						}
						f = SlopeState.Rising;
					}
				}
			}
			return points.ToArray();
		}

        /// <summary>
        /// Produces alternating maxima and minima by comparing each sample with the one 35
        /// positions ahead instead of its neighbour. A turn is therefore recorded at the first
        /// index whose 35-step difference changes sign, not at the extreme sample itself.
        /// </summary>
        public static TurningPoint[] FindMinAndMax(SignalF s)
        {
            List<TurningPoint> turningPoints;
            int startIndex, endIndex;
            int i;
            var rangeX = s.RangeX;

            startIndex = s.ConvertX(rangeX.Low);
            // The end is pulled back by 35 so that i + 35 never passes the index of RangeX.High.
            // Data must also hold startIndex + 35 for the initial direction check.
            endIndex = s.ConvertX(rangeX.High) - 35;
            turningPoints = new List<TurningPoint>();

            // find initial direction
            byte skip = 0;
            // Sets the initial direction from the first 35-step difference. Starting in 2 means
            // the first record will be a minimum.
            if (s.Data[startIndex + 35] - s.Data[startIndex] < 0)
            {
                skip = 2;
            }

            for (i = startIndex; i < endIndex; i++)
            {
                if (skip == 0)
                {
                    if (s.Data[i + 35] - s.Data[i] < 0)
                    {
                        // Records i itself, the start of a falling 35-sample window. For a
                        // symmetric peak at index 100, the difference first turns negative at i =
                        // 83, since Data[118] lies 18 steps from the top and Data[83] only 17, so
                        // index 83 is reported.
                        turningPoints.Add(new TurningPoint(s.ConvertX(i), s.OffsetY + s.Data[i] * s.ScaleY,
                            TurningPointType.Maximum));
                        skip = 2;
                    }
                }
                else if (skip == 2)
                {
                    if (s.Data[i + 35] - s.Data[i] > 0)
                    {
                        skip = 0;
                        // Recorded at the first i whose sample 35 positions ahead is higher, then
                        // the scan waits for the next fall.
                        turningPoints.Add(new TurningPoint(s.ConvertX(i), s.OffsetY + s.Data[i] * s.ScaleY,
                            TurningPointType.Minimum));
                    }
                }
            }

            return turningPoints.ToArray();
        }

        public static TurningPoint[] FindMinAndMax(SignalF s, RangeD rangeX)
        {
            var turningPoints = new List<TurningPoint>();
            var start = s.ConvertX(rangeX.Low);
            var end = s.ConvertX(rangeX.High);
            // find initial direction
            var st = 0;
            // Starting in state 2 when the first step falls means the first record will be a
            // Minimum.
            if (s.Data[start + 1] - s.Data[start] < 0)
            {
                st = 2;
            }
            for (var i = start; i < end; i++)
            {
                if (st == 0)
                {
                    if (s.Data[i + 1] - s.Data[i] < 0)
                    {
                        st = 1;
                    }
                }
                else if (st == 1)
                {
                    // Pending iterations do not test the slope at i, so a reversal exactly at i is
                    // only picked up from i + 1. With {1, 3, 2, 4, 5, 3}, the Maximum is at index
                    // 1 and the next Minimum is at index 3 with value 4.
                    turningPoints.Add(new TurningPoint(s.ConvertX(i - 1), s.OffsetY + s.Data[i - 1] * s.ScaleY, TurningPointType.Maximum));
                    st = 2;
                }
                else if (st == 2)
                {
                    if (s.Data[i + 1] - s.Data[i] > 0)
                    {
                        st = 3;
                    }
                }
                else
                {
                    // Valley recorded one iteration after the rise was detected, then the state
                    // returns to rising.
                    turningPoints.Add(new TurningPoint(s.ConvertX(i - 1), s.OffsetY + s.Data[i - 1] * s.ScaleY, TurningPointType.Minimum));
                    st = 0;
                }
            }
            return turningPoints.ToArray();
        }

        public static TurningPoint[] FindMinAndMax(SignalD s)
        {
            // Searches the whole RangeX.
            return FindMinAndMax(s, s.RangeX);
        }
        public static TurningPoint[] FindMinAndMax(SignalD s, RangeD rangeX)
        {
            // Same four-state turning-point scan as the float range overload, applied to double
            // samples.
            var turningPoints = new List<TurningPoint>();
            var start = s.ConvertX(rangeX.Low);
            var end = s.ConvertX(rangeX.High);
            // find initial direction
            var st = 0;
            if (s.Data[start + 1] - s.Data[start] < 0)
            {
                st = 2;
            }
            for (var i = start; i < end; i++)
            {
                if (st == 0)
                {
                    if (s.Data[i + 1] - s.Data[i] < 0)
                    {
                        st = 1;
                    }
                }
                else if (st == 1)
                {
                    // A peak is recorded one step late at index i - 1, then the state moves to
                    // falling.
                    turningPoints.Add(new TurningPoint(s.ConvertX(i - 1), s.OffsetY + s.Data[i - 1] * s.ScaleY,
						TurningPointType.Maximum));
                    st = 2;
                }
                else if (st == 2)
                {
                    if (s.Data[i + 1] - s.Data[i] > 0)
                    {
                        st = 3;
                    }
                }
                else
                {
                    // A valley is recorded one step late at index i - 1, then the state moves back
                    // to rising.
                    turningPoints.Add(new TurningPoint(s.ConvertX(i - 1), s.OffsetY + s.Data[i - 1] * s.ScaleY,
						TurningPointType.Minimum));
                    st = 0;
                }
            }
            return turningPoints.ToArray();
        }
	}
}
