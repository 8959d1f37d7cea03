/*
 * Base class for sampled signals. Each signal keeps an x axis and a y axis (offset, scale and
 * unit), a backing array used as a ring buffer through a start index and a sample count, and a
 * text label. Time-based editing methods (extend, truncate, shift) turn axis distances into whole
 * sample counts and pass them to abstract per-sample methods that subclasses implement. Arithmetic
 * operators and the static Average and Concatenate helpers pick a concrete subclass by runtime
 * type and delegate to it. Binary loading reads a type-name string to choose the subclass
 * constructor, and shared header fields go through SaveData and LoadData. Unit changes and
 * Invalidate raise the Changed event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using ICSharpCode.SharpZipLib.GZip;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik.Signals
{
	[Serializable()]
	public abstract class Signal : IChangeable
	{
		/// <summary>
		/// Array index of the first live sample; ConvertX applies it modulo the array length, so
		/// live samples may wrap past the end of the array.
		/// </summary>
		protected int dataStart;
		/// <summary>
		/// Number of live samples, which can be smaller than the array length.
		/// </summary>
		protected int SampleCount;
		private System.Array _dataArray;
		/// <summary>
		/// Set to false by Invalidate.
		/// </summary>
		protected bool updated;
		protected object tag;
		/// <summary>
		/// Backing delegate for Changed, updated only through the compare-and-swap loops in the
		/// event accessors.
		/// </summary>
		private EventHandler changed;

		#region Construction

		public Signal() {}

		/// <summary>
		/// Copies the axes, the text and the start, count and updated state, but does not assign
		/// the array. Assigning dataArray afterwards resets start and count through that setter.
		/// </summary>
		protected Signal(Signal s)
		{
			x = s.x.Clone();
			y = s.y.Clone();
			text = (string)s.text.Clone();
			dataStart = s.dataStart;
			SampleCount = s.SampleCount;
			updated = s.updated;
		}

		/// <summary>
		/// Reads the same keys that GetObjectData writes, so a key renamed in one place must be
		/// renamed in the other.
		/// </summary>
		protected Signal(SerializationInfo info, StreamingContext context)
		{
			x = (SignalAxis)info.GetValue("X", typeof(SignalAxis));
			y = (SignalAxis)info.GetValue("Y", typeof(SignalAxis));
			text = info.GetString("Text");
			dataStart = info.GetInt32("Start");
			SampleCount = info.GetInt32("Length");
			tag = info.GetValue("Tag", typeof(object));
			updated = info.GetBoolean("Updated");
		}

		#endregion

		#region Properties

		/// <summary>
		/// Replacing the array always resets the view: start becomes 0 and the count becomes the
		/// new array's length, or 0 for null.
		/// </summary>
		protected System.Array dataArray
		{
			get
			{
				return _dataArray;
			}
			set
			{
				_dataArray = value;
				if(!(dataArray is null))
				{
					dataStart = 0;
					SampleCount = dataArray.Length;
				}
				else
				{
					dataStart = 0;
					SampleCount = 0;
				}
			}
		}

		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}
	
		public string Text
		{
			get { return text; }
			set
			{
				if(value is null)
					throw new ArgumentNullException();
				text = value;
			}
		}

		public virtual double OffsetX
		{
			get
			{
				return x.Offset;
			}
			set
			{
				x.Offset = value;
			}
		}

		public virtual double OffsetY
		{
			get
			{
				return y.Offset;
			}
			set
			{
				y.Offset = value;
			}
		}
		
		public virtual double ScaleX
		{
			get
			{
				return x.Scale;
			}
			set
			{
				x.Scale = value;
			}
		}

		public virtual double ScaleY
		{
			get
			{
				return y.Scale;
			}
			set
			{
				y.Scale = value;
			}
		}

		/// <summary>
		/// Value range of the samples, computed by each subclass; ToString and the short Draw
		/// overloads use it.
		/// </summary>
		public abstract RangeD RangeY
		{
			get;
		}

		/// <summary>
		/// Spans the first to the last sample. For example, offset 2, scale 0.5 and 5 samples give
		/// 2 to 2 + 4 * 0.5 = 4. An empty signal gives a zero-width range at the offset.
		/// </summary>
		public virtual RangeD RangeX
		{
			get
			{
				if (SampleCount < 0)
					throw new BrivaVikException("negative length");
				if (SampleCount == 0)
					return new RangeD(x.Offset, x.Offset);
				if(dataArray is null || dataArray.Length == 0)
					throw new BrivaVikException("uninitialized data array");
				return new RangeD(x.Offset, x.Offset + (SampleCount - 1) * x.Scale);
			}
		}

		public virtual UnitBase UnitX
		{
			get { return x.Unit; }
			set
			{
				// Changed is raised only when a different unit instance is assigned, and the
				// offset and scale setters never raise it.
				if(!ReferenceEquals(x.Unit, value))
				{
					x.Unit = value;
					OnChanged(this, null);
				}
			}
		}

		public virtual UnitBase UnitY
		{
			get { return y.Unit;	}
			set
			{
				if(!ReferenceEquals(y.Unit, value))
				{
					y.Unit = value;
					OnChanged(this, null);
				}
			}
		}
		
		public System.Array Data
		{
			get { return dataArray; }
		}

		public virtual int Length
		{
			get { return SampleCount; }
			// The length can only shrink or grow within the existing array, so this setter needs a
			// non-null dataArray.
			set
			{
				if(value < 0)
					throw new ArgumentOutOfRangeException("negative length");
				if(value > dataArray.Length)
					throw new ArgumentOutOfRangeException("length exceeds data array");
				SampleCount = value;
			}
		}
		public virtual int Start
		{
			get { return dataStart; }
			// Not checked against the array length here.
			set
			{
				dataStart = value;
			}
		}

		/// <summary>
		/// True when the live samples run past the array's end and continue at index 0. For
		/// example, array length 10, start 8 and count 5 give 13 &gt; 10. Signals with fewer than 5
		/// samples always report false.
		/// </summary>
		public bool IsWrapped
		{
			get
			{
				if(SampleCount < 5)
					return false;	
				return dataStart + SampleCount > dataArray.Length;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Produces "Type[xFirst:xLast:arrayLength; yLow:yHigh]", with the x values from ConvertX
		/// and formatted by the axis units.
		/// </summary>
		public override string ToString()
		{
			string[] s = new string[]{
				GetType().ToString(), "[", x.Unit.ToString(ConvertX(0)), ":",
				x.Unit.ToString(ConvertX(SampleCount - 1)), ":", Data.Length.ToString(),
				"; ", y.Unit.ToString(RangeY.Low), ":", y.Unit.ToString(RangeY.High),
				"]"};
			return string.Concat(s);
		}

		public Signal Clone()
		{
			return clone();
		}

		public Signal CloneEmpty()
		{
			return cloneEmpty();
		}

		public Signal CloneEmpty(int capacity)
		{
			return cloneEmpty(capacity);
		}

		/// <summary>
		/// Marks the cached state as stale and notifies listeners; subclasses decide what Update
		/// recomputes.
		/// </summary>
		public void Invalidate()
		{
			updated = false;
			OnChanged(this, null);
		}

		public abstract void Update();

		public abstract void Resize(int newSize);

		/// <summary>
		/// Each shorter Draw overload fills in one default (black, a new pen, LinesAndStems, then
		/// the signal's own RangeX and RangeY) and ends in the abstract full overload.
		/// </summary>
		public virtual void Draw(Graphics g, Rectangle canvas, Rectangle clip)
		{
			Draw(g, canvas, clip, Color.Black);
		}

		public virtual void Draw(Graphics g, Rectangle canvas, Rectangle clip, Color color)
		{
			Draw(g, canvas, clip, new Pen(color));
		}

		public virtual void Draw(Graphics g, Rectangle canvas, Rectangle clip, Pen pen)
		{
			Draw(g, canvas, clip, pen, DrawingMethods.LinesAndStems);
		}

		public virtual void Draw(Graphics g, Rectangle canvas, Rectangle clip, Pen pen, DrawingMethods method)
		{
			Draw(g, canvas, RangeX, RangeY, clip, pen, method);
		}

		public abstract void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method);

		public virtual void Concatenate(Signal s)
		{
			throw new NotImplementedException();
		}

		public virtual void Add(Signal s)
		{
			throw new NotImplementedException();
		}

		public virtual void Add(double offset)
		{
			throw new NotImplementedException();
		}

		public virtual void Subtract(Signal s)
		{
			throw new NotImplementedException();
		}

		public abstract void Invert();

		public abstract void Scale(double scale);

		public virtual void Stretch(double scale)
		{
			Stretch(scale, 0);
		}

		public abstract void Stretch(double scale, double center);

		/// <summary>
		/// Moves the signal along the x axis by changing the offset only; the samples stay as they
		/// are.
		/// </summary>
		public virtual void Shift(double time)
		{
			x.Offset += time;
		}

		public virtual void Extend(RangeD range, double value)
		{
			Extend(range.Low, range.High, value);
		}

		/// <summary>
		/// Converts the uncovered distance on each side into a sample count truncated toward zero.
		/// For example, with scale 0.5 and RangeX.Low 2, low 0.7 gives (2 - 0.7) / 0.5 = 2.6, so 2
		/// samples are added. RangeX is read again for the right side after the left extension.
		/// </summary>
		public virtual void Extend(double low, double high, double value)
		{
			if(low < RangeX.Low)
			{
				int numSamples = (int)((RangeX.Low - low) / x.Scale);
				if(numSamples > 0)
					ExtendLeft(numSamples, value);
			}
			if(high > RangeX.High)
			{
				int numSamples = (int)((high - RangeX.High) / x.Scale);
				if(numSamples > 0)
					ExtendRight(numSamples, value);
			}
		}

		public virtual void Extend(double time)
		{
			Extend(time, 0);
		}

		/// <summary>
		/// A negative time extends on the left by its magnitude. Calls with an int argument bind to
		/// the sample-count overloads further down instead.
		/// </summary>
		public virtual void Extend(double time, double value)
		{
			if(time < 0)
				ExtendLeft(-time, value);
			else
				ExtendRight(time, value);
		}

		public virtual void ExtendLeft(double time)
		{
			ExtendLeft(time, 0);
		}

		public virtual void ExtendLeft(double time, double value)
		{
			// Partial samples are dropped, so a time shorter than one sample step adds nothing.
			int numSamples = (int)(time / x.Scale);
			if(numSamples > 0)
				ExtendLeft(numSamples, value);
		}

		public virtual void ExtendRight(double time)
		{
			ExtendRight(time, 0);
		}

		public virtual void ExtendRight(double time, double value)
		{
			int numSamples = (int)(time / x.Scale);
			if(numSamples > 0)
				ExtendRight(numSamples, value);
		}

		public abstract void ExtendLeft(int numSamples, double value);
		public abstract void ExtendRight(int numSamples, double value);

		public virtual void Truncate(RangeD range)
		{
			Truncate(range.Low, range.High);
		}

		/// <summary>
		/// Unlike Extend, the sample counts are rounded, so a 2.6-sample overhang removes 3
		/// samples.
		/// </summary>
		public virtual void Truncate(double low, double high)
		{
			if(low > RangeX.Low)
			{
				int numSamples = (int)Math.Round((low - RangeX.Low) / x.Scale);
				if(numSamples > 0)
					TruncateLeft(numSamples);
			}
			if(high < RangeX.High)
			{
				int numSamples = (int)Math.Round((RangeX.High - high) / x.Scale);
				if(numSamples > 0)
					TruncateRight(numSamples);
			}
		}

		/// <summary>
		/// The sign picks the side. The double overloads below truncate toward zero instead of
		/// rounding the way Truncate(low, high) does.
		/// </summary>
		public virtual void Truncate(double time)
		{
			if(time < 0)
				TruncateLeft(-time);
			else
				TruncateRight(time);
		}

		public virtual void TruncateLeft(double time)
		{
			TruncateLeft((int)(time / x.Scale));
		}

		public virtual void TruncateRight(double time)
		{
			TruncateRight((int)(time / x.Scale));
		}

		public abstract void TruncateLeft(int numSamples);
		public abstract void TruncateRight(int numSamples);

		protected abstract Signal clone();

		protected abstract Signal cloneEmpty();

		protected abstract Signal cloneEmpty(int capacity);
		
		/// <summary>
		/// The public Clone, CloneEmpty and Resample wrappers forward to protected abstract methods
		/// that each subclass overrides.
		/// </summary>
		public Signal Resample(int numSamples)
		{
			return resample(numSamples);
		}

		protected abstract Signal resample(int numSamples);

		#endregion

		#region Methods (signed offsets and negative values)

		/// <summary>
		/// Only SignalS supports negation; any other type, including null, throws
		/// NotImplementedException.
		/// </summary>
		public static Signal operator -(Signal s)
		{
			return (s is SignalS) ? -(SignalS)s : throw new NotImplementedException();
		}

		#endregion

		#region Methods (by number of samples)

		public virtual void Shift(int numSamples)
		{
			// Moves the offset by a whole number of sample steps; the data is not touched.
			x.Offset += numSamples * x.Scale;
		}

		public virtual void Extend(int numSamples)
		{
			Extend(numSamples, 0);
		}

		/// <summary>
		/// Negative counts extend on the left; zero goes to ExtendRight.
		/// </summary>
		public virtual void Extend(int numSamples, double value)
		{
			if(numSamples < 0)
				ExtendLeft(-numSamples, value);
			else
				ExtendRight(numSamples, value);
		}

		public virtual void ExtendLeft(int numSamples)
		{
			ExtendLeft(numSamples, 0);
		}

		public virtual void ExtendRight(int numSamples)
		{
			ExtendRight(numSamples, 0);
		}

		public virtual void Truncate(int numSamples)
		{
			if(numSamples < 0)
				TruncateLeft(-numSamples);
			else
				TruncateRight(numSamples);
		}

		#endregion

		#region Events

		/// <summary>
		/// Lock-free add and remove: each loop retries Combine or Remove until no other thread has
		/// replaced the delegate in between.
		/// </summary>
		public event EventHandler Changed
		{
			add
			{
				EventHandler cmp, ssv = changed;
				do
				{
					cmp = ssv;
					ssv = System.Threading.Interlocked.CompareExchange(ref changed, (EventHandler)System.Delegate.Combine(cmp, value), cmp);
				} while(ssv != cmp);
			}
			remove
			{
				EventHandler cmp, ssv = changed;
				do
				{
					cmp = ssv;
					ssv = System.Threading.Interlocked.CompareExchange(ref changed, (EventHandler)System.Delegate.Remove(cmp, value), cmp);
				} while(ssv != cmp);
			}
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The keys must match those read by the serialization constructor.
		/// </summary>
		protected void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("X", x);
			info.AddValue("Y", y);
			info.AddValue("Start", dataStart);
			info.AddValue("Length", SampleCount);
			info.AddValue("Text", text);
			info.AddValue("Tag", tag);
			info.AddValue("Updated", updated);
		}

		#endregion

		/// <summary>
		/// Returns the x value for index x, placed (x - start + arrayLength) % arrayLength steps
		/// after the offset. For example, array length 10, start 3 and x 5 give offset + 2 * scale.
		/// The range check compares x with the sample count.
		/// </summary>
		public virtual double ConvertX(int x)
		{
			if(x < 0 || SampleCount < x)
				throw new ArgumentOutOfRangeException();
			return (this.x.Offset + (((x - dataStart + dataArray.Length) % dataArray.Length) * this.x.Scale));
		}

		/// <summary>
		/// Maps an x value to a physical array index: it truncates to a sample position, clamps a
		/// value exactly at the count to the last sample, and then adds start modulo the array
		/// length. For example, start 8, length 10 and position 4 give index 2.
		/// </summary>
		public virtual int ConvertX(double x)
		{
			int i = (int)((x - this.x.Offset) / this.x.Scale);
			if(i == SampleCount)
				--i;
			if(i < 0 || SampleCount <= i)
				throw new ArgumentOutOfRangeException();
			return (int)((dataStart + i + dataArray.Length) % dataArray.Length);
		}

		/// <summary>
		/// Exceptions thrown by handlers are swallowed, so one failing listener does not stop the
		/// operation that raised the event.
		/// </summary>
		protected virtual void OnChanged(object sender, EventArgs args)
		{
			try
			{
				if(!(changed is null))
					changed(sender, args);
			}
			catch(Exception)
			{
			}
		}

		public abstract void Save(BinaryWriter bw);

		/// <summary>
		/// File.Create overwrites any existing file.
		/// </summary>
		public void Save(string filename)
		{
			using BinaryWriter bw = new BinaryWriter(File.Create(filename));
			Save(bw);
		}

		public static Signal LoadOne(Stream fileStream)
		{
			using BinaryReader br = new BinaryReader(fileStream);
			return LoadOne(br);
		}

		/// <summary>
		/// Peeks at the first byte to reject the older format, then rewinds twice: first to read
		/// the type-name string, then again so the chosen subclass constructor reads that name
		/// itself.
		/// </summary>
		public static Signal LoadOne(BinaryReader br)
		{
			long pos = br.BaseStream.Position;
			if(br.ReadByte() > (byte)'A')		// old style class serializartion
				throw new Exception("old signal file format, please use BrivaVikTools 1.11.3 or earlier");
			br.BaseStream.Position = pos;
			string typeName = br.ReadString();
			br.BaseStream.Position = pos;
			if(typeName == "NULLSIG")
			{
				// Consumes the marker so the stream is left just after it for the next signal.
				br.ReadString();
				return null;
			}
			// Two names map to SignalS, and SignalUS is matched by its full type name.
			if(typeName == "TorleLia0" || typeName == "SignalS")
				return new SignalS(br);
			else if(typeName == typeof(SignalUS).FullName)
				return new SignalUS(br);
			else if(typeName == "Spike & Slope")
				return new SignalI(br);
			else if(typeName == "SignalF")
				return new SignalF(br);
			else if(typeName == "SignalD")
				return new SignalD(br);
			else if(typeName == "SignalRS")
				return new SignalRS(br);
			throw new Exception("file contains data of unknown type " + typeName);
		}

		public static Signal[] Load(string filename)
		{
			using BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
			Signal[] s = null;
			s = Load(br);
			return s;
		}

		/// <summary>
		/// A file that starts with the array marker holds a count followed by that many signals.
		/// Any other file is rewound and read as one signal. When loading fails, the stream is
		/// returned to its starting position and the error is wrapped.
		/// </summary>
		public static Signal[] Load(BinaryReader br)
		{
			Signal[] o;
			long pos = br.BaseStream.Position;
			try
			{
				if(br.ReadString() == "SIGNAL_FILE_ARRAY")		// new single-file serialization style
				{
					int n = br.ReadInt32();
					// Every stored signal takes at least one byte, so a count larger than the
					// remaining bytes cannot be valid and is rejected before allocating.
					if(n < 0 || n > br.BaseStream.Length - br.BaseStream.Position)
						throw new InvalidDataException("invalid signal count " + n.ToString());
					o = new Signal[n];
					for(int i = 0; i < n; ++i)
						o[i] = LoadOne(br);
					return o;
				}
				br.BaseStream.Position = pos;		// backward compatibility
				return new Signal[1] {LoadOne(br)};
			}
			catch(Exception ex)
			{
				br.BaseStream.Position = pos;
				throw new Exception("cannot load signal object", ex);
			}
		}

		public static void Save(string filename, Signal s)
		{
			using BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write));
			s.Save(bw);
		}

		public static void Save(string filename, ICollection<Signal1> l)
		{
			using BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write));
			Save(bw, l);
		}

		public static void Save(BinaryWriter bw, ICollection<Signal1> l)
		{
			bw.Write("SIGNAL_FILE_ARRAY");
			bw.Write(l.Count);
			// Each element is cast to Signal, and the static Save writes the null marker for null
			// entries.
			foreach(Signal s in l)
				Save(bw, s);
		}

		public static void Save(string filename, ICollection<Signal> l)
		{
			using BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write));
			Save(bw, l);
		}

		public static void Save(BinaryWriter bw, ICollection<Signal> l)
		{
			bw.Write("SIGNAL_FILE_ARRAY");
			bw.Write(l.Count);
			// Calls Save on each element directly, so null entries are not turned into the null
			// marker here, unlike the overload above.
			foreach(Signal s in l)
				s.Save(bw);
		}

		/// <summary>
		/// Writes the null marker that LoadOne turns back into null.
		/// </summary>
		public static void Save(BinaryWriter bw, Signal s)
		{
			if(s is null)
			{
				bw.Write("NULLSIG");
				return;
			}
			s.Save(bw);
		}

		/// <summary>
		/// Dispatches to the matching subclass's static Average; unknown types throw
		/// NotSupportedException.
		/// </summary>
		public static double Average(Signal s)
		{
			if(s is null)
				throw new ArgumentNullException();
			if(s is SignalUS)
				return SignalUS.Average((SignalUS)s);
			if(s is SignalS)
				return SignalS.Average((SignalS)s);
			if(s is SignalI)
				return SignalI.Average((SignalI)s);
			if(s is SignalF)
				return SignalF.Average((SignalF)s);
			if(s is SignalD)
				return SignalD.Average((SignalD)s);
			throw new NotSupportedException();
		}

		public static double Average(Signal s, RangeD range)
		{
			if(s is null)
				throw new ArgumentNullException();
			if(s is SignalS)
				return SignalS.Average((SignalS)s, range);
			if(s is SignalI)
				return SignalI.Average((SignalI)s, range);
			if(s is SignalF)
				return SignalF.Average((SignalF)s, range);
			if(s is SignalD)
				return SignalD.Average((SignalD)s, range);
			throw new NotSupportedException();
		}

		/// <summary>
		/// This overload has no null check; a null signal matches no branch and ends in
		/// NotSupportedException.
		/// </summary>
		public static double Average(Signal s, double start, double end)
		{
			if(s is SignalS)
				return SignalS.Average((SignalS)s, start, end);
			if(s is SignalI)
				return SignalI.Average((SignalI)s, start, end);
			if(s is SignalF)
				return SignalF.Average((SignalF)s, start, end);
			if(s is SignalD)
				return SignalD.Average((SignalD)s, start, end);
			throw new NotSupportedException();
		}

		/// <summary>
		/// Both operands are converted to the first type in the order SignalD, SignalF, SignalI,
		/// SignalS, SignalSB, SignalB that either operand has. For example, SignalS + SignalF adds
		/// two SignalF values.
		/// </summary>
		public static Signal operator + (Signal s0, Signal s1)
		{
			if(s0 is null)
				throw new ArgumentNullException();
			if(s1 is null)
				throw new ArgumentNullException();

			if((s0 is SignalD) || (s1 is SignalD))
				return SignalD.Convert(s0) + SignalD.Convert(s1);
			if((s0 is SignalF) || (s1 is SignalF))
				return SignalF.Convert(s0) + SignalF.Convert(s1);
			if((s0 is SignalI) || (s1 is SignalI))
				return SignalI.Convert(s0) + SignalI.Convert(s1);
			if((s0 is SignalS) || (s1 is SignalS))
				return SignalS.Convert(s0) + SignalS.Convert(s1);
			if((s0 is SignalSB) || (s1 is SignalSB))
				return SignalSB.Convert(s0) + SignalSB.Convert(s1);
			if((s0 is SignalB) || (s1 is SignalB))
				return SignalB.Convert(s0) + SignalB.Convert(s1);
			throw new NotImplementedException();
		}

		public static Signal operator ~ (Signal s)
		{
			return (s is SignalS) ? ~(SignalS)s : throw new NotImplementedException();
		}

		/// <summary>
		/// Works on a clone, so the operand is not changed; it needs a subclass that overrides
		/// Add(double), since the base version throws.
		/// </summary>
		public static Signal operator + (Signal s, double offset)
		{
			if(s is null)
				throw new ArgumentNullException();
			Signal sum = s.Clone();
			sum.Add(offset);
			return sum;
		}

		public static Signal operator + (double offset, Signal s)
		{
			Signal sum = s.Clone();
			sum.Add(offset);
			return sum;
		}
	
		public static Signal operator - (Signal s0, Signal s1)
		{
			if(s0 is null)
				throw new ArgumentNullException();
			if(s1 is null)
				throw new ArgumentNullException();

			if((s0 is SignalD) || (s1 is SignalD))
				return SignalD.Convert(s0) - SignalD.Convert(s1);
			if((s0 is SignalF) || (s1 is SignalF))
				return SignalF.Convert(s0) - SignalF.Convert(s1);
			if((s0 is SignalI) || (s1 is SignalI))
				return SignalI.Convert(s0) - SignalI.Convert(s1);
			if((s0 is SignalS) || (s1 is SignalS))
				return SignalS.Convert(s0) - SignalS.Convert(s1);
			if((s0 is SignalSB) || (s1 is SignalSB))
				return SignalSB.Convert(s0) - SignalSB.Convert(s1);
			if((s0 is SignalB) || (s1 is SignalB))
				return SignalB.Convert(s0) - SignalB.Convert(s1);
			throw new NotImplementedException();
		}

		public static Signal operator & (Signal s0, Signal s1)
		{
			return (s0 is SignalS) ? ((s1 is SignalS) ? (SignalS)s0 & (SignalS)s1 : throw new NotImplementedException()) : throw new NotImplementedException();
		}

		public static Signal operator * (Signal s, double scale)
		{
			Signal prod = s.Clone();
			prod.Scale(scale);
			return prod;
		}

		/// <summary>
		/// Division is done by scaling with the reciprocal of the divisor.
		/// </summary>
		public static Signal operator / (Signal s, double scale)
		{
			Signal quote = s.Clone();
			quote.Scale(1.0 / scale);
			return quote;
		}

		public static Signal operator >> (Signal s, int i)
		{
			return (s is SignalS) ? (SignalS)s >> i : throw new NotImplementedException();
		}

		public static Signal operator << (Signal s, int i)
		{
			return (s is SignalS) ? (SignalS)s << i : throw new NotImplementedException();
		}

		public static Signal Concatenate(Signal a, Signal b)
		{
			return Concatenate(new Signal[2] {a, b});
		}

		/// <summary>
		/// A one-element array returns that same instance, not a copy. The first element's type
		/// chooses the implementation, and Array.ConvertAll casts every element to it, so mixed
		/// types throw InvalidCastException.
		/// </summary>
		public static Signal Concatenate(Signal[] l)
		{
			if (l is null)
				throw new ArgumentNullException("l");
			if(l.Length < 1)
				throw new ArgumentException("must contain at least 2 signals", "l");
			if(l.Length == 1)
				return l[0];
			if(l[0] is SignalS)
				return SignalS.Concatenate(Array.ConvertAll(l, x => (SignalS)x));
			if(l[0] is SignalI)
				return SignalI.Concatenate(Array.ConvertAll(l, x => (SignalI)x));
			if(l[0] is SignalF)
				return SignalF.Concatenate(Array.ConvertAll(l, x => (SignalF)x));
			if(l[0] is SignalD)
				return SignalD.Concatenate(Array.ConvertAll(l, x => (SignalD)x));
			throw new ArgumentException("cannot concatenate signals of type : " + l[0].GetType().Name + " not supported");
		}
		protected SignalAxis x = new SignalAxis();
		protected SignalAxis y = new SignalAxis();
		protected string text = "";

		/// <summary>
		/// Only major version 1 is accepted; the minor version is passed on because it controls how
		/// the units are read.
		/// </summary>
		protected void LoadData(BinaryReader br)
		{
			byte major, minor;
			major = br.ReadByte();
			minor = br.ReadByte();
			if(major != 1)
				throw new Exception("SignalBaseClass : Unknown major version (major=" + major.ToString() + ", minor=" + minor.ToString() + ")");
			LoadVer_1(br, minor);
		}

		/// <summary>
		/// Writes version 1.2. The field order (text, x offset, y offset, x scale, y scale, units)
		/// must match LoadVer_1.
		/// </summary>
		protected void SaveData(BinaryWriter bw)
		{
			const byte major = (byte)1;
			const byte minor = (byte)2;
			bw.Write(major);
			bw.Write(minor);
			bw.Write(text);
			bw.Write((double)x.Offset);
			bw.Write((double)y.Offset);
			bw.Write((double)x.Scale);
			bw.Write((double)y.Scale);
			UnitX.Save(bw);
			UnitY.Save(bw);
		}

		protected void LoadVer_1(BinaryReader br, byte minor)
		{
			text = br.ReadString();
			x.Offset = br.ReadDouble();
			y.Offset = br.ReadDouble();
			x.Scale = br.ReadDouble();
			y.Scale = br.ReadDouble();
			// Minor 1 stores units in the older form and keeps their Base; minor 2 and later use
			// StaticUnits.Load. With minor 0 the units are left as they were.
			if(minor == 1)
			{
				x.Unit = StaticUnits.LoadUnit(br).Base;
				y.Unit = StaticUnits.LoadUnit(br).Base;
			}
			else if(minor >= 2)
			{
				x.Unit = StaticUnits.Load(br);
				y.Unit = StaticUnits.Load(br);
			}
		}

		protected void loadVer_1(XmlElement signalNode, Stream stream)
		{
			// The sigAxisCenter node feeds the x axis and sigAxisVoltage feeds the y axis.
			text = signalNode["signalText"].InnerText;
			XmlNode sigAxisCenter = signalNode.SelectSingleNode("sigAxisCenter");
			XmlNode sigAxisVoltage = signalNode.SelectSingleNode("sigAxisVoltage");
			x.Scale = double.Parse(sigAxisCenter["scale"].InnerText);
			x.Offset = double.Parse(sigAxisCenter["offset"].InnerText);
			y.Scale = double.Parse(sigAxisVoltage["scale"].InnerText);
			y.Offset = double.Parse(sigAxisVoltage["offset"].InnerText);
			throw new NotImplementedException();
		}

		protected void loadData_1(XmlElement dataNode, Stream stream)
		{
			if(dataNode.Name != "signalData")
				throw new ArgumentException("Unknown node : " + dataNode.Name, "dataNode");
			// Each stream element names a position code: -1 seeks to the end, -2 skips the
			// element, -3 stays at the current position, and any other value is an absolute
			// offset.
			foreach(XmlElement e in dataNode.SelectNodes("stream"))
			{
				int pos;
				pos = int.Parse(e["position"].InnerText);
				switch(pos)
				{
					case -1:
						stream.Seek(0, SeekOrigin.End);
						break;
					case -2:
						continue;
					case -3:
						stream.Seek(0, SeekOrigin.Current);
						break;
					default:
						stream.Seek(pos, SeekOrigin.Begin);
						break;
				}
				string cmp = e["compression"].InnerText;
				Stream cmpStream;
				// An empty, missing or "None" compression reads the stream as is, and the GZip
				// name wraps it in a decompressing stream.
				switch(cmp)
				{
					case "None":
					case "":
					case null:
						cmpStream = stream;
						break;
					case "SharpZipLibGZipInputStream":
						cmpStream = new GZipInputStream(stream);
						break;
					default:
						throw new BrivaVikException("Compression Method " + cmp + " not supported");
				}
				// sampleStart is used as a byte offset into the array, because Buffer.BlockCopy
				// counts bytes and needs an array of primitive elements. Data is copied in
				// 5000-byte chunks until the stream is exhausted.
				int pos1 = int.Parse(e["sampleStart"].InnerText);
				byte[] buf = new byte[5000];
				for(int j = pos1, n; (n = cmpStream.Read(buf, 0, buf.Length)) > 0; j += n)
					System.Buffer.BlockCopy(buf, 0, dataArray, j, n);
			}
		}
	}
}
