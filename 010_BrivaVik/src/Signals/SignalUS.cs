/*
 * Holds a signal as unsigned 16-bit raw samples plus linear x and y mappings (offset and scale)
 * that turn sample indices and raw values into physical units. Each operator clones its operand
 * and then runs an in-place method on the copy, so the operands themselves are left unchanged.
 * Constructors from other sample types re-centre values around 0x8000 and adjust the y offset and
 * scale so each sample keeps its physical value, up to the precision lost in the conversion. Raw
 * minimum and maximum are cached and guarded by the inherited updated flag: methods that change
 * samples clear it, and RangeY and Draw call Update when it is stale. Save and Load use a
 * versioned binary layout with GZip-compressed samples, and ISerializable support is provided
 * alongside.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;

using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik.Signals
{
    /// <summary>
    /// Binary serialization writes through GetObjectData and reads back through the protected
    /// constructor that takes SerializationInfo, so the two must use the same keys.
    /// </summary>
    [Serializable]
    public class SignalUS : Signal1, ISerializable
    {
        /// <summary>
        /// Raw samples. Every assignment to this field also assigns the inherited dataArray, so
        /// both fields always refer to the same array.
        /// </summary>
        protected ushort[] data;
        /// <summary>
        /// Cached raw extremes; they describe the samples only while updated is true, and the y
        /// mapping is applied to them only when they are read.
        /// </summary>
        protected ushort max;
        protected ushort min;

        #region Operators
        /// <summary>
        /// Negation works through the y mapping alone: Invert flips the signs of y.Scale and
        /// y.Offset, so the raw samples and the cached min and max stay as they are.
        /// </summary>
        public static SignalUS operator -(SignalUS s)
        {
            SignalUS result;

            result = s.Clone();
            result.Invert();

            return result;
        }

        /// <summary>
        /// Gives exactly the same result as unary minus.
        /// </summary>
        public static SignalUS operator ~(SignalUS s)
        {
            SignalUS result;

            result = s.Clone();
            result.Invert();

            return result;
        }

        /// <summary>
        /// Raw samples of s1 are added element by element into a copy of s0 by ArrayTools.AddI; the
        /// y scale and offset of s1 are not consulted.
        /// </summary>
        public static SignalUS operator +(SignalUS s0, SignalUS s1)
        {
            SignalUS result;

            result = s0.Clone();
            result.Add(s1);

            return result;
        }

        /// <summary>
        /// Only y.Offset moves, so a physical value v becomes v + offset without touching any
        /// sample.
        /// </summary>
        public static SignalUS operator +(SignalUS s, double offset)
        {
            SignalUS result;

            result = s.Clone();
            result.Add(offset);

            return result;
        }

        public static SignalUS operator -(SignalUS s0, SignalUS s1)
        {
            SignalUS result;

            result = s0.Clone(); // Clone
            result.Subtract(s1);

            return result;
        }

        /// <summary>
        /// Appends s1 after a copy of s0; Concatenate throws ArgumentException unless x scale, y
        /// scale and y offset match exactly.
        /// </summary>
        public static SignalUS operator &(SignalUS s0, SignalUS s1)
        {
            SignalUS result;

            result = s0.Clone();
            result.Concatenate(s1);

            return result;
        }

        /// <summary>
        /// Multiplies y.Scale, so physical values scale while raw samples stay fixed.
        /// </summary>
        public static SignalUS operator *(SignalUS s, double scale)
        {
            SignalUS result;

            result = s.Clone();
            result.Scale(scale);

            return result;
        }

        /// <summary>
        /// Dividing by 0 gives 1d / 0, which is infinity, as the y scale.
        /// </summary>
        public static SignalUS operator /(SignalUS s, double scale)
        {
            SignalUS result;

            result = s.Clone();
            result.Scale(1d / scale);

            return result;
        }

        /// <summary>
        /// Both shift operators use the inherited Shift; &lt;&lt; passes the negated count, so s
        /// &lt;&lt; 3 equals s &gt;&gt; -3.
        /// </summary>
        public static SignalUS operator >>(SignalUS s, int i)
        {
            SignalUS result;

            result = s.Clone();
            result.Shift(i);

            return result;
        }

        public static SignalUS operator <<(SignalUS s, int i)
        {
            SignalUS result;

            result = s.Clone();
            result.Shift(-i);

            return result;
        }

        // Explicit conversions
        public static explicit operator SignalUS(SignalSB s)
        {
            // Each explicit conversion delegates to Convert, which picks the route based on the
            // runtime type.
            return Convert(s);
        }

        public static explicit operator SignalUS(SignalB s)
        {
            return Convert(s);
        }

        public static explicit operator SignalUS(SignalS s)
        {
            return Convert(s);
        }

        public static explicit operator SignalUS(SignalI s)
        {
            return Convert(s);
        }

        public static explicit operator SignalUS(SignalF s)
        {
            return Convert(s);
        }

        public static explicit operator SignalUS(SignalD s)
        {
            return Convert(s);
        }
        #endregion

        #region Conversions
        /// <summary>
        /// Dispatches on the runtime type: 8-bit sources pass through an intermediate SignalS,
        /// while the wider types use the matching constructor below. A null argument throws
        /// ArgumentNullException, and any other type throws an Exception that names the source
        /// type.
        /// </summary>
        public static SignalUS Convert(Signal s)
        {
            if (s == null)
                throw new ArgumentNullException("s");

            if (s is SignalSB) return new SignalUS(new SignalS((SignalSB)s));
            if (s is SignalB) return new SignalUS(new SignalS((SignalB)s));
            if (s is SignalS) return new SignalUS((SignalS)s);
            // The same instance comes back, not a copy, so changing the result also changes the
            // argument.
            if (s is SignalUS) return (SignalUS)s;
            if (s is SignalI) return new SignalUS((SignalI)s);
            if (s is SignalF) return new SignalUS((SignalF)s);
            if (s is SignalD) return new SignalUS((SignalD)s);

            throw new Exception("BrivaVik.Signals.SignalUS.Convert: " + s.GetType().Name + " to " + typeof(SignalUS).Name);
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Averages the raw samples first and then maps the mean once. For example, a raw mean of
        /// 1000 with y.Scale 0.01 and y.Offset -327.68 gives -317.68.
        /// </summary>
        public static double Average(SignalUS s)
        {
            return (ArrayTools.Average(s.Data, 0, s.Data.Length - 1) * s.y.Scale) + s.y.Offset;
        }

        /// <summary>
        /// Range ends are turned into sample indices with ConvertX before averaging; in the
        /// overload below, start and end are x values.
        /// </summary>
        public static double Average(SignalUS s, RangeD range)
        {
            return (ArrayTools.Average(s.Data, s.ConvertX(range.Low), s.ConvertX(range.High)) * s.y.Scale) + s.y.Offset;
        }

        public static double Average(SignalUS s, double start, double end)
        {
            return (ArrayTools.Average(s.Data, s.ConvertX(start), s.ConvertX(end)) * s.y.Scale) + s.y.Offset;
        }

        /// <summary>
        /// A single element is returned as it is, not cloned. With several elements, joining
        /// happens in the ushort domain only when every neighbouring pair shares x scale, y scale
        /// and y offset. Otherwise each element is converted to SignalD, joined there and converted
        /// back, which re-quantizes with a y scale derived from the combined range.
        /// </summary>
        public static SignalUS Concatenate(params SignalUS[] l)
        {
            if (l == null)
                throw new ArgumentNullException("l");
            if (l.Length < 1)
                throw new ArgumentException("At least 2 SignalUS are nedded", "l");

            if (l.Length == 1) return l[0];

            // Because equality is tested between neighbours, b stays true only when all elements
            // share the three values.
            bool b = true;
            for (int i = 1; i < l.Length; i++)
            {
                if (l[i - 1].x.Scale != l[i].x.Scale)
                {
                    b = false;
                    break;
                }

                if (l[i - 1].y.Scale != l[i].y.Scale)
                {
                    b = false;
                    break;
                }

                if (l[i - 1].y.Offset != l[i].y.Offset)
                {
                    b = false;
                    break;
                }
            }

            if (b)
            {
                SignalUS result = l[0].Clone();
                for (int i = 1; i < l.Length; i++)
                {
                    result.Concatenate(l[i]);
                }

                return result;
            }

            SignalD tmp = SignalD.Convert(l[0]);
            for (int i = 1; i < l.Length; i++)
            {
                tmp.Concatenate(SignalD.Convert(l[i]));
            }
            return Convert(tmp);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves data null; later Load, Data or ExtendLeft/ExtendRight supply the samples.
        /// </summary>
        public SignalUS()
        {
        }

        public SignalUS(SignalUS s)
            : this(s, true)
        {
        }

        /// <summary>
        /// With copyData false, only what the base constructor copies (the mappings) is kept, data
        /// remains null and the cache is marked stale; cloneEmpty and the x-range constructor rely
        /// on this.
        /// </summary>
        protected SignalUS(SignalUS s, bool copyData)
            : base(s)
        {
            if (copyData)
            {
                // The array is cloned so the copy and the source can change independently; the
                // cached extremes stay valid because the samples are identical.
                this.dataArray = this.data = (ushort[])s.data.Clone();
                min = s.min;
                max = s.max;
                return;
            }

            this.updated = false;
        }

        /// <summary>
        /// A signed 16-bit sample becomes unsigned by adding 0x8000, and the offset drops by 0x8000
        /// steps to compensate. For example, short -100 with scale 0.5 and offset 0 gives raw 32668
        /// and offset -16384, and -16384 + 32668*0.5 = -50, as before.
        /// </summary>
        public SignalUS(SignalS s)
            : base(s)
        {
            y.Offset = s.OffsetY - (0x8000 * s.ScaleY);

            data = new ushort[s.Data.Length];
            dataArray = data;

            for (int i = 0; i < s.Data.Length; i++)
            {
                // short + 0x8000 is computed as int in the range 0..65535, so the cast never
                // wraps.
                data[i] = (ushort)(s.Data[i] + 0x8000);
            }

            updated = false;
        }

        /// <summary>
        /// Only the upper 16 bits of each int survive (&gt;&gt; 16), so the scale grows by 65536 to
        /// match. For example, 0x12345 keeps the value 1 and is stored as 32769, and the low 16
        /// bits are dropped.
        /// </summary>
        public SignalUS(SignalI s)
            : base(s)
        {
            y.Scale = s.ScaleY * 65536;
            y.Offset -= 0x8000 * y.Scale;

            data = new ushort[s.Data.Length];
            dataArray = data;

            for (int i = 0; i < s.Data.Length; i++)
            {
                data[i] = (ushort)((s.Data[i] >> 16) + 0x8000);
            }

            updated = false;
        }

        /// <summary>
        /// The scale is chosen from the largest absolute value in the source range m, so that -m
        /// maps to raw 0. For example, with m = 1 the scale is 1/32768, and 0.5 is stored as 16384
        /// + 32768 = 49152; m itself would give 65536, which Math.Min caps at 65535.
        /// </summary>
        public SignalUS(SignalF s)
            : base(s)
        {
            double m = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
            y.Scale = m / 32768;
            y.Offset = -0x8000 * y.Scale;

            data = new ushort[s.Data.Length];
            dataArray = data;

            for (int i = 0; i < s.Data.Length; i++)
            {
                data[i] = (ushort)Math.Min(65535d, s.Data[i] / ScaleY + 0x8000);
            }

            updated = false;
        }

        /// <summary>
        /// Same quantization as the SignalF constructor; a source with null Data leaves data null
        /// but still sets the new mappings.
        /// </summary>
        public SignalUS(SignalD s)
            : base(s)
        {
            double m = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
            y.Scale = m / 32768;
            y.Offset = -0x8000 * y.Scale;

            if (s.Data != null)
            {
                data = new ushort[s.Data.Length];
                dataArray = data;

                for (int i = 0; i < s.Data.Length; i++)
                {
                    data[i] = (ushort)Math.Min(65535d, s.Data[i] / ScaleY + 0x8000);
                }
            }

            updated = false;
        }

        /// <summary>
        /// Samples start as zeros; min and max keep their default 0, which matches that content.
        /// </summary>
        public SignalUS(int numPoints)
            : this()
        {
            this.data = new ushort[numPoints];
            this.dataArray = data;
        }

        public SignalUS(int numPoints, double scaleX, double scaleY)
            : this(numPoints)
        {
            this.x.Scale = scaleX;
            this.y.Scale = scaleY;
        }

        /// <summary>
        /// Spreads numPoints samples across the range starting at Low; for example, a range of
        /// length 1 with 100 points gives an x scale of 0.01.
        /// </summary>
        public SignalUS(int numPoints, RangeD RangeX, double scaleY)
            : this(numPoints)
        {
            this.x.Offset = RangeX.Low;
            this.x.Scale = RangeX.Length / numPoints;
            this.y.Scale = scaleY;
        }

        /// <summary>
        /// Creates new <see cref="BrivaVik.Signals.SignalUS"/>
        /// </summary>
        /// <param name="numSamples">Number of samples</param>
        /// <param name="scaleX">Time between samples in seconds</param>
        /// <param name="scaleY">Volts between quantitization levels</param>
        public SignalUS(int numSamples, double scaleX, double scaleY, ushort[] data)
            : this(numSamples)
        {
            this.x.Scale = scaleX;
            this.y.Scale = scaleY;
            // min and max start at data[0], so data must be non-empty and hold at least numSamples
            // values; any values beyond numSamples are ignored.
            min = max = data[0];

            for (int i = 0; i < numSamples; i++)
            {
                this.data[i] = data[i];
                max = Math.Max(max, data[i]);
                min = Math.Min(min, data[i]);
            }
        }

        /// <summary>
        /// The given array is stored by reference, not copied, so later writes by the caller show
        /// through; min and max are not computed here.
        /// </summary>
        public SignalUS(double offsetX, double scaleX, double offsetY, double scaleY, ushort[] data)
        {
            this.x.Offset = offsetX;
            this.x.Scale = scaleX;
            this.y.Offset = offsetY;
            this.y.Scale = scaleY;
            this.data = data;
            this.dataArray = data;
        }

        /// <summary>
        /// All state comes from Load, which throws if the stream does not start with this type's
        /// name.
        /// </summary>
        public SignalUS(BinaryReader br)
            : this()
        {
            Load(br);
        }

        /// <summary>
        /// end is exclusive: the copy holds s.data[start] through s.data[end - 1], with the
        /// mappings copied unchanged.
        /// </summary>
        public SignalUS(SignalUS s, int start, int end)
            : this()
        {
            if (s == null)
                throw new ArgumentNullException("s");
            if (start < 0)
                throw new ArgumentOutOfRangeException("start", "Start can't be negative");

            if (end > s.data.Length)
                throw new ArgumentOutOfRangeException("end", "End must be smaller than this.data.Length");

            x.Offset = s.x.Offset;
            x.Scale = s.x.Scale;
            y.Offset = s.y.Offset;
            y.Scale = s.y.Scale;
            
            int l = end - start;
            this.dataArray = this.data = new ushort[l];

            Array.Copy(s.data, start, this.data, 0, l);
        }

        /// <summary>
        /// Converts x values to indices using the copied x scale, while x.Offset is set to start
        /// exactly. For example, with source offset 0, scale 0.1, start 0.25 and end 0.95, s0 = 2
        /// and s1 = 9, so indices 2 to 8 are copied.
        /// </summary>
        public SignalUS(SignalUS s, double start, double end)
            : this(s, false)
        {
            if (s == null)
                throw new ArgumentNullException("s");

            x.Offset = start;
            int s0 = (int)((start - s.x.Offset) / x.Scale);
            int s1 = (int)((end - s.x.Offset) / x.Scale);

            if (s0 < 0)
                throw new ArgumentOutOfRangeException("start");
            // An end that lands exactly one past the last sample is pulled back to the last index,
            // which is itself then excluded by the loop.
            if (s1 == s.data.Length) s1 -= 1;
            if (s1 >= s.data.Length)
                throw new ArgumentOutOfRangeException("end");

            int l = s1 - s0;
            this.dataArray = this.data = new ushort[l];
            min = max = s.data[s0];

            try
            {
                for (int i = s0, j = 0; i < s1; i++, j++)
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

        /// <summary>
        /// Reads the same keys that GetObjectData writes: "data", "min" and "max".
        /// </summary>
        protected SignalUS(SerializationInfo info, StreamingContext context):
            base(info,context)
        {
            this.dataArray = this.data = (ushort[])info.GetValue("data", typeof(ushort[]));
            min = info.GetUInt16("min");
            max = info.GetUInt16("max");
        }
        #endregion
        #region Properties
        /// <summary>
        /// Recomputes the raw extremes if they are stale, then maps them through the y mapping.
        /// </summary>
        public override RangeD RangeY
        {
            get
            {
                if (!updated) Update();
                return ConvertY(new RangeUS(min, max));
            }
        }

        /// <summary>
        /// The physical span of the whole raw range 0..65535 under the current mapping, independent
        /// of the actual samples.
        /// </summary>
        public RangeD TotalRangeY
        {
            get
            {
                return ConvertY(new RangeUS(0, 65535));
            }
        }

        /// <summary>
        /// The setter stores the array by reference, keeps dataArray in step and marks min and max
        /// stale; null throws ArgumentNullException.
        /// </summary>
        public ushort[] Data
        {
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                this.dataArray = this.data = value;
                updated = false;
            }
            get
            {
                return data;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Goes through the virtual clone, which runs the copy constructor with the samples copied.
        /// </summary>
        public SignalUS Clone()
        {
            return (SignalUS)clone();
        }

        public SignalUS CloneEmpty()
        {
            return (SignalUS)cloneEmpty();
        }

        /// <summary>
        /// For null or empty data, min and max keep their previous values, but the flag is still
        /// set.
        /// </summary>
        public override void Update()
        {
            if (data != null && data.Length != 0)
            {
                this.max = this.min = data[0];

                for (int i = 1; i < data.Length; i++)
                {
                    max = Math.Max(max, data[i]);
                    min = Math.Min(min, data[i]);
                }
            }
            updated = (true);
        }

        /// <summary>
        /// Array.Resize truncates the array or pads it with zeros, and it creates a new array, so
        /// dataArray has to be assigned again.
        /// </summary>
        public override void Resize(int newSize)
        {
            UnwrapC();

            Array.Resize(ref data, newSize);
            dataArray = data;
        }

        public double ConvertY(ushort s)
        {
            return y.Offset + (s * y.Scale);
        }

        /// <summary>
        /// Inverse of the ushort overload, rounded to the nearest level; for example, with offset
        /// -327.68 and scale 0.01, the value 0 maps to 32768.
        /// </summary>
        public ushort ConvertY(double d)
        {
            return (ushort)Math.Round((d - y.Offset) / y.Scale);
        }

        public RangeD ConvertY(RangeUS s)
        {
            return y.Offset + s * y.Scale;
        }

        public RangeUS ConvertY(RangeD d)
        {
            return RangeUS.Round((d - y.Offset) / y.Scale);
        }

        // Update by only reading the required samples
        public override RangeD GetRangeY(RangeD rangeX)
        {
            return GetRangeY(rangeX.Low, rangeX.High);
        }

        /// <summary>
        /// If the start index is past the end index, the range is treated as wrapping around the
        /// buffer. For example, with 1000 samples, l = 900 and h = 100 combine samples 900..999
        /// with 0..100.
        /// </summary>
        public override RangeD GetRangeY(double start, double end)
        {
            int l = ConvertX(start), h = ConvertX(end);

            if (l > h)
            {
                RangeUS r= ArrayTools.Range(data, l, data.Length-1).Union(ArrayTools.Range(data, 0, h));
                return y.Offset + r *y.Scale;
            }
            else
            {
                return y.Offset + ArrayTools.Range(data, l, h) * y.Scale;
            }
        }

        /// <summary>
        /// x here is a sample index, not an x value.
        /// </summary>
        public override double GetValue(int x)
        {
            return ConvertY(data[x]);
        }

        /// <summary>
        /// Maps the visible part of the signal to pixels. When there are more samples than pixel
        /// columns, samples are grouped per column (min/max span or average); otherwise consecutive
        /// samples are joined by lines.
        /// </summary>
        public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods drawType)
        {
            if (data == null)
                return;
            if (data.Length == 0)
                return;

            if (!updated) Update();

            // X axis
            if (!rangeX.Intersects(RangeX)) return;
            // rx is the part of the requested x window that the signal covers; rs holds its sample
            // indices and rp its pixel columns.
            RangeD rx = rangeX.Intersection(RangeX);

            RangeI rs = new RangeI(ConvertX(rx.Low), ConvertX(rx.High));
            RangeI rp = new RangeI((int)(canvas.Left + (((rx.Low - rangeX.Low) / rangeX.Length) * ((double)(canvas.Right - canvas.Left)))),
                        (int)(canvas.Left + (((rx.High - rangeX.Low) / rangeX.Length) * ((double)(canvas.Right - canvas.Left)))));

            // Drawing stops when the covered columns lie outside the clip rectangle; otherwise
            // clipx is narrowed to their overlap.
            RangeI clipx = new RangeI(clip.Left, clip.Right);

            if (!rp.Intersects(clipx))
                return;

            clipx = rp.Intersection(clipx);

            // Y axis
            if (!rangeY.Intersects(RangeY)) // Nothing to draw
                return;

            // Factor to convert to pixels
            double fy = (canvas.Top - canvas.Bottom) / rangeY.Length;
            // fy is negative because pixel y grows downward, so rangeY.Low lands on canvas.Bottom
            // and rangeY.High on canvas.Top.
            double oy = canvas.Bottom - rangeY.Low * fy;

            // Folds the y mapping into the pixel mapping, so each raw sample needs only one step:
            // pixel = noy + raw * nfy.
            double nfy
                  = y.Scale * fy;
            double noy
                  = oy + y.Offset * fy;

            // Catches cases such as a zero-length rangeY, which makes fy and everything derived
            // from it infinite or NaN.
            if (double.IsNaN(nfy) || double.IsInfinity(nfy))
                throw new BrivaVikException("SignalUS: Scale'ish is too small");
            if (double.IsNaN(noy) || double.IsInfinity(noy))
                throw new BrivaVikException("SignalUS: Offset'ish is too small");


            // delta is the number of samples per pixel column; for example, 10000 samples on 500
            // pixels gives 20.
            if (data.Length > canvas.Width)
            {
                float delta = (float)data.Length / canvas.Width;

                if (drawType == DrawingMethods.Line)
                {
                    // Line mode starts at the first clipped column; each column covers samples
                    // from the previous bucket end to (x + 1) * delta and draws their min-to-max
                    // span as a vertical line.
                    int i = (int)(Math.Max(0, clip.Left - canvas.Left) * delta);
                    i = Math.Min(i, data.Length - 1);
                    for (int x = Math.Max(0, clip.Left - canvas.Left); x <= clip.Right; x++)
                    {
                        int from = i;
                        i = Math.Min((int)((x + 1) * delta), data.Length - 1);
                        RangeD r;
                        int p0, p1;

                        r = noy + ArrayTools.Range(data, from, i) * nfy;
                        p0 = (int)(r.Low);
                        p1 = (int)(r.High);

                        // A span of 0 or 1 pixel is drawn as a one-pixel horizontal segment, so
                        // flat stretches still show.
                        if (p1 - p0 >= 0 && p1 - p0 < 2)
                        {
                            g.DrawLine(pen, canvas.Left + x, p0, canvas.Left + x + 1, p0);
                        }
                        else
                        {
                            g.DrawLine(pen, canvas.Left + x, p0, canvas.Left + x, p1);
                        }
                    }
                }
                else if (drawType == DrawingMethods.Average)
                {
                    // Average mode walks the full canvas width. Each column averages from the
                    // previous bucket end to (x + 0.5) * delta and draws a line from the previous
                    // column's average to its own.
                    int i = (int)(delta / 2f);
                    int p0;
                    int p1 = (int)(noy + ArrayTools.Average(data, 0, i) * nfy);

                    for (int x = 1; x <= canvas.Width; x++)
                    {
                        int from = Math.Min(i, data.Length - 1);
                        i = Math.Min((int)((x + 0.5f) * delta), data.Length - 1);
                        p0 = p1;
                        p1 = (int)(noy + ArrayTools.Average(data, from, i) * nfy);
                        g.DrawLine(pen, canvas.Left + x - 1, p0, canvas.Left + x, p1);
                    }
                }
            }
            else
            {
                // ds is pixels per x unit and dxp pixels per sample.
                double ds = canvas.Width / rangeX.Length;
                float dxp = (float)(ds * x.Scale);
                int xp0;

                xp0 = canvas.Left + (int)Math.Round((ConvertX(rs.Low) - rangeX.Low) * ds);
                // If the first sample falls to the right of the left edge, one earlier sample is
                // included so the line enters from the edge; the last index is likewise extended
                // by one, capped at the final sample.
                if (xp0 > canvas.Left && rs.Low > 0) { rs.Low--; xp0 = canvas.Left + (int)Math.Round((ConvertX(rs.Low) - rangeX.Low) * ds); }

                rs.High = Math.Min(data.Length-1, rs.High + 1);

                int xp1 = xp0;
                int xp = (int)(noy + (data[rs.Low]) * nfy);

                // Pixel x positions are recomputed from xp0 as i * dxp, rather than by adding dxp
                // each time, so rounding does not build up along the line.
                for (uint i = 1; i < rs.Length + 1; i++)
                {
                    int xp2 = xp1;
                    xp1 = xp0 + (int)(i * dxp);
                    int yp = xp;
                    xp = (int)(noy + (data[rs.Low + i]) * nfy);

                    g.DrawLine(pen, xp2, yp, xp1, xp);
                }
            }
        }

        /// <summary>
        /// Because the raw samples and cached extremes are kept, a physical value v simply becomes
        /// -v.
        /// </summary>
        public override void Invert()
        {
            y.Offset = -y.Offset;
            y.Scale = -y.Scale;
        }

        public override void Concatenate(Signal s)
        {
            if (s is SignalUS)
                Concatenate((SignalUS)s);
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// The mappings must match exactly, otherwise ArgumentException is thrown; a null or empty
        /// source is a no-op. Cached extremes are merged only when both sides are current,
        /// otherwise they are marked stale. OnChanged is raised after appending.
        /// </summary>
        public void Concatenate(SignalUS s)
        {
            if (s.x.Scale != this.x.Scale)
                throw new ArgumentException("SignalUS instance has a different x.Scale", "s");
            if (s.y.Offset != this.y.Offset)
                throw new ArgumentException("SignalUS instance has a different y.Offset", "s");
            if (s.y.Scale != this.y.Scale)
                throw new ArgumentException("SignalUS instance has a different y.Scale", "s");

            if (s.Data == null || s.Data.Length == 0)
                return;

            int l = data.Length;

            Array.Resize(ref data, l + s.data.Length);
            Array.Copy(s.data, 0, data, l, s.data.Length);

            dataArray = data;

            if (updated && s.updated)
            {
                if (s.min < min)
                    min = s.min;
                if (s.max > max)
                    max = s.max;
            }
            else
                updated = false;

            OnChanged(this, null);
        }

        /// <summary>
        /// Works on raw values only; the other signal's mapping is ignored, and this signal's
        /// extremes are marked stale.
        /// </summary>
        public void Add(SignalUS s)
        {
            ArrayTools.AddI(data, s.data);
            updated = false;
        }

        /// <summary>
        /// Only the mapping changes, so the raw min and max stay valid.
        /// </summary>
        public override void Add(double offset)
        {
            y.Offset += offset;
        }

        public void Subtract(SignalUS s)
        {
            ArrayTools.SubtractI(data, s.data);
            updated = false;
        }

        public override void Scale(double scale)
        {
            y.Scale *= scale;
        }

        public override void Stretch(double scale, double center)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The result covers the same duration. For example, 1000 samples at 0.001 resampled to 250
        /// get an x scale of 0.004. Fewer samples are made by averaging windows around i * delta,
        /// an equal count is copied, and more samples are made by linear interpolation.
        /// </summary>
        public SignalUS Resample(int numSamples)
        {
            if (numSamples < 1)
                throw new ArgumentOutOfRangeException();

            SignalUS result;
            
            result = new SignalUS(numSamples, x.Scale * data.Length / numSamples, y.Scale);
            result.x.Offset = x.Offset;
            result.y.Offset = y.Offset;
            if (numSamples < data.Length)
            {
                float delta = (float)data.Length / numSamples;
                // The first window covers only half a window, from index 0 up to delta / 2.
                result.data[0] = ArrayTools.Average(data, 0, (int)(delta / 2f));
                result.max = result.min = result.data[0];
                for (int i = 1; i < numSamples; i++)
                {
                    result.data[i] = ArrayTools.Average(data, 
                        (int)((i - 0.5f) * delta), 
                        (int)((i + 0.5f) * delta));
                    result.max = Math.Max(result.max, result.data[i]);
                    result.min = Math.Min(result.min, result.data[i]);
                }
            }
            else if (numSamples == data.Length)
            {
                Array.Copy(data, result.data, data.Length);
                result.min = min;
                result.max = max;
                return result;
            }
            else
            {   // numSamples> data.Length
                // delta is output samples per input interval. For example, 5 inputs to 9 outputs
                // gives 2.25: interval 0 fills outputs 0..2, interval 1 fills 2..4, interval 2
                // fills 4..6 and interval 3 fills 6..8.
                float delta = numSamples / ((float)(data.Length - 1));
                int i = 0;
                
                for (int d = 0; d < data.Length - 1; d++)
                {
                    int from = i;
                    i = (int)((d + 1) * delta);
                    for (int j = from; j <= i && j < numSamples; j++)
                    {
                        result.data[j] = (ushort)(data[d] + ((data[d + 1] - data[d]) * (j - from) / delta));
                    }
                }

                // Interpolated values lie between neighbouring source samples, so the source
                // extremes carry over.
                result.min = min;
                result.max = max;
                
            }
            return result;
        }

        /// <summary>
        /// The raw value travels through short with unchecked casts and is cast back to ushort in
        /// the overload, which keeps the bit pattern.
        /// </summary>
        public override void ExtendLeft(int numSamples, double value)
        {
            ExtendLeft(numSamples, unchecked((short)ConvertY(value)));
        }

        /// <summary>
        /// Only works on a signal without data; otherwise it throws NotImplementedException.
        /// x.Offset moves left by numSamples * x.Scale so that existing x positions are kept.
        /// </summary>
        public void ExtendLeft(int numSamples, short value)
        {
            if (this.data == null)
            {
                data = new ushort[numSamples];
                if (value != 0)
                    ArrayTools.SetValue(data, unchecked((ushort)value));
            }
            else
                throw new NotImplementedException();

            this.dataArray = data;

            x.Offset -= numSamples * x.Scale;
            updated = false; // Max and Min are not updates
        }

        public override void ExtendRight(int numSamples, double value)
        {
            ExtendRight(numSamples, ConvertY(value));
        }

        /// <summary>
        /// A null array is replaced by a new one filled with value; otherwise
        /// ArrayTools.ExtendRight appends numSamples copies of value. x.Offset stays the same.
        /// </summary>
        public void ExtendRight(int numSamples, ushort value)
        {
            if (this.data == null)
            {
                data = new ushort[numSamples];
                if (value != 0)
                    ArrayTools.SetValue(data, value);
            }
            else
                ArrayTools.ExtendRight(ref data, numSamples, value);

            this.dataArray = data;

            updated = false; // Max and Min are not updates
        }

        /// <summary>
        /// x.Offset moves forward so the remaining samples keep their x positions; for example,
        /// dropping 10 samples at 0.001 adds 0.01.
        /// </summary>
        public override void TruncateLeft(int numSamples)
        {
            ArrayTools.TruncateLeft(ref data, numSamples);

            x.Offset += numSamples * x.Scale;
            updated = false; // Max and Min are not updates
            dataArray = data;
        }

        /// <summary>
        /// Samples are removed from the end, so x.Offset needs no change.
        /// </summary>
        public override void TruncateRight(int numSamples)
        {
            ArrayTools.TruncateRight(ref data, numSamples);

            updated = false; // Max and Min are not updates
            dataArray = data;
        }

        /// <summary>
        /// Reading RangeY here can run Update when the cache is stale.
        /// </summary>
        public override string ToString()
        {
            string s = GetType().ToString();

            if (data == null)
                s += "; no data";
            else if (data.Length == 0)
                s += "; empty array";
            else
                s += "; range x=[" + x.Unit.ToString(ConvertX(0)) + "," +
                        x.Unit.ToString(ConvertX(Data.Length - 1)) +
                    "," + Data.Length.ToString() + " pnts" +
                    ", range y=[" + y.Unit.ToString(RangeY.Low) + "," +
                        y.Unit.ToString(RangeY.High) + "]";

            return s;
        }
        #endregion
        protected override Signal clone()
        {
            return new SignalUS(this);
        }

        protected override Signal cloneEmpty()
        {
            return new SignalUS(this, false);
        }

        /// <summary>
        /// The new array is assigned through Data, which marks the zero-filled samples' extremes
        /// stale.
        /// </summary>
        protected override Signal cloneEmpty(int capacity)
        {
            SignalUS s = new SignalUS(this, false);
            s.Data = new ushort[capacity];
            return s;
        }


        protected override Signal resample(int numSamples)
        {
            return Resample(numSamples);
        }
        #region save & load
        /// <summary>
        /// Always writes version 1.3.
        /// </summary>
        public override void Save(BinaryWriter bw)
        {
            save_1_0(bw);
        }

        /// <summary>
        /// Layout: type full name, major 1, minor 3, base SaveData, then the sample count (0 ends
        /// the record when data is null), the compressed flag, and either the packed length plus
        /// GZip bytes or plain ushort values.
        /// </summary>
        protected void save_1_0(BinaryWriter bw)
        {
            bool compressed = true;

            bw.Write(typeof(SignalUS).FullName);
            bw.Write((byte)1); // Save file type/version
            bw.Write((byte)3);

            SaveData(bw);

            if (data == null)
            {
                bw.Write(0);
                return;
            }

            bw.Write(data.Length);
            bw.Write(compressed);
            if (compressed)
            {
                using (MemoryStream ms = new MemoryStream())
                using (ICSharpCode.SharpZipLib.GZip.GZipOutputStream p = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(ms))
                {
                    // Disposing bw0 also disposes the GZip stream, which finishes the compressed
                    // output; because IsStreamOwner is false, ms stays open so its length and
                    // bytes can still be read.
                    p.IsStreamOwner = false;
                    using (BinaryWriter bw0 = new BinaryWriter(p))
                    {
                        for (int i = 0; i < data.Length; i++)
                        {
                            bw0.Write(data[i]);
                        }
                    }

                    // The packed length comes before the bytes so Load knows exactly how many
                    // bytes belong to the compressed block.
                    bw.Write((int)ms.Length);
                    ms.WriteTo(bw.BaseStream);
                }
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    bw.Write(data[i]);
                }
            }
        }

        /// <summary>
        /// Checks the stored type name first, then reads the version bytes; only major version 1 is
        /// understood, and any other version throws BrivaVikFileVersionException.
        /// </summary>
        public void Load(BinaryReader br)
        {
            byte minorVer=0;

            long startPos = br.BaseStream.Position;

            br.PeekChar();
            if (br.ReadString() != typeof(SignalUS).FullName)
            {
                throw new Exception("Cannot load " + this.GetType().Name + " from this data!");
            }

            byte majorVer = br.ReadByte();
            minorVer = br.ReadByte();

            if (majorVer == 1)
            {
                load_1(br, minorVer);
                return;
            }

            throw new BrivaVikFileVersionException("Cannot load " + GetType().Name + ": File version is not supported (v" + majorVer + "." + minorVer + ")");
        }

        /// <summary>
        /// A count of 0 or less leaves data unchanged. Any failure during the read is rethrown as
        /// BrivaVikFileVersionException, and the minor version appears only in that message.
        /// </summary>
        protected void load_1(BinaryReader br, byte minorVer)
        {
            int length;

            try
            {
                LoadData(br); 

                length = br.ReadInt32();
                if (length > 0)
                {
                    bool compressed = br.ReadBoolean();

                    if (compressed)
                    {
                        int packedLength = br.ReadInt32();
                        if (packedLength < 0)
                            throw new InvalidDataException();

                        // Exactly packedLength bytes are copied into memory first, so
                        // decompression cannot read into whatever follows in br; a stream that
                        // ends early throws EndOfStreamException.
                        using (MemoryStream ms = new MemoryStream())
                        {
                            byte[] buffer = new byte[81920];
                            int left = packedLength;
                            while (left > 0)
                            {
                                int n = br.BaseStream.Read(buffer, 0, Math.Min(buffer.Length, left));
                                if (n <= 0)
                                    throw new EndOfStreamException();
                                ms.Write(buffer, 0, n);
                                left -= n;
                            }
                            ms.Position = 0;

                            using (BinaryReader br0 = new BinaryReader(new ICSharpCode.SharpZipLib.GZip.GZipInputStream(ms)))
                            {
                                data = ReadSamples(br0, length);
                            }
                        }
                    }
                    else
                    {
                        data = ReadSamples(br, length);
                    }

                    this.dataArray = this.data;
                }
            }
            catch (Exception)
            {
                throw new BrivaVikFileVersionException("Load error: " + GetType().Name + 
                    ": Cannot load this data with this version (v" + minorVer + ")");
            }

        }

        /// <summary>
        /// The buffer starts at no more than 65536 entries and doubles as samples arrive, so a
        /// large stored count does not allocate everything before the data is actually read. For
        /// example, 200000 samples grow the buffer 65536 → 131072 → 200000.
        /// </summary>
        private static ushort[] ReadSamples(BinaryReader reader, int length)
        {
            ushort[] samples = new ushort[Math.Min(length, 65536)];
            for (int i = 0; i < length; i++)
            {
                if (i == samples.Length)
                    Array.Resize(ref samples, (int)Math.Min(length, 2L * samples.Length));
                samples[i] = reader.ReadUInt16();
            }
            return samples;
        }

        /// <summary>
        /// The keys written here must match those read by the SerializationInfo constructor.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context); // forward the call to the base

            info.AddValue("min", min);
            info.AddValue("data", data);
            info.AddValue("max", max);
        }
        #endregion
    }
}
