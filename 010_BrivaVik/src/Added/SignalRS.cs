/*
 * Holds a min/max signal as an array of RangeS samples. The samples are stored as short ADC codes
 * and turned into real values through the y axis offset and scale. Methods that replace the array
 * also set the base class's dataArray, and most clear updated so that RangeY lazily recomputes the
 * cached min and max through Update. Invert, Add and Scale change only y.Offset and y.Scale, never
 * the stored codes. Load reads the layout that Save writes.
 */
using System;
using System.Drawing;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using BrivaVik.Ranges;

namespace BrivaVik.Signals;

/// <summary>
/// A signal whose samples are ranges of shorts: each sample holds the lowest and the highest ADC value seen
/// in its interval (the min/max samples of an aggregated scope capture). Real value = Y.Offset + value * Y.Scale,
/// as in <see cref="SignalS"/>.
/// </summary>
[Serializable]
public class SignalRS : Signal1
{
	/// <summary>
	/// data and the inherited dataArray are kept pointing at the same array; each assignment in
	/// this class sets both at once.
	/// </summary>
	protected RangeS[] data;
	/// <summary>
	/// Cached bounds of ArrayTools.Range(data), refreshed by Update; while updated is false they
	/// may be stale.
	/// </summary>
	protected short max;
	protected short min;

	public SignalRS()
	{
	}

	public SignalRS(RangeS[] data) : this()
	{
		this.dataArray = this.data = data;
		updated = false;
	}

	public SignalRS(RangeS[] data, double scaleX, double scaleY) : this(data)
	{
		x.Scale = scaleX;
		y.Scale = scaleY;
	}

	public SignalRS(int numSamples) : this()
	{
		this.dataArray = this.data = new RangeS[numSamples];
	}

	public SignalRS(int numSamples, double scaleX, double scaleY) : this(numSamples)
	{
		x.Scale = scaleX;
		y.Scale = scaleY;
	}

	public SignalRS(SignalRS s) : this(s, true)
	{
	}

	/// <summary>
	/// With copyData false the samples are not copied, so cloneEmpty(int) can attach a fresh array
	/// of its own size.
	/// </summary>
	protected SignalRS(SignalRS s, bool copyData) : base(s)
	{
		if (copyData)
		{
			// The array is cloned, so the two signals stop sharing one array.
			this.dataArray = this.data = (RangeS[])s.data.Clone();
		}
		max = s.max;
		min = s.min;
		updated = false;
	}

	public SignalRS(BinaryReader br) : this()
	{
		Load(br);
	}

	public override RangeD RangeY
	{
		get
		{
			// The bounds are refreshed only when something has cleared updated; the short range is
			// then converted to real values.
			if (!updated)
			{
				Update();
			}

			return ConvertY(new RangeS(min, max));
		}
	}

