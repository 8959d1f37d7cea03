/*
 * Extension helpers for signals hold absolute-value conversion, sample-range copying and gap
 * filling between positive samples. SubSignal copies a sample range into a new signal and keeps
 * its x position. CopySignal is SubSignal over the whole length. FillSections works on such a copy
 * and rewrites each run that ends at a positive sample, using the caller's Resample delegate.
 */
using System;
using BrivaVik.Signals;
using Velbebex.Automotive.DSP;

namespace Velbebex.Automotive
{
public static class SignalExtensions
{
  public static void AbsI(SignalF signal)
  {
    signal.Data = StatsClass.AbsData(signal.Data);
    // Called after Data is replaced so the signal can update anything it derives from the old
    // samples.
    signal.Invalidate();
  }

  public static SignalF SubSignal(SignalF signal, int start, int end)
  {
    SignalF signalF;
    // The end index is exclusive: start 10 and end 25 copy 15 samples.
    int indexCount = end - start;
    signalF = (SignalF) signal.CloneEmpty(indexCount);
    // The offset is the x value of the first copied sample, so the sub-signal keeps its place on
    // the x axis.
    signalF.OffsetX = signal.ConvertX(start);
    signalF.ScaleX = signal.ScaleX;
    Array.Copy((Array) signal.Data, start, (Array) signalF.Data, 0, indexCount);
    signalF.Invalidate();
    return signalF;
  }

  public static SignalS SubSignal(SignalS signal, int start, int end)
  {
    SignalS signalS;
    int indexCount = end - start;
    signalS = (SignalS) signal.CloneEmpty(indexCount);
    signalS.OffsetX = signal.ConvertX(start);
    Array.Copy((Array) signal.Data, start, (Array) signalS.Data, 0, indexCount);
    signalS.ScaleX = signal.ScaleX;
    signalS.Invalidate();
    return signalS;
  }

  public static SignalF CopySignal(SignalF signal)
  {
    return SignalExtensions.SubSignal(signal, 0, signal.Length);
  }

  public static SignalF FillSections(SignalF signal, SignalExtensions.Resample resampleMethod)
  {
    // The input is copied first, so the caller's signal is left unchanged.
    SignalF dataSignal = SignalExtensions.CopySignal(signal);
    float[] data = dataSignal.Data;
    for (int index1 = 0; index1 < data.Length; ++index1)
    {
      float sectionStartValue = dataSignal.Data[index1];
      if ((double) sectionStartValue > 0.0)
      {
        int index2 = -1;
        for (int index3 = index1 + 1; index3 < data.Length; ++index3)
        {
          if ((double) data[index3] > 0.0)
          {
            index2 = index3;
            break;
          }
        }
        // With no later positive sample, the last sample becomes the end point even if it is zero
        // or negative.
        if (index2 == -1)
          index2 = data.Length - 1;
        int gapLength = index2 - index1;
        if (gapLength > 0)
        {
          float step = 1f / gapLength;
          float low = sectionStartValue;
          float high = data[index2];
          for (int index4 = 0; index4 < gapLength; ++index4)
          {
            float inv = step * index4;
            // For [2,0,0,5], gap 3 writes resample(2,5,0), resample(2,5,1/3) and resample(2,5,2/3)
            // to indices 0 to 2.
            data[index1 + index4] = resampleMethod(low, high, inv);
          }
          // With the loop's increment, scanning resumes at index2, the next positive sample.
          index1 += gapLength - 1;
        }
      }
    }
    return dataSignal;
  }

  public delegate float Resample(float low, float high, float inv);
}
}
