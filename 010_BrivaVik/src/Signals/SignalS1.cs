/*
 * Base for one-dimensional signals whose samples sit in a circular buffer, dataArray, with the
 * first sample at dataStart and SampleCount samples following it, wrapping to index 0 past the
 * array end. The operators forward to SignalS (and SignalF for subtraction) and throw
 * NotImplementedException for any other operands. WriteC appends into the ring and moves the
 * x-axis offset forward by the samples it pushes out. UnwrapC rotates the ring so that dataStart
 * becomes 0. GetIndexC, DataInRange and the enumerator read samples back oldest first.
 */
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;

namespace BrivaVik.Signals
{
  public abstract class Signal1 : Signal, System.Collections.IEnumerable
  {
    #region abstract methods
    public abstract RangeD GetRangeY(RangeD rangeX);
    public abstract RangeD GetRangeY(double start, double end);
    public abstract double GetValue(int x);
    #endregion

    #region operator override
    /// <summary>
    /// Each operator in this region checks the runtime type of its operands and casts to the
    /// matching subclass operator. Both operands of a binary operator must be the same subclass,
    /// otherwise NotImplementedException is thrown.
    /// </summary>
    public static Signal1 operator -(Signal1 s)
    {
      if(s is SignalS) return -(SignalS)s;
      throw new NotImplementedException();
    }
    public static Signal1 operator ~(Signal1 s)
    {
      if(s is SignalS) return ~(SignalS)s;
      throw new NotImplementedException();
    }
    public static Signal1 operator +(Signal1 s0, Signal1 s1)
    {
      if(s0 is SignalS && s1 is SignalS) return (SignalS)s0 + (SignalS)s1;
      throw new NotImplementedException();
    }
    public static Signal1 operator -(Signal1 s0, Signal1 s1)
    {
      if(s0 is SignalS && s1 is SignalS) return (SignalS)s0 - (SignalS)s1;
      if(s0 is SignalF && s1 is SignalF) return (SignalF)s0 - (SignalF)s1;
      throw new NotImplementedException();
    }
    public static Signal1 operator &(Signal1 s0, Signal1 s1)
    {
      if(s0 is SignalS && s1 is SignalS) return (SignalS)s0 & (SignalS)s1;
      throw new NotImplementedException();
    }
    public static Signal1 operator *(Signal1 s, double scale)
    {
      if(s is SignalS) return (SignalS)s * scale;
      throw new NotImplementedException();
    }
    public static Signal1 operator /(Signal1 s, double scale)
    {
      if(s is SignalS) return (SignalS)s / scale;
      throw new NotImplementedException();
    }
    public static Signal1 operator >>(Signal1 s, int i)
    {
      if(s is SignalS) return (SignalS)s >> i;
      throw new NotImplementedException();
    }
    public static Signal1 operator <<(Signal1 s, int i)
    {
      if(s is SignalS) return (SignalS)s << i;
      throw new NotImplementedException();
    }
    public static new Signal Load(System.IO.BinaryReader br)
    {
      throw new NotImplementedException();
    }
    #endregion

