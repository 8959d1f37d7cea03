/*
 * SignalS keeps a sampled signal as 16-bit integers and maps them to real values through inherited
 * x and y offset/scale pairs, so a real y value is y.Offset + sample * y.Scale. The operators
 * clone and then change the copy: Invert, Add(double) and Scale only rewrite the y mapping, while
 * adding, subtracting and concatenating signals touch the raw samples. Conversions from the other
 * signal types rescale their values into the short range. The cached min and max of the raw
 * samples are valid only while `updated` is true; code that replaces the data clears the flag, and
 * RangeY and Draw recompute through Update. Save writes a versioned binary layout with optional
 * GZip sample data, and Load reads that layout or an older one that starts with the type name.
 */
using System;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.GZip;
using BrivaVik.Ranges;
using Velbebex.Interfaces;
using Velbebex.Interfaces.Performance;
using System.IO;
using System.Runtime.Serialization;

namespace BrivaVik.Signals;

[Serializable]
public class SignalS : Signal1, ISerializable, ICompressibleSave
{
	/// <summary>
	/// Raw samples. The code that replaces this array also assigns it to dataArray, so the base
	/// class sees the same samples.
	/// </summary>
	protected short[] data;
	/// <summary>
	/// Cached extremes of the raw samples, not of real values; RangeY maps them through y and
	/// recomputes them first when updated is false.
	/// </summary>
	protected short max;
	protected short min;

	/// <summary>
	/// Returns an inverted copy. Invert negates only y.Offset and y.Scale, so real values flip sign
	/// while the raw samples stay the same: with offset 2 and scale 0.5, sample 4 reads 4 before
	/// and -2 + 4 * -0.5 = -4 after.
	/// </summary>
	public static SignalS operator -(SignalS s)
	{
		SignalS c = s.Clone();
		c.Invert();
		return c;
	}

	public static SignalS operator ~(SignalS s)
	{
		SignalS c = s.Clone();
		c.Invert();
		return c;
	}

	/// <summary>
	/// The copy's Add throws NotImplementedException unless both y scales are equal.
	/// </summary>
	public static SignalS operator +(SignalS s0, SignalS s1)
	{
		SignalS c = s0.Clone();
		c.Add(s1);
		return c;
	}

	/// <summary>
	/// Only y.Offset moves, so every real value rises by offset without touching a sample.
	/// </summary>
	public static SignalS operator +(SignalS s, double offset)
	{
		SignalS c = s.Clone();
		c.Add(offset);
		return c;
	}

	public static SignalS operator -(SignalS s0, SignalS s1)
	{
		SignalS c = s0.Clone();
		c.Subtract(s1);
		return c;
	}

	/// <summary>
	/// Concatenation of a copy; it throws ArgumentException unless the x scales, y offsets and y
	/// scales of both signals match.
	/// </summary>
	public static SignalS operator &(SignalS s0, SignalS s1)
	{
		SignalS c = s0.Clone();
		c.Concatenate(s1);
		return c;
	}

	/// <summary>
	/// Multiplies y.Scale only. Dividing by 0 gives an infinite y.Scale, because 1 / 0 in double
	/// arithmetic is Infinity.
	/// </summary>
	public static SignalS operator *(SignalS s, double scale)
	{
		SignalS c = s.Clone();
		c.Scale(scale);
		return c;
	}

	public static SignalS operator /(SignalS s, double scale)
	{
		SignalS c = s.Clone();
		c.Scale(1 / scale);
		return c;
	}

	public static SignalS operator >> (SignalS s, int i)
	{
		SignalS c = s.Clone();
		c.Shift(i);
		return c;
	}

	/// <summary>
	/// Passes the negated count to Shift, so &lt;&lt; and &gt;&gt; move in opposite directions.
	/// </summary>
	public static SignalS operator <<(SignalS s, int i)
	{
		SignalS c = s.Clone();
		c.Shift(-i);
		return c;
	}

	public static explicit operator SignalS(SignalSB s)
	{
		return Convert(s);
	}

	public static explicit operator SignalS(SignalB s)
	{
		return Convert(s);
	}

	public static explicit operator SignalS(SignalUS s)
	{
		return Convert(s);
	}

	public static explicit operator SignalS(SignalI s)
	{
		return Convert(s);
	}

	public static explicit operator SignalS(SignalF s)
	{
		return Convert(s);
	}

	public static explicit operator SignalS(SignalD s)
	{
		return Convert(s);
	}

	/// <summary>
	/// Dispatches on the runtime type and builds a converted copy. A SignalS argument is returned
	/// as the same instance, not a copy, so changes to the result also change the input. Null
	/// throws ArgumentNullException and any other type throws Exception.
	/// </summary>
	public static SignalS Convert(Signal s)
	{
		if (s == null)
		{
			throw new ArgumentNullException("SignalS.Convert");
		}

		if (s is SignalSB)
		{
			return new SignalS((SignalSB)s);
		}

		if (s is SignalB)
		{
			return new SignalS((SignalB)s);
		}

		if (s is SignalS)
		{
			return (SignalS)s;
		}

		if (s is SignalUS)
		{
			return new SignalS((SignalUS)s);
		}

		if (s is SignalI)
		{
			return new SignalS((SignalI)s);
		}

		if (s is SignalF)
		{
			return new SignalS((SignalF)s);
		}

		if (s is SignalD)
		{
			return new SignalS((SignalD)s);
		}

		throw new Exception("SignalS.Convert does not handle: " + s.GetType().Name + " or " + typeof(SignalB).Name);
	}

