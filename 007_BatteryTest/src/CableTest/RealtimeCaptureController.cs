/*
 * Captures a measurement from a converter device in real time and trims it to the part around a
 * detected drop and peak. SetUpperLimit stores the peak limit and calls Start when capture is not
 * running. While running, a WinForms timer polls the converter, appends new samples to the primary
 * and secondary signals, shows their latest values, and moves a stage machine from WaitForLevel
 * through WaitForDrop, WaitForSpan, WaitForPeak and WaitForEnd to Complete. The stage fields
 * target, dropPosition, peakPosition and previous are shared between the tick handler and Stop.
 * Stop re-reads the converter's data, cuts every channel to a window around the drop and peak, and
 * hands the result to the view.
 */
using BatteryTest.Properties;
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Devices;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Windows.Forms;

sealed partial class RealtimeCaptureController : IDisposable
{
    // ////////////////////////////////////////////////////////////////////////
    // Public
    // ////////////////////////////////////////////////////////////////////////

    public RealtimeCaptureController(ITestView form, IConverter converter)
        : base()
    {
        // The minimum span is read later by Stop's window and by the WaitForSpan and WaitForEnd
        // checks; callers can replace it through SetMinimumSpan.
        SetMinimumSpan(DefaultMinimumSpan);
        // Two slots for the extra channels, which Stop fills only when the converter returns four
        // signals.
        SetExtraSignals(new Signal1[2]);
        // The timer is created and wired here but not enabled; ticks run on the UI thread.
        trigger = new System.Windows.Forms.Timer();
        trigger.Tick += new EventHandler(this.Trigger_Tick);
        this.form = form;
        this.converter = converter;
    }

    public bool IsRunning()
    {
        return running;
    }

    private void SetRunning(bool value)
    {
        running = value;
    }

    public Signal1? GetPrimarySignal()
    {
        return primarySignal;
    }

    private void SetPrimarySignal(Signal1? value)
    {
        primarySignal = value;
    }

    public Signal1? GetSecondarySignal()
    {
        return secondarySignal;
    }

    private void SetSecondarySignal(Signal1? value)
    {
        secondarySignal = value;
    }

    public Signal1[] GetExtraSignals()
    {
        return extraSignals;
    }

    private void SetExtraSignals(Signal1[] value)
    {
        extraSignals = value;
    }

    public bool IsDeviceActive()
    {
        if (converter == null)
            return false;
        // Returns true only when a converter exists and reports Idle or Faulty.
        return converter.State == DeviceStates.Idle || converter.State == DeviceStates.Faulty;
    }

    public double GetMinimumSpan()
    {
        return minimumSpan;
    }

    public void SetMinimumSpan(double value)
    {
        minimumSpan = value;
    }

    public void SetUpperLimit(double value)
    {
        upperLimit = value;
        if (!IsRunning())
        {
            Start();
        }
    }

    public void StopCaptureIfRunning()
    {
        if (IsRunning())
        {
            Stop();
        }
    }

