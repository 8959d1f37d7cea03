/*
 * Estimates the relative compression of each cylinder, and absolute values when a pressure channel
 * is used, from a captured cranking signal. Analyze is the single entry point and runs fixed
 * stages in order: validate the input, trim and decimate the channels, filter, find the cranking
 * window from the battery voltage drop, subtract a slow trend, locate peaks and valleys, derive
 * RPM, group the events by cylinder, then normalise and scale. Every intermediate signal and range
 * is stored on the CompressionTestResult passed in, and later stages read fields set by earlier
 * ones, so reordering stages breaks them. Apart from GetCompensationRatio, the helpers are private
 * and work only on that result object or on their arguments.
 */
using System;
using System.Collections.Generic;

using Velbebex.Automotive;
using Velbebex.Common;

using TorleLia.BrivaVik.Core.Signals;

using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

using CylinderCompression.CompensationSettings;
using CylinderCompression.Device;

namespace CylinderCompression.Analyser;

/// <summary>
/// Stateless: every member is static, and all working data lives on the CompressionTestResult
/// handed to Analyze.
/// </summary>
public class CompressionTestAnalyser
{
    /// <summary>
    /// Fills result in place. Besides the exceptions from SanityCheckArguments and FindMinima, it
    /// throws when the filtered peak is below embedded constant 32, when RPM exceeds constant 36,
    /// when fewer than one full cycle of events exists, or when the pressure sensor is requested
    /// without channel B. The compensation step reads result.Arguments rather than the arguments
    /// parameter, so the caller must have set that field first.
    /// </summary>
    public static void Analyze(CompressionTestArguments arguments, ref CompressionTestResult result)
    {
        // check arguments
        SanityCheckArguments(arguments);
        Tracer.WriteInfo("analyse start.");

        // Later stages trim and replace result.ChannelA and ChannelB, and the argument channels
        // are only read here. SanityCheckArguments may already have inverted arguments.ChannelA in
        // place.
        result.ChannelA = arguments.ChannelA.CloneWithGarbageCollection();
        if (arguments.ChannelB != null)
        {
            result.ChannelB = arguments.ChannelB.CloneWithGarbageCollection();
        }

        // make it look nice when compression signal is plotted against time
        result.ChannelA.TruncateLeft(EmbeddedData.GetDouble(29));
        // Channel B is trimmed by the same amount so both channels stay aligned in time. The
        // null-conditional call skips it when it is absent.
        result.ChannelB?.TruncateLeft(EmbeddedData.GetDouble(29));

        Tracer.WriteInfo("truncated signal");
        // Decimation must come before ApplyFilters, because every filter scale below is derived
        // from the decimated ScaleX.
        DecimateIfRequired(result);

        // stage 0. Apply filters to compression signal
        double heavyFilterPeriod = arguments.CylinderCount * EmbeddedData.GetDouble(30);
        // The heavy period grows with cylinder count. For example, six cylinders give twice the
        // period that three would.
        ApplyFilters(result, heavyFilterPeriod, EmbeddedData.GetDouble(31), EmbeddedData.GetDouble(6));
        Tracer.WriteInfo("Applied filters");
        // Rejects the capture when even the highest filtered value stays below embedded constant
        // 32. The exception text ties this to the recording range.
        if (result.FilteredSignal.RangeY.High < EmbeddedData.GetDouble(32))
        {
            Tracer.WriteWarning("Invalid input.");
            throw new ArgumentOutOfRangeException("Invalid input", "File should be recorded with a voltage range of 4V or lower.");
        }

        Tracer.WriteInfo("Collect info on local peaks (cranking pulses) and identify battery drop location");

        // stage 1. Coarse estimates of battery drop
        PointD min = TurningPoints.FindMinimum(result.FilteredSignal);
        Tracer.WriteInfo($"{ResourceStrings.Lookup(22878)}{new Voltage(min.Y)}{ResourceStrings.Lookup(22940)}{new Time(min.X)}.");
        Tracer.WriteInfo(ResourceStrings.Lookup(22947));

        // filter1 is reused later on SlowBatteryDrop, so both derivative signals are computed with
        // the same parameter.
        var filter1 = new DeriveFilter(EmbeddedData.GetDouble(17));
        var smoothedFilteredSignal = filter1.Run(result.FilteredSignal);
        PointD slopeMin = TurningPoints.FindMinimum(smoothedFilteredSignal);
        Tracer.WriteInfo($"Minimum voltage {new Voltage(slopeMin.Y)} occurred at {new Time(slopeMin.X)}.");
        PointD slopeMax = TurningPoints.FindMaximum(smoothedFilteredSignal);
        Tracer.WriteInfo($"Maximum voltage {new Voltage(slopeMax.Y)} occurred at {new Time(slopeMax.X)}.");
        PointD[] maxima = TurningPoints.FindMaxima(smoothedFilteredSignal, EmbeddedData.GetDouble(33));
        // Sorting by height, not time, means the loop further down visits the tallest candidates
        // first. Its break lets a single peak decide the cranking end.
        Array.Sort(maxima, PointD.Comparisons.ByYDescending);
        Tracer.WriteInfo("All possible cylinder positions are: " + ArrayTools.ToString(maxima) + ".");

        // find average voltage during the time before battery drop
        double batteryDropMinTimeInMilliseconds = result.FilteredSignal.RangeX.Low;
        double peakVoltageOfBatteryDrop;
        double samplesBeforeBatteryDrop;
        // The baseline is the average before the dip, ending embedded constant 17 before the
        // minimum. When the minimum lies too close to the signal start, the first constant-17 span
        // of the signal is averaged instead, so the window is never empty.
        if (min.X > result.FilteredSignal.RangeX.Low + EmbeddedData.GetDouble(17))
        {
            var range = new RangeD(result.FilteredSignal.RangeX.Low, min.X - EmbeddedData.GetDouble(17));
            peakVoltageOfBatteryDrop = SignalF.Average(result.FilteredSignal, range);
            samplesBeforeBatteryDrop = SignalF.Range(result.FilteredSignal, range).Length;
        }
        else
        {
            var range = new RangeD(batteryDropMinTimeInMilliseconds, batteryDropMinTimeInMilliseconds + EmbeddedData.GetDouble(17));
            peakVoltageOfBatteryDrop = SignalF.Average(result.FilteredSignal, range);
            samplesBeforeBatteryDrop = SignalF.Range(result.FilteredSignal, range).Length;
        }

        string message = $"Battery voltage is {new Voltage(peakVoltageOfBatteryDrop)} 0.5 seconds before battery drop which has lasted for {new Voltage(samplesBeforeBatteryDrop)}.";
        Tracer.WriteInfo(message);

        // find cranking pulse time limits
        var threshold = peakVoltageOfBatteryDrop - EmbeddedData.GetDouble(34);
        Tracer.WriteInfo($"Battery drop threshold: {new Voltage(threshold)}.");

        // These defaults stand when no stretch is found, and the cranking range then covers the
        // whole filtered signal.
        double batteryDropInMilliseconds = result.FilteredSignal.RangeX.High;

        var r = new RangeD(EmbeddedData.GetDouble(22), threshold);
        var validRanges = RangeFinder.InRange(result.FilteredSignal, r);
        // Only the longest stretch (index 0 after the descending sort) is used as the cranking
        // window.
        Array.Sort(validRanges, RangeD.Comparisons.ByLengthDescending);

        if (validRanges.Length > 0)
        {
            // indeed, we have found a range of valid peak voltage
            batteryDropMinTimeInMilliseconds = validRanges[0].Low;
            batteryDropInMilliseconds = validRanges[0].High;
            Tracer.WriteInfo("Found 1st range of peaks greater than or equal to battery drop threshold.");

            // When the window start lies within constant 9 of the steepest fall, the start snaps
            // to the minimum if the minimum falls within constant 17 after that fall. Otherwise it
            // snaps to the fall itself.
            if (Math.Abs(batteryDropMinTimeInMilliseconds - slopeMin.X) < EmbeddedData.GetDouble(9))
            {
                batteryDropMinTimeInMilliseconds = new RangeD(slopeMin.X, slopeMin.X + EmbeddedData.GetDouble(17)).Includes(min.X)
                    ? min.X : slopeMin.X;
            }

            Tracer.WriteInfo("Find 1st peak greater than 4v.");
            for (int p = 0; p < maxima.Length; p++)
            {
                var peak = maxima[p];
                // The first peak in height order that lies at least constant 9 after the start
                // ends the loop. Its time becomes the end when it is taller than constant 4, or
                // when it lies near the signal end or its filtered value exceeds the threshold.
                // Otherwise the end stays at the longest stretch's High.
                if (peak.X >= batteryDropMinTimeInMilliseconds + EmbeddedData.GetDouble(9))
                {
                    if (peak.Y > EmbeddedData.GetDouble(4))
                    {
                        batteryDropInMilliseconds = peak.X;
                    }
                    else if (result.FilteredSignal.RangeX.High - peak.X < EmbeddedData.GetDouble(9) || result.FilteredSignal.GetValue(peak.X) > threshold)
                    {
                        batteryDropInMilliseconds = peak.X;
                    }

                    break;
                }
            }

            Tracer.WriteInfo($"batteryDropInMilliseconds {new Time(batteryDropInMilliseconds)}.");
        }

        result.CrankingRange = new RangeD(batteryDropMinTimeInMilliseconds, batteryDropInMilliseconds);
        Tracer.WriteInfo($"battery time {new Time(result.CrankingRange.Length)} from {new Time(result.CrankingRange.Low)} to {new Time(result.CrankingRange.High)}.");

        // ValidEventsRange starts as an independent copy, so narrowing it below leaves
        // CrankingRange unchanged.
        result.ValidEventsRange = result.CrankingRange.Clone();

        // experimental truncate while there is a trend
        TruncateEnd(result, batteryDropMinTimeInMilliseconds, batteryDropInMilliseconds);

        Tracer.WriteInfo("Compute slow battery_drop behaviour.");

        // stage 2. Compute SlowBatteryDrop and try to improve battery_drop computation
        result.TruncatedSignal = result.FilteredSignal.Clone();
        // The slow-trend filter runs only over the valid window. Its delay line is seeded with the
        // window's first sample. If LowPass returns null, SlowBatteryDrop keeps the full-length
        // version from ApplyFilters.
        result.TruncatedSignal.Truncate(result.ValidEventsRange);

        FilterFD filter = BrivaVik.Filters.FilterFD.LowPass(EmbeddedData.GetDouble(6), EmbeddedData.GetDouble(6) / result.TruncatedSignal.ScaleX);
        if (filter != null)
        {
            filter.ClearDelayLine(result.TruncatedSignal.Data[0]);
            result.SlowBatteryDrop = filter.Run(result.TruncatedSignal);
        }

        // Refinement is attempted only when the slow trend spans the whole valid window.
        if (result.SlowBatteryDrop.RangeX.Includes(result.ValidEventsRange))
        {
            Tracer.WriteInfo("Refining battery_drop estimation...");

            double peakOfSlowBatteryDropTimeInMs = TurningPoints.FindMaximum(result.SlowBatteryDrop, result.ValidEventsRange.Low, result.ValidEventsRange.High).X;
            Tracer.WriteInfo("we have found the peak of slow_battery_drop which is on index : " + StaticUnits.Time.ToString(peakOfSlowBatteryDropTimeInMs));

            Tracer.WriteInfo("Calculate first derivative");
            // Calc 1st deriv
            result.SlowDVdt = filter1.Run(result.SlowBatteryDrop);
            // Three averages of the trend's derivative follow: over the whole usable window, from
            // its start to the trend peak, and from the peak to the end.
            var usefulDVdtRange = result.CrankingRange.Intersection(result.SlowDVdt.RangeX);

            double valueAtPeakBefore = SignalF.Average(result.SlowDVdt, usefulDVdtRange);
            Tracer.WriteInfo($"1st deriv before peak would be {new Voltage(valueAtPeakBefore)}");

            double valueAtPeak = SignalF.Average(result.SlowDVdt, new RangeD(usefulDVdtRange.Low, peakOfSlowBatteryDropTimeInMs));
            Tracer.WriteInfo($"1st deriv peak would be {new Voltage(valueAtPeak)}");

            double valueAtPeakAfter = SignalF.Average(result.SlowDVdt, new RangeD(peakOfSlowBatteryDropTimeInMs, usefulDVdtRange.High));
            Tracer.WriteInfo($"1st deriv after peak would be {new Voltage(valueAtPeakAfter)}");

            // The peak is accepted as the start of events when the average slope up to it is at
            // least constant 6, the overall slope is at most constant 5, and the peak lies more
            // than constant 17 before the trend ends.
            if (valueAtPeak >= EmbeddedData.GetDouble(6) && valueAtPeakBefore <= EmbeddedData.GetDouble(5)
                && peakOfSlowBatteryDropTimeInMs < result.SlowBatteryDrop.RangeX.High
                && result.SlowBatteryDrop.RangeX.High - peakOfSlowBatteryDropTimeInMs > EmbeddedData.GetDouble(17))
            {
                var acRippleFilterRangesForEvents = RangeFinder.InRange(result.SlowDVdt, new RangeD(EmbeddedData.GetDouble(22), EmbeddedData.GetDouble(6)));
                if (acRippleFilterRangesForEvents.Length > 0)
                {
                    for (int i = 0; i < acRippleFilterRangesForEvents.Length; i++)
                    {
                        // The start moves to the later of the current start and the beginning of
                        // the flat-derivative stretch containing the peak. If no stretch contains
                        // the peak, the start is left as is.
                        if (acRippleFilterRangesForEvents[i].Includes(peakOfSlowBatteryDropTimeInMs))
                        {
                            result.ValidEventsRange.Low = acRippleFilterRangesForEvents[i].Low > result.ValidEventsRange.Low
                                                         ? acRippleFilterRangesForEvents[i].Low : peakOfSlowBatteryDropTimeInMs;
                            break;
                        }
                    }
                }
                else
                {
                    result.ValidEventsRange.Low = peakOfSlowBatteryDropTimeInMs;
                }
            }
            else
            {
                // can't prove we find it, so now guess battery drop based on signal strengths
                var ranges = RangeFinder.InRange(result.SlowDVdt, new RangeD(EmbeddedData.GetDouble(22), EmbeddedData.GetDouble(6)));
                // Fallback: the longest stretch where the derivative lies between constants 22 and
                // 6 becomes the start, but only when it begins after the cranking start.
                if (ranges.Length > 0)
                {
                    Array.Sort(ranges, RangeD.Comparisons.ByLengthDescending);
                    if (ranges[0].Low > batteryDropMinTimeInMilliseconds)
                    {
                        result.ValidEventsRange.Low = ranges[0].Low;
                    }
                }
            }
        }

        Tracer.WriteInfo("good_valid_start " + StaticUnits.Time.ToString(result.ValidEventsRange.Low) +
           " good_valid_end " + StaticUnits.Time.ToString(result.ValidEventsRange.High));

        Tracer.WriteInfo("Remove battery_drop from filtered signal");

        // ensure filtered signal does not extend beyond either battery drop or
        // valid start/end times.
        var extent = result.FilteredSignal.RangeX.Intersection(result.SlowBatteryDrop.RangeX).Intersection(result.ValidEventsRange);
        result.CompressionSignal = result.FilteredSignal.Clone();
        result.CompressionSignal.Truncate(extent);
        result.CompressionSignal.Subtract(result.SlowBatteryDrop);
        Tracer.WriteInfo($"{ResourceStrings.Lookup(21585)}{result.CompressionSignal}");

        Tracer.WriteInfo("An extra Ac ripple filtering is being applied to make peak detection easier.");

        // ac2 serves only to locate peak times. The voltages used afterwards are read from
        // CompressionSignal.
        var ac2 = Velbebex.Automotive.SharedFunctions.FilterAcRippleToPeaks(result.CompressionSignal, EmbeddedData.GetDouble(17) / heavyFilterPeriod);
        ac2.Truncate(result.ValidEventsRange);
        var acTp = TurningPoints.FindMaxima(ac2, EmbeddedData.GetDouble(5));

        // Indexing acTp[0] needs at least one peak. An empty result throws here.
        string msg3 = $"Found {acTp.Length} peaks going from {new Time(acTp[0].X)} to {new Time(acTp[acTp.Length - 1].X)}.";
        Tracer.WriteInfo(msg3);

        // After inversion the ac2 maxima line up with minima of CompressionSignal. That is why
        // they are stored as Minimum points with values read from the inverted signal.
        result.CompressionSignal.Invert();

        // connect peaks with lines
        var list = new List<TurningPoint>();

        for (int i = 0; i < acTp.Length; i++)
        {
            double time = acTp[i].X;
            var peak = new TurningPoint(time, result.CompressionSignal.GetValue(time), TurningPointType.Minimum);
            list.Add(peak);
        }

        string msg = $"Found {list.Count} peaks going from {new Time(list[0].X)} to {new Time(list[list.Count - 1].X)}.";
        Tracer.WriteInfo(msg);

        // ensure we have minima inbetween
        FindMinima(list, result.CompressionSignal);

        // gather time between two peaks
        result.Times = GetTimes(list);

        string msg1 = $"Found {result.Times.Length} significant valleys.";
        Tracer.WriteInfo(msg1);

        result.TurningPoints = list.ToArray();

        // validate
        Tracer.WriteInfo("calculate rpm");

        // The mean spacing between consecutive valleys is the time per cylinder event. RPM is
        // constant 35 divided by that spacing and by the cylinder count, so wider spacing or more
        // cylinders lower it.
        var diffs = result.Times.Diff();
        result.AverageCylinderTime = diffs.Average();
        result.Rpm = EmbeddedData.GetDouble(35) / result.AverageCylinderTime / arguments.CylinderCount;

        if (result.Rpm > EmbeddedData.GetDouble(36))
        {
            throw new RPMTooHighException();
        }

        string message3 = $"Calculated RPM to be {result.Rpm:0.####}";
        Tracer.WriteInfo(message3);
        string message4 = $"Found {result.Times.Length} valleys total";
        Tracer.WriteInfo(message4);

        // Integer division drops any partial cycle. For example, with 13 events and 4 cylinders
        // cycleCount is 3, and the 13th event is never placed in a cylinder.
        var events = new CylinderEvent[result.Times.Length - EmbeddedData.GetInt32(10)];
        int cycleCount = events.Length / arguments.CylinderCount;
        result.CycleCount = cycleCount;
        Tracer.WriteInfo($"cycles: {cycleCount}");

        if (cycleCount < 1)
        {
            // we cannot make a guess of which cylinder it was, not enough data
            throw new InvalidOperationException("Not enough events recorded to detect cylinders. Try another battery_drop algorithm.");
        }

        // stage 3. using all peaks, find out which cylinder is which
        for (int i = 0; i < events.Length; i++)
        {
            var j = 1 + i;
            // Event i takes valley time Times[i + 1], skipping the first valley.
            events[i].Time = new Time(result.Times[j]);
            var timeStart = list[EmbeddedData.GetInt32(10) * j].X - EmbeddedData.GetDouble(37);
            var timeEnd = list[EmbeddedData.GetInt32(10) * j + 1].X + EmbeddedData.GetDouble(37);
            // When the turning-point pair bounding the event differs by less than constant 5, that
            // difference is the event voltage. Otherwise the peak-to-peak span of the lightly
            // filtered signal is used, over the pair's window padded by constant 37 on each side.
            double diff = list[EmbeddedData.GetInt32(10) * j + 1].Y - list[EmbeddedData.GetInt32(10) * j].Y;
            if (diff < EmbeddedData.GetDouble(5))
            {
                events[i].VoltageDiff = new Voltage(diff);
            }
            else
            {
                var signal = result.SlightlyLessFiltered.Clone();
                signal.Truncate(timeStart, timeEnd);
                events[i].VoltageDiff = new Voltage(signal.RangeY.High - signal.RangeY.Low);
            }

            Tracer.WriteInfo($"Found cylinder {i} event on {events[i].Time} and the voltage of event {i} is {events[i].VoltageDiff}. " +
               $"From {new Time(list[EmbeddedData.GetInt32(10) * j - 1].X)} up until {new Time(list[EmbeddedData.GetInt32(10) * j].X)}");
        }

        // stage 4. Find which event has ranges that are too small compared to the others.
        result.IndicatedCylinderCount = DetectCylinderShorted(events);
        string messageAa = $"Potentially shorted cylinders indicated with this battery drop algorithm: {result.IndicatedCylinderCount}";
        Tracer.WriteInfo(messageAa);

        Tracer.WriteInfo("Find what cylinders are correct.");

        // Placeholder position used when no pressure sensor is read.
        PointD pressure = new PointD(EmbeddedData.GetDouble(5), EmbeddedData.GetDouble(5));

        if (arguments.UsePressureSensor)
        {
            Tracer.WriteInfo("Using pressure sensor, to find data.");
            if (result.ChannelB == null)
            {
                Tracer.WriteInfo("We supposed to have pressure sensor signal. Yet, it's empty");
                throw new ArgumentNullException("Invalid input", "Unable to find pressure sensor signal from CH2");
            }

            // Uses channel A's sample interval for the pressure filter. DecimateIfRequired
            // decimates both channels by channel A's factor.
            var filterPressure = BrivaVik.Filters.FilterFD.LowPass(EmbeddedData.GetDouble(3), EmbeddedData.GetDouble(6) / result.ChannelA.ScaleX);
            if (filterPressure != null)
            {
                // convert integer data to pressures
                result.PressureSignal = SignalF.Convert(result.ChannelB);
                filterPressure.ClearDelayLine(result.PressureSignal.Data[0]);
                result.PressureSignal = filterPressure.Run(result.PressureSignal);
            }

            // just in case it was not converted
            if (result.PressureSignal.UnitY == StaticUnits.Voltage)
            {
                Tracer.WriteInfo("Presume that input is 125PSI sensor -- scale x125.");
                result.PressureSignal.Scale(EmbeddedData.GetDouble(38));
                result.PressureSignal.UnitY = StaticUnits.Pressure;
            }

            // The pressure peak is searched only between the fractions constant 2 and constant 39
            // of the signal length.
            pressure = TurningPoints.FindMaximum(
                result.PressureSignal,
                result.PressureSignal.RangeX.Low + result.PressureSignal.RangeX.Length * EmbeddedData.GetDouble(2),
                result.PressureSignal.RangeX.Low + result.PressureSignal.RangeX.Length * EmbeddedData.GetDouble(39));
        }

        result.Cylinder = new CylinderResult[arguments.CylinderCount];
        for (int c = 0; c < arguments.CylinderCount; c++)
        {
            result.Cylinder[c].Events = new CylinderEvent[cycleCount];
        }

        // Events are assigned in order: event l * CylinderCount + i goes to cylinder i in cycle l.
        // If several events fall within constant 40 of the pressure peak, the last match sets
        // PressureEventIndex.
        for (int l = 0; l < cycleCount; l++)
        {
            // in each 'line' events should match the firing order
            for (int i = 0; i < arguments.CylinderCount; i++)
            {
                var oneEvent = events[l * arguments.CylinderCount + i];
                if (Math.Abs(oneEvent.Time.Value - pressure.X) < EmbeddedData.GetDouble(40))
                {
                    result.PressureEventIndex = i;
                }

                result.Cylinder[i].Events[l] = oneEvent;
            }
        }

        // This method never assigns a negative index, so the warning depends on the value the
        // result held before the call.
        if (result.PressureEventIndex < 0)
        {
            Tracer.WriteWarning("Unable to find pressure event match.");
        }

        // stage 5. store results as valid events
        Tracer.WriteInfo("Calculating cylinder values.");
        double[] medians = new double[arguments.CylinderCount];
        var tmp = new double[cycleCount];
        for (int c = 0; c < arguments.CylinderCount; c++)
        {
            for (int l = 0; l < tmp.Length; l++)
            {
                tmp[l] = result.Cylinder[c].Events[l].VoltageDiff.Value;
            }

            double med = tmp.Median();
            double avg = tmp.Average();
            // Each cylinder's score blends the mean and median of its event voltages, with weights
            // constant 34 and constant 2.
            medians[c] = EmbeddedData.GetDouble(34) * avg + EmbeddedData.GetDouble(2) * med;
        }

        // vv is sorted descending. The slice averaged from index 1 skips the largest score, and
        // every score is then divided by that average and clamped between constants 37 and 6.
        double[] vv = ArrayTools.Sort(medians, TurningPointComparer);
        double m1 = ArrayTools.Average(vv, 1, (int)(vv.Length * EmbeddedData.GetDouble(41)));
        ArrayTools.MultiplyI(medians, EmbeddedData.GetDouble(6) / m1);

        result.RelativeCylinderValues = new double[arguments.CylinderCount];
        for (int c = 0; c < arguments.CylinderCount; c++)
        {
            result.RelativeCylinderValues[c] = Math.Max(EmbeddedData.GetDouble(37), Math.Min(medians[c], EmbeddedData.GetDouble(6)));
        }

        if (arguments.UsePressureSensor)
        {
            // we need to drop voltages above, so we don't get fooled by initial
            // signal observed
            var signal = SignalF.Convert(result.PressureSignal);
            // Drops the first constant-9 fraction of the pressure trace before reading its
            // maximum. Invalidate is called after Truncate, before RangeY is read.
            signal.Truncate(signal.RangeX.Low + signal.RangeX.Length * EmbeddedData.GetDouble(9), signal.RangeX.High);
            signal.Invalidate();
            var pressureSpike = signal.RangeY.High;
            if (arguments.CompensateForSensor)
            {
                // The compensation inputs come from result.Arguments, not from the arguments
                // parameter.
                var compRatio = GetCompensationRatio(result.Arguments.CylinderDisplacement, result.Arguments.CompressionRatio, result.Arguments.SensorVolume);
                pressureSpike *= compRatio;

                if (result.PressureEventIndex >= 0)
                {
                    result.RelativeCylinderValues[result.PressureEventIndex] = Math.Min(EmbeddedData.GetDouble(6), result.RelativeCylinderValues[result.PressureEventIndex] * (compRatio * EmbeddedData.GetDouble(42)));
                }
            }

            // The scale factor maps the pressure-matched cylinder's relative value onto the
            // measured spike, and the other cylinders are scaled proportionally. Without a match,
            // constant 6 is the divisor.
            double a = pressureSpike / (result.PressureEventIndex >= 0 ? result.RelativeCylinderValues[result.PressureEventIndex] : EmbeddedData.GetDouble(6));
            result.AbsoluteCylinderValues = new double[arguments.CylinderCount];
            for (int c = 0; c < arguments.CylinderCount; c++)
            {
                result.AbsoluteCylinderValues[c] = result.RelativeCylinderValues[c] * a;
            }

            Tracer.WriteInfo("cylinder values: " + ArrayTools.ToString(result.AbsoluteCylinderValues));

            if (arguments.FudgeFactor != EmbeddedData.GetSingle(8))
            {
                // The loop starts at index 1 when cylinder 0 reads higher than cylinder 1,
                // otherwise at index 0, and it steps by constant 10.
                for (int c = result.AbsoluteCylinderValues[0] > result.AbsoluteCylinderValues[1] ? 1 : 0; c < result.AbsoluteCylinderValues.Length; c += EmbeddedData.GetInt32(10))
                {
                    result.AbsoluteCylinderValues[c] *= arguments.FudgeFactor;
                }
            }
        }

        Tracer.WriteInfo("Analyse is done.");
    }