	/// <summary>
	/// Averages every sample from index 0 to Length - 1, then maps the raw average to real units.
	/// </summary>
	public static double Average(SignalS s)
	{
		return ArrayTools.Average(s.Data, 0, s.Data.Length - 1) * s.y.Scale + s.y.Offset;
	}

	// This version includes end points
	public static double Average(SignalS s, RangeD range)
	{
		// Both range ends are turned into sample indices by ConvertX before averaging.
		return ArrayTools.Average(s.Data, s.ConvertX(range.Low), s.ConvertX(range.High)) * s.y.Scale + s.y.Offset;
	}

	public static double Average(SignalS s, double start, double end)
	{
		return ArrayTools.Average(s.Data, s.ConvertX(start), s.ConvertX(end)) * s.y.Scale + s.y.Offset;
	}

	/// <summary>
	/// GetIndexC gives one or two index ranges. With two, the raw averages are weighted by their
	/// lengths: averages 2 over 10 samples and 6 over 30 give (20 + 180) / 40 = 5 before scaling.
	/// </summary>
	public override double Average(RangeD rangeX)
	{
		RangeI[] range = GetIndexC(rangeX);
		if (range.Length == 1)
		{
			return y.Offset + ArrayTools.AverageAsDouble(data, range[0].Low, range[0].High) * y.Scale;
		}
		double s1 = ArrayTools.AverageAsDouble(data, range[0].Low, range[0].High);
		double s2 = ArrayTools.AverageAsDouble(data, range[1].Low, range[1].High);
		return y.Offset + (s1 * range[0].Length + s2 * range[1].Length) / (range[0].Length + range[1].Length) * y.Scale;
	}

	/// <summary>
	/// A single element is returned as it is, not cloned. Mixed x or y scales make the whole list
	/// go through SignalD and back, and the final conversion picks a new y scale from the combined
	/// range. Equal scales concatenate raw samples onto a clone of the first signal; there the y
	/// offsets must also match, or the instance Concatenate throws.
	/// </summary>
	public static SignalS Concatenate(params SignalS[] l)
	{
		if (l == null) { throw (new ArgumentNullException("SignalS.Concatenate")); }
		if (l.Length < 1)
		{
			throw (new ArgumentException("SignalS.Concatenate incorrect descriptor length!", "SignalS.Concatenate"));
		}

		if (l.Length == 1) { return l[0]; }

		// Stays true only if every adjacent pair has equal x and y scales; the loop stops at the
		// first mismatch.
		bool returnDouble = true;
		for (int i = 1; i < l.Length; i++)
		{
			if (l[i - 1].x.Scale != l[i].x.Scale)
			{
				returnDouble = false;
				break;
			}
			if (l[i - 1].y.Scale != l[i].y.Scale)
			{
				returnDouble = false;
				break;
			}
		}

		if (!returnDouble)
		{
			SignalD sd = SignalD.Convert(l[0]);
			for (int i = 1; i < l.Length; i++)
			{
				sd.Concatenate(SignalD.Convert(l[i]));
			}
			return SignalS.Convert(sd);
		}

		SignalS r = l[0].Clone();
		for (int i = 1; i < l.Length; i++)
		{
			r.Concatenate(l[i]);
		}
		return r;
	}

	public SignalS()
	{
	}

	/// <summary>
	/// This constructor only sets the Data. Offsets and Scales are left at default values of 0 and 1.
	/// </summary>
	/// <param name="data"></param>
	public SignalS(short[] data) : this()
	{
		// Keeps the caller's array without copying, so later writes through either reference are
		// shared; min and max are recomputed on demand.
		this.dataArray = this.data = data;
		updated = false;
	}

	public SignalS(short[] data, double scaleX, double scaleY) : this(data)
	{
		x.Scale = scaleX;
		y.Scale = scaleY;
	}

	/// <summary>
	/// This is just a copy of s.
	/// </summary>
	/// <param name="s"></param>
	public SignalS(SignalS s) : this(s, true)
	{
	}

	/// <summary>
	/// This is just a copy of s. The copyData allows cloning of a SignalS without copying the data. This is faster and more memory efficient.
	/// </summary>
	/// <param name="s"></param>
	protected SignalS(SignalS s, bool copyData) : base(s)
	{
		// With copyData false, data stays null, which is how CloneEmpty yields a signal with the
		// same mapping but no samples.
		if (copyData)
		{
			this.dataArray = this.data = (short[])s.data.Clone();
		}
		max = s.max;
		min = s.min;
		updated = false;
	}

	public SignalS(SignalSB s) : base(s)
	{
		// Each sample is widened into a short; the mapping copied by base(s) stays valid because
		// the values do not change.
		this.dataArray = this.data = new short[s.Data.Length];
		for (int i = 0; i < s.Data.Length; i++)
		{
			data[i] = s.Data[i];
		}

		updated = false;
	}

