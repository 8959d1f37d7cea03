/*
 * Performs a forward real FFT whose size is fixed when the object is built. The constructor
 * resolves an IFFT32State and allocates it for that order, and every transform call rejects input
 * whose length is not 2^order. Run turns the spectrum into a magnitude signal with a frequency
 * axis. Forward returns the raw complex bins, either as an array or copied into a ZignalF. Dispose
 * or the finalizer releases the state once.
 */
using System;
using System.Runtime.InteropServices;

using Velbebex;
using Velbebex.Interfaces.Performance;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BrivaVik {
public class RealDft : IDisposable {
  protected IFFT32State pSpec;
  protected int order;

  public int Length { get { return (int)Math.Pow(2, order); } }

  #region Constructors
  public RealDft(int numSamples) {
    // The order is log2 rounded, so 1000 rounds to order 10 and then throws because 1024≠1000.
    order = (int) Math.Round(Math.Log(numSamples, 2), 0);
    if (Math.Pow(2, order) != numSamples)
      throw new ArgumentException("Number of samples is not a power of 2", "numSamples");
    pSpec = SimpleIoC.Current.Resolve<IFFT32State>();
    // IPP_FFT_DIV_FWD_BY_N scales the forward result by 1/N.
    pSpec.Alloc(order, IppsFFTFlagArgs.IPP_FFT_DIV_FWD_BY_N, IppHintAlgorithm.FFT_ippAlgHintNone);
  }
  #endregion

  #region Destructor
  ~RealDft() {
    Dispose(false);
  }
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
  private bool disposed;
  /// <summary>
  /// The disposed flag makes repeated calls harmless, and the state is released on both the Dispose
  /// path and the finalizer path.
  /// </summary>
  private void Dispose(bool disposing) {
    if (disposed) return;
    disposed = true;
    if (pSpec != null)
      pSpec.Dispose();
  }
  #endregion

  #region Actions
  public SignalF Run(SignalF s) {
    Ipp32fc[] result;
    if (s.Data.Length != 1 << order)
      throw new ArgumentException("Data does not match #Spectral Points.");
    var r = new SignalF((s.Data.Length / 2));
    result = new Ipp32fc[s.Data.Length + 2];
    pSpec.Forward(s.Data, result);
    SimpleIoC.Current.Resolve<IMaths>().Magnitude(result, r.Data, r.Data.Length);
    // 0.5/(dt·N/2) equals 1/(N·dt); for example, with N=1024 and dt=0.001 this gives about 0.977
    // per bin.
    r.ScaleX = 0.5f/(s.ScaleX * r.Data.Length);
    // The unit is switched to frequency only for a time axis; any other input keeps the unit the
    // new signal was created with.
    if (s.UnitX.GetType() == StaticUnits.Time.GetType())
      r.UnitX = StaticUnits.Frequency;
    return r;
  }
  public SignalF Run(SignalF s, UnitBase frequencyUnit) {
    var ret = Run(s);
    ret.UnitX = frequencyUnit;
    return ret;
  }

  public ZignalF Forward(SignalF s) {
    if (s.Data.Length != 1 << order)
      throw new ArgumentException("Data does not match spectrum order.");
    var r = new ZignalF((s.Data.Length / 2) + 2);
    GCHandle hData, hResult;
    var result = Forward(s.Data);
    // The result holds N/2+2 complex entries, which is twice as many floats.
    var len = result.Length * 2;
    // Both arrays are pinned so that their addresses stay fixed during the raw copy, and they are
    // freed immediately afterwards.
    hResult = GCHandle.Alloc(result, GCHandleType.Pinned);
    hData = GCHandle.Alloc(r.Data, GCHandleType.Pinned);
    SimpleIoC.Current.Resolve<IArray>().Copy32(hResult.AddrOfPinnedObject(), hData.AddrOfPinnedObject(), len);
    hData.Free();
    hResult.Free();
    r.ScaleX = 1f/(s.ScaleX * s.Data.Length);
    return r;
  }
  public Ipp32fc[] Forward(float[] pSrc) {
    if (pSrc == null)
      throw new ArgumentNullException("pSrc");
    if (pSrc.Length != 1 << order)
      throw new ArgumentException("Data does not match spectrum order.");
    var pDst = new Ipp32fc[pSrc.Length / 2 + 2];
    pSpec.Forward(pSrc, pDst);
    return pDst;
  }
  #endregion

  public override string ToString() {
    return GetType().ToString() + "; Length = " + Length.ToString();
  }
} }