    /// <summary>
    /// In order to compare smaller cylinders to larger cylinders, the readings need to be adjusted
    /// before converting them back into PSI.
    /// The adjustment is calculated using the compression ratio and the volume of the sensor.
    /// </summary>
    /// <param name="cylDisplacement">Size of cylinder (eg. 450)</param>
    /// <param name="compRatio">Compression ratio as ratio (eg. 9.5)</param>
    /// <param name="sensorVol">Volume of attached sensor (eg. .085)</param>
    /// <returns>Compensation ratio.</returns>
    public static double GetCompensationRatio(double cylDisplacement, double compRatio, double sensorVol)
    {
        // Vc (Volume compressed space) = Vd / (Compression Ratio - 1)
        //   Vd = chamber displacement
        double v1 = cylDisplacement / (compRatio - EmbeddedData.GetDouble(6));

        // Ratio = (Vc + Vs) / Vc
        //   Vs = Volume of the attached sensor
        return (v1 + sensorVol) / v1;
    }

    /// <summary>
    /// Narrows the valid events range using the event limits found near the start and end of
    /// cranking.
    /// </summary>
    /// <param name="compression">Compression test temporary result object.</param>
    /// <param name="previousSample">Best known start of physical events while cranking.</param>
    /// <param name="currentSample">Best known end of physical events while cranking.</param>
    private static void TruncateEnd(CompressionTestResult compression, double previousSample, double currentSample)
    {
        // The start bound moves later and the end bound earlier, each by embedded constant 40, so
        // the valid range ends up narrower than the cranking limits.
        TruncateEnd(compression, previousSample, currentSample, out double previousSignalLevel, out double currentSignalLevel);

        compression.ValidEventsRange.Low = previousSignalLevel + EmbeddedData.GetDouble(40);
        compression.ValidEventsRange.High = currentSignalLevel - EmbeddedData.GetDouble(40);
    }