	public SignalS(SignalB s) : base(s)
	{
		this.dataArray = this.data = new short[s.Data.Length];
		for (int i = 0; i < s.Data.Length; i++)
		{
			data[i] = s.Data[i];
		}

		updated = false;
	}

	public SignalS(SignalUS s) : base(s)
	{
		// Adding short.MinValue moves each value down by 32768 to fit a short, and the y.Offset
		// increase puts it back: raw 40000 with scale 1 is stored as 7232, and 32768 + 7232 reads
		// 40000.
		y.Offset += 32768 * y.Scale;
		int i;
		this.dataArray = this.data = new short[s.Data.Length];
		for (i = 0; i < s.Data.Length; i++)
		{
			data[i] = (short)(s.Data[i] + short.MinValue);
		}

		updated = false;
	}

	public SignalS(SignalI s) : base(s)
	{
		// Keeps the top 16 bits by an arithmetic shift and multiplies the scale by 65536 to match.
		// Raw 196608 (3 * 65536) is stored as 3 and reads the same; the low 16 bits are lost.
		y.Scale = s.ScaleY * 65536;
		int i;
		this.dataArray = this.data = new short[s.Data.Length];
		for (i = 0; i < s.Data.Length; i++)
		{
			data[i] = (short)(s.Data[i] >> 16);
		}

		updated = false;
	}

	public SignalS(SignalF s) : base(s)
	{
		// The scale maps the largest magnitude to 32767. For a range of [-2, 5] the scale is 5 /
		// 32767, so 5 is stored as 32767 and -2 as -13106, because the cast truncates toward zero.
		double y = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
		this.y.Scale = y / 32767.0;
		int i;
		this.dataArray = this.data = new short[s.Data.Length];
		for (i = 0; i < s.Data.Length; i++)
		{
			data[i] = (short)(s.Data[i] / ScaleY);
		}

		updated = false;
	}

	public SignalS(SignalD s) : base(s)
	{
		double y = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
		this.y.Scale = y / 32767.0;
		// Null source data is allowed here; the signal then keeps a null array and only its scales
		// are set.
		if (s.Data != null)
		{
			int i;
			this.dataArray = this.data = new short[s.Data.Length];
			for (i = 0; i < s.Data.Length; i++)
			{
				data[i] = (short)(s.Data[i] / ScaleY);
			}

			updated = false;
		}
	}

	/// <summary>
	/// Scale for x and y is assumed to be 1.  This just allocates the array.
	/// </summary>
	/// <param name="numSamples"></param>
	public SignalS(int numSamples) : this()
	{
		this.dataArray = this.data = new short[numSamples];
	}

	public SignalS(int numSamples, double scaleX, double scaleY) : this(numSamples)
	{
		x.Scale = scaleX;
		y.Scale = scaleY;
	}

	public SignalS(int numPoints, RangeD RangeX, double scaleY) : this(numPoints)
	{
		x.Offset = RangeX.Low;
		// Spreads numPoints samples over the range: [0, 10] with 100 points gives 0.1 per sample,
		// which puts the last sample at 9.9.
		x.Scale = RangeX.Length / numPoints;
		y.Scale = scaleY;
	}

	/// <summary>
	/// This will allocate numSamples and copy numSamples from data to the SignalS.  This does not check for out of range positions.
	/// </summary>
	/// <param name="numSamples"></param>
	/// <param name="scaleX"></param>
	/// <param name="scaleY"></param>
	/// <param name="data"></param>
	public SignalS(int numSamples, double scaleX, double scaleY, short[] data) : this(numSamples)
	{
		x.Scale = scaleX;
		y.Scale = scaleY;
		// Reads data[0] before the loop and copies numSamples elements, so data needs at least one
		// element and at least numSamples elements.
		min = max = data[0];
		for (int i = 0; i < numSamples; i++)
		{
			this.data[i] = data[i];
			max = Math.Max(max, data[i]);
			min = Math.Min(min, data[i]);
		}
	}

	public SignalS(BinaryReader br) : this()
	{
		Load(br);
	}

	/// <summary>
	/// Copies the half-open index range [start, end): start 2 and end 5 copy 3 samples. The mapping
	/// is copied, and min and max are left to Update.
	/// </summary>
	public SignalS(SignalS s, int start, int end) : this()
	{
		if (s == null) { throw (new ArgumentNullException("SignalS(SignalS s, int start, int length)")); }
		if (start < 0) { throw (new ArgumentOutOfRangeException("start", "start must be >= 0!")); }
		if (end > s.data.Length) { throw (new ArgumentOutOfRangeException("end", "end must be <= length of s.")); }

		x.Offset = s.x.Offset;
		x.Scale = s.x.Scale;
		y.Offset = s.y.Offset;
		y.Scale = s.y.Scale;

		int length = end - start;

		this.dataArray = this.data = new short[length];

		Array.Copy(s.data, start, this.data, 0, length);
	}