	public RangeS[] Data
	{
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

	public SignalRS Clone()
	{
		return (SignalRS)clone();
	}

	public SignalRS CloneEmpty()
	{
		return (SignalRS)cloneEmpty();
	}

	public override void Update()
	{
		// With no samples, min and max keep their previous values, yet updated is still set.
		if (data != null && data.Length != 0)
		{
			RangeS r = ArrayTools.Range(data);
			min = r.Low;
			max = r.High;
		}

		updated = true;
	}

	public override void Resize(int newSize)
	{
		int tempSampleCount = SampleCount;
		// Array.Resize keeps the first min(old, new) elements and pads any new slots with default
		// RangeS values; SampleCount is then clamped to the new size.
		Array.Resize(ref data, newSize);
		dataArray = data;
		SampleCount = Math.Min(tempSampleCount, newSize);
		UnwrapC();
	}

	public double ConvertY(short s)
	{
		return y.Offset + s * y.Scale;
	}

	public short ConvertY(double d)
	{
		// Inverse of ConvertY(short): with offset 0 and scale 0.5, the value 3.3 gives 6.6, which
		// rounds to 7 (Math.Round rounds .5 to even).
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
		// If low <= high the span is ordinary; otherwise it wraps past the end, so for length 10,
		// low 8 and high 2 the result is the union of samples 8..9 and 0..2.
		if (low <= high)
		{
			return ConvertY(ArrayTools.Range(data, low, high));
		}

		return ConvertY(ArrayTools.Range(data, low, data.Length - 1).Union(ArrayTools.Range(data, 0, high), false));
	}

	/// <returns>the middle of the sample's range</returns>
	public override double GetValue(int x)
	{
		// With Low -10, High 30, offset 1 and scale 0.1: (-10 + 30) * 0.5 = 10, then 1 + 10 * 0.1
		// = 2.
		return y.Offset + (data[x].Low + data[x].High) * 0.5 * y.Scale;
	}

	/// <returns>the mean of the samples' middles over rangeX (the samples may wrap round, see WriteC)</returns>
	public override double Average(RangeD rangeX)
	{
		double sum = 0;
		int count = 0;
		foreach (RangeI range in GetIndexC(rangeX))
		{
			// Indices past the array are skipped, and count rises only for samples actually read,
			// so an empty selection returns NaN instead of dividing by zero.
			for (int i = range.Low; i <= range.High && i < data.Length; i++, count++)
			{
				sum += GetValue(i);
			}
		}

		return count > 0 ? sum / count : double.NaN;
	}

	/// <summary>Draws each pixel column as a vertical line over the ranges of the samples it covers.</summary>
	public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method)
	{
		if (data == null || data.Length == 0 || !rangeX.Intersects(RangeX) || rangeY.Length == 0)
		{
			return;
		}

		// scaleY is negative because screen y grows downward: a canvas 100 pixels high over a
		// range of 10 gives -10 pixels per unit, and y0 is the pixel row of value 0.
		double scaleY = (canvas.Top - canvas.Bottom) / rangeY.Length;
		double y0 = canvas.Bottom - rangeY.Low * scaleY;
		RangeD range = rangeX.Intersection(RangeX);
		// left and right are the pixel columns where the signal's own x range begins and ends
		// inside rangeX, limited to the clip rectangle.
		int left = Math.Max(clip.Left, canvas.Left + (int)((range.Low - rangeX.Low) / rangeX.Length * canvas.Width));
		int right = Math.Min(clip.Right, canvas.Left + (int)((range.High - rangeX.Low) / rangeX.Length * canvas.Width));
		// Samples per pixel column: 1000 samples drawn over 100 pixels gives 10, so each column
		// draws the union of 10 samples.
		double samplesPerPixel = rangeX.Length / canvas.Width / x.Scale;
		for (int i = left; i <= right; i++)
		{
			double t = rangeX.Low + (i - canvas.Left) * rangeX.Length / canvas.Width;
			int s0 = Math.Max(0, Math.Min(data.Length - 1, (int)((t - x.Offset) / x.Scale)));
			// s1 is never below s0, so a zoomed-in column still covers one sample.
			int s1 = Math.Max(s0, Math.Min(data.Length - 1, (int)((t - x.Offset) / x.Scale + samplesPerPixel)));
			RangeD levels = y0 + ConvertY(ArrayTools.Range(data, s0, s1)) * scaleY;
			// Math.Max keeps each line at least one pixel long, so a flat sample still draws a
			// dot.
			g.DrawLine(pen, i, (int)levels.Low, i, Math.Max((int)levels.Low + 1, (int)levels.High));
		}
	}

	public override void Invert()
	{
		// Negating both offset and scale negates every real value, since -(o + v*s) = -o + v*(-s).
		y.Offset = -y.Offset;
		y.Scale = -y.Scale;
	}

	public override void Add(double offset)
	{
		y.Offset = y.Offset + offset;
	}

	public override void Scale(double scale)
	{
		y.Scale = y.Scale * scale;
	}

	public override void Stretch(double scale, double center)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Resamples to numSamples samples; each new sample is the union of the samples it covers.
	/// </summary>
	public SignalRS Resample(int numSamples)
	{
		if (numSamples < 1)
		{
			throw new ArgumentOutOfRangeException();
		}

		// The new x scale keeps the total duration: 1000 samples at 1 ms resampled to 100 gives 10
		// ms per sample.
		var s = new SignalRS(numSamples, x.Scale * data.Length / numSamples, y.Scale);
		s.x.Offset = x.Offset;
		s.y.Offset = y.Offset;
		double factor = (double)data.Length / numSamples;
		for (int i = 0; i < numSamples; i++)
		{
			// With 10 source samples and 4 new ones, factor is 2.5 and new sample 1 covers source
			// 2..4; because s1 never falls below s0, upsampling repeats source samples.
			int s0 = Math.Min((int)(i * factor), data.Length - 1);
			int s1 = Math.Max(s0, Math.Min((int)((i + 1) * factor) - 1, data.Length - 1));
			s.data[i] = ArrayTools.Range(data, s0, s1);
		}

		return s;
	}