    /// <summary>
    /// Helper method for truncating edge of the signal. The start is kept as given, the end is
    /// moved to the last minimum of the filtered signal shortly before the end of cranking.
    /// </summary>
    /// <param name="compression">Compression test temporary result object.</param>
    /// <param name="crankStart">Start of the cranking.</param>
    /// <param name="crankEnd">End of the cranking.</param>
    private static void TruncateEnd(CompressionTestResult compression, double crankStart, double crankEnd, out double previousSignalLevel, out double currentSignalLevel)
    {
        previousSignalLevel = crankStart;
        Tracer.WriteInfo(ResourceStrings.Lookup(22215) + StaticUnits.Time.ToString(previousSignalLevel));

        // Only minima within constant 9 before the cranking end are considered. The last of them
        // becomes the end, and with none found the end stays at crankEnd.
        var minima = TurningPoints.FindMinima(compression.FilteredSignal, crankEnd - EmbeddedData.GetDouble(9), crankEnd);
        currentSignalLevel = crankEnd;
        if (minima.Length > 0)
        {
            currentSignalLevel = minima[minima.Length - 1].X;
        }

        Tracer.WriteInfo(ResourceStrings.Lookup(22365) + StaticUnits.Time.ToString(currentSignalLevel));
    }

    private static void SanityCheckArguments(CompressionTestArguments arguments)
    {
        // A null channel A or null data is the only fatal channel condition. Channel B problems
        // are only logged.
        if (arguments.ChannelA == null || arguments.ChannelA.Data == null)
        {
            throw new ArgumentNullException("Channel is null, analyse method requires compression signal to be in CH1");
        }

        // The inversion acts on the caller's own channel A, before Analyze clones it. It is
        // skipped when RangeY is null.
        if (arguments.ChannelA.RangeY != null && arguments.ChannelA.RangeY.Low < EmbeddedData.GetDouble(43))
        {
            arguments.ChannelA.Invert();
        }

        if (arguments.ChannelB == null)
        {
            Tracer.WriteInfo("Optional second channel is null, there may be an invalid usage of API or the calibration signal was not present during capture.");
        }
        else if (arguments.ChannelB.Data == null)
        {
            Tracer.WriteInfo("Optional second channel does not have any data, there may be an invalid usage of API.");
        }

        // Cylinder counts below constant 10 or above constant 8 are rejected.
        if (arguments.CylinderCount < EmbeddedData.GetInt32(10) || arguments.CylinderCount > EmbeddedData.GetInt32(8))
        {
            throw new ArgumentOutOfRangeException("Cylinder count is outside of supported 1-20 range.");
        }
    }