	public SignalS(SignalS s, double start, double end) : this(s, false)
	{
		if (s == null) { throw (new ArgumentNullException("SignalS(SignalS s, double start, double end)")); }

		// The result's x origin is the requested start value. The indices below use the int cast,
		// which truncates toward zero.
		x.Offset = start;

		int s0 = (int)((start - s.x.Offset) / x.Scale);
		int s1 = (int)((end - s.x.Offset) / x.Scale);

		if (s0 < 0)
		{
			throw (new ArgumentOutOfRangeException("SignalS SignalS(SignalS s, double start, double end): start value is less than minimum value of s!"));
		}

		// An end that falls exactly one past the last sample is pulled back, so a range ending at
		// the signal's end is accepted. With offset 0, scale 0.5, 100 samples, start 1 and end 50,
		// s0 is 2 and s1 becomes 99, so 97 samples are copied and s1 itself is left out.
		if (s1 == s.data.Length)
		{
			s1 -= 1;
		}

		if (s1 >= s.data.Length)
		{
			throw (new ArgumentOutOfRangeException("SignalS SignalS(SignalS s, double start, double end):  end value is greater than maximum value of s!"));
		}

		int length = s1 - s0;

		this.dataArray = this.data = new short[length];

		max = min = s.data[s0];

		int i = 0;
		// min and max are tracked during the copy, so updated can be set to true; an
		// IndexOutOfRangeException ends the copy with updated still false.
		try
		{
			for (int j = s0; j < s1; j++)
			{
				data[i] = s.data[j];
				max = Math.Max(max, data[i]);
				min = Math.Min(min, data[i]);
				i++;
			}

			updated = true;
		}
		catch (IndexOutOfRangeException)
		{
		}
	}

	/// <summary>
	/// Reads the keys that GetObjectData writes, after the base class restores its own state.
	/// </summary>
	protected SignalS(SerializationInfo info, StreamingContext context) :
		base(info, context)
	{
		dataArray = data = (short[])info.GetValue("data", typeof	(short[]));
		max = info.GetInt16("max");
		min = info.GetInt16("min");
	}

	public override RangeD RangeY
	{
		get
		{
			if (!updated)
			{
				Update();
			}

			return ConvertY(new RangeS(min, max));
		}
	}

	/// <summary>
	/// Real range of every possible short: offset 0 and scale 0.01 give [-327.68, 327.67].
	/// </summary>
	public RangeD TotalRangeY
	{
		get
		{
			return ConvertY(new RangeS(-32768, 32767));
		}
	}

	public short[] Data
	{
		// Rejects null and stores the reference without copying, then marks min and max stale.
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException();
			}

