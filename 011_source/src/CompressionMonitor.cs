/*
 * Buffers successive pairs of signal chunks and runs a five-state machine over them, publishing
 * Status text, an ExceedsLimit flag and a Progress value for the caller to read. The first Update
 * call only stores the incoming pair as the two buffers. Each later call appends the new chunks
 * and acts on the current state. In Idle, the mean of the first buffer decides which state comes
 * next. Thresholds and window lengths come from indexed EmbeddedData entries. The buffers,
 * meanValue, state and isCalibrated persist between calls, so the monitor only advances when
 * Update is called repeatedly.
 */
using System;

internal sealed class CompressionMonitor : SignalProcessorBase
{
    /// <summary>
    /// Target x-span for the Complete phase: Complete compares the buffer span against it plus the
    /// index-6 window and divides by it for Progress, so a value of zero yields infinity or NaN
    /// before clamping.
    /// </summary>
    private double measurementTime;
    /// <summary>
    /// Reused holder that Idle overwrites with the buffered mean on each pass and that Measuring
    /// sets once more before moving to Complete.
    /// </summary>
    private readonly BrivaVik.Units.Voltage meanValue = new();
    /// <summary>
    /// Set by Filling and never cleared here; once true, a near-zero mean in Idle trims the buffers
    /// instead of going back to Filling.
    /// </summary>
    private bool isCalibrated;
    private ProcessState state;
    private bool alarmEnabled;
    /// <summary>
    /// Both slots stay null until the first Update; Signals returns this same array, so callers see
    /// the live buffers.
    /// </summary>
    private readonly BrivaVik.Signals.Signal[] collectedSignals = new BrivaVik.Signals.Signal[2];
    private bool exceedsLimit;
    private string status = string.Empty;
    private double progress;

    private enum ProcessState
    {
        Idle = 0,
        Filling = 1,
        Checking = 2,
        Measuring = 3,
        Complete = 4,
    }

    public CompressionMonitor(double measurementTime)
    {
        this.measurementTime = measurementTime;
    }

    public void SetAlarmEnabled(bool value)
    {
        alarmEnabled = value;
    }

    public BrivaVik.Signals.Signal[] Signals
    {
        get
        {
            return collectedSignals;
        }
    }

    public bool ExceedsLimit
    {
        get
        {
            return exceedsLimit;
        }
        private set
        {
            exceedsLimit = value;
        }
    }

    public string Status
    {
        get
        {
            return status;
        }
        private set
        {
            status = value;
        }
    }

    public double Progress
    {
        get
        {
            return progress;
        }
        private set
        {
            progress = value;
        }
    }