    /// <summary>
    /// At this point, filter signal. This is the main filter. In this phase we
    /// remove spikes.
    /// </summary>
    /// <param name="compression">The temporal result object.</param>
    /// <param name="FilterPeriod1">Filter heavy period.</param>
    /// <param name="FilterPeriod2">Filter light period.</param>
    /// <param name="FilterPeriod3">Filter period for the slow battery drop.</param>
    private static void ApplyFilters(CompressionTestResult compression, double FilterPeriod1, double FilterPeriod2, double FilterPeriod3)
    {
        Tracer.WriteInfo("ApplyFilters(): Apply BrivaVik.Filters.FilterFD.LowPass(FilterPeriod1)");
        // Channel A's sample interval sets the scale for the heavy and light filters.
        double scale = EmbeddedData.GetDouble(6) / compression.ChannelA.ScaleX;

        // Low Pass filter
        FilterFD filter = BrivaVik.Filters.FilterFD.LowPass(FilterPeriod1, scale);
        if (filter != null)
        {
            // Each filtered signal is built from a fresh conversion of channel A. If LowPass
            // returns null, that output field keeps whatever it held before.
            compression.FilteredSignal = SignalF.Convert(compression.ChannelA);
            filter.ClearDelayLine(compression.FilteredSignal.Data[0]);
            compression.FilteredSignal = filter.Run(compression.FilteredSignal);
        }

        // Low Pass filter.
        filter = BrivaVik.Filters.FilterFD.LowPass(FilterPeriod2, scale);
        if (filter != null)
        {
            compression.SlightlyLessFiltered = SignalF.Convert(compression.ChannelA);
            // The light filter's delay line is seeded from FilteredSignal's first sample, so this
            // block must run after the heavy filter.
            filter.ClearDelayLine(compression.FilteredSignal.Data[0]);
            compression.SlightlyLessFiltered = filter.Run(compression.SlightlyLessFiltered);
        }

        // Low Pass filter for the slow battery drop.
        filter = BrivaVik.Filters.FilterFD.LowPass(FilterPeriod3, EmbeddedData.GetDouble(6) / compression.FilteredSignal.ScaleX);
        if (filter != null)
        {
            filter.ClearDelayLine(compression.FilteredSignal.Data[0]);
            // SlowBatteryDrop is filtered from FilteredSignal, not from the raw channel, so it
            // must be computed last.
            compression.SlowBatteryDrop = filter.Run(compression.FilteredSignal);
        }
    }

