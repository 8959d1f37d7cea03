/*
 * Holds two-dimensional sample grids as a double version (Signal2D) and a float version
 * (Signal2F), both built on Signal2. Sample indices map to coordinates through the x and y axis
 * objects' Offset and Scale. The z range comes from cached min and max fields, guarded by the
 * updated flag. Assigning Data swaps in a new grid and marks the cache stale, so the next RangeZ
 * read calls Update to rescan it. TruncateY cuts the second dimension to a coordinate window and
 * reassigns Data, which triggers that same rescan.
 */
using System;
using System.Linq;
using BrivaVik.Units;
using BrivaVik.Ranges;
using System.Numerics;
using System.Drawing;

namespace BrivaVik.Signals
{
    public class Signal2D : Signal2
    {
        /// <summary>
        /// Indexed as [x, y]. GetLength(0) is the x sample count and GetLength(1) the y sample
        /// count. This same reference is also stored in the base's dataArray.
        /// </summary>
        protected double[,] data;
        /// <summary>
        /// Cached extremes of data. They are only valid while updated is true, and RangeZ refreshes
        /// them through Update when it is false.
        /// </summary>
        protected double max;
        protected double min;

        /// <summary>
        /// Gives null for null, the same instance for a SignalD, and a new SignalD built from a
        /// SignalS, SignalI or SignalF. Any other type throws.
        /// </summary>
        public static SignalD Convert(Signal s)
        {
            if (s is not null) {
                if (s is SignalD) {
                    return (SignalD)s;
                }
                if (s is SignalS) {
                    return new SignalD((SignalS)s);
                }
                if (s is SignalI) {
                    return new SignalD((SignalI)s);
                }
                if (s is SignalF) {
                    return new SignalD((SignalF)s);
                }
                throw new Exception("Cannot convert " + s.GetType() + " to double");
            } else {
                return null;
            }
        }

        public Signal2D() : base() { }
        public Signal2D(Signal2D s) : this(s, true) { } // Copy constructor
        /// <summary>
        /// With copyData false, data stays null and the cache is marked stale. Update then leaves
        /// min and max at their field defaults of zero, so RangeZ on such a copy reports 0 to 0.
        /// </summary>
        protected Signal2D(Signal2D s, bool copyData) : base(s)
        {
            if (copyData) {
                // Clone gives the copy its own grid, so writes to one instance's samples do not
                // reach the other. The cached extremes are taken over unchanged.
                dataArray = data = (double[,])s.data.Clone();
                max = s.max;
                min = s.min;
            } else {
                updated = false;
            }
        }

        public Signal2D(int lengthX, int lengthY) : this()
        {
            if (lengthX < 1 || lengthY < 1) throw new ArgumentOutOfRangeException("length", "Must be greater than one.");
            dataArray = data = new double[lengthX, lengthY];
        }
        public Signal2D(int lengthX, int lengthY, double scaleX, double scaleY) : this(lengthX, lengthY)
        {
            x.Scale = scaleX;
            y.Scale = scaleY;
        }
        /// <summary>
        /// Each scale is the range length divided by the sample count. For example, lengthX 100
        /// over 0..50 gives x.Offset 0 and x.Scale 0.5.
        /// </summary>
        public Signal2D(int lengthX, int lengthY, RangeD rangeX, RangeD rangeY) : this(lengthX, lengthY)
        {
            x.Offset = rangeX.Low;
            x.Scale = rangeX.Length / lengthX;
            y.Offset = rangeY.Low;
            y.Scale = rangeY.Length / lengthY;
        }
        /// <summary>
        /// Copies element by element into the grid allocated by the chained constructor and tracks
        /// min and max along the way, so the cache starts valid without a second pass. The data[0,
        /// 0] read and the copy loop require the source to be at least 1 by 1 and no larger than
        /// lengthX by lengthY.
        /// </summary>
        public Signal2D(int lengthX, int lengthY, double scaleX, double scaleY, double[,] data) : this(lengthX, lengthY, scaleX, scaleY)
        {
            min = max = data[0, 0];
            for (int i = 0; i < data.GetLength(0); i++) {
                for (int j = 0; j < data.GetLength(1); j++) {
                    double v = data[i, j];
                    this.data[i, j] = v;
                    max = max > v ? max : v;
                    min = min < v ? min : v;
                }
            }
            updated = true;
        }