    public void ProcessSamples()
    {
        // Stop does nothing if capture is not running, but the result is still cleared and the
        // message still posted.
        Stop();
        form.ClearResult();
        form.OnMessage(this, new MessageEventArgs(Resources.ResourceText077()));
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private Boolean disposed;

    /// <summary>
    /// The flag is set before anything is released, so repeated calls do nothing. Only the timer
    /// and the indicator are disposed; the converter is not disposed here.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            this.disposed = true;
            if (disposing)
            {
                var t = trigger;
                if (t != null) t.Dispose();
                var i = indicator;
                if (i != null) i.Dispose();
            }
        }
    }

    // ////////////////////////////////////////////////////////////////////////
    // Private
    // ////////////////////////////////////////////////////////////////////////

    private void Stop()
    {
        if (!IsRunning())
        {
            return;
        }
        trigger.Enabled = false;
        SetRunning(false);

        // Everything in this branch needs a converter; without one, only the indicator and the
        // view's running state are updated.
        if (converter != null)
        {
            if (converter.State != DeviceStates.Idle)
            {
                converter.StopCapture();
            }
            try
            {
                // Aggregation is reset to 1 before the final GetData read.
                converter.TimeBase.Aggregation = 1;
                var signals = converter.GetData();
                // All channels take the X offset of the live primary signal, so the trimmed data
                // lines up with what was shown during capture; Origin is used when no live signal
                // exists.
                var offset = Origin;
                if (primarySignal != null)
                    offset = primarySignal.OffsetX;
                if (signals[0] != null)
                    signals[0].OffsetX = offset;
                // For instance, with the drop at 2.0, the peak at 5.0, a margin of 0.5 and a span
                // of 1.0: start = max(Origin, 1.5), end = max(start + max(MinimumWindow, 1.0),
                // 5.5). The window is at least the minimum span long and reaches one margin past
                // the peak.
                var start = Math.Max(Origin, dropPosition - Margin);
                var end = Math.Max(start + Math.Max(MinimumWindow, GetMinimumSpan()), peakPosition + Margin);
                this.SetPrimarySignal((Signal1)signals[0]);
                primarySignal.Truncate(start, end);
                if (signals[1] != null)
                    signals[1].OffsetX = offset;
                this.SetSecondarySignal((Signal1)signals[1]);
                secondarySignal.Truncate(start, end);
                // The extra channels are filled only when there are exactly four signals and the
                // slot array is not empty.
                if (signals.Length == 4 && extraSignals.Length != 0)
                {
                    if (signals[2] != null)
                        signals[2].OffsetX = offset;
                    extraSignals[0] = (Signal1)signals[2];
                    extraSignals[0]?.Truncate(start, end);
                    if (signals[3] != null)
                        signals[3].OffsetX = offset;
                    extraSignals[1] = (Signal1)signals[3];
                    extraSignals[1]?.Truncate(start, end);
                }
                this.form.UpdateSignalView(primarySignal, secondarySignal, extraSignals);
            }
            catch (ConverterDisconnectedException)
            {
                converter.Close();
            }
            catch (ConverterHasNoDataException)
            {
                this.SetPrimarySignal(null);
                this.SetSecondarySignal(null);
                if (extraSignals.Length != 0)
                {
                    extraSignals[0] = null;
                    extraSignals[1] = null;
                }
                this.form.ClearSignalView();
            }
            catch (Exception exception)
            {
                Tracer.WriteExceptionAsWarning(exception, true);
            }
            // The realtime display is reset after every outcome of the read above, including the
            // caught exceptions.
            form.SetRealtimeValues(Resources.ResourceText031(), Resources.ResourceText033());
        }

        if (indicator.Visible)
            indicator.Close();
        form.RunningChanged(IsRunning(), IsDeviceActive());
    }

    private void Trigger_Tick(Object owner, EventArgs ea)
    {
        // The timer is turned off for the length of the tick. MessageBox.Show in the disconnect
        // handler pumps messages, so without this a new tick could start inside the current one;
        // finally turns it back on.
        this.trigger.Enabled = false;
        try
        {
            if (this.converter == null || !IsRunning())
                return;
            // An idle converter is no longer acquiring, so capture ends through Stop.
            if (converter.State == DeviceStates.Idle)
            {
                Stop();
                return;
            }
            if (!converter.IsDataAvailable)
                return;
            // read data
            var signals = converter.GetData();
            // A tick is skipped unless both channels came back.
            if (signals[1] == null || signals[0] == null)
                return;
            // write data
            if (secondarySignal == null)
            {
                // The buffer holds TimeBase.Count / Aggregation samples, e.g. 10000 / 10 = 1000.
                // Length is set to 0 so the first write starts at the beginning.
                this.SetSecondarySignal((Signal1)signals[1].CloneEmpty((int)(converter.TimeBase.Count / converter.TimeBase.Aggregation)));
                secondarySignal.Length = 0;
            }
            secondarySignal.WriteC(signals[1].Data);
            secondarySignal.UnwrapC();
            // The value at the high end of the X range is the newest sample; it is rounded to a
            // whole number and shown as a current.
            if (secondarySignal.Length > 0)
                form.SetRealtimeValues(null, string.Format(Resources.ResourceText096(), StaticUnits.Current.ToString(Math.Round(secondarySignal.GetValue(secondarySignal.RangeX.High)), SIPrefix.NoPrefix)));
            if (primarySignal == null)
            {
                this.SetPrimarySignal((Signal1)signals[0].CloneEmpty((int)(converter.TimeBase.Count / converter.TimeBase.Aggregation)));
                primarySignal.Length = 0;
            }
            // Extra channels are passed as null during live capture; they exist only after Stop
            // reads the full data.
            this.form.UpdateSignalView(primarySignal, secondarySignal, null);
            primarySignal.WriteC(signals[0].Data);
            primarySignal.UnwrapC();
            if (primarySignal.Length <= 0)
                return;
            // The newest primary sample is rounded to one decimal and shown as a voltage.
            form.SetRealtimeValues(string.Format(Resources.ResourceText095(), StaticUnits.Voltage.ToString(Math.Round(primarySignal.GetValue(primarySignal.RangeX.High), 1), SIPrefix.NoPrefix)), null);
            switch (stage)
            {
                case Stage.WaitForLevel:
                    // The level is taken as the average of the last IndicatorLength of data once
                    // that much exists. Its sign is kept in target and sets the direction of the
                    // later drop search; e.g. an average of -3.2 is stored as -3.2 if its
                    // magnitude is above MinimumCurrent.
                    if (primarySignal.RangeX.Length > IndicatorLength)
                    {
                        var average = primarySignal.Average(new RangeD(primarySignal.RangeX.High - IndicatorLength, primarySignal.RangeX.High));
                        if (Math.Abs(average) > MinimumCurrent)
                        {
                            target = average;
                            stage = Stage.WaitForDrop;
                        }
                    }
                    break;
                case Stage.WaitForDrop:
                    // For a positive target, this looks for ranges lying between RangeFloor and
                    // target - VoltageThreshold. For a negative target, the bound is target +
                    // VoltageThreshold.
                    RangeD[] dropPeaks = target > Origin ? RangeFinder.InRange(primarySignal, new RangeD(RangeFloor, target - VoltageThreshold)) : RangeFinder.InRange(primarySignal, new RangeD(RangeFloor, target + VoltageThreshold));
                    RangeD? dropPeak = null;
                    // A range counts as a drop if it is longer than VOLTAGE_WIDTH and its extreme
                    // (the minimum for a positive target, the maximum for a negative one) is more
                    // than Margin beyond target. Each match overwrites the last, so the last
                    // qualifying range wins.
                    foreach (var peak in dropPeaks)
                    {
                        var highestPeak = target > Origin ? TurningPoints.FindMinimum(primarySignal, peak).Y : TurningPoints.FindMaximum(primarySignal, peak).Y;
                        var compare = target > Origin ? highestPeak < target - Margin : highestPeak > target + Margin;
                        if (peak.Length > VOLTAGE_WIDTH & compare)
                        {
                            dropPeak = peak;
                        }
                    }
                    if (dropPeak is not null)
                    {
                        dropPosition = dropPeak.Low;
                        stage = Stage.WaitForSpan;
                    }
                    break;
                case Stage.WaitForSpan:
                    indicator.Message = Resources.ResourceText001();
                    // The stage moves on once the data past the drop position reaches the minimum
                    // span, less VoltageThreshold.
                    if (primarySignal.RangeX.Length - dropPosition >= GetMinimumSpan() - VoltageThreshold)
                        stage = Stage.WaitForPeak;
                    break;
                case Stage.WaitForPeak:
                    indicator.Message = Resources.ResourceText004();
                    // The peak is the first tick where the magnitude of the trailing average falls
                    // below that of the previous tick while still above upperLimit. Its position
                    // is the current high end of the data.
                    var value = Math.Abs(primarySignal.Average(new RangeD(primarySignal.RangeX.High - IndicatorLength, primarySignal.RangeX.High)));
                    if (value < previous && value > upperLimit)
                    {
                        stage = Stage.WaitForEnd;
                        peakPosition = primarySignal.RangeX.High;
                    }
                    previous = value;
                    // A full buffer ends capture even if no peak was found; peakPosition then
                    // keeps its earlier value.
                    if (primarySignal.Length >= primarySignal.Data.Length)
                        stage = Stage.Complete;
                    break;
                case Stage.WaitForEnd:
                    indicator.Message = Resources.ResourceText002();
                    // All three conditions must hold. The data has to extend past the minimum span
                    // after the drop, and MinimumCurrent past the peak.
                    if (primarySignal.RangeX.High - dropPosition > GetMinimumSpan()
                        && primarySignal.RangeX.High > dropPosition + GetMinimumSpan()
                        && primarySignal.RangeX.High > peakPosition + MinimumCurrent)
                        stage = Stage.Complete;
                    break;
                case Stage.Complete:
                    // Complete is handled on the tick after the stage is set, so finishing takes
                    // one more timer interval.
                    Stop();
                    if (indicator != null)
                        indicator.Close();
                    form.CaptureComplete();
                    break;
            }
        }
        catch (ConverterDisconnectedException e)
        {
            // On disconnect, the event is logged, the user is told, capture is stopped, and the
            // converter is closed before the view gets the message.
            Tracer.WriteInfo(Resources.ResourceText073(), "", true, false);
            Tracer.WriteExceptionAsInfo(e, true);
            MessageBox.Show(this.form, Resources.ResourceText073());
            Stop();
            if (converter != null)
                converter.Close();
            this.form.OnMessage(this, new MessageEventArgs(Resources.ResourceText073()));
        }
        finally
        {
            this.trigger.Enabled = true;
        }
    }



    private readonly IConverter converter;
    private readonly ITestView form;
    private readonly System.Windows.Forms.Timer trigger;

    private IndicatorForm? indicator;

    /// <summary>
    /// target holds the signed level found in WaitForLevel. dropPosition and peakPosition are X
    /// positions that Stop uses to trim the signals.
    /// </summary>
    private double target;
    private double dropPosition;
    private double peakPosition;
    private Stage stage;
    private double upperLimit;
    /// <summary>
    /// previous is the trailing-average magnitude from the last WaitForPeak tick, used to notice
    /// when the level starts to fall.
    /// </summary>
    private double previous;

    private Boolean running;
    private Signal1? primarySignal;
    private Signal1? secondarySignal;
    private Signal1[] extraSignals;
    private double minimumSpan;

    /// <summary>
    /// These tuning values come from ConstantData by index and are read again on every access.
    /// </summary>
    private static double DefaultMinimumSpan => ConstantData.GetDouble(0);
    private static double Origin => ConstantData.GetDouble(8);
    private static double Margin => ConstantData.GetDouble(9);
    private static double MinimumWindow => ConstantData.GetDouble(10);
    private static double IndicatorLength => ConstantData.GetDouble(11);
    private static double MinimumCurrent => ConstantData.GetDouble(12);
    private static double RangeFloor => ConstantData.GetDouble(13);
    private static double VoltageThreshold => ConstantData.GetDouble(14);
    private static double VOLTAGE_WIDTH => ConstantData.GetDouble(15);
}
