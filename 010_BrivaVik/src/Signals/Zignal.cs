/*
 * Holds complex-valued signals in double (ZignalD) and single (ZignalF) precision on top of
 * Signal, and derives real SignalD or SignalF results from them: magnitude, phase, real and
 * imaginary parts. Each class keeps its samples in a typed data array and points the base
 * dataArray at the same array whenever it assigns it. Convert and the cross-precision constructors
 * move between the two precisions. RangeY, drawing, saving, resizing, inverting, stretching and
 * extending throw, while Scale works in place. The protected clone, cloneEmpty and resample
 * overrides supply Signal with copies of the right type.
 */
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;
using System.IO;
using System.Drawing;

namespace BrivaVik.Signals
{
    public abstract class Zignal : Signal
    {
        protected Zignal() : base() { }
        protected Zignal(Zignal s) : base(s) { }
    }

    public class ZignalD : Zignal
    {
        /// <summary>
        /// Typed sample store; every assignment to it also sets the base dataArray to the same
        /// array, and several of them mark updated false.
        /// </summary>
        protected ComplexDouble[] data;

        /// <summary>
        /// Builds a real SignalD of the same length from the per-sample magnitudes returned by
        /// ArrayTools.Magnitude, passing ScaleX, whereas Phase, Real and Imaginary pass RangeX to
        /// SignalD.
        /// </summary>
        public static SignalD Magnitude(ZignalD s)
        {
            SignalD res = new SignalD(s.data.Length, s.ScaleX, ArrayTools.Magnitude(s.data));
            res.Invalidate();
            return res;
        }
        /// <summary>
        /// The angle of each sample comes from Math.Atan2(Im, Re), in radians between -π and π. For
        /// example, 0+1i gives π/2 and -1+0i gives π.
        /// </summary>
        public static SignalD Phase(ZignalD s)
        {
            SignalD res = new SignalD(s.data.Length, s.RangeX);
            for (int i = 0; i < s.data.Length; i++)
                res.Data[i] = Math.Atan2(s.Data[i].Im, s.Data[i].Re);
            res.Invalidate();
            return res;
        }
        /// <summary>
        /// Copies the real part of each sample into a new SignalD with the same X range; Imaginary
        /// below does the same with the imaginary part.
        /// </summary>
        public static SignalD Real(ZignalD s)
        {
            SignalD res = new SignalD(s.data.Length, s.RangeX);
            for (int i = 0; i < s.data.Length; i++)
                res.Data[i] = s.data[i].Re;
            res.Invalidate();
            return res;
        }
        public static SignalD Imaginary(ZignalD s)
        {
            SignalD res = new SignalD(s.data.Length, s.RangeX);
            for (int i = 0; i < s.data.Length; i++)
                res.Data[i] = s.data[i].Im;
            res.Invalidate();
            return res;
        }
        /// <summary>
        /// Returns the argument itself when it is already a ZignalD, so changes to the result also
        /// change the input. A ZignalF is widened into a new ZignalD, null raises
        /// ArgumentNullException and any other Zignal subclass raises Exception.
        /// </summary>
        public static ZignalD Convert(Zignal s)
        {
            if (s == null)
                throw new ArgumentNullException("Zignal");
            if (s is ZignalF)
                return new ZignalD((ZignalF)s);
            if (s is ZignalD)
                return (ZignalD)s;
            throw new Exception("Convert of the type:"+s.GetType().Name+" to the type: "+typeof(ZignalD).Name+" is not standard.");
        }

        public ZignalD()
            : base()
        {
        }
        /// <summary>
        /// Keeps the caller's array rather than copying it, so later writes to that array show up
        /// in the signal.
        /// </summary>
        public ZignalD(ComplexDouble[] data)
            : this()
        {
            this.dataArray = this.data = data;
            this.updated = false;
        }
        public ZignalD(ZignalD s)
            : this(s, true)
        {
        }
        /// <summary>
        /// With copyData the samples are cloned into a new array. Without it, data and dataArray
        /// stay null, so the result has only what base(s) sets up until Data is assigned or
        /// cloneEmpty(int) allocates an array.
        /// </summary>
        protected ZignalD(ZignalD s, bool copyData)
            : base(s)
        {
            if (copyData)
            {
                dataArray = data = (ComplexDouble[])s.data.Clone();
                return;
            }
            updated = false;
        }
        public ZignalD(int numSamples)
            : base()
        {
            dataArray = data = new ComplexDouble[numSamples];
        }