    /// <summary>
    /// Decimates both channels when the sample interval is shorter than needed.
    /// </summary>
    /// <param name="compression">The temporal result object.</param>
    private static void DecimateIfRequired(CompressionTestResult compression)
    {
        // Decimates only when the sample interval is shorter than constant 26. The factor is
        // truncated to an integer.
        if (compression.ChannelA.ScaleX < EmbeddedData.GetDouble(26))
        {
            int decimation = (int)(EmbeddedData.GetDouble(26) / compression.ChannelA.ScaleX);
            Tracer.WriteInfo($"{ResourceStrings.Lookup(20889)}{decimation}");
            compression.ChannelA = Decimate(compression.ChannelA, decimation);
            if (compression.ChannelB != null)
            {
                compression.ChannelB = Decimate(compression.ChannelB, decimation);
            }
        }
    }

    /// <summary>
    /// Scale down a signal data array to result in a subset signal with every N-th value and
    /// signal scaling and X-axis range adjusted based on N.
    /// </summary>
    /// <param name="signal">Source signal object.</param>
    /// <param name="decimation">Positive integer number of samples to skip in data array.</param>
    /// <returns>Subset signal with scale and range adjusted.</returns>
    private static SignalS Decimate(SignalS signal, int decimation)
    {
        // The output keeps every decimation-th sample. For example, with 1000 samples and
        // decimation 3 the output has 333 samples taken from indices 0, 3, up to 996, and ScaleX
        // is tripled.
        var response = (SignalS)signal.CloneEmpty(signal.Length / decimation);
        int target = 0;
        int source = 0;

        for (int k = 0; k < response.Length; k++)
        {
            response.Data[target] = signal.Data[source];
            target += 1;
            source += decimation;
        }

        response.ScaleX = response.ScaleX * decimation;
        // Invalidate is called after the data and ScaleX have been replaced.
        response.Invalidate();
        return response;
    }

