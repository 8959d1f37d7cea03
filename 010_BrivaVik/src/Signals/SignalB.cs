/*
 * Holds a signal of unsigned byte samples whose real value is y.Offset + sample*y.Scale, with
 * sample positions mapped to x units through x. Operators clone the left operand and change the
 * clone, so their operands are left as they were. Conversions from the other sample types rebase
 * offset and scale so the bytes keep their meaning. min and max cache the raw byte extremes; they
 * are rebuilt lazily by Update whenever the updated flag is false, and RangeY and Draw read
 * through that cache. Save writes a name tag, version 1.3, the base fields, a length and
 * gzip-compressed samples, and Load reads them back in the same order.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.IO;

using ICSharpCode.SharpZipLib.GZip;

using BrivaVik.Ranges;

namespace BrivaVik.Signals
{
	[Serializable]
	public partial class SignalB : Signal1, ISerializable
	{
		/// <summary>
		/// Raw samples; every assignment also points dataArray at the same array so the base class
		/// sees the current samples.
		/// </summary>
		protected byte[] data;

		/// <summary>
		/// Raw byte extremes of data, meaningful only while updated is true.
		/// </summary>
		protected byte max;
		protected byte min;

		#region Operators
		/// <summary>
		/// Unary minus and ~ give the same result: a copy whose offset and scale are negated by
		/// Invert, with the bytes unchanged.
		/// </summary>
		public static SignalB operator -(SignalB s)
		{
			SignalB r = s.Clone();
			r.Invert();
			return r;
		}

		public static SignalB operator ~(SignalB s)
		{
			SignalB r = s.Clone();
			r.Invert();
			return r;
		}

		public static SignalB operator +(SignalB s0, SignalB s1)
		{
			SignalB r = s0.Clone();
			r.Add(s1);
			return r;
		}

		public static SignalB operator -(SignalB s0, SignalB s1)
		{
			SignalB r = s0.Clone();
			r.Subtract(s1);
			return r;
		}

		/// <summary>
		/// Joins s1 after a copy of s0; Concatenate(SignalB) throws ArgumentException unless x
		/// scale, y offset and y scale all match.
		/// </summary>
		public static SignalB operator &(SignalB s0, SignalB s1)
		{
			SignalB r = s0.Clone();
			r.Concatenate(s1);
			return r;
		}

		public static SignalB operator *(SignalB s, double scale)
		{
			SignalB r = s.Clone();
			r.Scale(scale);
			return r;
		}

		/// <summary>
		/// Divides by scaling with the reciprocal, so a scale of 0 makes y.Scale infinite.
		/// </summary>
		public static SignalB operator /(SignalB s, double scale)
		{
			SignalB r = s.Clone();
			r.Scale(1/scale);
			return r;
		}

		/// <summary>
		/// Shift a signal right (positive) or left (negative) by an integer number of points.
		/// </summary>
		/// <param name="s">The signal to shift.</param>
		/// <param name="i">The number of points to shift by.</param>
		/// <returns>The shifted signal.</returns>
		public static SignalB operator >>(SignalB s, int i)
		{
			SignalB r = s.Clone();
			r.Shift(i);
			return r;
		}

		/// <summary>
		/// Shift a signal left (positive) or right (negative) by an integer number of points.
		/// </summary>
		/// <param name="s">The signal to shift.</param>
		/// <param name="i">The number of points to shift by.</param>
		/// <returns>The shifted signal.</returns>
		public static SignalB operator <<(SignalB s, int i)
		{
			SignalB r = s.Clone();
			r.Shift(-i);
			return r;
		}

		public static explicit operator SignalB(SignalSB s)
		{
			return Convert(s);
		}

		public static explicit operator SignalB(SignalS s)
		{
			return Convert(s);
		}

		public static explicit operator SignalB(SignalUS s)
		{
			return Convert(s);
		}

		public static explicit operator SignalB(SignalI s)
		{
			return Convert(s);
		}

		public static explicit operator SignalB(SignalF s)
		{
			return Convert(s);
		}

		public static explicit operator SignalB(SignalD s)
		{
			return Convert(s);
		}
		#endregion

		#region Operations
		/// <summary>
		/// Dispatches on the runtime type; a SignalB argument is returned as the same instance, not
		/// a copy, and any type not listed throws.
		/// </summary>
		public static SignalB Convert(Signal s)
		{
			if (s == null)
				throw new ArgumentNullException(nameof(s));
			if (s is SignalSB)
				return new SignalB((SignalSB) s);
			if (s is SignalB)
				return (SignalB) s;
			if (s is SignalS)
				return new SignalB((SignalS) s);
			if (s is SignalUS)
				return new SignalB((SignalUS) s);
			if (s is SignalI)
				return new SignalB((SignalI) s);
			if (s is SignalF)
				return new SignalB((SignalF) s);
			if (s is SignalD)
				return new SignalB((SignalD) s);

			throw new Exception("No conversion from " + s.GetType().Name + " to " + typeof(SignalB).Name);
		}

		/// <summary>
		/// Averages the raw bytes, then maps the average to real units, e.g. a raw average of 100
		/// with scale 0.5 and offset -10 gives 40.
		/// </summary>
		public static double Average(SignalB s)
		{
			return ArrayTools.Average(s.data, 0, s.data.Length-1)*s.y.Scale + s.y.Offset;
		}

		public static double Average(SignalB s, RangeD range)
		{
			// The range ends are turned into sample indices by ConvertX before averaging.
			return ArrayTools.Average(s.data, s.ConvertX(range.Low), s.ConvertX(range.High))*s.y.Scale + s.y.Offset;
		}

		public static double Average(SignalB s, double start, double end)
		{
			return ArrayTools.Average(s.data, s.ConvertX(start), s.ConvertX(end))*s.y.Scale + s.y.Offset;
		}

		/// <summary>
		/// A single element is returned itself rather than copied.
		/// </summary>
		public static SignalB Concatenate(params SignalB[] l)
		{
			if (l == null)
				throw new ArgumentNullException(nameof(l));
			if (l.Length < 1)
				throw new ArgumentException("Must have at least two", nameof(l));
			if (l.Length == 1)
				return l[0];

			// kin stays true only when every adjacent pair shares x scale, y scale and y offset,
			// so the raw bytes can be appended directly.
			bool kin = true;
			for (int i = 1; i < l.Length; i++)
				if (l[i-1].x.Scale != l[i].x.Scale || l[i-1].y.Scale != l[i].y.Scale || l[i-1].y.Offset != l[i].y.Offset)
				{
					kin = false;
					break;
				}

			SignalB r;
			if (kin)
			{
				r = l[0].Clone();
				for (int i = 1; i < l.Length; i++)
					r.Concatenate(l[i]);
				return r;
			}
		
			// Mismatched signals are joined as SignalD and converted back, which requantizes all
			// values across the joined value range.
			SignalD rd = SignalD.Convert(l[0]);
			for (int i = 1; i < l.Length; i++)
				rd.Concatenate(SignalD.Convert(l[i]));
			return Convert(rd);
		}
		#endregion

		#region Constructors
		public SignalB()
		{
		}

		public SignalB(SignalB s) : this(s, true)
		{
		}

		/// <summary>
		/// With copyData false only the base fields are copied; data stays unassigned and updated
		/// is cleared so the extremes get recomputed.
		/// </summary>
		protected SignalB(SignalB s, bool copyData) : base(s)
		{
			if (copyData)
			{
				// The array is cloned so the copy and the source never share samples.
				dataArray = data = (byte[])s.data.Clone();
				max = s.max;
				min = s.min;
			}
			else
				updated = false;
		}

		public SignalB(SignalS s) : base(s)
		{
			// Adding 128 to each sample and lowering the offset by 128*scale keeps the value:
			// OffsetY + v*ScaleY equals (OffsetY - 128*ScaleY) + (v+128)*ScaleY for samples in
			// -128..127.
			y.Offset = s.OffsetY - 128*s.ScaleY;

			data = new byte[s.Data.Length];
			dataArray = data;

			for (int i = 0; i < s.Data.Length; i++)
				data[i] = (byte) (s.Data[i] + 128);

			updated = false;
		}

		public SignalB(SignalSB s) : base(s)
		{
			// Same rebasing as for SignalS: signed bytes -128..127 land on 0..255.
			y.Offset = s.OffsetY - 128*s.ScaleY;

			data = new byte[s.Data.Length];
			dataArray = data;

			for (int i = 0; i < s.Data.Length; i++)
				data[i] = (byte) (s.Data[i] + 128);

			updated = false;
		}

		public SignalB(SignalUS s) : base(s)
		{
			// Keeps the high byte of each sample and multiplies the scale by 256, e.g. 4660
			// becomes 18, read back as 18*256 = 4608 since the low byte is dropped.
			y.Scale = s.ScaleY * 256;

			data = new byte[s.Data.Length];
			dataArray = data;

			for (int i = 0; i < s.Data.Length; i++)
				data[i] = (byte)(s.Data[i] >> 8);

			updated = false;
		}

		public SignalB(SignalI s) : base(s)
		{
			// Shifting by 24 keeps the top byte as -128..127; adding 128 moves it to 0..255, so
			// the scale grows by 2^24 and the offset drops by 128 of the new scale.
			y.Scale = s.ScaleY * 16777216;
			y.Offset = s.OffsetY - 128*y.Scale;

			data = new byte[s.Data.Length];
			dataArray = data;

			for (int i = 0; i < s.Data.Length; i++)
				data[i] = (byte)((s.Data[i] >> 24) + 128);

			updated = false;
		}

		public SignalB(SignalF s) : base(s)
		{
			data = new byte[s.Data.Length];
			dataArray = data;

			// Spreads the source value range across 0..255, e.g. range 0..10 gives scale 10/255,
			// and a value of 5 rounds to raw 128.
			y.Offset = s.RangeY.Low;
			y.Scale = (s.RangeY.High - s.RangeY.Low)/255.0;

			for (int i = 0; i < s.Data.Length; i++)
				data[i] = (byte)Math.Round((s.GetValue(i) - y.Offset)/y.Scale);

			updated = false;
		}

		public SignalB(SignalD s) : base(s)
		{
			y.Offset = s.RangeY.Low;
			y.Scale = (s.RangeY.High - s.RangeY.Low)/255.0;

			// A source with null Data leaves data unassigned.
			if (s.Data != null)
			{
				byte[] dt = data = new byte[s.Data.Length];
				dataArray = dt;
				for (int i = 0; i < s.Data.Length; i++)
					dt[i] = (byte)Math.Round((s.GetValue(i) - y.Offset)/y.Scale);
			}
			updated = false;
		}

		public SignalB(int numPoints) : this()
		{
			// Samples start as zeros.
			dataArray = data = new byte[numPoints];
		}

		public SignalB(int numPoints, double scaleX, double scaleY) : this(numPoints)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
		}

		public SignalB(int numPoints, RangeD RangeX, double scaleY) : this(numPoints)
		{
			x.Offset = RangeX.Low;
			// x scale is the range length per point, e.g. range 0..10 over 100 points gives 0.1.
			x.Scale = RangeX.Length/numPoints;
			y.Scale = scaleY;
		}

		public SignalB(int numSamples, double scaleX, double scaleY, byte[] data) : this(numSamples)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
			
			// min and max are found while copying; data must hold at least numSamples items, and
			// its first item seeds both.
			min = max = data[0];

			for (int i = 0; i < numSamples; i++)
			{
				this.data[i] = data[i];
				max = Math.Max(max, data[i]);
				min = Math.Min(min, data[i]);
			}
		}

		public SignalB(double offsetX, double scaleX, double offsetY, double scaleY, byte[] data)
		{
			x.Offset = offsetX;
			y.Offset = offsetY;
			x.Scale = scaleX;
			y.Scale = scaleY;

			// The caller's array is stored directly, so later changes to it show through in this
			// signal.
			dataArray = this.data = data;
		}

		public SignalB(BinaryReader br) : this()
		{
			Load(br);
		}

		public SignalB(SignalB s, int start, int end) : this()
		{
			if (s == null)
				throw new ArgumentNullException(nameof(s));
			if (start < 0)
				throw new ArgumentOutOfRangeException("start", "Cannot be negative.");
			if (end > s.data.Length)
				throw new ArgumentOutOfRangeException("end", "Cannot be greater than the length of s.");

			x.Offset = s.x.Offset;
			x.Scale = s.x.Scale;
			y.Offset = s.y.Offset;
			y.Scale = s.y.Scale;

			// Copies indices start up to but not including end, e.g. start 2 and end 5 copies 3
			// samples; x.Offset is taken from s unchanged.
			int count = end - start;
			dataArray = data = new byte[count];
			Array.Copy(s.data, start, data, 0, count);
		}

		public SignalB(SignalB s, double start, double end) : this(s, false)
		{
			if (s == null)
				throw new ArgumentNullException(nameof(s));

			x.Offset = start;

			// Indices come from truncating (position - offset)/scale, e.g. offset 0, scale 0.5,
			// start 1 and end 3 give indices 2 and 6, so 4 samples.
			int x0 = (int) ((start - s.x.Offset)/x.Scale);
			int x1 = (int) ((end - s.x.Offset)/x.Scale);

			if (x0 < 0)
				throw new ArgumentOutOfRangeException(nameof(start));
			// An end exactly one past the last sample is pulled back by one; the slice never
			// includes index x1.
			if (x1 == s.data.Length)
				x1--;
			if (x1 >= s.data.Length)
				throw new ArgumentOutOfRangeException(nameof(end));

			int length = x1 - x0;
			dataArray = data = new byte[length];

			max = min = s.data[x0];

			// If an IndexOutOfRangeException stops the copy it is caught, updated stays false, and
			// the next read of the extremes recomputes them.
			try
			{
				for (int i = x0, j = 0; i < x1; i++, j++)
				{
					data[j] = s.data[i];
					max = Math.Max(max, data[j]);
					min = Math.Min(min, data[j]);
				}

				updated = true;
			}
			catch (IndexOutOfRangeException)
			{
			}
		}

		protected SignalB(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Reads the keys written by GetObjectData.
			dataArray = data = (byte[])info.GetValue("Data", typeof(byte[]));
			min = info.GetByte("Min");
			max = info.GetByte("Max");
		}
		#endregion

		#region Properties
		public override RangeD RangeY
		{
			get
			{
				// Refreshes the cached extremes first; with a negative scale, such as after
				// Invert, min maps above max, so the ends are swapped to keep Low at or below
				// High.
				if (!updated)
					Update();
				if (y.Scale > 0)
					return new RangeD(ConvertY(min), ConvertY(max));
				else
					return new RangeD(ConvertY(max), ConvertY(min));
			}
		}

		public byte[] Data
		{
			set
			{
				// Rejects null and marks the extremes stale.
				if (value == null)
					throw new ArgumentNullException();
				dataArray = data = value;
				updated = false;
			}

			get => data;
		}
		#endregion

		#region Methods
		public new SignalB Clone()
		{
			return (SignalB) clone();
		}

		public new SignalB CloneEmpty()
		{
			return (SignalB) cloneEmpty();
		}

		/// <summary>
		/// Recalculate the minimum and maximum data values.  Implements a lazy-update scheme where update is not
		/// actually performed unless needed.
		/// </summary>
		public override void Update()
		{
			// Empty or null data leaves min and max untouched but still marks them as current.
			if (data != null && data.Length != 0)
			{
				max = min = data[0];

				for (int i = 1; i < data.Length; i++)
				{
					max = Math.Max(max, data[i]);
					min = Math.Min(min, data[i]);
				}
			}
			updated = true;
		}

		/// <summary>
		/// Resize the underlying array of this signal.
		/// </summary>
		/// <param name="newSize">The new size of the signal.</param>
		/// <remarks>If the new size is smaller than the current size, values are lost off the end.  min and max are not updated.</remarks>
		public override void Resize(int newSize)
		{
			UnwrapC();

			// Growing pads with zeros, and min and max are not recomputed; dataArray is re-pointed
			// because Array.Resize allocates a new array.
			Array.Resize(ref data, newSize);
			dataArray = data;
		}

		public double ConvertY(byte s)
		{
			// Maps a raw byte to real units; the double overload inverts this with rounding.
			return y.Offset + s*y.Scale;
		}

		public sbyte ConvertY(double d)
		{
			return (sbyte) Math.Round((d - y.Offset)/y.Scale);
		}

		public RangeD ConvertY(RangeB s)
		{
			return y.Offset + s*y.Scale;
		}

		public RangeB ConvertY(RangeD d)
		{
			return RangeB.Round((d - y.Offset)/y.Scale);
		}

		public override RangeD GetRangeY(RangeD rangeX)
		{
			// Takes the raw extremes over the index span and maps them to real units.
			return y.Offset + ArrayTools.Range(data, ConvertX(rangeX.Low), ConvertX(rangeX.High))*y.Scale;
		}

		public override RangeD GetRangeY(double start, double end)
		{
			return y.Offset + ArrayTools.Range(data, ConvertX(start), ConvertX(end))*y.Scale;
		}

		public override double GetValue(int x)
		{
			// Value of sample x in real units.
			return ConvertY(data[x]);
		}

		#region IDrawable Members
		public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods drawType)
		{
			// Empty signals draw nothing.
			if (data == null || data.Length == 0)
				return;

			if (!updated)
				Update();

			#region X Clipping
			// Intersects the requested x range with the signal's, turns it into sample indices and
			// pixel columns, and stops if those columns miss the clip.
			if (!rangeX.Intersects(this.RangeX))
				return;

			RangeD intersectX = rangeX.Intersection(this.RangeX);

			RangeI indexX = new RangeI(ConvertX(intersectX.Low), ConvertX(intersectX.High));

			RangeI position = new RangeI((int)(canvas.Left + (intersectX.Low - rangeX.Low)/rangeX.Length*(canvas.Right - canvas.Left)),
				(int)(canvas.Left + (intersectX.High - rangeX.Low)/rangeX.Length*(canvas.Right - canvas.Left)));
			RangeI bounds = new RangeI(clip.Left, clip.Right);

			if (!position.Intersects(bounds))
				return;

			bounds = position.Intersection(bounds);
			#endregion

			#region Y Clipping

			if (!rangeY.Intersects(RangeY))
				return;

			RangeD intersectY = rangeY.Intersection(RangeY);

			// The ratio is negative because Top is above Bottom, so larger values are drawn
			// higher; a raw sample maps to pixel yOff + raw*scale. E.g. canvas 0..100 with rangeY
			// 0..10 gives ratio -10 and offset 100, so with y.Scale 1 and offset 0 raw 3 lands at
			// 70.
			double yTransRatio = (canvas.Top - canvas.Bottom)/rangeY.Length;
			double yTransOffset = canvas.Bottom - rangeY.Low*(double) yTransRatio;

			double scale = y.Scale*yTransRatio;
			double yOff = yTransOffset + y.Offset*yTransRatio;

			if (double.IsNaN(scale) || double.IsInfinity(scale))
				throw new BrivaVikException("scale is not a number.");
			if (double.IsNaN(yOff) || double.IsInfinity(yOff))
				throw new BrivaVikException("yOff is not a number.");

			#endregion

			#region XOver or XUnder.
			// With more samples than pixel columns, each column stands for a run of samples and is
			// drawn per drawType.
			if (data.Length > canvas.Width)
			{
				float xTransRatio = (float) data.Length/(float) canvas.Width;
				int lowIndex;

				switch (drawType)
				{
					case DrawingMethods.MinMax:
						// MinMax maps each column's raw extremes to pixels and draws a vertical
						// line; spans of 0 or 1 pixel get a one-pixel horizontal stub so the
						// column is still marked.
						lowIndex = Math.Min((int)(Math.Max(0, clip.Left - canvas.Left)*xTransRatio), data.Length - 1);

						for (int x = Math.Max(0, clip.Left - canvas.Left); x <= clip.Right; x++)
						{
							int oldLow = lowIndex;
							lowIndex = Math.Min((int)((x + 1)*xTransRatio), data.Length - 1);
					
							RangeD range = yOff + ArrayTools.Range(data, oldLow, lowIndex)*scale;
							int yMin = (int) range.Low;
							int yMax = (int) range.High;
					
							if (yMax - yMin >= 2 || yMax - yMin <= -1)
								g.DrawLine(pen, canvas.Left + x, yMin, canvas.Left + x, yMax);
							else
								g.DrawLine(pen, canvas.Left + x, yMin, canvas.Left + x + 1, yMin);
						}
						break;

					case DrawingMethods.XOver:
						// XOver averages the samples around each column centre, starting half a
						// column's worth in, and connects consecutive averages with lines.
						lowIndex = (int)(xTransRatio/2f);

						int lastY = (int) (yOff + ArrayTools.Average(data, 0, lowIndex)*scale);
						int startY;

						for (int x = 1; x <= canvas.Width; x++)
						{
							int oldLow = Math.Min(lowIndex, data.Length - 1);

							startY = lastY;
							lastY = (int) (yOff + ArrayTools.Average(data, oldLow, lowIndex)*scale);

							g.DrawLine(pen,
								canvas.Left + x - 1,
								(int) startY,
								canvas.Left + x,
								(int) lastY);

							lowIndex = Math.Min((int)((x + 0.5f)*xTransRatio), data.Length - 1);
						}
						break;
				}

				return;
			}
			#endregion

			// With no more samples than columns, one segment is drawn per sample, each length
			// pixels wide.
			double pixelsPerUnit = canvas.Width/rangeX.Length;
			float length = (float) (pixelsPerUnit*x.Scale);
			int startX = canvas.Left + (int) Math.Round((ConvertX(indexX.Low) - rangeX.Low)*pixelsPerUnit);
			// Steps one sample back when the first drawn sample starts right of the canvas edge,
			// and one sample forward at the end capped at the last index, so the line reaches both
			// edges.
			if (startX > canvas.Left && indexX.Low > 0)
			{
				indexX.Low--;
				startX = canvas.Left + (int) Math.Round((ConvertX(indexX.Low) - rangeX.Low)*pixelsPerUnit);
			}
			indexX.High = Math.Min(data.Length - 1, indexX.High + 1);
			int left = startX;
			int y1 = (int) (yOff + data[indexX.Low]*scale);

			for (int i = 1; i < indexX.Length + 1; i++)
			{
				int x0 = left;
				int x1 = startX + (int) (i*length);
				int y0 = y1;
				y1 = (int) (yOff + data[indexX.Low + i]*scale);

				g.DrawLine(pen, x0, y0, x1, y1);
				left = x1;
			}
		}
		#endregion

		public override void Invert()
		{
			// Negating offset and scale flips every value v to -v while the bytes stay the same.
			y.Offset = -y.Offset;
			y.Scale = -y.Scale;
		}
			
		#region Arithmetic
		/// <summary>
		/// Concatenate a SignalB after another SignalB if the X Scale, Y Offset, and Y Scale all match.
		/// </summary>
		/// <param name="s">The SignalB to concatenate to this.</param>
		public override void Concatenate(Signal s)
		{
			// Only another SignalB can be joined; other types throw NotImplementedException.
			if (s is SignalB)
				this.Concatenate((SignalB) s);
			else
				throw new NotImplementedException();
		}

		public void Concatenate(SignalB s)
		{
			if (s.x.Scale != x.Scale)
				throw new ArgumentException("X scales must match.", nameof(s));
			if (s.y.Offset != y.Offset)
				throw new ArgumentException("Y offsets must match.", nameof(s));
			if (s.y.Scale != y.Scale)
				throw new ArgumentException("Y scales must match.", nameof(s));
			if (s.Data == null || s.Data.Length == 0)
				return;

			int Location = data.Length;
			Array.Resize(ref data, data.Length + s.data.Length);
			dataArray = data;

			// Offset difference in raw steps added to each appended byte; the checks above require
			// equal offsets and scales, so with a nonzero scale it is zero.
			short diff = (short) (s.y.Offset/s.y.Scale -  y.Offset/y.Scale);

			for (int i = 0; i < s.data.Length; i++)
				data[Location + i] = (byte) (s.data[i] + diff);

			updated = false;
		}
		
		public override void Scale(double scale)
		{
			// Only the scale is multiplied; the offset and the raw bytes are unchanged.
			y.Scale *= scale;
		}

		public override void Stretch(double scale, double center)
		{
			throw new NotImplementedException();
		}

		public SignalB Resample(int numSamples)
		{
			if (numSamples < 1)
				throw new ArgumentOutOfRangeException();

			// The new x scale keeps the total span, e.g. 100 samples at scale 1 resampled to 50
			// get scale 2.
			SignalB r = new SignalB(numSamples, x.Scale*data.Length/numSamples, y.Scale);
			r.x.Offset = x.Offset;
			r.y.Offset = y.Offset;
			float oldSamplesPerXTick;
			
			if (numSamples < data.Length)
			{
				oldSamplesPerXTick = data.Length/(float) numSamples;

				// Sample 0 is computed before the loop only to seed r.max and r.min; the loop
				// recomputes it over the same window.
				r.data[0] = ArrayTools.Average(data, 0, (int) (oldSamplesPerXTick/2f));
				r.max = r.min = r.data[0];

				for (int x = 0; x < numSamples; x++)
				{
					// Each output sample is the average of the input samples in a window centred
					// on its position.
					r.data[x] = ArrayTools.Average(data, Math.Max(0, (int) ((x - 0.5f)*oldSamplesPerXTick)), (int) ((x + 0.5f)*oldSamplesPerXTick));
					r.max = Math.Max(r.max, r.data[x]);
					r.min = Math.Min(r.min, r.data[x]);
				}
			}
			else if (numSamples > data.Length)
			{
				// Upsampling interpolates linearly, so the source extremes still hold and are
				// copied.
				r.max = max;
				r.min = min;

				for (int i = 0; i < data.Length - 1; i++)
				{
					int startInterp;
					// Each input gap covers numSamples/(length-1) outputs, e.g. 3 samples to 9
					// gives 4.5: gap 0 fills outputs 0..4, gap 1 fills 4..8.
					int begin = startInterp = (int) ((float) numSamples/(data.Length - 1)*i);
					int end = (int) ((float) numSamples/(data.Length - 1)*(i+1));

					for (int j = begin; j <= end && j < numSamples; j++)
						r.data[j] = (byte) (data[i] + (data[i + 1] - data[i])*(j - startInterp)/((float) numSamples/(data.Length - 1)));
				}
			}
			else
			{
				// Equal counts are copied as they are.
				Array.Copy(data, r.data, data.Length);
				r.max = max;
				r.min = min;
			}
			return r;
		}
		#endregion
		#region Truncation and Extension
		public override void ExtendLeft(int numSamples, double value)
		{
			// The real value is turned into a raw value by ConvertY before extending.
			ExtendLeft(numSamples, (short) ConvertY(value));
		}

		public void ExtendLeft(int numSamples, short value)
		{
			// Only works on a signal without data: it creates numSamples samples set to value;
			// existing data throws NotImplementedException.
			if (data == null)
			{
				data = new byte[numSamples];
				if (value != 0)
					ArrayTools.SetValue(data, value);
			}
			else
				throw new NotImplementedException();

			dataArray = data;
			updated = false;
			
			// Moves the start left so the new first sample lies numSamples steps earlier.
			x.Offset -= numSamples*x.Scale;
		}
		
		public override void ExtendRight(int numSamples, double value)
		{
			ExtendRight(numSamples, (short) ConvertY(value));
		}

		/// <summary>
		/// Same as ExtendLeft, except that x.Offset is left as it is.
		/// </summary>
		public void ExtendRight(int numSamples, short value)
		{
			if (data == null)
			{
				data = new byte[numSamples];
				if (value != 0)
					ArrayTools.SetValue(data, value);
			}
			else
				throw new NotImplementedException();

			dataArray = data;
			updated = false;
		}
		
		public override void TruncateLeft(int numSamples)
		{
			// ArrayTools trims the samples and updated is cleared since the extremes may change;
			// x.Offset is left as it is.
			ArrayTools.TruncateLeft(ref data, numSamples);
			dataArray = data;

			updated = false;
		}
		
		public override void TruncateRight(int numSamples)
		{
			ArrayTools.TruncateRight(ref data, numSamples);
			dataArray = data;

			updated = false;
		}
		#endregion
		#region Clone
		public override string ToString()
		{
			// Shows type, first and last x, sample count and the value range; reading RangeY may
			// run Update.
			return GetType() + " [" + x.Unit.ToString(ConvertX(0)) + ".." +
				x.Unit.ToString(ConvertX(Data.Length - 1)) + ".." + Data.Length +
				"][" + y.Unit.ToString(RangeY.Low) + ".." + y.Unit.ToString(RangeY.High) + "]";
		}

		protected override Signal clone()
		{
			return new SignalB(this, true);
		}

		protected override Signal cloneEmpty()
		{
			return new SignalB(this, false);
		}

		/// <summary>
		/// The new zeroed array goes through the Data setter, which marks the extremes stale.
		/// </summary>
		protected override Signal cloneEmpty(int capacity)
		{
			return new SignalB(this, false) { Data = new byte[capacity] };
		}

		protected override Signal resample(int numSamples)
		{
			return Resample(numSamples);
		}
		#endregion
		#region Save and Load
		public override void Save(BinaryWriter bw)
		{
			save_1_0(bw);
		}

		protected void save_1_0(BinaryWriter bw)
		{
			// Header: name tag, major 1, minor 3; Load checks only the tag and the major version.
			bw.Write("SignalB");
			bw.Write((byte) 1);
			bw.Write((byte) 3);
      
			SaveData(bw);
           
			// Null data writes a zero length with no flag or bytes; Load skips reading when the
			// length is not positive.
			if (data == null)
				bw.Write(0);
			else
			{
				bw.Write(data.Length);

				bool compress = true;

				// compress is always true here; the plain branch matches Load's uncompressed
				// branch.
				bw.Write(compress);

				if (compress)
				{
					MemoryStream s = new MemoryStream();
					// IsStreamOwner false keeps the MemoryStream open when the gzip stream closes,
					// so its compressed length can be written before its bytes.
					using (var g = new GZipOutputStream(s))
					{
						g.IsStreamOwner = false;
						using (var zw = new BinaryWriter(g))
							for (int i = 0; i < data.Length; i++)
								zw.Write(data[i]);
						bw.Write((int) s.Length);
						s.WriteTo(bw.BaseStream);
					}
				}
				else
					for (int i = 0; i < data.Length; i++)
						bw.Write(data[i]);
			}
		}

		/// <summary>
		/// Creates a signal by loading the contents of a signal that has been saved to a inbound stream.
		/// </summary>
		/// <param name="br">Reader encapsulating inbound stream.</param>
		public void Load(BinaryReader br)
		{
			_ = br.BaseStream.Position;
			br.PeekChar();

			// The name tag must match before any versioned data is read.
			if (br.ReadString() != "SignalB")
				throw new Exception("Wrong data encountered when reading a " + GetType().Name + ".");

			byte majorVer = br.ReadByte();
			byte minorVer = br.ReadByte();

			// Only major version 1 is read; the minor version is passed along.
			switch (majorVer)
			{
				case 1:
					LoadVersion1(br, minorVer);
					break;

				default:
					throw new BrivaVikFileVersionException("Wrong data encountered when reading a " + GetType().Name + ", version " + majorVer + "." + minorVer + " not supported.");
			}
		}

		protected void LoadVersion1(BinaryReader br, byte minorVer)
		{
			try
			{
				// LoadData reads the base fields in the order SaveData wrote them.
				LoadData(br);

				int dataLength = br.ReadInt32();

				if (dataLength > 0)
				{
				  bool compress = br.ReadBoolean();

					if (compress)
					{
						// On seekable streams the compressed length must fit in the bytes left; on
						// others RemainingBytes returns long.MaxValue, so only a negative length
						// fails.
						int zippedLength = br.ReadInt32();
						if (zippedLength < 0 || zippedLength > RemainingBytes(br))
							throw new EndOfStreamException();

						byte[] zipped = new byte[zippedLength];
						br.BaseStream.ReadExactly(zipped);

						using (var gz = new GZipInputStream(new MemoryStream(zipped)))
						using (var unzipped = new MemoryStream())
						{
							byte[] buffer = new byte[81920];
							int n;
							// Decompresses in 81920-byte chunks up to dataLength; a stream that
							// ends early leaves a shorter result and raises EndOfStreamException.
							while (unzipped.Length < dataLength &&
								(n = gz.Read(buffer, 0, (int) Math.Min(buffer.Length, dataLength - unzipped.Length))) > 0)
								unzipped.Write(buffer, 0, n);
							if (unzipped.Length != dataLength)
								throw new EndOfStreamException();
							dataArray = data = unzipped.ToArray();
						}
						zipped = null;
					}
					else
					{
						if (dataLength > RemainingBytes(br))
							throw new EndOfStreamException();

						dataArray = data = new byte[dataLength];
						for (int i = 0; i < dataLength; i++)
							data[i] = br.ReadByte();
					}
				}
			}
			catch (Exception)
			{
				// Every failure, including EndOfStreamException, is rethrown as a file version
				// exception naming the minor version, without the original as inner exception.
				throw new BrivaVikFileVersionException("Data of " + GetType().Name + " with minor version " + minorVer + " not supported.");
			}
		}

		private static long RemainingBytes(BinaryReader br)
		{
			Stream s = br.BaseStream;
			// Bytes left on a seekable stream; long.MaxValue when the length is unknown.
			return s.CanSeek ? s.Length - s.Position : long.MaxValue;
		}
		#endregion

		#region ISerializable Members
		void System.Runtime.Serialization.ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Adds Min, Max and Data after the base fields; the serialization constructor reads
			// these same keys.
			GetObjectData(info, context);
			info.AddValue("Min", min);
			info.AddValue("Max", max);
			info.AddValue("Data", data);
		}
		#endregion
#endregion
	}
}