        /// <summary>
        /// Fills a fresh array of equal length by casting each ZignalF sample to ComplexDouble.
        /// </summary>
        public ZignalD(ZignalF s)
            : base(s)
        {
            dataArray = data = new ComplexDouble[s.Data.Length];
            for (int i = 0; i < s.Data.Length; i++)
                data[i] = (ComplexDouble)s.Data[i];
            this.updated = false;
        }

        /// <summary>
        /// Reading RangeY always throws, so code that asks a signal for its Y range must not be
        /// given a complex signal.
        /// </summary>
        public override RangeD RangeY { get { throw new Exception("Range is undefined"); } }
        public override double ScaleY { get { return 2.0; } }
        /// <summary>
        /// The setter rejects null, points dataArray at the new array and marks the signal not
        /// updated. The getter returns the live array rather than a copy.
        /// </summary>
        public ComplexDouble[] Data { set { if (value == null) throw new ArgumentNullException(); dataArray = data = value; updated = false; } get { return data; } }
        public override void Update()
        {
            throw new Exception("This signal does not support drawing");
        }
        public override void Resize(int newSize)
        {
            throw new Exception("This signal can not be resized");
        }
        public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method)
        {
            throw new Exception("This signal does not support drawing");
        }
        public override void Invert()
        {
            throw new Exception("Range is undefined - signal may not be inverted");
        }
        public override void Stretch(double scale, double center)
        {
            throw new Exception("Range is undefined - signal may not be stretched");
        }
        /// <summary>
        /// Multiplies each sample in place by the real factor through ComplexDouble's
        /// multiplication operator.
        /// </summary>
        public override void Scale(double scale)
        {
            for (int i = 0; i < data.Length; i++)
                data[i] *= scale;
        }
        public override void ExtendLeft(int numSamples, double value)
        {
            throw new Exception("Range is undefined - signal may not be extended");
        }
        public override void ExtendRight(int numSamples, double value)
        {
            throw new Exception("Range is undefined - signal may not be extended");
        }
        public override void TruncateLeft(int numSamples)
        {
            // ArrayTools receives data by ref and may assign a different array to it, so dataArray
            // is re-pointed afterwards and the signal is marked not updated; TruncateRight follows
            // the same pattern.
            ArrayTools.TruncateLeft<ComplexDouble>(ref data, numSamples);
            dataArray = data; updated = false;
        }
        public override void TruncateRight(int numSamples)
        {
            ArrayTools.TruncateRight<ComplexDouble>(ref data, numSamples);
            dataArray = data; updated = false;
        }
        public override void Save(BinaryWriter bw)
        {
            throw new Exception("This signal does not support saving");
        }
        protected override Signal clone()
        {
            return new ZignalD(this, true);
        }
        protected override Signal cloneEmpty()
        {
            return new ZignalD(this, false);
        }
        /// <summary>
        /// Starts from an empty copy of this signal, then gives it a new array of the requested
        /// length and sets SampleCount to match. For example, a capacity of 512 yields 512
        /// default-valued samples.
        /// </summary>
        protected override Signal cloneEmpty(int capacity)
        {
            ZignalD s = new ZignalD(this, false);
            s.dataArray = s.data = new ComplexDouble[capacity];
            s.SampleCount = capacity;
            return s;
        }
        protected override Signal resample(int numSamples)
        {
            return Resample(numSamples);
        }
    }

    public class ZignalF : Zignal
    {
        protected ComplexSingle[] data;

        public static SignalF Magnitude(ZignalF s)
        {
            SignalF res = new SignalF(s.data.Length, s.ScaleX, ArrayTools.Magnitude(s.Data));
            res.Invalidate();
            return res;
        }
        /// <summary>
        /// Computes magnitudes for only the first len samples, so the result has len samples
        /// regardless of the source length.
        /// </summary>
        public static SignalF Magnitude(ZignalF s, int len)
        {
            SignalF res = new SignalF(len, s.ScaleX, ArrayTools.Magnitude(s.Data, len));
            res.Invalidate();
            return res;
        }
        public static SignalF Phase(ZignalF s)
        {
            // Whole-signal phase is the len overload called with the full length.
            return Phase(s, s.Data.Length);
        }
        /// <summary>
        /// Same Atan2(Im, Re) rule as ZignalD.Phase with the result cast to float. A len greater
        /// than Data.Length makes s.Data[i] raise IndexOutOfRangeException.
        /// </summary>
        public static SignalF Phase(ZignalF s, int len)
        {
            SignalF res = new SignalF(len, s.ScaleX);
            for (int i = 0; i < len; i++)
                res.Data[i] = (float)Math.Atan2(s.Data[i].Im, s.Data[i].Re);
            res.Invalidate();
            return res;
        }
        public static SignalF Real(ZignalF s)
        {
            SignalF res = new SignalF(s.data.Length, s.RangeX);
            for (int i = 0; i < s.data.Length; i++)
                res.Data[i] = s.data[i].Re;
            res.Invalidate();
            return res;
        }
        public static SignalF Imaginary(ZignalF s)
        {
            SignalF res = new SignalF(s.data.Length, s.RangeX);
            for (int i = 0; i < s.data.Length; i++)
                res.Data[i] = s.data[i].Im;
            res.Invalidate();
            return res;
        }
        

        /// <summary>
        /// Mirrors ZignalD.Convert: a ZignalF is returned as the same instance and a ZignalD is
        /// copied into a new single-precision signal.
        /// </summary>
        public static ZignalF Convert(Zignal s)
        {
            if (s == null)
                throw new ArgumentNullException("Zignal");
            if (s is ZignalF)
                return (ZignalF)s;
            if (s is ZignalD)
                return new ZignalF((ZignalD)s);
            throw new Exception("Convert of the type:" + s.GetType().Name + " to the type: " + typeof(ZignalF).Name + " is not standard.");
        }

        public ZignalF()
            : base()
        {
        }
        public ZignalF(ComplexSingle[] data)
            : this()
        {
            this.dataArray = this.data = data;
            this.updated = false;
        }
        public ZignalF(ZignalF s)
            : this(s, true)
        {
        }
        protected ZignalF(ZignalF s, bool copyData)
            : base(s)
        {
            if (copyData)
            {
                dataArray = data = (ComplexSingle[])s.data.Clone();
                return;
            }
            updated = false;
        }
        public ZignalF(int numSamples)
            : base()
        {
            dataArray = data = new ComplexSingle[numSamples];
        }

        /// <summary>
        /// Fills a fresh array by casting each ComplexDouble sample to ComplexSingle.
        /// </summary>
        public ZignalF(ZignalD s)
            : base(s)
        {
            dataArray = data = new ComplexSingle[s.Data.Length];
            for (int i = 0; i < s.Data.Length; i++)
                data[i] = (ComplexSingle)s.Data[i];
            this.updated = false;
        }

        public override RangeD RangeY { get { throw new Exception("Range is undefined"); } }
        public override double ScaleY { get { return 2.0; } }
        public ComplexSingle[] Data { set { if (value == null) throw new ArgumentNullException(); dataArray = data = value; updated = false; } get { return data; } }
        public override void Update()
        {
            throw new Exception("This signal does not support drawing");
        }
        public override void Resize(int newSize)
        {
            throw new Exception("This signal can not be resized");
        }
        public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method)
        {
            throw new Exception("This signal does not support drawing");
        }
        public override void Invert()
        {
            throw new Exception("Range is undefined - signal may not be inverted");
        }
        public override void Stretch(double scale, double center)
        {
            throw new Exception("Range is undefined - signal may not be stretched");
        }
        /// <summary>
        /// Scales the real and imaginary parts separately after casting the factor to float. For
        /// example, a factor of 2 turns 1.5-3i into 3-6i.
        /// </summary>
        public override void Scale(double scale)
        {
            for (int i = 0; i < data.Length; i++)
                data[i] = new ComplexSingle(data[i].Re * (float)scale, data[i].Im * (float)scale);
        }
        public override void ExtendLeft(int numSamples, double value)
        {
            throw new Exception("Range is undefined - signal may not be extended");
        }
        public override void ExtendRight(int numSamples, double value)
        {
            throw new Exception("Range is undefined - signal may not be extended");
        }
        /// <summary>
        /// Unlike ZignalD, truncating a single-precision signal throws at both ends.
        /// </summary>
        public override void TruncateLeft(int numSamples)
        {
            throw new Exception("Range is undefined - signal may not be truncated");
        }
        public override void TruncateRight(int numSamples)
        {
            throw new Exception("Range is undefined - signal may not be truncated");
        }
        public override void Save(BinaryWriter bw)
        {
            throw new Exception("This signal does not support saving");
        }
        protected override Signal clone()
        {
            return new ZignalF(this, true);
        }
        protected override Signal cloneEmpty()
        {
            return new ZignalF(this, false);
        }
        /// <summary>
        /// Same as ZignalD.cloneEmpty(int): a fresh ComplexSingle array of the requested length,
        /// with SampleCount set to match.
        /// </summary>
        protected override Signal cloneEmpty(int capacity)
        {
            ZignalF s = new ZignalF(this, false);
            s.dataArray = s.data = new ComplexSingle[capacity];
            s.SampleCount = capacity;
            return s;
        }
        protected override Signal resample(int numSamples)
        {
            return Resample(numSamples);
        }
    }
}