			dataArray = data = value;
			updated = false;
		}
		get
		{
			return data;
		}
	}

	public SignalS Clone()
	{
		return (SignalS)clone();
	}

	public SignalS CloneEmpty()
	{
		return (SignalS)cloneEmpty();
	}

	/// <summary>
	/// Gets min and max from the ILevels service in the Velbebex SimpleIoC container. For null or
	/// empty data the old min and max stay, but updated still becomes true.
	/// </summary>
	public override void Update()
	{
		if (data != null)
		{
			if (data.Length != 0)
			{
				Velbebex.SimpleIoC.Current.Resolve<Velbebex.Interfaces.Performance.ILevels>().MinMax(data, out min, out max);
			}
		}

		updated = true;
	}

	public override void Resize(int newSize)
	{
		// Array.Resize cuts off samples or pads with zeros; SampleCount is saved and restored
		// around it, and then UnwrapC runs.
		int tempSampleCount = SampleCount;
		Array.Resize(ref data, newSize);
		dataArray = data;
		SampleCount = tempSampleCount;
		UnwrapC();
	}

	public double ConvertY(short s)
	{
		return y.Offset + s * y.Scale;
	}

	/// <summary>
	/// Inverse of the mapping above, rounded with Math.Round's default to-even rule: offset 1 and
	/// scale 0.5 turn 2.25 into 2.5, which rounds to 2.
	/// </summary>
	public short ConvertY(double d)
	{
		return (short)Math.Round((d - y.Offset) / y.Scale);
	}

	public RangeD ConvertY(RangeS s)
	{
		return y.Offset + s * y.Scale;
	}

	public RangeS ConvertY(RangeD d)
	{
		return RangeS.Round((d - y.Offset) / y.Scale);
	}

	public override RangeD GetRangeY(RangeD rangeX)
	{
		return GetRangeY(rangeX.Low, rangeX.High);
	}

	public override RangeD GetRangeY(double start, double end)
	{
		int low = ConvertX(start);
		int high = ConvertX(end);
		// When start maps to a later index than end, the result is the union of the tail from low
		// to the last sample and the head from 0 to high.
		if (low <= high)
		{
			return y.Offset + ArrayTools.Range(data, low, high) * y.Scale;
		}

		RangeS s = ArrayTools.Range(data, low, data.Length - 1).Union(ArrayTools.Range(data, 0, high), false);

		return y.Offset + s * y.Scale;
	}

	public override double GetValue(int x)
	{
		return ConvertY(data[x]);
	}

	public override void Draw(
		Graphics g,
		Rectangle canvas,
		RangeD rangeX,
		RangeD rangeY,
		Rectangle clip,
		Pen pen,
		DrawingMethods drawType)
	{
		// Quits early when the signal is empty or lies wholly outside the requested x range, the
		// clip columns or the requested y range.
		if ((data != null) && (data.Length != 0))
		{
			if (!updated)
			{
				this.Update();
			}

			if (!rangeX.Intersects(this.RangeX))
			{
				return;
			}

			RangeD range = rangeX.Intersection(this.RangeX);
			RangeI dataRange = new(ConvertX(range.Low), ConvertX(range.High));

			RangeI canvasRange = new(
				(int)(canvas.Left + ((double)(range.Low - rangeX.Low) / rangeX.Length) * (canvas.Right - canvas.Left)),
				(int)(canvas.Left + ((double)(range.High - rangeX.Low) / rangeX.Length) * (canvas.Right - canvas.Left)));

			RangeI clipI = new(clip.Left, clip.Right);

			bool draw = canvasRange.Intersects(clipI);
			if (!draw)
			{
				return;
			}

			clipI = canvasRange.Intersection(clipI);

			if (!rangeY.Intersects(this.RangeY))
			{
				return;
			}

			rangeY.Intersection(this.RangeY);

			// Negative whenever Bottom is below Top, because screen y grows downward. y1 is pixels
			// per raw unit and y2 is the pixel row for raw 0, so a sample's row is y2 + raw * y1.
			// For canvas Top 0 and Bottom 100, rangeY [0, 10], y.Scale 0.1 and offset 0: y1 = -1,
			// y2 = 100, and raw 50 lands at row 50.
			double scaleY = (canvas.Top - canvas.Bottom) / rangeY.Length;
			double y0 = canvas.Bottom - rangeY.Low * scaleY;

			// m is the drawing scale
			float m;

			double y1 = this.y.Scale * scaleY;
			double y2 = y0 + this.y.Offset * scaleY;

			if ((double.IsNaN(y1)) || (double.IsInfinity(y1)))
			{
				throw new BrivaVikException("y1 has a problem");
			}

			if ((double.IsNaN(y2)) || (double.IsInfinity(y2)))
			{
				throw new BrivaVikException("y2 has a problem");
			}

			// More samples than pixel columns: m is samples per column, for example 8 for 800
			// samples on 100 pixels.
			if (data.Length > canvas.Width)
			{
				m = (float)data.Length / canvas.Width;
				if (drawType == DrawingMethods.Basic)
				{
					int s0 = Math.Min((int)(Math.Max(0, clip.Left - canvas.Left) * m), data.Length - 1);
					// For each column, draws a vertical line over the min and max of the samples
					// between the previous and the current boundary. A span under 2 pixels draws a
					// one-pixel horizontal stub so flat stretches still show; a negative
					// difference also takes the vertical-line branch.
					for (int i = Math.Max(0, clip.Left - canvas.Left); i <= clip.Right; i++)
					{
						int s1 = s0;
						s0 = Math.Min((int)((i + 1) * m), data.Length - 1);

						RangeD levels = y2 + ArrayTools.Range(data, s1, s0) * y1;
						int yMin = (int)levels.Low;
						int yMax = (int)levels.High;
						if (yMax - yMin >= 2 || yMax - yMin < 0)
						{
							g.DrawLine(pen, canvas.Left + i, yMin, canvas.Left + i, yMax);
						}
						else
						{
							g.DrawLine(pen, canvas.Left + i, yMin, canvas.Left + i + 1, yMin);
						}
					}

					return;
				}

				if (drawType == DrawingMethods.Average)
				{
					// The first point averages samples 0 to m/4. Column i then averages from the
					// previous boundary up to (i + 0.25) * m, so with m = 8 column 1 covers
					// samples 2 to 10. Each point is joined to the previous one by a line.
					int width = (int)(m / 4.0);

					int yLast = (int)(y2 + ArrayTools.Average(data, 0, width) * y1);
					for (int i = 1; i <= canvas.Width; i++)
					{
						int s0 = Math.Min(width, data.Length - 1);
						width = Math.Min((int)((i + 0.25) * m), data.Length - 1);

						int yPrevious = yLast;
						yLast = (int)(y2 + ArrayTools.Average(data, s0, width) * y1);

						g.DrawLine(pen, canvas.Left + i - 1, yPrevious, canvas.Left + i, yLast);
					}
				}

				return;
			}
			else
			{
				// Fewer samples than columns: offsetX is pixels per x unit and scaleX is pixels
				// per sample.
				double offsetX = canvas.Width / rangeX.Length;
				float scaleX = (float)(offsetX * this.x.Scale);

				int x1;
				int x0 = canvas.Left + (int)Math.Round((ConvertX(dataRange.Low) - rangeX.Low) * offsetX);
				// Reaches one sample further left, and below one further right within the array,
				// so the line runs into the canvas edges.
				if (x0 > canvas.Left && dataRange.Low > 0)
				{
					x0 = canvas.Left + (int)Math.Round((ConvertX(--dataRange.Low) - rangeX.Low) * offsetX);
				}

				dataRange.High = Math.Min(data.Length - 1, dataRange.High + 1);

				int x_2 = x0;
				int y_2 = (int)(y2 + data[dataRange.Low] * y1);

				// Draws one segment between each pair of neighbouring samples, from the start
				// index to the widened end.
				for (int i = 1; i < dataRange.Length + 1; i++)
				{
					x1 = x_2;
					x_2 = x0 + (int)(i * scaleX);

					int y_1 = y_2;
					y_2 = (int)(y2 + data[dataRange.Low + i] * y1);
					g.DrawLine(pen, x1, y_1, x_2, y_2);
				}
			}
		}
	}

	public override void Invert()
	{
		y.Offset = -y.Offset;
		y.Scale = -y.Scale;
	}

	/// <summary>
	/// Only SignalS arguments are handled; any other type throws NotImplementedException.
	/// </summary>
	public override void Concatenate(Signal s)
	{
		if (s is SignalS)
		{
			this.Concatenate((SignalS)s);
			return;
		}

		throw new NotImplementedException();
	}

	public void Concatenate(SignalS s)
	{
		if (s.x.Scale != x.Scale) { throw new ArgumentException("SignalS.Concatenate: The x scales must be equal!", "S"); }
		if (s.y.Offset != y.Offset) { throw new ArgumentException("SignalS.Concatenate: The x offsets must be equal!", "S"); }
		if (s.y.Scale != y.Scale) { throw new ArgumentException("SignalS.Concatenate: The x scales must be equal!", "S"); }

		// An empty or null argument leaves this signal unchanged and raises no Changed event.
		if (s.Data == null || s.Data.Length == 0)
		{
			return;
		}

		int oldLength = data.Length;
		Array.Resize(ref data, data.Length + (s.data.Length));
		Array.Copy(s.data, 0, data, oldLength, s.data.Length);
		dataArray = data;
		// Merges the extremes when both caches are current; otherwise the merged cache is marked
		// stale for Update.
		if (updated && s.updated)
		{
			if (s.min < min) { min = s.min; }
			if (s.max > max) { max = s.max; }
		}
		else
		{
			updated = false;
		}
		OnChanged(this, null);
	}

	/// <summary>
	/// Sums raw samples through ArrayTools.AddI, which is valid only with equal y scales; other
	/// scales throw.
	/// </summary>
	public void Add(SignalS s)
	{
		if (y.Scale == s.y.Scale)
		{
			ArrayTools.AddI(data, s.data);
		}
		else
		{
			throw new NotImplementedException();
		}
	}

	public override void Add(double offset)
	{
		y.Offset = y.Offset + offset;
	}

	public void Subtract(SignalS s)
	{
		ArrayTools.SubtractI(data, s.data);
	}

	public override void Scale(double scale)
	{
		y.Scale = y.Scale * scale;
	}

	public override void Stretch(double scale, double center)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Resamples data to numSamples samples.  A longer result is interpolated, a shorter one averages the samples around where each new sample would appear.
	/// </summary>
	/// <param name="numSamples"></param>
	/// <returns></returns>
	public SignalS Resample(int numSamples)
	{
		if (numSamples < 1)
		{
			throw new ArgumentOutOfRangeException();
		}

		var s = new SignalS(numSamples, x.Scale * data.Length / numSamples, y.Scale);
		s.x.Offset = x.Offset;
		s.y.Offset = y.Offset;

		if (numSamples == data.Length)
		{
			Array.Copy(data, s.data, numSamples);
			return s;
		}

		if (numSamples >= data.Length)
		{
			s.min = min;
			s.max = max;

			int p;
			// k output steps per source interval. Outputs p to o get a linear blend of data[i] and
			// data[i + 1]. With 3 samples resampled to 6, k = 3: interval 0 fills outputs 0 to 3
			// and interval 1 fills 3 to 5, so output 3 is written twice and the second write,
			// data[1], remains.
			float k = (float)numSamples / (float)(data.Length - 1);
			int o = 0;
			for (int i = 0; i < (data.Length - 1); i++)
			{
				p = o;
				o = (int)(k * (i + 1));
				for (int l = p; l <= o && l < numSamples; l++)
				{
					s.data[l] = (short)(data[i] + (((data[i + 1] - data[i]) * (l - p)) / k));
				}
			}
		}
		else
		{
			// Output i averages the source samples within a quarter step on each side of i *
			// factor. With factor 4, output 2 averages samples 7 to 9 and output 0 averages
			// samples 0 to 1; min and max are tracked as the outputs are made.
			float factor = (float)data.Length / (float)numSamples;
			s.data[0] = ArrayTools.Average(data, 0, (int)(factor / 4));
			s.max = s.min = s.data[0];
			for (int i = 1; i < numSamples; i++)
			{
				s.data[i] = ArrayTools.Average(data, (int)((i - 0.25) * factor), (int)((i + 0.25) * factor));
				s.min = Math.Min(s.min, s.data[i]);
				s.max = Math.Max(s.max, s.data[i]);
			}
		}

		return s;
	}

	public override void ExtendLeft(int numSamples, double value)
	{
		// The real value is rounded to a raw sample through ConvertY before filling.
		ExtendLeft(numSamples, ConvertY(value));
	}

	public void ExtendLeft(int numSamples, short value)
	{
		if (data == null)
		{
			data = new short[numSamples];
			if (value != 0)
			{
				ArrayTools.SetValue(data, value);
			}
		}
		else
		{
			ArrayTools.ExtendLeft(ref data, numSamples, value);
		}

		dataArray = data;
		// Moves the origin left by the added span so existing samples keep their x positions:
		// offset 10, scale 0.5 and 4 new samples give an offset of 8.
		x.Offset -= (double)numSamples * x.Scale;
		updated = false;
	}

	public override void ExtendRight(int numSamples, double value)
	{
		ExtendRight(numSamples, ConvertY(value));
	}

	public void ExtendRight(int numSamples, short value)
	{
		if (data == null)
		{
			data = new short[numSamples];
			if (value != 0)
			{
				ArrayTools.SetValue(data, value);
			}
		}
		else
		{
			ArrayTools.ExtendRight(ref data, numSamples, value);
		}

		dataArray = data;
		updated = false;
	}

	public override void TruncateLeft(int numSamples)
	{
		ArrayTools.TruncateLeft(ref data, numSamples);
		// Moves the origin right by the removed span, so the remaining samples keep their x
		// positions.
		x.Offset += (double)numSamples * x.Scale;
		dataArray = data;
		updated = false;
		UnwrapC();
	}

	public override void TruncateRight(int numSamples)
	{
		ArrayTools.TruncateRight(ref data, numSamples);
		dataArray = data;
		updated = false;
		UnwrapC();
	}

	public override string ToString()
	{
		string s = GetType().ToString();
		if (data == null) s += "(null)";
		else if (data.Length == 0) s += "(empty)";
		else
		{
			// Shows the x values of the first and last samples, the sample count, and the y range,
			// which runs Update when the cache is stale.
			s += "(Range = [" + x.Unit.ToString(ConvertX(0)) + ", " + x.Unit.ToString(ConvertX(Data.Length - 1)) + ", " + Data.Length + ", { " + y.Unit.ToString(RangeY.Low) + ", " + y.Unit.ToString(RangeY.High) + " }]";
		}
		return s;
	}

	#region ICompressibleSave Members

	public void SaveData(BinaryWriter bw, bool useCompression)
	{
		// Writes the same layout as Save, but with the compression flag set to false.
		save_1_3(bw, false);
	}

	#endregion

	#region ICloneable Members

	protected override Signal clone()
	{
		return new SignalS(this, true);
	}

	protected override Signal cloneEmpty()
	{
		return new SignalS(this, false);
	}

	protected override Signal cloneEmpty(int capacity)
	{
		// The array goes through the Data setter, so the empty clone starts with capacity zeroed
		// samples and a stale cache.
		return new SignalS(this, false) { Data = new short[capacity] };
	}

	protected override Signal resample(int numSamples)
	{
		return Resample(numSamples);
	}

	#endregion

	#region ISerializable Members

	public override void Save(BinaryWriter bw)
	{
		save_1_3(bw, true);
	}

	/// <summary>
	/// Layout: header string, major 1, minor 3, base fields from SaveData, then an int sample
	/// count. Null data is written as count 0 and loads as an empty array. A non-empty signal adds
	/// a bool flag, then either an int compressed size followed by the GZip bytes, or the shorts
	/// written directly in BinaryWriter's little-endian order.
	/// </summary>
	protected void save_1_3(BinaryWriter bw, bool useCompression)
	{
		bw.Write("TorleLia0");
		bw.Write((byte)1);		// Major  version
		bw.Write((byte)3);		// Minor version
		SaveData(bw);
		if (data != null)
		{
			bw.Write(data.Length);
			if (data.Length == 0)
			{
				return;		// an empty signal is read back by its length alone
			}

			bw.Write(useCompression);
			if (useCompression)
			{
				using (var memory = new MemoryStream())
				{
					using (var gzip = new GZipOutputStream(memory))
					{
						// Keeps memory open when the GZip stream is closed. Disposing the inner
						// writer finishes the GZip data, which is why memory.Length is read only
						// after that block.
						gzip.IsStreamOwner = false;
						using (var writer = new BinaryWriter(gzip))
						{
							for (int i = 0; i < data.Length; i++)
							{
								writer.Write(data[i]);
							}
						}

						bw.Write((int)memory.Length);
						memory.WriteTo(bw.BaseStream);
						return;
					}
				}
			}

			for (int i = 0; i < data.Length; i++)
			{
				bw.Write(data[i]);
			}
		}
		else
		{
			bw.Write((int)0);
		}
	}

	public void Load(BinaryReader br)
	{
		// Peeks at the first string and rewinds, which needs a seekable stream, to choose the
		// older layout when the stream starts with the type name.
		long position = br.BaseStream.Position;
		string s = br.ReadString();
		br.BaseStream.Position = position;
		if (s == "SignalS")
		{
			load_1_0(br);
			return;
		}

		if (br.ReadString() != "TorleLia0")
		{
			throw new Exception("SignalS.Load: The first string read from the stream did not match 'TorleLia0'... works for a initial protection against loading the wrong file as a " + GetType().ToString() + ". Note that the file may have been a signal file from an older version of the library.");
		}

		byte majorVer = br.ReadByte();
		byte minorVer = br.ReadByte();
		if (majorVer != 1)
		{
			throw new BrivaVikFileVersionException("SignalS.Load: Incorrect major version! Major Version =" + majorVer + ", Minor Version = " + minorVer + ".");
		}

		LoadVersion1(br, minorVer);
	}

	protected void load_1_0(BinaryReader br)
	{
		// Older layout: total length, data length, a skipped int16, x and y scales as singles,
		// text, then dataLength samples and padding up to length. Any failure, including a zero
		// dataLength that makes data[0] throw, is rethrown as a plain Exception.
		if (br.ReadString() != "SignalS")
		{
			throw new Exception("SignalS.Load: Loading Failed!");
		}

		try
		{
			int length = br.ReadInt32();
			int dataLength = br.ReadInt32();
			br.ReadInt16();
			x.Scale = br.ReadSingle();
			y.Scale = br.ReadSingle();
			text = br.ReadString();

			dataArray = data = new short[dataLength];

			max = min = data[0] = br.ReadInt16();
			int i;
			for (i = 1; i < dataLength; i++)
			{
				data[i] = br.ReadInt16();
			}

			for (; i < length; i++)
			{
				br.ReadInt16();
			}
		}
		catch (Exception)
		{
			throw new Exception("SignalS.Load: Loading Failed!");
		}
	}

	protected void LoadVersion1(BinaryReader br, byte minorVer)
	{
		try
		{
			// Minor versions 2 and later read the base fields with LoadData; versions 0 and 1
			// store text, offsets and scales inline as singles.
			if (minorVer > 1)
			{
				LoadData(br);
			}
			else
			{
				text = br.ReadString();
				x.Offset = br.ReadSingle();
				y.Offset = br.ReadSingle();
				x.Scale = br.ReadSingle();
				y.Scale = br.ReadSingle();
			}

			int length = br.ReadInt32();
			// The upper bound keeps length * 2 inside int, so byteCount below cannot overflow.
			if (length < 0 || length > int.MaxValue / sizeof(short))
			{
				throw new BrivaVikFileErrorException("SignalS.Load: Invalid sample count = " + length + ".");
			}

			bool hasCompression = false;
			if (length > 0 && minorVer > 2)
			{
				hasCompression = br.ReadBoolean();
			}

			// For seekable uncompressed input, a count larger than the bytes left is rejected
			// before the array is allocated.
			if (length > 0 && !hasCompression && br.BaseStream.CanSeek && (long)length * sizeof(short) > br.BaseStream.Length - br.BaseStream.Position)
			{
				throw new BrivaVikFileErrorException("SignalS.Load: Sample count exceeds the remaining stream length. Sample count = " + length + ".");
			}

			dataArray = data = new short[length];

			if (length > 0)
			{
				int byteCount = length * 2;

				if (hasCompression)
				{
					int compressedSize = br.ReadInt32();
					byte[] buffer = new byte[1234567];
					long position = br.BaseStream.Position;

					// Decompresses exactly byteCount bytes into the short array; Buffer.BlockCopy
					// counts offsets in bytes. Running out of data early throws.
					using (GZipInputStream gzip = new GZipInputStream(br.BaseStream))
					{
						gzip.IsStreamOwner = false;
						int i = 0;
						while (i < byteCount)
						{
							int n = gzip.Read(buffer, 0, Math.Min(buffer.Length, byteCount - i));
							if (n == 0)
							{
								throw new BrivaVikFileErrorException("SignalS.Load: Unexpected Error:  restored bytes less than expected..  Buffer size = " + buffer.Length + " Length = " + n + ".");
							}

							Buffer.BlockCopy(buffer, 0, data, i, n);
							i += n;
						}
					}
					// The GZip reader may read past the compressed block, so the position is set
					// from the stored compressed size.
					br.BaseStream.Position = position + compressedSize;
				}
				else
				{
					byte[] buffer = new byte[1234567];
					Stream stream = br.BaseStream;

					int start = 0;
					int index = 0;
					// Reads whole buffer-sized chunks first and then the remainder; any short read
					// throws.
					int end = byteCount - byteCount % buffer.Length;
					for (; start < end; start += buffer.Length)
					{
						int n = stream.Read(buffer, 0, buffer.Length);
						index += n;
						Buffer.BlockCopy(buffer, 0, data, start, n);
						if (n < buffer.Length)
						{
							throw new BrivaVikFileErrorException("SignalS.Load: Unexpected Error:  restored bytes less than expected..  Buffer size = " + buffer.Length + " Length = " + n + ".");
						}
					}

					if (index < byteCount)
					{
						int n;
						int remainder = byteCount - index;
						n = stream.Read(buffer, 0, remainder);
						index += n;
						Buffer.BlockCopy(buffer, 0, data, start, remainder);

						if (n < remainder)
						{
							throw new BrivaVikFileErrorException("SignalS.Load: Unexpected Error:  restored bytes less than expected..  Buffer size = " + buffer.Length + " Length = " + n + ".");
						}
					}
				}
			}
		}
		catch (Exception)
		{
			// Every failure in this method, including bad counts and truncated data, reaches the
			// caller as BrivaVikFileVersionException.
			throw new BrivaVikFileVersionException("SignalS.Load: Incorrect minor version!  Minor Version =" + minorVer + ".");
		}
	}

	void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
	{
		// Base state first, then the keys that the serialization constructor reads back.
		GetObjectData(info, context);
		info.AddValue("data", data);
		info.AddValue("min", min);
		info.AddValue("max", max);
	}

	#endregion
}
