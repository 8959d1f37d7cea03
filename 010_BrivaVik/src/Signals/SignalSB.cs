/*
 * Stores a one-dimensional signal as raw signed bytes with x and y offset/scale pairs from the
 * base signal, so a physical value is y.Offset + raw * y.Scale. Operators clone the signal and
 * then apply an in-place method such as Invert, Scale, Shift or Concatenate. Conversion
 * constructors requantize other sample types to 8 bits by changing y.Scale or y.Offset. Cached raw
 * min and max feed RangeY and Draw, and several methods that change the array clear the updated
 * flag so that Update recomputes them later. Save and Load use a tagged, versioned binary layout
 * with GZip-compressed samples, and the ISerializable members round-trip data, min and max.
 */
using System;
using System.IO;
using System.Drawing;
using ICSharpCode.SharpZipLib;

using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik.Signals
{
  /// <summary>
  /// <c>SignalSB</c> is a one-dimensional signal of 8 bit signed byte data.
  /// </summary>
  [Serializable]
  public class SignalSB : Signal1, System.Runtime.Serialization.ISerializable
  {
    /// <summary>
    /// Raw samples; every place that replaces this array also assigns dataArray, so both fields
    /// keep referring to the same array.
    /// </summary>
    protected sbyte[] data;
    /// <summary>
    /// Raw (unscaled) extremes of data; they can be trusted only while updated is true, and RangeY
    /// and Draw call Update first when it is not.
    /// </summary>
    protected sbyte max;
    protected sbyte min;

    // ------
    // PUBLIC METHODS
    // ------

    public static SignalSB operator -(SignalSB s)
    {
      // Invert negates both y.Offset and y.Scale, which negates every physical value while the raw
      // bytes stay unchanged.
      SignalSB result = s.Clone();
      result.Invert();
      return result;
    }
    /// <summary>
    /// Gives the same result as unary minus: a clone with y offset and scale negated.
    /// </summary>
    public static SignalSB operator ~(SignalSB s)
    {
      SignalSB result = s.Clone();
      result.Invert();
      return result;
    }
    public static SignalSB operator +(SignalSB s0, SignalSB s1)
    {
      SignalSB result = s0.Clone();
      result.Add(s1);
      return result;
    }
    public static SignalSB operator +(SignalSB s, double offset)
    {
      SignalSB result = s.Clone();
      result.Add(offset);
      return result;
    }
    public static SignalSB operator -(SignalSB s0, SignalSB s1)
    {
      SignalSB result = s0.Clone();
      result.Subtract(s1);
      return result;
    }
    public static SignalSB operator &(SignalSB s0, SignalSB s1)
    {
      SignalSB result = s0.Clone();
      result.Concatenate(s1);
      return result;
    }
    public static SignalSB operator *(SignalSB s, double scale)
    {
      SignalSB result = s.Clone();
      result.Scale(scale);
      return result;
    }
    public static SignalSB operator /(SignalSB s, double scale)
    {
      SignalSB result = s.Clone();
      // Divides by applying the reciprocal factor to y.Scale; y.Offset is not changed.
      result.Scale(1.0 / scale);
      return result;
    }
    public static SignalSB operator >>(SignalSB s, int i)
    {
      SignalSB result = s.Clone();
      // Right shift passes i to Shift, and left shift passes -i.
      result.Shift(i);
      return result;
    }
    public static SignalSB operator <<(SignalSB s, int i)
    {
      SignalSB result = s.Clone();
      result.Shift(-i);
      return result;
    }

    public static explicit operator SignalSB(SignalB s) { return Convert(s); }
    public static explicit operator SignalSB(SignalS s) { return Convert(s); }
    public static explicit operator SignalSB(SignalUS s) { return Convert(s); }
    public static explicit operator SignalSB(SignalI s) { return Convert(s); }
    public static explicit operator SignalSB(SignalF s) { return Convert(s); }
    public static explicit operator SignalSB(SignalD s) { return Convert(s); }

    /// <summary>
    /// Each branch builds a new signal, even for SignalSB input, so the result never shares its
    /// array with the argument; SignalUS is first converted to SignalS, and any other type throws.
    /// </summary>
    public static SignalSB Convert(Signal s) {
      if (s == null) throw new ArgumentNullException($"Our argument is not supposed to be null.");
      if (s is SignalSB) return new SignalSB((SignalSB)s);
      if (s is SignalB) return new SignalSB((SignalB)s);
      if (s is SignalS) return new SignalSB((SignalS)s);
      if (s is SignalUS) return new SignalSB(new SignalS((SignalUS)s));
      if (s is SignalI) return new SignalSB((SignalI)s);
      if (s is SignalF) return new SignalSB((SignalF)s);
      if (s is SignalD) return new SignalSB((SignalD)s);
      throw new Exception($"{s.GetType().Name} cannot be converted to {typeof(SignalSB).Name}");
    }

    public static double Average(SignalSB s) { 
      // ArrayTools.Average works on raw bytes, so the result is mapped to physical units
      // afterwards; for example, a raw mean of 10 with scale 0.5 and offset 1 gives 6.
      return ArrayTools.Average(s.Data,0,s.Data.Length-1)*s.y.Scale+s.y.Offset; 
    }
    public static double Average(SignalSB s, RangeD range) { 
      // Both range ends are converted from x units to sample indices with ConvertX before
      // averaging.
      return ArrayTools.Average(s.Data,s.ConvertX(range.Low),s.ConvertX(range.High))*s.y.Scale+s.y.Offset; 
    }
    public static double Average(SignalSB s, double start, double end) { 
      return ArrayTools.Average(s.Data,s.ConvertX(start),s.ConvertX(end))*s.y.Scale+s.y.Offset; 

    }

    public static SignalSB Concatenate(params SignalSB[] l) {
      if (l == null) throw new ArgumentNullException(nameof(l));
      if (l.Length < 1) throw new ArgumentException($"The list must have atleast two non-null items.",nameof(l));
      // A single element is returned as it is, not as a copy.
      if (l.Length == 1) return l[0];

      // Adjacent pairs are compared, so the flag stays true only if all elements share x scale, y
      // scale and y offset.
      bool isConvertable = true;  //  checks if all the elements are consistent in their scale values
      for(int i = 1; i < l.Length; i++) {
        if (l[i-1].x.Scale != l[i].x.Scale) {
          isConvertable = false;
          break;
        }
        if (l[i-1].y.Scale != l[i].y.Scale || l[i-1].y.Offset != l[i].y.Offset) {
          isConvertable = false;
          break;
        }
      }

      if (!isConvertable) {
        // Mixed scales are joined in double precision and then requantized by the SignalD
        // constructor, which picks a new y scale from the combined range.
        SignalD result = SignalD.Convert(l[0]);
        for(int i = 1; i < l.Length; i++) {
          result.Concatenate(SignalD.Convert(l[i]));

        }

        return SignalSB.Convert(result);
      }

      // The first element is cloned so the in-place Concatenate calls leave the caller's signals
      // unchanged.
      SignalSB s = l[0].Clone();
      for(int i = 1; i < l.Length; i++) {
        s.Concatenate(l[i]);
      }

      return s;
    }

    public SignalSB() : base() {}
    public SignalSB(SignalSB s) : this(s,true) {}
    /// <summary>
    /// With copyData false, data is left unassigned and updated is cleared; CloneEmpty relies on
    /// this to keep only the axis settings.
    /// </summary>
    protected SignalSB(SignalSB s, bool copyData) : base(s) {
      if (copyData) {
        dataArray = data = (sbyte[])(s.data.Clone());
        max = s.max;
        min = s.min;
      } else {
        updated = false;
      }
    }
    public SignalSB(SignalB s) : base(s) {
      // Subtracting 128 from every raw value moves it into sbyte range, and adding 128 * scale to
      // the offset keeps physical values the same: raw 200 with offset 0 and scale 1 becomes raw
      // 72 with offset 128, and 128 + 72 = 200.
      y.Offset = s.OffsetY + 128*s.ScaleY;

      data = new sbyte[s.Data.Length];
      dataArray = data;
      for(int i = 0; i < s.Data.Length; i++) {
        data[i] = (sbyte)(s.Data[i] - 128);
      }
      updated = false;
    }
    public SignalSB(SignalS s) : base(s) {
      // Shifting right by 8 keeps the high part of each sample, and multiplying the scale by 2^8
      // compensates; for example, raw 1000 becomes 3, which reads back as 768 times the old scale,
      // so the low 8 bits are lost.
      y.Scale = s.ScaleY*Math.Pow(2,8);

      data = new sbyte[s.Data.Length];
      dataArray = data;
      for(int i = 0; i < s.Data.Length; i++) {
        data[i] = (sbyte)(s.Data[i] >> 8);
      }
      updated = false;
    }
    public SignalSB(SignalI s) : base(s) {
      // Same requantization as the 16-bit case, but it keeps the top 8 of 32 bits and multiplies
      // the scale by 2^24.
      y.Scale = s.ScaleY*Math.Pow(2,24);

      data = new sbyte[s.Data.Length];
      dataArray = data;
      for(int i = 0; i < s.Data.Length; i++) {
        data[i] = (sbyte)(s.Data[i] >> 24);
      }
      updated = false;
    }
    public SignalSB(SignalF s) : base(s) {
      // The largest magnitude of the y range is spread over the 255 steps of sbyte: scale = absy *
      // 2 / 255, so absy 12.75 gives scale 0.1, and 12.75 / 0.1 = 127.5 truncates to 127.
      double absy = Math.Max(Math.Abs(s.RangeY.High),Math.Abs(s.RangeY.Low));

      y.Scale = absy/((double)sbyte.MaxValue-sbyte.MinValue)*2.0;

      data = new sbyte[s.Data.Length];
      dataArray = data;
      for(int i = 0; i < s.Data.Length; i++) {
        data[i] = (sbyte)(s.Data[i]/ScaleY);
      }
      updated = false;
    }
    public SignalSB(SignalD s) : base(s) {
      double absy = Math.Max(Math.Abs(s.RangeY.High),Math.Abs(s.RangeY.Low));

      y.Scale = absy/((double)sbyte.MaxValue-sbyte.MinValue)*2.0;

      // A SignalD without data yields a signal whose data is still null.
      if (s.Data != null) {
        data = new sbyte[s.Data.Length];
        dataArray = data;
        for(int i = 0; i < s.Data.Length; i++) {
          data[i] = (sbyte)(s.Data[i]/ScaleY);
        }
      }
      updated = false;
    }

    public SignalSB(int numPoints) : this() {
      dataArray = data = new sbyte[numPoints];
    }
    public SignalSB(int numPoints, double scaleX, double scaleY) : this(numPoints) { 
      x.Scale = scaleX; 
      y.Scale = scaleY; 
    }
    public SignalSB(int numPoints, RangeD RangeX, double scaleY) : this(numPoints) { 
      x.Offset = RangeX.Low;
      // The sample spacing divides the range length by the point count; for example, range 0..10
      // with 100 points gives 0.1.
      x.Scale = RangeX.Length/numPoints; 
      y.Scale = scaleY; 
    }
    public SignalSB(int numSamples, double scaleX, double scaleY, sbyte[] data) : this(numSamples) {
      x.Scale = scaleX;
      y.Scale = scaleY;

      // Reads data[0] first, so the source array must be non-empty; then it copies numSamples
      // entries and tracks min and max as it goes.
      min = max = data[0];
      for(int i = 0; i < numSamples; i++) {
        this.data[i] = data[i];
        max = Math.Max(max,data[i]);
        min = Math.Min(min,data[i]);
      }
    }
    public SignalSB(double offsetX, double scaleX, double offsetY, double scaleY, sbyte[] data) {
      x.Offset = offsetX;
      x.Scale = scaleX;
      y.Offset = offsetY;
      y.Scale = scaleY;
      // The caller's array is stored by reference, so later writes to it are visible in this
      // signal; min and max are not computed here.
      dataArray = this.data = data;
    }

    public SignalSB(BinaryReader br) : this() {
      Load(br);
    }
    public SignalSB(SignalSB s, int start, int end) : this() {
      if (s == null) throw new ArgumentNullException(nameof(s));
      if (start < 0) throw new ArgumentOutOfRangeException(nameof(start),$"Start can not be less than 0!");
      // end is exclusive: start 2 and end 5 copy the three samples 2, 3 and 4.
      if (end > s.data.Length) throw new ArgumentOutOfRangeException(nameof(end),$"End can not be greater than the number of samples in the signal");

      x.Offset = s.x.Offset; x.Scale = s.x.Scale;
      y.Offset = s.y.Offset; y.Scale = s.y.Scale;

      int length = end-start;

      dataArray = data = new sbyte[length];
      Array.Copy((Array)s.data,start,(Array)data,0,length);
    }
    public SignalSB(SignalSB s, double start, double end) : this(s,false) {
      if (s == null) throw new ArgumentNullException(nameof(s));

      x.Offset = start;

      // start and end are in x units and are turned into indices with this signal's x.Scale; for
      // example, offset 0, scale 0.5, start 1 and end 3 give low 2 and high 6, so indices 2 to 5
      // are copied.
      int low = (int)((start-s.x.Offset)/x.Scale); 
      int high = (int)((end-s.x.Offset)/x.Scale);
      if (low < 0) throw new ArgumentOutOfRangeException($"start cannot be less than the first element of the supplied signal");
      // An end that falls exactly one past the last sample is pulled back onto the last index.
      if (high == s.data.Length) high -= 1;
      if (high >= s.data.Length) throw new ArgumentOutOfRangeException($"end cannot be greater than the last element of the supplied signal");

      int length = high - low;

      dataArray = data = new sbyte[length];
      max = min = s.data[low];

      int k = 0;
      try {
        for(int i = low; i < high; i++) {
          data[k] = s.data[i];
          max = Math.Max(max,data[k]);
          min = Math.Min(min,data[k]);
          k++;
        } 

        updated = true;
      }
      catch (IndexOutOfRangeException) {
      }
    }

    // SERIALIZATION CTOR
    protected SignalSB(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context) {
      // Keys match those written by GetObjectData below.
      dataArray = data = (sbyte[])info.GetValue("data",typeof(sbyte[]));
      max = info.GetSByte("max");
      min = info.GetSByte("min");
    }

    public override RangeD RangeY { 
      get { 
        if (!updated) Update();
        // With a negative y scale the raw max maps to the lowest physical value, so the ends are
        // swapped: scale -1 with raw min -5 and max 10 gives the range -10 to 5.
        if (y.Scale > 0) return new RangeD(ConvertY(min),ConvertY(max));
        return new RangeD(ConvertY(max),ConvertY(min)); 
      } 
    }

    /// <summary>
    /// The setter rejects null, shares the given array and marks min and max as stale.
    /// </summary>
    public sbyte[] Data {
      set { 
        if (value == null) throw new ArgumentNullException();
        dataArray = data = value;
        updated = false;
      }
      get { return data; }
    }

    /// <summary>
    /// Clone copies the samples; CloneEmpty keeps only the axes and leaves data unset.
    /// </summary>
    public new SignalSB Clone() { return (SignalSB)clone(); }
    new public SignalSB CloneEmpty() { return (SignalSB)cloneEmpty(); }

    // ABSTRACT METHODS
    public override void Update() {
      // Null or empty data leaves min and max as they were, but the signal is still marked
      // updated.
      if (data != null) {
        if (data.Length > 0) {
          max = min = data[0];

          for(int i = 1; i < data.Length; i++) {
            max = Math.Max(max,data[i]);
            min = Math.Min(min,data[i]);
          }
        }
      }

      updated = true;
    }
    public override void Resize(int newSize) {
      UnwrapC();

      // Array.Resize truncates or pads with zeros; dataArray must then be reassigned because
      // Resize creates a new array.
      Array.Resize(ref data, newSize);
      dataArray = data;
    }

    public double ConvertY(sbyte s) {
      return y.Offset+s*y.Scale;
    }
    public sbyte ConvertY(double d) {
      // Rounds to the nearest raw step: with offset 1 and scale 0.5, the value 3.2 gives (3.2 - 1)
      // / 0.5 = 4.4, which becomes 4.
      return (sbyte)Math.Round((d-y.Offset)/y.Scale);
    }

    /// <summary>
    /// Range version of the two conversions above, relying on the arithmetic operators of the range
    /// types.
    /// </summary>
    public RangeD ConvertY(RangeSB s) {
      return y.Offset+s*y.Scale;
    }
    public RangeSB ConvertY(RangeD d) {
      return RangeSB.Round((d-y.Offset)/y.Scale);
    }


    public override RangeD GetRangeY(RangeD rangeX) {
      throw new NotImplementedException();
    }
    public override RangeD GetRangeY(double start, double end) {
      throw new NotImplementedException();
    }

    /// <summary>
    /// The index is a raw sample index, not an x value, and the result is in physical y units.
    /// </summary>
    public override double GetValue(int x) {
      return ConvertY(data[x]);
    }

    public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods drawType) {
      if ((data != null) && (data.Length > 0)) {
        if (!updated) Update();

        if (!rangeX.Intersects(RangeX)) return; // no intersection: nothing to draw
        RangeD range = rangeX.Intersection(RangeX);

        // Maps the visible x overlap to pixel columns: canvas 0..100, rangeX 0..10 and overlap
        // 2..5 give columns 20..50.
        RangeI drawableRange = new RangeI(
          (int)(canvas.Left+(range.Low-rangeX.Low)/rangeX.Length*(canvas.Right-canvas.Left)),
          (int)(canvas.Left+(range.High-rangeX.Low)/rangeX.Length*(canvas.Right-canvas.Left))
        );

        RangeI clipRange = new RangeI(clip.Left,clip.Right);
        if (!drawableRange.Intersects(clipRange)) return;
        clipRange = drawableRange.Intersection(clipRange); // the region to be refreshed

        // Sample indices that cover the visible x overlap; used only by the sparse path below.
        RangeI indexRange = new RangeI(ConvertX(range.Low),ConvertX(range.High));

        if (!rangeY.Intersects(RangeY)) return; // no intersection: nothing to draw
        RangeD yRange = rangeY.Intersection(RangeY); 

        // pixel per yLength
        double scaleY = (canvas.Top-canvas.Bottom)/rangeY.Length;
        // Canvas Top is above Bottom, so scaleY is negative pixels per y unit, and pixel = py0 +
        // raw * scaleY1; for example, canvas 0..100, rangeY 0..10, scale 0.1 and offset 0 give
        // scaleY1 = -1 and py0 = 100, so raw 50 lands on pixel 50.
        double sa = canvas.Bottom-rangeY.Low*scaleY;
        double scaleY1 = y.Scale*scaleY;
        double py0 = sa+y.Offset*scaleY;

        if (double.IsNaN(scaleY1) || double.IsInfinity(scaleY1)) throw new BrivaVikException("Scale is outside valid range of values that can be represented");
        if (double.IsNaN(py0) || double.IsInfinity(py0)) throw new BrivaVikException("Offset is outside valid range of values that can be represented");


        // Dense case: despite its name, stretchPixelsPerElement is samples per pixel column; 1000
        // samples on 200 pixels gives 5.
        if (data.Length > canvas.Width) { // then there are more x values per pixel than 1            
          float stretchPixelsPerElement = (float)data.Length/(float)canvas.Width;

          if (drawType == DrawingMethods.MinMax) {
            int start = Math.Min((int)(Math.Max(0,clip.Left-canvas.Left)*stretchPixelsPerElement),data.Length-1);

            // Each column takes the raw min and max of its slice of samples and converts them to a
            // vertical span of pixels.
            for(int px = Math.Max(0,clip.Left-canvas.Left); px <= clip.Right; px++) { // px is in terms of the canvas
              int end = Math.Min((int)((px+1)*stretchPixelsPerElement),data.Length-1);

              RangeD _py0 = py0+ArrayTools.Range(data,start,end)*scaleY1;

              int py = (int)(_py0.Low);
              int pyn = (int)(_py0.High);

              // Spans of two or more pixels, or spans reversed by a negative scale, are drawn as
              // vertical lines; smaller spans get a one-pixel horizontal stub so flat stretches
              // stay visible.
              if (pyn-py >= 2 || pyn-py <= -1) {
                g.DrawLine(pen,canvas.Left+px,py,canvas.Left+px,pyn);
              } else { // draw at least one pixel
                g.DrawLine(pen,canvas.Left+px,py,canvas.Left+px+1,py);
              }

              // Adjacent columns share their boundary sample, so no sample is skipped between
              // columns.
              start = end; // the next starting point is the current end point
            }
          } else if (drawType == DrawingMethods.Averages) {
            // The first point averages the first quarter column; each later point averages a
            // window ending half a column past its pixel, and consecutive averages are joined by
            // line segments.
            int end = (int)(0.25*stretchPixelsPerElement);

            int pyn = (int)(py0+ArrayTools.Average(data,0,end)*scaleY1);
            for(int px = 1; px <= canvas.Width; px++) {
              int start = Math.Min(end,data.Length-1);
              end = Math.Min((int)((px+0.5f)*stretchPixelsPerElement),data.Length-1);
              int py = pyn;
              pyn = (int)(py0+ArrayTools.Average(data,start,end)*scaleY1);

              g.DrawLine(pen,canvas.Left+px-1,py,canvas.Left+px,pyn);
            }
          }

          return;
        }

        // Sparse case: px0 is pixels per x unit and px1 is pixels per sample.
        double px0 = canvas.Width/rangeX.Length;
        float px1 = (float)(px0*x.Scale);

        int dataStart = canvas.Left+(int)Math.Round((ConvertX(indexRange.Low)-rangeX.Low)*px0);
        if (dataStart > canvas.Left && indexRange.Low > 0) {
          indexRange.Low--;               // this is to include the last point outside of the clipping region, because the clip rect is probably smaller so that it doesn't draw outside of the plot
          dataStart = canvas.Left+(int)Math.Round((ConvertX(indexRange.Low)-rangeX.Low)*px0);
        }
        // One extra sample past the visible range is included so the line reaches the right edge,
        // clamped to the last index.
        indexRange.High = Math.Min(data.Length-1,indexRange.High+1);

        int x0 = dataStart;
        int pyc = (int)(py0+data[indexRange.Low]*scaleY1);

        for(int i = 1; i < indexRange.Length+1; i++) {
          int px_ = x0;
          // Each x position is computed from dataStart plus i * px1 rather than by adding steps,
          // so rounding errors do not add up along the line.
          x0 = dataStart+(int)(i*px1);
          int py_ = pyc;
          pyc = (int)(py0+data[indexRange.Low+i]*scaleY1);

          g.DrawLine(pen,px_,py_,x0,pyc);
        }
      }
    }

    /// <summary>
    /// Negating both terms negates every physical value; raw data and cached min and max stay
    /// valid, because RangeY swaps them when the scale is negative.
    /// </summary>
    public override void Invert() {
      y.Offset = -y.Offset;
      y.Scale = -y.Scale;
    }
    public override void Concatenate(Signal s) {
      if (s is SignalSB) {
        Concatenate((SignalSB)s);
      } else {
        throw new NotImplementedException();
      }
    }

    public void Concatenate(SignalSB s) {
      // Raw bytes are appended directly, which is only correct when both signals map raw to
      // physical values in the same way.
      if (s.x.Scale != x.Scale) throw new ArgumentException($"The scale must be the same in order to concatenate the signals", "s");
      if (s.y.Offset != y.Offset) throw new ArgumentException($"The offset must be the same in order to concatenate the signals", "s");
      if (s.y.Scale != y.Scale) throw new ArgumentException($"The scale must be the same in order to concatenate the signals", "s");

      if (s.Data == null) return;
      if (s.Data.Length == 0) return;

      int len = data.Length;
      Array.Resize(ref data,data.Length+s.data.Length);
      dataArray = data;

      // With the equal offsets and scales checked above, offs comes out as 0, so the appended
      // samples are copied without change.
      short offs = (short)(s.y.Offset/s.y.Scale-y.Offset/y.Scale);

      for(int i = 0; i < s.data.Length; i++) {
        data[len+i] = (sbyte)(s.data[i]+offs);
      }
      updated = false;
    }
    public void Add(SignalSB s) {
      throw new NotImplementedException();
    }
    public void Subtract(SignalSB s) {
      throw new NotImplementedException();
    }
    public override void Scale(double scale) {
      // Only the scale is multiplied, so the offset is not scaled: offset 1, scale 2 and raw 3
      // give 7, and after Scale(2) they give 13.
      y.Scale *= scale;
    }
    public override void Stretch(double scale, double center) {
      throw new NotImplementedException();
    }
    public SignalSB Resample(int numSamples) {
      if (numSamples < 1) throw new ArgumentOutOfRangeException();

      // The new spacing keeps the total span: 100 samples at 0.1 resampled to 50 gives spacing
      // 0.2.
      SignalSB result = new SignalSB(numSamples,x.Scale*(double)data.Length/numSamples,y.Scale);
      result.x.Offset = x.Offset;
      result.y.Offset = y.Offset;

      if (numSamples == data.Length) {
        Array.Copy(data,result.data,numSamples);
        result.min = min;
        result.max = max;
        return result;
      }

      float ratio;

      // Downsampling
      if (numSamples < data.Length) {
        ratio = (float)data.Length/(float)numSamples;

        // Seeds min and max before the loop; the loop then writes index 0 again.
        result.data[0] = ArrayTools.Average(data,0,(int)(ratio/4));
        result.max = result.min = result.data[0];

        for(int i = 0; i < numSamples; i++) {
          // Output i averages the input window from (i-0.5)*ratio to (i+0.5)*ratio, with the start
          // clamped at 0.
          result.data[i] = ArrayTools.Average(data,Math.Max(0,(int)((i-0.5)*ratio)),(int)((i+0.5)*ratio));

          result.max = Math.Max(result.max,result.data[i]);
          result.min = Math.Min(result.min,result.data[i]);
        }

      } else {
        // Linear interpolation never leaves the range of neighbouring samples, so the source min
        // and max still hold.
        result.min = min;
        result.max = max;

        // scale is output samples per input interval: 3 inputs give 2 intervals, and 6 outputs
        // give scale 3, so interval 0 fills indices 0 to 3 and interval 1 fills 3 to 5; index 3
        // gets data[1] both times.
        float scale = (float)numSamples/(float)(data.Length-1);
        int f = 0;
        for(int i = 0; i < data.Length-1; i++) {
          int start = f;
          int end = (int)(scale*(i+1));

          for(int j = start; j <= end && j < numSamples; j++) {
            result.data[j] = (sbyte)(data[i]+(data[i+1]-data[i])*(j-start)/scale);
          }
          f = end;
        }
      }

      return result;
    }

    public override void ExtendLeft(int numSamples, double value) {
      // The physical value is first converted to its raw byte through ConvertY.
      ExtendLeft(numSamples,(short)ConvertY(value));
    }
    public void ExtendLeft(int numSamples, short value) {
      if (data == null) {
        data = new sbyte[numSamples];

        if (value != 0) ArrayTools.SetValue(data,value);
      } else {
        throw new NotImplementedException();
      }
      dataArray = data;
      updated = false;


      // Moving the x offset left by the added length keeps existing samples at the same x
      // positions.
      x.Offset -= numSamples*x.Scale;
    }
    public override void ExtendRight(int numSamples, double value) {
      ExtendRight(numSamples,(short)ConvertY(value));
    }
    public void ExtendRight(int numSamples, short value) {
      if (data == null) {
        data = new sbyte[numSamples];

        if (value != 0) ArrayTools.SetValue(data,value);
      } else {
        throw new NotImplementedException();
      }
      dataArray = data;
      updated = false;
    }

    public override void TruncateLeft(int numSamples) {
      // Marks min and max stale and points dataArray at the array that ArrayTools produced.
      ArrayTools.TruncateLeft(ref data,numSamples);
      updated = false;
      dataArray = data;
    }
    public override void TruncateRight(int numSamples) {
      ArrayTools.TruncateRight(ref data,numSamples);
      updated = false;
      dataArray = data;
    }

    public override string ToString() {
      // Reading RangeY may run Update if the cache is stale.
      return
        GetType().ToString()+"\n"+
        "Start of X: "+x.Unit.ToString(ConvertX(0))+"\n"+
        "End of X: "+x.Unit.ToString(ConvertX(Data.Length-1))+"\n"+
        "Number of points: "+Data.Length+"\n"+
        "Minimum Y: "+y.Unit.ToString(RangeY.Low)+"\n"+
        "Maximum Y: "+y.Unit.ToString(RangeY.High)+"\n";
    }

    // ------
    // CLONE METHODS
    // ------

    protected override Signal clone() {
      return new SignalSB(this,true);
    }
    protected override Signal cloneEmpty() {
      return new SignalSB(this,false);
    }

    protected override Signal cloneEmpty(int capacity) {
      // The Data setter installs a zero-filled array of the given capacity and marks it stale.
      return new SignalSB(this,false) { Data = new sbyte[capacity] };
    }

    protected override Signal resample(int numSamples) {
      return Resample(numSamples);
    }

    // ABSTRACT
    public override void Save(BinaryWriter bw) {
      save_1_0(bw);
    }


    protected void save_1_0(BinaryWriter bw) {
      // Layout: type tag, major 1 and minor 3 bytes, base axis data, sample count, compressed
      // flag, compressed byte count and GZip bytes; an empty or null array writes only a count of
      // 0.
      bw.Write("SignalSB");

      bw.Write((byte)0x01);
      bw.Write((byte)0x03);

      SaveData(bw);

      if (data != null && data.Length > 0) {
        bw.Write(data.Length);

        bool compressed = true;
        bw.Write(compressed);

        if (compressed) {
          using (MemoryStream ms = new MemoryStream()) {
            using (ICSharpCode.SharpZipLib.GZip.GZipOutputStream zip = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(ms)) {
              // With IsStreamOwner false, closing the GZip stream leaves the MemoryStream open, so
              // its length and contents can still be read.
              zip.IsStreamOwner = false;

              // Disposing this writer closes the GZip stream and writes its trailer before
              // ms.Length is read below.
              using (BinaryWriter stream = new BinaryWriter(zip)) {
                for(int k = 0; k < data.Length; k++) {
                  stream.Write(data[k]);
                }
              }

              bw.Write((int)(ms.Length)); // for loading, we dont want to create an instance of MemoryStream andt tell it to expand to 'length'bytes. 
              ms.WriteTo(bw.BaseStream);  // If MemoryStream cannot reserve that much space, it will throw
            }
          }
        } else {
          for(int i = 0; i < data.Length; i++) {
            bw.Write(data[i]);
          }
        }
      } else {
        bw.Write((int)0);
      }
    }


    public new void Load(BinaryReader br) {
      long pos = br.BaseStream.Position;
      br.PeekChar();
      // The tag must match before the version bytes are read; only major version 1 is accepted,
      // and the minor version is passed on.
      if (br.ReadString() != "SignalSB") throw new Exception("Stream does not contain a valid "+GetType().Name+".");

      byte majorVer = br.ReadByte();
      byte minorVer = br.ReadByte();

      if (majorVer != 0x01) throw new BrivaVikFileVersionException("The stream contained an invalid "+GetType().Name+" "+majorVer+"."+minorVer+" version identifier.");

      load_1(br,minorVer);
    }

    protected void load_1(BinaryReader br, byte minorVer) {
      try {
        // Fields are read in the same order that save_1_0 writes them.
        LoadData(br);

        int length = br.ReadInt32();

        if (length > 0) {
          bool compressed = br.ReadBoolean();
          data = new sbyte[length]; dataArray = data;

          if (compressed) {
            byte[] zipped = new byte[br.ReadInt32()];
            // ReadExactly throws if the stream ends before the stated compressed byte count has
            // been read.
            br.BaseStream.ReadExactly(zipped);

            using (BinaryReader reader = new BinaryReader(new ICSharpCode.SharpZipLib.GZip.GZipInputStream(new MemoryStream(zipped)))) {
              for(int k = 0; k < length; k++) {
                data[k] = reader.ReadSByte();
              }
            }

            zipped = null;
          } else {
            for(int k = 0; k < length; k++) {
              data[k] = br.ReadSByte();
            }
          }
        }
      } catch (Exception) {
        // Any failure while reading, including decompression errors, is reported as the same
        // file-version exception.
        throw new BrivaVikFileVersionException("The data stream did not contain valid "+GetType().Name+" version 0."+minorVer+" data.");
      }
    }


  
    // ISERIALIZABLE METHODS
    void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      // Base axis data is stored first, then the keys that the serialization constructor reads
      // back.
      GetObjectData(info,context);

      info.AddValue("data",data);
      info.AddValue("max",max);
      info.AddValue("min",min);
    }
  }
}
