/*
 * Holds a signal as an array of raw integer samples, with a real value of OffsetY + sample *
 * ScaleY. The static operators and helpers each clone their input first and then call an in-place
 * mutator, so operands are left unchanged. Constructors convert the other signal types, either by
 * widening their samples or by quantizing floating-point data against its peak magnitude. The
 * cached min and max are refreshed lazily: mutators clear `updated`, and RangeY or Draw call
 * Update when it is false. Persistence uses a versioned binary format with an optional gzip block,
 * plus .NET ISerializable support.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using ICSharpCode.SharpZipLib.GZip;
using BrivaVik.Ranges;

namespace BrivaVik.Signals
{
    [Serializable]
    public class SignalI: Signal1, ISerializable
    {
        /// <summary>
        /// Sample storage. Every assignment also sets the base `dataArray`, so both always refer to
        /// the same array.
        /// </summary>
        protected int[] data;
        /// <summary>
        /// Cached extremes of the raw samples, not of the scaled values. They are valid only while
        /// `updated` is true, except where Invert adjusts them directly.
        /// </summary>
        protected int max, min;

        #region Operations
        /// <summary>Perform arithmetic negation on (negate) the specified signal.</summary>
        /// <param name="s">The signal to operate on.</param>
 		/// <returns>A cloned copy of the signal with Invert(), i.e. (Y = -Y), applied.</returns>
        public static SignalI operator -(SignalI s)
        {
            // Each operator clones first so the caller's signal is never mutated. Only the clone
            // is changed.
            SignalI r = s.Clone();
            r.Invert();
            return r;
        }
        /// <summary>Perform bitwise negation on (negate) the specified signal.</summary>
        /// <param name="s">The signal to operate on.</param>
 		/// <returns>A cloned copy of the signal with Invert(), i.e. (Y = -Y), applied.</returns>
        public static SignalI operator ~(SignalI s)
        {
            SignalI r = s.Clone();
            r.Invert();
            return r;
        }
		/// <summary>Perform addition on the two specified signals.</summary>
        /// <param name="s0">The signal to add to.</param>
        /// <param name="s1">The signal to add.</param>
 		/// <returns>A cloned copy of the signal with signal "s1" added.</returns>
        public static SignalI operator +(SignalI s0, SignalI s1)
        {
            SignalI r = s0.Clone();
            r.Add(s1);
            return r;
        }
 		/// <summary>Add an offset to the specified signal.</summary>
        /// <param name="s">The signal to operate on.</param>
        /// <param name="offset">The offset to add.</param>
		/// <returns>A cloned copy of the signal with the offset added.</returns>
        public static SignalI operator +(SignalI s, double offset)
        {
            SignalI r = s.Clone();
            r.Add(offset);
            return r;
        }
        /// <summary>Perform subtraction on the specified signals.</summary>
        /// <param name="s0">The signal to subtract from.</param>
        /// <param name="s1">The signal to subtract.</param>
		/// <returns>A cloned copy of the signal with signal "s1" subtracted.</returns>
        public static SignalI operator -(SignalI s0, SignalI s1)
        {
            SignalI r = s0.Clone();
            r.Subtract(s1);
            return r;
        }
        /// <summary>Append one signal to another signal.</summary>
        /// <remarks>The new signal will have the same SamplingRate as the original signal.</remarks>
        /// <param name="s0">The signal to append to.</param>
        /// <param name="s1">The signal to append.</param>
		/// <returns>A cloned copy of the signal with signal "s1" appended.</returns>
        public static SignalI operator &(SignalI s0, SignalI s1)
        {
            SignalI r = s0.Clone();
            r.Concatenate(s1);
            return r;
        }
        /// <summary>Scale the specified signal.</summary>
        /// <param name="s">The signal to operate on.</param>
        /// <param name="scale">The amount to scale.</param>
		/// <returns>A cloned copy of the signal with signal "s" scaled by the scaling factor.</returns>
        public static SignalI operator *(SignalI s, double scale)
        {
            SignalI r = s.Clone();
            r.Scale(scale);
            return r;
        }
        /// <summary>Divide the specified signal by the scaling factor.</summary>
        /// <param name="s">The signal to operate on.</param>
        /// <param name="scale">The amount to scale.</param>
        /// <returns>A cloned copy of the signal with signal "s" divided the by scaling factor.</returns>
        public static SignalI operator /(SignalI s, double scale)
        {
            SignalI r = s.Clone();
            r.Scale(1.0 / scale);
            return r;
        }
        public static SignalI operator >>(SignalI s, int i)
        {
            SignalI r = s.Clone();
            // The two shift operators differ only in sign: `>>` passes i to Shift and `<<` passes
            // -i.
            r.Shift(i);
            return r;
        }
        public static SignalI operator <<(SignalI s, int i)
        {
            SignalI r = s.Clone();
            r.Shift(-i);
            return r;
        }

        public static explicit operator SignalI(SignalSB s) { return Convert(s); }
        public static explicit operator SignalI(SignalB s) { return Convert(s); }
		public static explicit operator SignalI(SignalS s) { return Convert(s); }
        public static explicit operator SignalI(SignalUS s) { return Convert(s); }
        public static explicit operator SignalI(SignalF s) { return Convert(s); }
		public static explicit operator SignalI(SignalD s) { return Convert(s); }

        /// <summary>Simple type conversion from an existing signal.</summary>
        /// <param name="s">The signal to convert.</param>
        /// <returns>This signal with the same units as <i>s</i>.</returns>
        /// <remarks>Supports conversion between SignalSB, SignalB, SignalUS, SignalS, SignalF,
        /// SignalD and SignalI.</remarks>
		public static SignalI Convert(Signal s)
        {
            // A null input yields null instead of an exception.
            if (s == null) return null;

            if (s is SignalSB) return new SignalI((SignalSB)s);
            if (s is SignalB) return new SignalI((SignalB)s);
			if (s is SignalS) return new SignalI((SignalS)s);
			if (s is SignalUS) return new SignalI((SignalUS)s);
            // A SignalI input is returned as the same instance, not a copy, so changes to the
            // result also affect the input.
            if (s is SignalI) return (SignalI)s;
            if (s is SignalF) return new SignalI((SignalF)s);
			if (s is SignalD) return new SignalI((SignalD)s);

            // Any signal type not listed above ends here.
            throw new Exception("Could not convert " + s.GetType().Name + " to " + typeof(SignalI).Name);
        }

        public static double Average(SignalI s)
        {
            // Averages the raw integer samples over the whole array, then maps the result to
            // units. For example, a raw average of 10 with ScaleY 0.5 and OffsetY 1 gives 6.
            return ArrayTools.Average(s.Data, 0, s.Data.Length - 1) * s.ScaleY + s.OffsetY;
        }

        public static double Average(SignalI s, RangeD range)
        {
	        // The X range bounds are turned into sample indices with ConvertX before averaging.
	        return ArrayTools.Average(s.Data, s.ConvertX(range.Low), s.ConvertX(range.High)) * s.ScaleY + s.OffsetY;
        }

        public static double Average(SignalI s, double start, double end)
        {
	        return ArrayTools.Average(s.Data, s.ConvertX(start), s.ConvertX(end)) * s.ScaleY + s.OffsetY;
        }

		public static SignalI Concatenate(SignalI a, SignalI b)
		{
            return Concatenate(new SignalI[] { a, b });
		}

		public static SignalI Concatenate(SignalI[] l)
		{
            if (l == null) throw new ArgumentNullException("l");
            // An empty array throws here. A single-element array passes and is handled on the next
            // line.
            if (l.Length < 1) throw new ArgumentException("At least 2 signals required.", "l");
			// With one element, that same instance is returned rather than a clone.
			if (l.Length == 1) return l[0];

			// The first signal is cloned and then each later one is appended in order, so none of
			// the inputs is modified.
			SignalI result = l[0].Clone();
			for (int i = 1; i < l.Length; i++) result.Concatenate(l[i]);
			return result;
		}
        #endregion

        public SignalI() { }
        /// <summary>
        /// Keeps the caller's array reference without copying it, so later writes to that array
        /// show up in the signal.
        /// </summary>
        public SignalI(int[] data) : this() { dataArray = this.data = data; updated = false; }

        public SignalI(SignalI s): this(s, true) {}

		protected SignalI(SignalI s, bool copyData) : base(s)
		{
            if (copyData)
            {
                // Deep copy path: the samples are cloned and the cached extremes are carried over,
                // so `updated` from the base copy stays meaningful.
                dataArray = data = (int[])s.data.Clone();
                min = s.min;
                max = s.max;
            }
            else updated = false;
		}

		public SignalI(SignalUS s) : base(s)
		{
			dataArray = data = new int[s.Data.Length];
			// Integer source samples fit in int and are copied value for value. Scale and offset
			// come from the base copy.
			for(int i = 0; i < s.Data.Length; i++) data[i] = s.Data[i];
            updated = false;
		}

		public SignalI(SignalS s) : base(s)
		{   
            dataArray = data = new int[s.Data.Length];
			for(int i = 0; i < s.Data.Length; i++) data[i] = s.Data[i];
            updated = false;
		}

		public SignalI(SignalB s) : base(s)
		{
			dataArray = data = new int[s.Data.Length];
			for(int i = 0; i < s.Data.Length; i++) data[i] = s.Data[i];
            updated = false;
		}

        public SignalI(SignalSB s) : base(s)
        {
            dataArray = data = new int[s.Data.Length];
            for (int i = 0; i < s.Data.Length; i++) data[i] = s.Data[i];
            updated = false;
        }

        public SignalI(SignalF s) : base(s)
        {
            // r is the largest absolute value in the source range. ScaleY is chosen so that this
            // peak maps to a raw value of about 32000. For example, a range of -4..2 gives r = 4
            // and ScaleY = 0.000125, so a sample of 2.0 becomes 16000.
            double r = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
            dataArray = data = new int[s.Data.Length];
            if (r > 0) ScaleY = r / 32000.0;
            // The cast truncates toward zero, so fractional steps below ScaleY are lost. When r is
            // 0, ScaleY keeps the value copied by the base constructor.
            for (int i = 0; i < s.Data.Length; i++) data[i] = (int)(s.Data[i] / ScaleY);
            updated = false;
        }

        public SignalI(SignalD s) : base(s)
        {
            double r = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
            dataArray = data = new int[s.Data.Length];
            if (r > 0) ScaleY = r / 32000.0;
            for (int i = 0; i < s.Data.Length; i++) data[i] = (int)(s.Data[i] / ScaleY);
            updated = false;
        }

        public SignalI(int numSamples): this()
        {
            dataArray = data = new int[numSamples];
        }

        public SignalI(int numSamples, double scaleX, double scaleY): this(numSamples)
        {
            ScaleX = scaleX;
            ScaleY = scaleY;
        }

        public SignalI(int numPoints, RangeD RangeX, double scaleY) : this(numPoints)
        {
            OffsetX = RangeX.Low;
            // ScaleX spreads the X range evenly over the points. For example, RangeX 0..10 with
            // 100 points gives ScaleX 0.1.
            ScaleX = RangeX.Length / (double)numPoints;
            ScaleY = scaleY;
        }

        public SignalI(int numSamples, double scaleX, double scaleY, int[] data): this(numSamples)
        {
            ScaleX = scaleX;
            ScaleY = scaleY;
            // Only the first element seeds min and max. The input array must be no longer than
            // numSamples, or CopyTo throws.
            min = max = data[0];
            data.CopyTo(this.data, 0);
        }

        public SignalI(BinaryReader br): this()
        {
            Load(br);
        }

		/// <summary>Extract a range of this signal into a new signal.</summary>
		/// <param name="start">The sample offset to start the extraction (If less than this signal's Start offset a range
		/// exception will be thrown)</param>
		/// <param name="end">Terminating sample offset of the extraction (If greater than this signal's last offset a range
		/// exception will be thrown.</param>
		/// <returns>New signal that is the range specified of the original.</returns>
        public SignalI(SignalI s, int start, int end): this()
        {
            // Check range
            if (s == null) throw new ArgumentNullException("s");
            // Here start is a sample index and must not be negative. end must be below the source
            // length.
            if (start < 0) throw new ArgumentOutOfRangeException("start", "Start must > 0.");
            if (end >= s.data.Length) throw new ArgumentOutOfRangeException("end", "End beyond last offset.");

            // Copy properties
            OffsetX = s.OffsetX;
            ScaleX = s.ScaleX;
            OffsetY = s.OffsetY;
            ScaleY = s.ScaleY;

            // Copy extracted data
            int n = end - start;
            dataArray = data = new int[n];
            // Copies end - start samples starting at index start, so the sample at index end is
            // not included.
            Array.Copy(s.data, start, data, 0, n);
        }

		public SignalI(SignalI s, double start, double end) : this()
        {
            // Check range
            if (s == null) throw new ArgumentNullException("s");
 
            // Copy properties
            OffsetX = start;
            ScaleX = s.ScaleX;
            OffsetY = s.OffsetY;
            ScaleY = s.ScaleY;
 
 
            // Copy extracted data and shift to fit new range
            int startSample = (int)((start - s.OffsetX) / ScaleX);
            int endSample = (int)((end - s.OffsetX) / ScaleX);
 
            if (startSample < 0) throw new ArgumentOutOfRangeException("Start must > 0.");
            // An end exactly one past the last sample is pulled back by one, so a range ending at
            // the signal's end is accepted.
            if (endSample == s.data.Length) endSample -= 1;
            if (endSample >= s.data.Length) throw new ArgumentOutOfRangeException("End beyond last offset.");
 
            int n = endSample - startSample;
            dataArray = data = new int[n];
            // The extremes are tracked while copying so the new signal starts with a known min and
            // max.
            max = min = s.data[startSample];

            int j = 0;
            try
            {
                for (int i = startSample; i < endSample; i++)
                {
                    data[j] = s.data[i];
                    max = Math.Max(max, data[j]);
                    min = Math.Min(min, data[j]);

                    j++;
                }
            }
            catch (IndexOutOfRangeException) {}
        }

        protected SignalI(SerializationInfo info, StreamingContext context): base(info, context)
        {
            // The keys "data", "min" and "max" must match those written in GetObjectData below.
            dataArray = data = (int[])info.GetValue("data", typeof(int[]));
            min = info.GetInt32("min");
            max = info.GetInt32("max");
        }

		#region IO
        public override void Save(BinaryWriter bw)
        {
			// Save always writes the compressed form. The uncompressed branch of save_1_0 is
			// reached only by calling it directly.
			bool useCompression = true;
            save_1_0(bw, useCompression);
        }

        protected void save_1_0(BinaryWriter bw, bool useCompression)
        {
            // Layout: header string, major version 1, minor version 0, base fields from SaveData,
            // sample count, compression flag, then either the gzip byte length and block or the
            // raw Int32 samples. LoadVersion1 reads these fields back in the same order.
            bw.Write("Spike & Slope");
            bw.Write((byte)1);
            bw.Write((byte)0);
            SaveData(bw);

            // An empty or missing array writes only a zero count, with no compression flag. The
            // loader stops at that count.
            if (data == null || data.Length == 0) bw.Write(0);
            else
            {
                bw.Write(data.Length);
                bw.Write(useCompression);

                // Compress and write, our work is done
				if (useCompression)
				{
					using (MemoryStream ms = new MemoryStream())
                    using (GZipOutputStream gosw = new GZipOutputStream(ms))
					{
						// Disposing the gzip stream then finishes the compressed output but leaves
						// the MemoryStream open, so its length can still be read.
						gosw.IsStreamOwner = false;
						using (var gzwr = new BinaryWriter(gosw))
						{
							for (int i = 0; i < data.Length; i++) gzwr.Write(data[i]);
						}
						// These two writes come after the inner using block closes, because only
						// then has all compressed data been flushed into ms. Reading the length
						// earlier would record a short block.
						bw.Write((int)ms.Length);
						ms.WriteTo(bw.BaseStream);
						return;
					}
				}

                // Otherwise write data out directly
				for (int i = 0; i < data.Length; i++) bw.Write(data[i]);
            }
        }

		public void Load(BinaryReader br)
		{
            // The header string and major version must match exactly what save_1_0 writes.
            // Otherwise loading stops with an exception.
            if (br.ReadString() != "Spike & Slope") throw new Exception("Bad signal header in " + GetType().ToString() + ".");
            byte majorVer = br.ReadByte();
            byte minorVer = br.ReadByte();

            if (majorVer == 1) LoadVersion1(br, minorVer);
            else throw new Exception("Bad signal header in " + GetType().Name + ".");
        }

        protected void LoadVersion1(BinaryReader br, byte minorVer)
        {
            int n;

            try
            {
                LoadData(br);

                n = br.ReadInt32();
                // A zero or negative count returns with the data left as it was, which matches the
                // zero count written for empty signals.
                if (n <= 0) return;

                bool useCompression = br.ReadBoolean();

                if (!useCompression)
                {
                    data = ReadSamples(br, n);
                    dataArray = data;

                    return;
                }

				// The compressed block length is read first, and exactly that many bytes are
				// pulled from the stream before decompressing. Any bytes after the block stay
				// unread.
				var bytes = ReadBlock(br.BaseStream, br.ReadInt32());

				using (BinaryReader gzbr = new BinaryReader(new GZipInputStream(new MemoryStream(bytes))))
				{
					data = ReadSamples(gzbr, n);
					dataArray = data;
				}
				bytes = null;
            }
            catch (Exception)
            {
                // Any failure during loading, including a truncated stream or bad gzip data, is
                // reported as this single generic exception.
                throw new Exception("Could not load " + GetType().ToString() + " routine stopped due to exception.");
            }
        }

        private static int[] ReadSamples(BinaryReader reader, int count)
        {
            // The array starts at no more than 65536 slots and doubles only as samples are
            // actually read, capped at count. For example, count 200000 grows 65536, 131072,
            // 200000.
            int[] samples = new int[Math.Min(count, 65536)];
            for (int i = 0; i < count; i++)
            {
                if (i == samples.Length) Array.Resize(ref samples, (int)Math.Min((long)samples.Length * 2, count));
                samples[i] = reader.ReadInt32();
            }
            return samples;
        }

        private static byte[] ReadBlock(Stream stream, int count)
        {
            // Reads exactly count bytes in chunks of up to 81920. A negative count throws
            // InvalidDataException, and a stream that ends early throws EndOfStreamException.
            if (count < 0) throw new InvalidDataException();
            using (var ms = new MemoryStream())
            {
                byte[] buffer = new byte[81920];
                int remaining = count;
                while (remaining > 0)
                {
                    int read = stream.Read(buffer, 0, Math.Min(buffer.Length, remaining));
                    if (read == 0) throw new EndOfStreamException();
                    ms.Write(buffer, 0, read);
                    remaining -= read;
                }
                return ms.ToArray();
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base fields are added first, then this type's samples and cached extremes under the
            // keys that the serialization constructor reads.
            GetObjectData(info, context);

            info.AddValue("data", data);
            info.AddValue("max", max);
            info.AddValue("min", min);
        }

		#endregion

		public override RangeD RangeY
		{
			get
            {
				// Refreshes the cached extremes lazily before converting them.
				if (!updated) Update();
				
				// With a negative ScaleY the largest raw sample maps to the smallest value, so the
				// ends are swapped to keep Low <= High. For example, ScaleY -2, OffsetY 0, min -1
				// and max 3 give the range -6..2.
				if (ScaleY > 0) return new RangeD(ConvertY(min), ConvertY(max));
                else return new RangeD(ConvertY(max), ConvertY(min));
			}
		}

        public int[] Data
        {
			set
			{
				if (value == null) throw new ArgumentNullException();
                // Replacing the array keeps dataArray in step and invalidates the cached extremes.
                dataArray = data = value;
                updated = false;
			}
			get
			{
				return data;
			}
        }

        #region Members

        public SignalI Clone() { return (SignalI)clone(); }
        public SignalI CloneEmpty() { return (SignalI)cloneEmpty(); }

        public override void Update()
		{
			// Empty data marks the cache current but leaves min and max at their previous values.
			if (data  == null || data.Length == 0) { updated = true; return; }
			this.max = this.min = data[0];

			for (int i = 1; i < data.Length; i++)
			{
				max = Math.Max(max, data[i]);
				min = Math.Min(min, data[i]);
			}

			updated = true;
        }

		/// <summary>
		/// This method should only be called when you want to abondon this being a wrapped/shared array, and make it completely
		/// independent to save memory. If you resize this signal without calling this method, you will recieve an exception 
		/// during resize.
		/// </summary>
		public override void Resize(int newSize)
		{
            UnwrapC();
			// Array.Resize allocates a new array, so dataArray must be repointed to it.
			System.Array.Resize(ref data, newSize);
			dataArray = data;
		}

        public double ConvertY(int s)
        {
            // Maps a raw sample to units. For example, with OffsetY 1 and ScaleY 0.5, a raw 4
            // gives 3.0. The double overload below inverts this with rounding, so 3.2 gives
            // round(4.4) = 4.
            return OffsetY + s * ScaleY;
        }

        public int ConvertY(double d)
        {
            return (int)Math.Round((d - OffsetY) / ScaleY);
        }

        public RangeD ConvertY(RangeI r)
        {
            return new RangeD(OffsetY + r.Low * ScaleY, OffsetY + r.High * ScaleY);
        }

        public RangeI ConvertY(RangeD r)
        {
            return new RangeI((int)Math.Round((r.Low - OffsetY) / ScaleY),
                               (int)Math.Round((r.High - OffsetY) / ScaleY));
        }

        public override RangeD GetRangeY(RangeD rangeX)
        {
			// The X bounds become sample indices, the raw min/max over them is found, and that
			// range is mapped to units.
			return OffsetY + ArrayTools.Range(data, ConvertX(rangeX.Low), ConvertX(rangeX.High)) * ScaleY;
        }

        public override RangeD GetRangeY(double start, double end)
        {
			return OffsetY + ArrayTools.Range(data, ConvertX(start), ConvertX(end)) * ScaleY;
        }

        public override double GetValue(int x)
        {
            return ConvertY(data[x]);
        }

		#region Draw
		public override void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle canvas, RangeD rangeX, RangeD rangeY, System.Drawing.Rectangle clip, System.Drawing.Pen pen, DrawingMethods method)
		{
			// Nothing to draw without data
			if (data == null || data.Length == 0) return;

			// Update signal if it needs it
			if (!updated) Update();

			// Draws nothing when the requested X window does not overlap the signal.
			if (!rangeX.Intersects(RangeX)) return;

			RangeD intersectionX = rangeX.Intersection(RangeX);

			// Convert intersection rangeX into sample counts visible
			RangeI intersectionSC = new RangeI(
				(int)(canvas.Left  + (intersectionX.Low - rangeX.Low)  / rangeX.Length * (canvas.Right-canvas.Left)),
				(int)(canvas.Left + (intersectionX.High - rangeX.Low) / rangeX.Length * (canvas.Right-canvas.Left)));
			RangeI intersectionBoth, sampleCount;
 
			// Compute intersection of clip and canvas (and involved areas)
            if (intersectionSC.Intersects(intersectionBoth = new RangeI(clip.Left, clip.Right)) == false) return;
			intersectionBoth = intersectionSC.Intersection(intersectionBoth);
			sampleCount = new RangeI(ConvertX(intersectionX.Low), ConvertX(intersectionX.High));
 
			if (rangeY.Intersects(RangeY) == false) return;
			RangeD intersectionY = rangeY.Intersection(RangeY);

            // Calculating scale and offset helper variables

            double scale1 = (canvas.Top - canvas.Bottom) / rangeY.Length;
			double offset1 = canvas.Bottom - rangeY.Low * scale1;

			// Folds the signal's own ScaleY and OffsetY into the screen mapping, so raw samples
			// convert to pixel Y in a single multiply-add.
			double scale = ScaleY * scale1;
			double offset = offset1 + OffsetY * scale1;

			if (Double.IsNaN(scale) || Double.IsInfinity(scale)) throw new BrivaVikException("Corrupt scale factor. Value reset to 0.");
			if (Double.IsNaN(offset) || Double.IsInfinity(offset)) throw new BrivaVikException("Corrupt offset factor. Value reset to 0."); 

			// With more samples than pixel columns, each column stands for about scale5 samples.
			// For example, 1000 samples on a 100-pixel canvas gives scale5 10.
			if (Data.Length > canvas.Width)
			{
				float scale5 = (float)data.Length / (float)canvas.Width;
				int x, ax, bx, y0, y1;
				RangeD d0;

				switch (method)
				{
					case DrawingMethods.Interlaced:
						// Each column x covers samples ax..bx, ending at about (x+1)*scale5 and
						// clamped to the last sample. Column 3 of the example above covers samples
						// 30 to 40.
						bx = Math.Min((int)(Math.Max(0, clip.Left) * scale5), data.Length - 1);

						for (x = Math.Max(0, clip.Left); x <= clip.Right; x++)
						{
							ax = bx;
							bx = Math.Min((int)((x + 1) * scale5), data.Length - 1);
							d0 = offset + ArrayTools.Range(data, ax, bx) * scale;
							y0 = (int)d0.Low;
							y1 = (int)d0.High;

							// Spread samples become a vertical bar, flat ones a short horizontal line
							if (y1 - y0 >= 2 || y1 - y0 < 0) g.DrawLine(System.Drawing.Pens.Black, canvas.Left + x, y0, canvas.Left + x, y1);
							else g.DrawLine(System.Drawing.Pens.Black, canvas.Left + x, y0, canvas.Left + x + 1, y0);
						}

                        break;
					case DrawingMethods.Plot:
						// Plot mode averages samples around each column's centre, at
						// (x+0.5)*scale5, and joins the averages of neighbouring columns with line
						// segments.
						bx = (int)(scale5 / 2);
						y1 = (int)(offset + ArrayTools.Average(data, 0, bx) * scale);

						for (x = 1; x <= canvas.Width; x++)
						{
							ax = Math.Min(bx, data.Length - 1);
							bx = Math.Min((int)((x + 0.5f) * scale5), data.Length - 1);
							y0 = y1;
							y1 = (int)(offset + ArrayTools.Average(data, ax, bx) * scale);
							g.DrawLine(System.Drawing.Pens.Black, canvas.Left + x - 1, y0, canvas.Left + x, y1);
						}

                        break;
					default: throw new BrivaVikException("Unknown draw method.");
				}

				return;
			}

			// With fewer samples than pixels, f is pixels per X unit and width is the pixel step
			// between neighbouring samples.
			double f = canvas.Width / rangeX.Length;
			float width = (float)(f * x.Scale);
            int sampleCounta = canvas.Left + (int)Math.Round((ConvertX(sampleCount.Low) - rangeX.Low) * f);

            // If the first visible sample sits right of the canvas edge, one earlier sample is
            // included so the line starts from off-canvas.
            if (sampleCounta > canvas.Left && sampleCount.Low > 0)
            {
                sampleCount.Low--;
                sampleCounta = canvas.Left + (int)Math.Round((ConvertX(sampleCount.Low) - rangeX.Low) * f);
            }

            // One extra sample on the right, clamped to the last index, lets the final segment
            // reach the window edge.
            sampleCount.High = Math.Min(data.Length - 1, sampleCount.High + 1);

			// Plot
			int screenx0 = sampleCounta;
			int screeny0 = (int)(offset + data[sampleCount.Low] * scale);

			// Each step draws a segment from the previous sample's pixel to the next one, using
			// the caller's pen.
			for(int i = 1; i < sampleCount.Length + 1; i++)
			{
				int screenx1 = screenx0;
				screenx0 = sampleCounta + (int)(i * width);
				int screeny1= screeny0;
				screeny0 = (int)(offset + data[sampleCount.Low + i] * scale);

				g.DrawLine(pen, screenx1, screeny1, screenx0, screeny0);
			}
		}
		#endregion

        public override void Invert()
        {
			// Negating the samples swaps the extremes, so the new min is the old max negated and
			// the reverse. For example, -2..5 becomes -5..2. This keeps the cache valid without a
			// rescan.
			int maxold = max, minold = min;
            min = -maxold;

			ArrayTools.InvertI(data);
            max = -minold;
        }

		public void Concatenate(SignalI s)
		{
			// The incoming signal's scales and offset are checked before any resize, so a mismatch
			// throws with this signal unchanged.
			if (s.ScaleX != x.Scale) throw new ArgumentException("Scales must match", "s.ScaleX");
			if (s.OffsetY != y.Offset) throw new ArgumentException("Offsets must match", "s.OffsetY");
			if (s.ScaleY != y.Scale) throw new ArgumentException("Scales must match", "s.ScaleY");
			if (s.Data == null || s.Data.Length == 0) return;

			int oldLength = data.Length;
			// Samples of s are placed after the existing ones. OffsetX is kept, so the appended
			// part continues at the following X positions.
			Array.Resize(ref data, data.Length + s.data.Length);
			dataArray = data;
			Array.Copy(s.data, 0, data, oldLength, s.data.Length);
			updated = false;
		}

        public void Add(SignalI s)
        {
            // Works element by element on raw integers. The other signal's ScaleY and OffsetY are
            // not consulted.
            ArrayTools.AddI(data, s.data);
            updated = false;
        }

        public void Subtract(SignalI s)
        {
            ArrayTools.SubtractI(data, s.data);
            updated = false;
        }

        public override void Scale(double scale)
        {
            // Only the scale factor changes and the raw samples are untouched. This is why
            // operator / can pass 1/scale.
            ScaleY = ScaleY * scale;
        }

        public override void Stretch(double scale, double center)
        {
            throw new NotImplementedException();
        }

        public SignalI Resample(int newNs)
        {
            float scale;
            int cmax;

            if(newNs < 1) throw new ArgumentOutOfRangeException();
            // The new ScaleX keeps the overall X length. For example, 100 samples at ScaleX 1
            // resampled to 50 gives ScaleX 2.
            SignalI s = new SignalI(newNs, ScaleX * data.Length / newNs, ScaleY);
            s.OffsetX = OffsetX;
            s.OffsetY = OffsetY;

			if (newNs == data.Length)
			{
				// Same length, copy the samples unchanged
				Array.Copy(data, s.data, data.Length);
			}
            else if (newNs > data.Length)
            {
                // Upsampling interpolates linearly between neighbouring samples. For example, 3
                // samples to 8 gives scale 4: source segment 0 fills targets 0 to 4 and segment 1
                // fills targets 4 to 7.
                scale = (float)newNs / (float)(data.Length - 1);

                int x2 = 0;
                for (int i = 0; i < data.Length - 1; i++)
                {
                    int x1 = x2;
                    x2 = (int)(scale * (i + 1));

                    for (int j = x1; j <= x2 && j < newNs; j++)
                    {
                        s.data[j] = (int)(data[i] + (data[i + 1] - data[i]) * (j - x1) / scale);
                    }
                }
            }
            else
            {
                // Downsampling averages a window around each target's centre. For example, 100
                // samples to 10 gives scale 10: target 0 averages samples 0 to 5 and target 1
                // averages samples 5 to 15.
                scale = (float)data.Length / (float)newNs;

                s.data[0] = ArrayTools.Average(data, 0, (int)(scale / 2));
                s.max = cmax = s.data[0];
                s.min = cmax;
                for (int j = 1; j < newNs; j++)
                {
                    s.data[j] = ArrayTools.Average(data, (int)((j - 0.5f) * scale), (int)((j + 0.5f) * scale));
                }
            }

            return s;
        }

		public override void ExtendLeft(int numSamples, double value)
		{
			// The value in units is quantized to a raw sample with the same rounding as ConvertY.
			ExtendLeft(numSamples, (int)ConvertY(value));
		}
		
		public void ExtendLeft(int numSamples, int value)
        {
			if (data == null)
			{
			    // When there is no data yet, a new array of numSamples is created and filled with
			    // value. A fresh array is already zero, so a zero value needs no fill.
			    data = new int[numSamples];
			    if (value != 0) ArrayTools.SetValue(data, value);
			}
			else
			{
                ArrayTools.ExtendLeft(ref data, numSamples, value);
            }

			dataArray = data;
			// OffsetX moves left by the added span so the existing samples keep their X positions.
			OffsetX = OffsetX - numSamples * x.Scale;
			updated = false;
        }

		public override void ExtendRight(int numSamples, double value)
		{
			ExtendRight(numSamples, (int)ConvertY(value));
		}
		
		public void ExtendRight(int numSamples, int value)
		{
			if (data == null)
			{
				data = new int[numSamples];
				if (value != 0) ArrayTools.SetValue(data, value);
			}
			else
			{
				ArrayTools.ExtendRight(ref data, numSamples, value);
			}

			dataArray = data;
			// Extending on the right leaves OffsetX unchanged, since the first sample does not
			// move.
			updated = false;
		}

		public override void TruncateLeft(int numSamples)
		{
			ArrayTools.TruncateLeft(ref data, numSamples);
			dataArray = data;
			updated = false;
			// Dropping samples on the left moves the start forward by their span, so the remaining
			// samples keep their X positions.
			OffsetX = OffsetX + numSamples * x.Scale;
		}

		public override void TruncateRight(int numSamples)
		{
			ArrayTools.TruncateRight(ref data, numSamples);
			dataArray = data;
			updated = false;
		}
		#endregion

		protected override Signal clone() { return new SignalI(this, true); }
		/// <summary>
		/// The empty clone copies only the base properties and marks the cache stale.
		/// cloneEmpty(capacity) then installs a zeroed array through the Data setter.
		/// </summary>
		protected override Signal cloneEmpty() { return new SignalI(this, false); }
        protected override Signal cloneEmpty(int capacity) { return new SignalI(this, false) { Data = new int[capacity] }; }
        protected override Signal resample(int numSamples) { return Resample(numSamples); }
	}
}
