/*
 * Runs a timed starter test on a converter with two channels and hands the captured, trimmed
 * signals to subscribers. Start configures the converter and shows a progress form. A 10 ms
 * WinForms timer then appends each tick's data to two growing signals and moves through
 * AcquisitionStage: wait for both channels to settle, find the starting pulse on channel A, then
 * wait long enough after it. StopProcessing reads the final data, cuts it to a window just before
 * the pulse, and the Done stage passes it to the callbacks. The stage, the pulse time and both
 * channels are shared state that all these steps read and reset.
 */
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Devices.Probes;
using Velbebex.Devices.Triggers;
using Velbebex.Common.DalDefinitions;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

sealed class CaptureController : IDisposable
{
    /// <summary>
    /// Polls the converter on the UI thread. Its interval is 300 ms until StartProcessing sets it
    /// to 10 ms.
    /// </summary>
    readonly Timer _timer;
    IndicatorForm _form;
    IConverter _converter;
    AcquisitionStage _processState;
    /// <summary>
    /// Start time of the starting pulse on channel A's X axis. StartProcessing resets it to 0.5, so
    /// a capture that never finds a pulse is still cut from 0.3.
    /// </summary>
    double _startTriggeringTime;
    Form _owner;
    bool _isDisposed;
    /// <summary>
    /// Multicast delegate that AddHandler and RemoveHandler change without locks.
    /// RunDataAvailableCallback reads it once into a local, so a handler removed at the same moment
    /// cannot leave a null call.
    /// </summary>
    Action<SignalF, SignalF> _onDataAvailable;
    bool _isInProgress;
    Signal1 _channelA;
    Signal1 _channelB;
    /// <summary>
    /// Length of the kept window in X units. It also sets how long after the pulse the capture
    /// runs.
    /// </summary>
    double _triggerRelativeWidth;

    public CaptureController(Form owner)
    {
        _triggerRelativeWidth = 1;
        _owner = owner;
        _timer = new Timer
        {
            Interval = 300
        };
        _timer.Tick += OnTimerTick;
    }

    public void AddHandler(Action<SignalF, SignalF> callbackFunction)
    {
        var callback = _onDataAvailable;
        // Compare-and-swap loop. If another thread changed the delegate between the read and the
        // exchange, CompareExchange returns that newer value and the combine is retried on it, so
        // no concurrent add is lost.
        for (; ; )
        {
            var xCallback = callback;
            var newValue = (Action<SignalF, SignalF>)Delegate.Combine(xCallback, callbackFunction);
            if ((callback = Interlocked.CompareExchange(ref _onDataAvailable, newValue, xCallback)) == xCallback)
            {
                break;
            }
        }
    }

    public void RemoveHandler(Action<SignalF, SignalF> callbackFunction)
    {
        var callback = _onDataAvailable;
        // Same retry pattern as AddHandler. Removing a handler that was never added leaves the
        // delegate as it was.
        for (; ; )
        {
            var xCallback = callback;
            var newValue = (Action<SignalF, SignalF>)Delegate.Remove(xCallback, callbackFunction);
            if ((callback = Interlocked.CompareExchange(ref _onDataAvailable, newValue, xCallback)) == xCallback)
            {
                break;
            }
        }
    }

    public bool IsCapturing()
    {
        return _isInProgress;
    }

    void SetProgress(bool value)
    {
        _isInProgress = value;
    }

    public Signal1 ChannelA()
    {
        return _channelA;
    }

    void SetChannelA(Signal1 value)
    {
        _channelA = value;
    }

    public Signal1 ChannelB()
    {
        return _channelB;
    }

    void SetChannelB(Signal1 value)
    {
        _channelB = value;
    }

    public bool IsConverterReady()
    {
        // Idle and Triggered are the only states that count as ready. A null converter is reported
        // as not ready.
        return _converter is not null && _converter.State
            is DeviceStates.Idle
            or DeviceStates.Triggered;
    }

    public double GetWindow()
    {
        return _triggerRelativeWidth;
    }

    public void SetWindow(double value)
    {
        _triggerRelativeWidth = value;
    }

    public void SetConverter(IConverter converter)
    {
        _converter = converter;
    }

    /// <summary>
    /// Works as a toggle. Calling it during a capture stops that capture instead of starting a new
    /// one. The owner is only taken from the argument when none was given to the constructor.
    /// </summary>
    public void Start(double current, Form owner = null)
    {
        if (_owner is null && owner is not null)
        {
            _owner = owner;
        }

        if (IsCapturing())
        {
            StopProcessing();
            return;
        }

        StartProcessing(current);
    }