    public void Update(BrivaVik.Signals.Signal[] signals)
    {
        // Seeding call: the incoming pair becomes the buffers and no state logic runs, so the
        // first chunk is never classified on its own.
        if (Signals[0] == null)
        {
            Signals[0] = signals[0];
            Signals[1] = signals[1];
            Status = global::CylinderCompression.Properties.Resources.GetResourceText74();
            return;
        }

        switch (state)
        {
            case ProcessState.Idle:
                Velbebex.Common.Tracer.WriteInfo(ResourceStrings.Lookup(23948) + signals[0], "", true, false);
                Velbebex.Common.Tracer.WriteInfo(ResourceStrings.Lookup(23838) + signals[1], "", true, false);
                Signals[0].Concatenate(signals[0]);
                Signals[1].Concatenate(signals[1]);
                // Nothing to average yet; stay in Idle and wait for more data.
                if (Signals[0].Length <= 0)
                {
                    return;
                }

                // A failing average is logged and shown in Status, and the state stays Idle, so
                // the next call retries with more data appended.
                try
                {
                    meanValue.Value = BrivaVik.Signals.Signal.Average(Signals[0]);
                    Velbebex.Common.Tracer.WriteInfo(ResourceStrings.Lookup(23952) + meanValue, "", true, false);
                }
                catch (Exception ex)
                {
                    Velbebex.Common.Tracer.WriteError(global::CylinderCompression.Properties.Resources.GetResourceText54(), "", true);
                    Velbebex.Common.Tracer.WriteException(ex, true);
                    Status = global::CylinderCompression.Properties.Resources.GetResourceText54();
                    return;
                }

                Status = string.Concat(global::CylinderCompression.Properties.Resources.GetResourceText51(), meanValue);
                // Only classify once the buffer spans more than the index-17 window, so the
                // decision never rests on a shorter stretch of data.
                if (!(Signals[0].RangeX.Length > EmbeddedData.GetDouble(17)))
                {
                    return;
                }

                // Three bands on the absolute mean: below index 18 means Filling or trimming,
                // below index 19 means Checking, and anything else goes straight to Measuring.
                if (System.Math.Abs(meanValue.Value) < EmbeddedData.GetDouble(18))
                {
                    if (isCalibrated)
                    {
                        Status = string.Concat(
                            global::CylinderCompression.Properties.Resources.GetResourceText95(),
                            ResourceStrings.Lookup(24054),
                            meanValue.ToString(ResourceStrings.Lookup(24053), BrivaVik.Units.SIPrefix.NoPrefix),
                            ResourceStrings.Lookup(24049),
                            global::CylinderCompression.Properties.Resources.GetResourceText79());
                        // Each buffer is trimmed by its excess over the index-17 window; for
                        // example, a span of 12 against a window of 10 passes 2 to TruncateLeft.
                        Signals[0].TruncateLeft(Signals[0].RangeX.Length - EmbeddedData.GetDouble(17));
                        BrivaVik.Signals.Signal signal = Signals[1];
                        if (signal == null)
                        {
                            return;
                        }

                        signal.TruncateLeft(Signals[1].RangeX.Length - EmbeddedData.GetDouble(17));
                        return;
                    }

                    // The first near-zero reading before calibration switches to Filling, which
                    // collects more data and then sets isCalibrated.
                    state = ProcessState.Filling;
                    return;
                }

                if (System.Math.Abs(meanValue.Value) < EmbeddedData.GetDouble(19))
                {
                    state = ProcessState.Checking;
                    return;
                }

                state = ProcessState.Measuring;
                // The beep only sounds when SetAlarmEnabled(true) was called.
                if (alarmEnabled)
                {
                    global::System.Media.SystemSounds.Beep.Play();
                }

                return;

            case ProcessState.Filling:
                Signals[0].Concatenate(signals[0]);
                Signals[1].Concatenate(signals[1]);
                Status = global::CylinderCompression.Properties.Resources.GetResourceText74();
                // Past the index-20 span, drop 2 from the left of each buffer, mark the monitor
                // calibrated and return to Idle for reclassification.
                if (Signals[0].RangeX.Length > EmbeddedData.GetDouble(20))
                {
                    Signals[0].TruncateLeft(2);
                    Signals[1].TruncateLeft(2);
                    isCalibrated = true;
                    state = ProcessState.Idle;
                    return;
                }

                return;

            case ProcessState.Checking:
                Status = global::CylinderCompression.Properties.Resources.GetResourceText74();
                Signals[0].Concatenate(signals[0]);
                Signals[1].Concatenate(signals[1]);
                // Checking does not look at values: once the span exceeds index 6, it moves to
                // Measuring.
                if (Signals[0].RangeX.Length > EmbeddedData.GetDouble(6))
                {
                    state = ProcessState.Measuring;
                }

                return;

            case ProcessState.Measuring:
                // An empty chunk is skipped, so RangeY.Low is never read from a chunk without
                // samples.
                if (signals[0].Data.Length == 0)
                {
                    return;
                }

                // The threshold is the absolute mean of the buffer before this chunk is appended,
                // and minValue is the lowest sample of the new chunk; for example, a threshold of
                // 5 and a minimum of 3 give a gap of 2, which passes only if index 20 is below 2.
                double thresholdValue = System.Math.Abs(BrivaVik.Signals.Signal.Average(Signals[0]));
                double minValue = signals[0].RangeY.Low;
                Signals[0].Concatenate(signals[0]);
                Signals[1].Concatenate(signals[1]);
                // Without a large enough drop, only Status changes; the chunk has already been
                // appended, so the buffers keep growing.
                if (!(minValue < thresholdValue) || !(thresholdValue - minValue > EmbeddedData.GetDouble(20)))
                {
                    Status = global::CylinderCompression.Properties.Resources.GetResourceText56();
                    return;
                }

                // After a drop, wait until the buffer exceeds the index-6 window, then record the
                // final mean and trim both buffers by their excess over that window.
                if (!(Signals[0].RangeX.Length > EmbeddedData.GetDouble(6)))
                {
                    return;
                }

                meanValue.Value = BrivaVik.Signals.Signal.Average(Signals[0]);
                Signals[0].TruncateLeft(Signals[0].RangeX.Length - EmbeddedData.GetDouble(6));
                Signals[1].TruncateLeft(Signals[1].RangeX.Length - EmbeddedData.GetDouble(6));
                state = ProcessState.Complete;
                return;

            case ProcessState.Complete:
                Signals[0].Concatenate(signals[0]);
                Signals[1].Concatenate(signals[1]);
                // Elapsed is the buffer span beyond the index-6 window that Measuring trimmed to;
                // for example, a span of 40 with a window of 10 gives 30.
                double elapsed = Signals[0].RangeX.Length - EmbeddedData.GetDouble(6);
                Status = string.Concat(
                    global::CylinderCompression.Properties.Resources.GetResourceText78(),
                    ResourceStrings.Lookup(24012),
                    measurementTime.ToString(ResourceStrings.Lookup(24053)),
                    ResourceStrings.Lookup(24010),
                    elapsed.ToString(ResourceStrings.Lookup(24053)),
                    ResourceStrings.Lookup(24006));
                // Set on every Complete call, so the flag reflects the current span rather than
                // latching.
                ExceedsLimit = Signals[0].RangeX.Length > measurementTime + EmbeddedData.GetDouble(6);
                // Progress is index 3 times elapsed divided by measurementTime, clamped to at most
                // index 3 and at least index 5; for example, elapsed equal to half of
                // measurementTime gives half of index 3.
                Progress = System.Math.Max(
                    System.Math.Min(
                        EmbeddedData.GetDouble(3) * (Signals[0].RangeX.Length - EmbeddedData.GetDouble(6)) / measurementTime,
                        EmbeddedData.GetDouble(3)),
                    EmbeddedData.GetDouble(5));
                return;

            default:
                return;
        }
    }
}