    /// <summary>
    /// Attempts to find cylinder disabled or shorted based on relative amplitude of a
    /// peak. Every n-th event in an array should have relatively equal amplitude.
    /// </summary>
    /// <param name="events">Events which to analyze.</param>
    /// <returns>Number of shorted peaks.</returns>
    private static int DetectCylinderShorted(CylinderEvent[] events)
    {
        int indicator = 0;
        // distribution[n] sums the differences between events n apart, each raised to the power
        // constant 20. Index 0 is zero, and the number of lags is capped by constant 8.
        double[] distribution = new double[Math.Min(events.Length, EmbeddedData.GetInt32(8))];

        for (int n = 0; n < distribution.Length; n++)
        {
            for (int target = 0; target < events.Length - n; target++)
            {
                distribution[n] = distribution[n] + Math.Pow(events[target].VoltageDiff.Value - events[target + n].VoltageDiff.Value, EmbeddedData.GetDouble(20));
            }
        }

        // The average and the minimum are taken over a slice starting at lag 1. The minimum's
        // index becomes the candidate lag.
        double averageDistribution = ArrayTools.Average(distribution, 1, distribution.Length - EmbeddedData.GetInt32(10));

        ArrayTools.Min(distribution, 1, distribution.Length - EmbeddedData.GetInt32(10), out indicator);
        // A candidate survives only if its sum is below constant 9 times the average. It is
        // divided by constant 10 when the reduced lag is also that low, then discarded if larger
        // than the event count divided by constant 10.
        if (distribution[indicator] < averageDistribution * EmbeddedData.GetDouble(9))
        {
            if (indicator % EmbeddedData.GetInt32(10) == 0 && distribution[indicator / EmbeddedData.GetInt32(10)] < averageDistribution * EmbeddedData.GetDouble(9))
            {
                indicator /= EmbeddedData.GetInt32(10);
            }

            if (indicator > events.Length / EmbeddedData.GetInt32(10))
            {
                indicator = 0;
            }
        }
        else
        {
            indicator = 0;
        }

        // Lags below constant 2 also report zero. The return value is a lag index, which Analyze
        // stores as IndicatedCylinderCount.
        if (indicator < EmbeddedData.GetInt32(2))
        {
            indicator = 0;
        }

        return indicator;
    }