    public void Stop()
    {
        if (IsCapturing())
        {
            StopProcessing();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    void RunDataAvailableCallback(SignalF sourceSignal, SignalF targetSignal)
    {
        var callback = _onDataAvailable;
        if (callback is null)
        {
            return;
        }

        callback(sourceSignal, targetSignal);
    }

    void Dispose(bool disposing)
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        if (disposing)
        {
            _timer?.Dispose();
            _form?.Dispose();
        }
    }

    void OnFormCancel(object sender, EventArgs e)
    {
        StopProcessing();
    }

    void StartProcessing(double current)
    {
        // Each run starts from the first stage with empty channels, so data from the previous run
        // cannot leak into stage checks.
        _processState = AcquisitionStage.StopBetweenQuiletsStart;
        _channelA = null;
        _channelB = null;
        _startTriggeringTime = 0.5;
        _form = new IndicatorForm();
        // Centres the progress form over the owner, for example owner Left 100 and Width 800 with
        // a form 300 wide gives Left 350.
        if (_owner is not null)
        {
            _form.Left = _owner.Left + (_owner.Width - _form.Width) / 2;
            _form.Top = _owner.Top + (_owner.Height - _form.Height) / 2;
        }

        _form.ProgressStyle = ProgressBarStyle.Marquee;
        _form.Message = "Ожидание запуска";
        _form.Cancel += OnFormCancel;

        // Without a converter the form is built but never shown, and the capture is not marked as
        // in progress.
        if (_converter is null)
        {
            return;
        }

        try
        {
            _converter.StopCapture();
            _converter.DisableAllChannels();
            var source = _converter.Channels()[1] as IProbeSource;
            if (source is not null)
            {
                source.Probe = new Probe("Аккумулятор", new Current(current));
            }

            // Captures run freely with no hardware trigger; the pulse is found in software by the
            // FindStartingPulse stage.
            _converter.Trigger.Source = new NoTriggerTriggerSource();
            _converter.Channels()[0].Enable();
            _converter.Channels()[0].SetInputRangeAndCoupling(new RangeD(-6, 6), ChannelCouplings.Dc);
            _converter.Channels()[1].SetInputRangeAndCoupling(new RangeD(0, 50), ChannelCouplings.Dc);
            _converter.Channels()[1].Enable();
            _converter.TimeBase.Set(0.0002 * 1e6, 2000); // the rate in MS/s, where 006 takes Hz: 200 Hz, 2000 samples (10 s, as the stages need)
            _converter.TimeBase.Aggregation = 2;
            _converter.CaptureMode = CaptureMode.Normal;
            _converter.StartCapture();
            // The capture is marked in progress only after every converter call has succeeded. If
            // the converter disconnects part way, the run stays inactive and the converter is
            // closed.
            _timer.Interval = 10;
            _timer.Enabled = true;
            _form.Show();
            SetProgress(true);
        }
        catch (ConverterDisconnectedException)
        {
            _converter.Close();
            MessageBox.Show(AppResources.GetString("CONVERTER_DISCONNECTED", true, false));
        }
    }

    void StopProcessing()
    {
        if (!IsCapturing())
        {
            return;
        }

        // The timer is disabled before the converter is stopped, so a tick cannot read data while
        // the final read runs.
        _timer.Enabled = false;
        SetProgress(false);
        _form?.Close();

        if (_converter is not null)
        {
            if (_converter.State != DeviceStates.Idle)
            {
                _converter.StopCapture();
            }

            try
            {
                // Aggregation is set back to 1 before the final GetData. This read replaces the
                // channels that were built up tick by tick.
                _converter.TimeBase.Aggregation = 1;
                var data = _converter.GetData();
                double timeOffset = 0;
                if (_channelA is not null)
                {
                    timeOffset = 0; // 006 reads a stopped capture from its first sample (index 0), not from where the ring buffers start
                }

                if (data[0] is not null)
                {
                    data[0].OffsetX = timeOffset;
                }

                // Keeps 0.2 before the pulse, floored at 0. Example: pulse at 3.4 with window 1
                // keeps 3.2 to 4.2.
                var timeStart = Math.Max(0, _startTriggeringTime - 0.2);
                _channelA = (Signal1)data[0];
                var timeFinish = timeStart + GetWindow();
                _channelA?.Truncate(timeStart, timeFinish);

                if (data[1] is not null)
                {
                    data[1].OffsetX = timeOffset;
                }

                _channelB = (Signal1)data[1];
                _channelB?.Truncate(timeStart, timeFinish);
            }
            catch (ConverterDisconnectedException)
            {
                _converter.Close();
            }
            catch (ConverterHasNoDataException)
            {
                _channelA = null;
                _channelB = null;
            }
        }
    }

    void OnTimerTick(object sender, EventArgs e)
    {
        // The timer is off while a tick runs, so a modal MessageBox or a slow read cannot start a
        // nested tick. The finally block turns it back on even after a stop; later ticks then
        // leave at the IsCapturing check.
        _timer.Enabled = false;

        try
        {
            if (_converter is null || !IsCapturing())
            {
                return;
            }

            // A converter that went Idle by itself ends the run through the normal stop path.
            if (_converter.State == DeviceStates.Idle)
            {
                StopProcessing();
                return;
            }

            if (_converter.State != DeviceStates.Running && !_converter.IsDataAvailable) // 006 hands streamed data over while running; IsDataAvailable holds once stopped
            {
                return;
            }

            var signals = _converter.GetData();
            if (signals[1] is null || signals[0] is null)
            {
                return;
            }

            if (_channelB is null)
            {
                // Capacity is TimeBase.Count divided by Aggregation, 2000 / 2 = 1000 samples.
                // Length 0 makes the first WriteC start from empty.
                _channelB = (Signal1)signals[1].CloneEmpty((int)(_converter.TimeBase.Count / _converter.TimeBase.Aggregation));
                _channelB.Length = 0;
            }

            _channelB.WriteC(signals[1].Data);
            _channelB.UnwrapC();

            if (_channelA is null)
            {
                _channelA = (Signal1)signals[0].CloneEmpty((int)(_converter.TimeBase.Count / _converter.TimeBase.Aggregation));
                _channelA.Length = 0;
            }

            _channelA.WriteC(signals[0].Data);
            _channelA.UnwrapC();

            if (_channelA.Length <= 0)
            {
                return;
            }

            // Each stage change returns at once, so the next stage is checked on a later tick with
            // fresh data.
            switch (_processState)
            {
                case AcquisitionStage.StopBetweenQuiletsStart:
                    {
                        // At least one X unit of data is needed, because the settle check averages
                        // the last unit of both channels.
                        if (_channelA.RangeX.Length <= 1)
                        {
                            return;
                        }

                        var v1 = _channelA.Average(
                            new RangeD(_channelA.RangeX.High - 1, _channelA.RangeX.High));
                        var v2 = _channelB.Average(
                            new RangeD(_channelB.RangeX.High - 1, _channelB.RangeX.High));
                        // Waits until both last-unit averages are below 5. A voltage on either
                        // channel keeps the stage waiting.
                        if (v1 >= 5 || v2 >= 5)
                        {
                            return;
                        }

                        _processState = AcquisitionStage.FindStartingPulse;
                        return;
                    }

                case AcquisitionStage.FindStartingPulse:
                    {
                        // Collects the intervals where channel A lies within -500 to 1. The first
                        // one starting after 5 is taken as the pulse, for example intervals
                        // starting at 2.0 and 6.3 give 6.3.
                        var ranges = RangeFinder.InRange(_channelA, new RangeD(-500, 1));
                        RangeD startingPulsePart = null;
                        for (var i = 0; i < ranges.Length; i++)
                        {
                            if (ranges[i].Low > 5)
                            {
                                startingPulsePart = ranges[i];
                                break;
                            }
                        }

                        if (startingPulsePart is null)
                        {
                            return;
                        }

                        _startTriggeringTime = startingPulsePart.Low;
                        _processState = AcquisitionStage.PowerRestoration;

                        return;
                    }

                case AcquisitionStage.PowerRestoration:
                    {
                        if (_form is not null)
                        {
                            _form.Message = "Восстановление напряжения на кл. 30";
                        }

                        // Runs on for the window plus 5 more units after the pulse. Example: pulse
                        // at 6.3 and window 1 moves to Finish once data reaches 12.3.
                        if (_channelA.RangeX.High - _startTriggeringTime >= _triggerRelativeWidth + 5)
                        {
                            _processState = AcquisitionStage.Finish;
                        }

                        return;
                    }

                case AcquisitionStage.Finish:
                    {
                        if (_form is not null)
                        {
                            _form.Message = "Окончание регистрации";
                        }

                        // Both conditions compare the same sum. Reached after PowerRestoration,
                        // they already hold on the next tick, which moves to Done.
                        if (_channelA.RangeX.High - _startTriggeringTime > _triggerRelativeWidth
                            && _channelA.RangeX.High > _startTriggeringTime + _triggerRelativeWidth)
                        {
                            _processState = AcquisitionStage.Done;
                        }

                        return;
                    }

                case AcquisitionStage.Done:
                    {
                        // StopProcessing replaces the channels with the trimmed final read, so the
                        // callbacks receive the windowed signals, converted to SignalF. A null
                        // channel is passed as null.
                        StopProcessing();
                        _form?.Close();
                        RunDataAvailableCallback(
                            _channelA is null ? null : SignalF.Convert(_channelA),
                            _channelB is null ? null : SignalF.Convert(_channelB));
                        break;
                    }
            }
        }
        catch (ConverterDisconnectedException)
        {
            // A disconnect at any stage shows the message over the owner, ends the run and then
            // closes the converter.
            MessageBox.Show(_owner, AppResources.GetString("CONVERTER_DISCONNECTED", true, false));
            StopProcessing();
            _converter?.Close();
            return;
        }
        finally
        {
            _timer.Enabled = true;
        }
    }
}
