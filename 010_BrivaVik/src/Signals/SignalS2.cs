/*
 * Base for two-dimensional signals, adding a Z axis with offset, scale and unit, and deriving the
 * Y range from the second dimension of dataArray.
 */
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;

namespace BrivaVik.Signals
{
  /// <summary>Signal2 Class</summary>
  public abstract class Signal2 : Signal
  {
    #region abstract methods
    public abstract RangeD RangeZ { get; }
    #endregion

    #region operator override
    public static new Signal Load(System.IO.BinaryReader br)
    {
      throw new NotImplementedException();
    }
    #endregion

    protected SignalAxis ZAxis = new SignalAxis();
    #region constructor
    public Signal2() { }
    /// <summary>
    /// Takes a Clone of the source's ZAxis rather than its reference.
    /// </summary>
    protected Signal2(Signal2 s) : base(s) { ZAxis = s.ZAxis.Clone(); }
    #endregion
    #region properties
    public virtual double OffsetZ { get => ZAxis.Offset; set => ZAxis.Offset = value; }
    public virtual double ScaleZ { get => ZAxis.Scale; set => ZAxis.Scale = value; }
    public override RangeD RangeY => new RangeD(ConvertY(0), ConvertY(dataArray.GetLength(1) - 1));
    public virtual UnitBase UnitZ { get => ZAxis.Unit; set => ZAxis.Unit = value; }
    #endregion
    #region base class method
    protected virtual double ConvertY(int y)
    {
      return this.y.Offset + y * this.y.Scale;
    }
    protected virtual int ConvertY(double y)
    {
      // Inverse of ConvertY(int). The cast truncates toward zero, so with offset 0 and scale 0.5,
      // y 1.9 gives index 3.
      return (int)((y - this.y.Offset) / this.y.Scale);
    }
    #endregion
  }
}