    /// <summary>
    /// Find any time missing peaks if needed. Removes points that are too close to their
    /// neighbours, inserts points where one is missing and puts a maximum between each pair
    /// of minima.
    /// </summary>
    /// <param name="response">List of turning points with possible peaks missing.</param>
    /// <param name="signal">Signal from which to extract turning points and values.</param>
    /// <exception cref="ArgumentException">Provided list of turning points does not match expected count.</exception>
    private static void FindMinima(List<TurningPoint> response, SignalF signal)
    {
        if (response.Count < EmbeddedData.GetInt32(8))
        {
            throw new ArgumentException(Properties.Resources.GetResourceText46(), nameof(response));
        }

        // Skips a leading maximum so the first kept point is a minimum.
        var first = response[0].Type == TurningPointType.Maximum ? 1 : 0;
        var minimums = new List<TurningPoint>(1) { response[first] };
        for (int n = first + 1; n < response.Count; n += 1)
        {
            var point = response[n];
            if (point.Type == TurningPointType.Minimum)
            {
                var old = minimums[minimums.Count - 1];
                // Minima closer than constant 37 to the last kept one are dropped as duplicates.
                if (point.X - old.X > EmbeddedData.GetDouble(37))
                {
                    minimums.Add(point);
                }
            }
        }

        // The queue holds the most recent constant-5 spacings and is seeded from the first minima.
        // This needs at least that many minima, or the indexing throws.
        var accumulator = new Queue<double>(EmbeddedData.GetInt32(5));
        for (int i = 1; i < EmbeddedData.GetInt32(5); i += 1)
        {
            accumulator.Enqueue(minimums[i].X - minimums[i - 1].X);
        }

        // The loop bound is re-read every iteration because points are removed and inserted inside
        // the loop.
        for (int n = 1; n < minimums.Count - EmbeddedData.GetInt32(10); n += 1)
        {
            Tracer.WriteInfo($"@pts[n - 1].Type = {minimums[n].Type}, X: {new Time(minimums[n].X)}, @pts[n].Type = {minimums[n + 1].Type}, X: {new Time(minimums[n + 1].X)}");

            double diff = minimums[n].X - minimums[n - 1].X;
            if (accumulator.Count == EmbeddedData.GetInt32(5))
            {
                accumulator.Dequeue();
            }

            accumulator.Enqueue(diff);

            // diff2 is the median recent spacing, diff1 the next spacing, and span reaches one
            // point further. The out-of-bounds values measure how far each departs from the median
            // as a ratio.
            double diff2 = ArrayTools.Median(accumulator.ToArray());
            double diff1 = minimums[n + 1].X - minimums[n].X;
            double outOfBounds = Math.Abs(diff1 / diff2 - EmbeddedData.GetDouble(6));
            double span = minimums[n + EmbeddedData.GetInt32(10)].X - minimums[n].X;
            double spanOutOfBounds = Math.Abs(span / diff2 - EmbeddedData.GetDouble(6));

            // When both the next spacing and the longer span look regular, one point is redundant.
            // The one whose removal leaves the closer fit is removed.
            if (outOfBounds < EmbeddedData.GetDouble(44) && spanOutOfBounds < EmbeddedData.GetDouble(44))
            {
                if (outOfBounds > spanOutOfBounds)
                {
                    minimums.RemoveAt(n + 1);
                }
                else
                {
                    minimums.RemoveAt(n + EmbeddedData.GetInt32(10));
                }
            }

            if (outOfBounds > EmbeddedData.GetDouble(44))
            {
                Tracer.WriteInfo($"{ResourceStrings.Lookup(21083)}{new Time(minimums[n].X)}{ResourceStrings.Lookup(21127)}{new Time(minimums[n + 1].X)}{ResourceStrings.Lookup(21122)}");
                try
                {
                    // A short or regular longer span means minimums[n + 1] is extra, so it is
                    // removed.
                    if (span <= diff2 || spanOutOfBounds < EmbeddedData.GetDouble(44))
                    {
                        minimums.RemoveAt(n + 1);
                    }
                    else if (diff1 / diff2 > EmbeddedData.GetDouble(45))
                    {
                        var a1 = TurningPoints.FindMinimum(signal, new RangeD(minimums[n].X, minimums[n + 1].X));
                        if (Math.Abs(minimums[n].X + diff2 - a1.X) / diff2 < EmbeddedData.GetDouble(9))
                        {
                            minimums.Insert(n + 1, new TurningPoint(a1.X, a1.Y, TurningPointType.Minimum));
                        }
                        else
                        {
                            minimums.Insert(n + 1, new TurningPoint(minimums[n].X + diff2, EmbeddedData.GetDouble(5), TurningPointType.Minimum));
                        }

                        Tracer.WriteInfo($"Added point {signal.UnitY.Create(minimums[n + 1].Y)} at {new Time(minimums[n + 1].X)}");
                    }
                    else if (Math.Abs(span / diff2 / EmbeddedData.GetDouble(46) - EmbeddedData.GetDouble(6)) < EmbeddedData.GetDouble(47)
                        && Math.Abs(diff2 / diff2 - EmbeddedData.GetDouble(6)) < EmbeddedData.GetDouble(17)
                        && Math.Abs(span / diff1 / EmbeddedData.GetDouble(20) - EmbeddedData.GetDouble(6)) > EmbeddedData.GetDouble(44))
                    {
                        var c = minimums[n + 1];
                        minimums[n + 1] = new TurningPoint(minimums[n].X + span / EmbeddedData.GetDouble(46), c.Y, c.Type);
                        var b1 = minimums[n].X + EmbeddedData.GetDouble(20) * span / EmbeddedData.GetDouble(46);
                        minimums.Insert(n + EmbeddedData.GetInt32(10), new TurningPoint(b1, signal.GetValue(b1), TurningPointType.Minimum));
                    }
                }
                catch (Exception ex)
                {
                    // Logs the failure and rethrows it unchanged to the caller.
                    Tracer.WriteException(ex, true);
                    throw;
                }
            }
        }

        // Rebuilds response as maximum and minimum pairs. minimums[0] is used only as the left
        // edge of the first pair and is not added back.
        response.Clear();
        int k = 1;

        while (k < minimums.Count)
        {
            var diffNmeInverseHz = (minimums[k].X - minimums[k - 1].X) / EmbeddedData.GetDouble(33);

            var a2 = BrivaVik.Measurements.TurningPoints.FindMaximum(signal, minimums[k - 1].X, minimums[k].X);
            var b2 = new TurningPoint(a2.X, a2.Y, TurningPointType.Maximum);

            var t = (minimums[k - 1].X + minimums[k].X) / EmbeddedData.GetDouble(20);
            var m = new TurningPoint(t, signal.GetValue(t), TurningPointType.Maximum);

            // Compares the real maximum's offset from the midpoint with the gap between the two
            // minima, as a percentage. Beyond constant 10 percent the midpoint point is used, so
            // each maximum sits between its minima.
            var p = new Percentage(signal.UnitX.Create(Math.Abs(b2.X - m.X)).Value / diffNmeInverseHz / EmbeddedData.GetDouble(33));

            response.Add(p.ValueInPercent > EmbeddedData.GetDouble(10) ? m : b2);
            response.Add(new TurningPoint(minimums[k].X, signal.GetValue(minimums[k].X), TurningPointType.Minimum));
            k++;
        }
    }

    /// <summary>
    /// Extract times only from list of turning points.
    /// </summary>
    /// <param name="turningPoints">List of turning points.</param>
    /// <returns>new double[].</returns>
    private static double[] GetTimes(List<TurningPoint> turningPoints)
    {
        var accumulator = new List<double>();
        for (int n = 0; n < turningPoints.Count; n++)
        {
            // Keeps only Minimum entries, preserving list order.
            if (turningPoints[n].Type == TurningPointType.Minimum)
            {
                accumulator.Add(turningPoints[n].X);
            }
        }
        return accumulator.ToArray();
    }

    /// <summary>
    /// Reversed comparison, so ArrayTools.Sort with this comparer orders values from largest to
    /// smallest.
    /// </summary>
    private static int TurningPointComparer(double x, double y) => y.CompareTo(x);
}