        /// <summary>
        /// Only reads z.Scale. Setting it always throws.
        /// </summary>
        public override double ScaleZ {
            get {
                return z.Scale;
            }
            set {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Spans ConvertX of index 0 to ConvertX of the x sample count, so it covers one step past
        /// the last sample's index.
        /// </summary>
        public override RangeD RangeX
        {
            get {
                return new RangeD(ConvertX(0), ConvertX(data.GetLength(0)));
            }
        }
        public override RangeD RangeY
        {
            get {
                return new RangeD(ConvertY(0), ConvertY(data.GetLength(1)));
            }
        }
        /// <summary>
        /// Lazily rescans the grid when the cache is stale, so the first read after a Data
        /// assignment costs a full pass.
        /// </summary>
        public override RangeD RangeZ
        {
            get {
                if (!updated) Update();
                return new RangeD(min, max);
            }
        }
        public override UnitBase UnitZ
        {
            get {
                return z.Unit;
            }
            set {
                z.Unit = value;
            }
        }
        /// <summary>
        /// The setter keeps the given array itself rather than a copy and marks the cache stale.
        /// Samples written later through the getter's array are not seen by RangeZ until Update
        /// runs.
        /// </summary>
        public double[,] Data
        {
            set {
                if (value is null) throw new ArgumentNullException();
                dataArray = data = value;
                updated = false;
            }
            get {
                return data;
            }
        }

        public Signal2D Clone()
        {
            return (Signal2D)clone();
        }
        public Signal2D CloneEmpty()
        {
            return (Signal2D)cloneEmpty();
        }

        /// <summary>
        /// Seeds both extremes from data[0, 0], then compares every cell. For a null or zero-sized
        /// grid it skips the scan and keeps the old min and max, but it still marks them as
        /// current.
        /// </summary>
        public override void Update()
        {
            if (data is not null && data.GetLength(0) > 0 && data.GetLength(1) > 0) {
                double v;
                max = v = data[0, 0];
                min = v;
                for (int j = 0; j < data.GetLength(1); j++) {
                    for (int i = 0; i < data.GetLength(0); i++) {
                        max = Math.Max(max, data[i, j]);
                        min = Math.Min(min, data[i, j]);
                    }
                }
            }
            updated = true;
        }

        public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method)
        {
        }

        public void TruncateX(double low, double high)
        {
        }
        /// <summary>
        /// Crops the second dimension to the window [low, high]. Both bounds are first passed
        /// through RangeY's Limit.
        /// </summary>
        public void TruncateY(double low, double high)
        {
            RangeD ry = RangeY;
            RangeD r = new RangeD(ry.Limit(low), ry.Limit(high));
            int start = 0;
            // Turns the coordinate window into indices. With RangeY 0..50 and y.Scale 0.5, low 10
            // and high 30 give start 20 and length 40. The int casts drop any fraction of a step.
            if (r.Low != ry.Low) start = (int)((r.Low - ry.Low) / y.Scale);
            int length = (int)(r.Length / y.Scale);
            double[,] results = new double[data.GetLength(0), length];
            for (int i = 0; i < data.GetLength(0); i++) {
                for (int j = 0; j < results.GetLength(1); j++) {
                    results[i, j] = data[i, start + j];
                }
            }
            // Moves the y offset to the new low edge so the kept samples keep their coordinates.
            // Assigning through Data marks the cache stale, so RangeZ rescans the cropped grid.
            y.Offset = r.Low;
            Data = results;
        }

        protected override Signal clone()
        {
            return new Signal2D(this, true);
        }
        protected override Signal cloneEmpty()
        {
            return new Signal2D(this, false);
        }
        /// <summary>
        /// Builds an empty copy whose grid is capacity by 0 and sets SampleCount to capacity. The
        /// copy's cache stays marked stale.
        /// </summary>
        protected override Signal cloneEmpty(int capacity)
        {
            Signal2D copy = new Signal2D(this, false);
            copy.data = new double[capacity, 0];
            copy.SampleCount = capacity;
            return copy;
        }

        /// <summary>
        /// Always throws, so resampling is refused for two-dimensional signals.
        /// </summary>
        protected override Signal resample(int numSamples)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Mirrors Signal2D with a float grid and float extremes. It keeps the base class's ScaleZ and
    /// UnitZ, and it has no Draw override.
    /// </summary>
    public class Signal2F : Signal2
    {
        protected float[,] data;
        protected float max;
        protected float min;

        /// <summary>
        /// Like Signal2D.Convert, it always produces SignalD rather than a float signal, with the
        /// same null and unknown-type handling.
        /// </summary>
        public static SignalD Convert(Signal s)
        {
            if (s is not null) {
                if (s is SignalD) {
                    return (SignalD)s;
                }
                if (s is SignalS) {
                    return new SignalD((SignalS)s);
                }
                if (s is SignalI) {
                    return new SignalD((SignalI)s);
                }
                if (s is SignalF) {
                    return new SignalD((SignalF)s);
                }
                throw new Exception("Cannot convert " + s.GetType() + " to float");
            } else {
                return null;
            }
        }

        public Signal2F() : base() { }
        public Signal2F(Signal2F s) : this(s, true) { } // Copy constructor
        protected Signal2F(Signal2F s, bool copyData) : base(s)
        {
            if (copyData) {
                dataArray = data = (float[,])s.data.Clone();
                max = s.max;
                min = s.min;
            } else {
                updated = false;
            }
        }

        public Signal2F(int lengthX, int lengthY) : this()
        {
            if (lengthX < 1 || lengthY < 1) throw new ArgumentOutOfRangeException("length", "Must be greater than one.");
            dataArray = data = new float[lengthX, lengthY];
        }
        public Signal2F(int lengthX, int lengthY, double scaleX, double scaleY) : this(lengthX, lengthY)
        {
            x.Scale = scaleX;
            y.Scale = scaleY;
        }
        public Signal2F(int lengthX, int lengthY, RangeD rangeX, RangeD rangeY) : this(lengthX, lengthY)
        {
            x.Offset = rangeX.Low;
            x.Scale = rangeX.Length / lengthX;
            y.Offset = rangeY.Low;
            y.Scale = rangeY.Length / lengthY;
        }
        /// <summary>
        /// Same single-pass copy and extreme tracking as the double constructor, with the same size
        /// requirements on data.
        /// </summary>
        public Signal2F(int lengthX, int lengthY, double scaleX, double scaleY, float[,] data) : this(lengthX, lengthY, scaleX, scaleY)
        {
            min = max = data[0, 0];
            for (int i = 0; i < data.GetLength(0); i++) {
                for (int j = 0; j < data.GetLength(1); j++) {
                    float v = data[i, j];
                    this.data[i, j] = v;
                    max = max > v ? max : v;
                    min = min < v ? min : v;
                }
            }
            updated = true;
        }

        /// <summary>
        /// Widens the float extremes into a RangeD after refreshing them if the cache is stale.
        /// </summary>
        public override RangeD RangeZ
        {
            get {
                if (!updated) Update();
                return new RangeD(min, max);
            }
        }
        public float[,] Data
        {
            set {
                if (value is null) throw new ArgumentNullException();
                dataArray = data = value;
                updated = false;
            }
            get {
                return data;
            }
        }

        public Signal2F Clone()
        {
            return (Signal2F)clone();
        }
        public Signal2F CloneEmpty()
        {
            return (Signal2F)cloneEmpty();
        }

        /// <summary>
        /// Same scan as Signal2D.Update, using the float overloads of Math.Max and Math.Min.
        /// </summary>
        public override void Update()
        {
            if (data is not null && data.GetLength(0) > 0 && data.GetLength(1) > 0) {
                float v;
                max = v = data[0, 0];
                min = v;
                for (int j = 0; j < data.GetLength(1); j++) {
                    for (int i = 0; i < data.GetLength(0); i++) {
                        max = Math.Max(max, data[i, j]);
                        min = Math.Min(min, data[i, j]);
                    }
                }
            }
            updated = true;
        }

        public void TruncateX(double low, double high)
        {
        }
        /// <summary>
        /// Same index arithmetic as Signal2D.TruncateY, copying into a float grid before
        /// reassigning Data.
        /// </summary>
        public void TruncateY(double low, double high)
        {
            RangeD ry = RangeY;
            RangeD r = new RangeD(ry.Limit(low), ry.Limit(high));
            int start = 0;
            if (r.Low != ry.Low) start = (int)((r.Low - ry.Low) / y.Scale);
            int length = (int)(r.Length / y.Scale);
            float[,] results = new float[data.GetLength(0), length];
            for (int i = 0; i < data.GetLength(0); i++) {
                for (int j = 0; j < results.GetLength(1); j++) {
                    results[i, j] = data[i, start + j];
                }
            }
            y.Offset = r.Low;
            Data = results;
        }

        protected override Signal clone()
        {
            return new Signal2F(this, true);
        }
        protected override Signal cloneEmpty()
        {
            return new Signal2F(this, false);
        }
        /// <summary>
        /// The copy starts with a capacity by 0 float grid and SampleCount set to capacity.
        /// </summary>
        protected override Signal cloneEmpty(int capacity)
        {
            Signal2F copy = new Signal2F(this, false);
            copy.data = new float[capacity, 0];
            copy.SampleCount = capacity;
            return copy;
        }

        protected override Signal resample(int numSamples)
        {
            throw new NotSupportedException();
        }
    }
}