	public override void ExtendLeft(int numSamples, double value)
	{
		// The fill value becomes one short code, giving the flat range v..v.
		short v = ConvertY(value);
		if (data == null)
		{
			data = new RangeS[0];
		}

		ArrayTools.ExtendLeft(ref data, numSamples, new RangeS(v, v));
		dataArray = data;
		// Moving the offset back by the added duration keeps the existing samples at their old x
		// positions.
		x.Offset -= (double)numSamples * x.Scale;
		updated = false;
	}

	public override void ExtendRight(int numSamples, double value)
	{
		short v = ConvertY(value);
		if (data == null)
		{
			data = new RangeS[0];
		}

		ArrayTools.ExtendRight(ref data, numSamples, new RangeS(v, v));
		dataArray = data;
		updated = false;
	}

	public override void TruncateLeft(int numSamples)
	{
		ArrayTools.TruncateLeft(ref data, numSamples);
		// The offset moves forward by the removed duration, so the remaining samples keep their x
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

	protected override Signal clone()
	{
		return new SignalRS(this, true);
	}

	protected override Signal cloneEmpty()
	{
		return new SignalRS(this, false);
	}

	protected override Signal cloneEmpty(int capacity)
	{
		return new SignalRS(this, false) { Data = new RangeS[capacity] };
	}

	protected override Signal resample(int numSamples)
	{
		return Resample(numSamples);
	}

	/// <summary>Saves the signal: type name, version 1.0, the axes, then the gzipped (low, high) pairs.</summary>
	public override void Save(BinaryWriter bw)
	{
		bw.Write(GetType().Name);
		// Version bytes 1 and 0; Load rejects any major version other than 1 and ignores the
		// minor.
		bw.Write((byte)1);
		bw.Write((byte)0);
		SaveData(bw);
		// A null array is saved as length 0 with no compressed block after it.
		if (data == null)
		{
			bw.Write(0);
			return;
		}

		bw.Write(data.Length);
		using var memory = new MemoryStream();
		// IsStreamOwner false keeps the MemoryStream open after the gzip stream closes; closing
		// both streams before memory.Length is read completes the compressed block.
		using (var gzip = new GZipOutputStream(memory) { IsStreamOwner = false })
		using (var writer = new BinaryWriter(gzip))
		{
			for (int i = 0; i < data.Length; i++)
			{
				writer.Write(data[i].Low);
				writer.Write(data[i].High);
			}
		}

		// The compressed byte count precedes the bytes, so Load can read the whole block into a
		// buffer of that size.
		bw.Write((int)memory.Length);
		memory.WriteTo(bw.BaseStream);
	}

	public void Load(BinaryReader br)
	{
		// The saved name must equal the runtime type's name, so data saved by another signal type
		// is rejected.
		if (br.ReadString() != GetType().Name)
		{
			throw new BrivaVikFileErrorException("Stream does not contain a valid " + GetType().Name + ".");
		}

		byte majorVer = br.ReadByte();
		byte minorVer = br.ReadByte();
		if (majorVer != 1)
		{
			throw new BrivaVikFileVersionException("Cannot read " + GetType().Name + " version " + majorVer + "." + minorVer + ".");
		}

		LoadData(br);
		int length = br.ReadInt32();
		dataArray = data = new RangeS[length];
		if (length == 0)
		{
			return;
		}

		byte[] buffer = new byte[br.ReadInt32()];
		// ReadExactly throws EndOfStreamException if the stream ends before the block is complete.
		br.BaseStream.ReadExactly(buffer);
		using var reader = new BinaryReader(new GZipInputStream(new MemoryStream(buffer)));
		for (int i = 0; i < length; i++)
		{
			// Low is read before High, the order in which Save wrote each pair.
			data[i] = new RangeS(reader.ReadInt16(), reader.ReadInt16());
		}
		updated = false;
	}
}