    #region constructor
    public Signal1() { }
    protected Signal1(Signal1 s) : base(s) { }
    protected Signal1(System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    #endregion

    #region virtual methods
    /// <summary>
    /// Maps the x coordinate to a sample index through ConvertX and reads that index with the
    /// abstract GetValue(int).
    /// </summary>
    public virtual double GetValue(double x)
    {
      return GetValue(ConvertX(x));
    }
    public virtual void SetValue(double x, double v)
    {
      SetValue(ConvertX(x), v);
    }
    public virtual double SetValue(int x, double v)
    {
      throw new NotImplementedException();
    }

    public virtual double Average()
    {
      throw new NotImplementedException();
    }
    public virtual double Average(RangeD rangeX)
    {
      throw new NotImplementedException();
    }

    public virtual void UnwrapC()
    {
      // There is nothing to do when there is no buffer or the data already starts at index 0. An
      // empty signal only resets dataStart.
      if(dataArray == null || dataStart == 0) return;
      if(SampleCount == 0) { dataStart = 0; return; }
      int count = SampleCount;
      int temp = 0;
      Array buffer = null;
      // The part past the array end sits at the front of the array. It is saved in buffer first,
      // because moving the tail down to index 0 would overwrite it. For example, length 8,
      // dataStart 6 and SampleCount 4 give temp 2: indices 0..1 are saved, 6..7 move to 0..1, then
      // the saved two go to 2..3.
      if(IsWrapped) {
        temp = dataStart + SampleCount - dataArray.Length;
        buffer = Array.CreateInstance(dataArray.GetValue(dataStart).GetType(), temp);
        Array.Copy(dataArray, 0, buffer, 0, temp);
        count = SampleCount - temp;
      }
      Array.Copy(dataArray, dataStart, dataArray, 0, count);
      if(temp > 0) Array.Copy(buffer, 0, dataArray, count, temp);
      dataStart = 0;
    }

    /// <summary>appends </summary>
    public virtual void WriteC(Array values)
    {
      WriteC(values, 0, values.Length);
    }
    public virtual void WriteC(Array values, int offset, int count)
    {
      if(values == null) throw new ArgumentNullException(nameof(values));
      if(offset + count > values.Length) throw new IndexOutOfRangeException();
      if(values.Length == 0) return;
      if(values.GetType() != dataArray.GetType()) throw new ArgumentException("type of values(" + values.GetType().Name + ") is incompatible with the type of this array(" + dataArray.GetType().Name + ").", nameof(values));

      // A write at least as long as the buffer keeps only its last dataArray.Length values. The x
      // offset advances by the number of samples pushed out; for example, length 8, SampleCount 3
      // and count 10 move it by 5 samples.
      if(count >= dataArray.Length) {
        dataStart = 0;
        Array.Copy(values, offset + count - dataArray.Length, dataArray, dataStart, dataArray.Length);
        x.Offset += (SampleCount + count - dataArray.Length) * x.Scale; SampleCount = dataArray.Length;
        Invalidate(); return;
      }

      // i is the slot just after the newest sample. A write that runs past the array end is split
      // into k values at the tail and the rest at index 0.
      int
      i = (int)((dataStart + SampleCount) % dataArray.Length),
      j = i + count;
      if(j <= dataArray.Length) Array.Copy(values, offset, dataArray, i, count);
      else {
        int k = dataArray.Length - i;
        Array.Copy(values, offset, dataArray, i, k);
        Array.Copy(values, offset + k, dataArray, 0, count - k);
      }
      // A full ring overwrites its oldest samples, so the start and the x offset slide forward by
      // count.
      if(SampleCount == dataArray.Length) {
        dataStart = (dataStart + count) % dataArray.Length;
        x.Offset += count * x.Scale;
        Invalidate(); return;
      }
      // Otherwise the ring either grows or fills and drops the overflow. For example, length 8,
      // dataStart 2, SampleCount 5 and count 4 write slots 7, 0, 1 and 2; then dataStart becomes
      // 3, the offset moves one sample, and SampleCount becomes 8.
      if(SampleCount + count <= dataArray.Length) SampleCount += count;
      else {
        dataStart = (int)((dataStart + SampleCount + count - dataArray.Length) % dataArray.Length);
        x.Offset += (SampleCount + count - dataArray.Length) * x.Scale;
        SampleCount = dataArray.Length;
      }
      Invalidate();
    }
    public virtual object[] ReadC(int count)
    {
      throw new NotImplementedException();
    }

    /// <summary>returns index of data(dataArray) in rangeX.</summary>
    /// <param name="rangeX">range of x-axis</param>
    /// <returns>Array of Array.Length is 1,2.</returns>
    public virtual RangeI[] GetIndexC(RangeD rangeX)
    {
      if(!RangeX.Includes(rangeX)) throw new ArgumentOutOfRangeException(StringResources.GetString(8149));
      // Rounded x positions are sample indices counted from the first sample, and adding dataStart
      // turns them into dataArray indices. A range running past the array end is split in two; for
      // example, length 8, dataStart 6 and samples 1..3 give [7,7] and [0,1].
      var i = RangeI.Round((rangeX - x.Offset) / x.Scale) + dataStart;
      if(i.High >= dataArray.Length) {
        return new[] { new RangeI(i.Low, dataArray.Length - 1), new RangeI(0, i.High - dataArray.Length) };
      }
      return new[] { i };
    }
    /// <summary>returns index of data(dataArray) in rangeX.</summary>
    /// <param name="rangeX">range of x-axis</param>
    public virtual RangeI GetIndex(RangeD rangeX)
    {
      if(!RangeX.Includes(rangeX)) throw new ArgumentOutOfRangeException(StringResources.GetString(8140));
      // Unlike GetIndexC, these indices count from the first sample and are not shifted by
      // dataStart.
      return RangeI.Round((rangeX - x.Offset) / x.Scale);
    }
    #endregion
    #region serialize
    protected void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      base.GetObjectData(info, context);
    }
    #endregion

    #region IEnumerable
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      int i;
      // Wrapped data is read from dataStart to the array end, then from index 0 up to the slot
      // after the newest sample, so samples come out oldest first.
      if(IsWrapped) {
        for(i = dataStart; i < dataArray.Length; ++i) yield return dataArray.GetValue(i);
        int end = (dataStart + SampleCount) % dataArray.Length;
        for(i = 0; i < end; ++i) yield return dataArray.GetValue(i);
      }
      else {
        int end = dataStart + SampleCount;
        for(i = dataStart; i < end; ++i) yield return dataArray.GetValue(i);
      }
    }
    /// <param name="rangeX"></param>
    /// <returns>RangeObject of rangeX</returns>
    public virtual System.Collections.IEnumerator DataInRange(RangeD rangeX)
    {
      // Walks the one or two dataArray index ranges from GetIndexC in order, so values come out in
      // x order even when the range crosses the array end.
      var range = GetIndexC(rangeX);
      if(range.Length == 2) {
        for(int i = (int)range[0].Low; i <= range[0].High; ++i) yield return dataArray.GetValue(i);
        for(int i = (int)range[1].Low; i <= range[1].High; ++i) yield return dataArray.GetValue(i);
        yield break;
      }
      for(int i = range[0].Low; i <= range[0].High; ++i) yield return dataArray.GetValue(i);
      yield break;
    }
    #endregion
  }
}
