/*
 * Splits one multiplexed NVH box channel into X, Y and Z signals. Each DemultiplexSignal call
 * prepends samples left from the previous call, finds the next rising edge with
 * FindFirstRisingEdgePosition, and reads one sample per axis at one, two and three row lengths
 * after it. Samples outside the voltage limits are clamped and the block is marked over range;
 * each axis sample then passes through that axis' ZeroOffsetTracker before it is stored. The
 * trackers and the leftover cache carry state across calls, so an instance works on one channel's
 * consecutive blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Numerics;
using BrivaVik.Signals;
using static System.Math;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor.TriaxialAccelerometer;

/// <summary>
/// Demultiplexer for NVH box channels when configured for triaxial accelerometer.
/// Takes a multiplexed channel and demultiplexes it into 3 separate channels for the 3 independent axes.
/// </summary>
public class TriaxialDemultiplexer
{
    private readonly ZeroOffsetTracker _xChannelOffsetTracker;
    private readonly ZeroOffsetTracker _yChannelOffsetTracker;
    private readonly ZeroOffsetTracker _zChannelOffsetTracker;
    private readonly double _pulseThresholdVoltage;
    private readonly double _lowerLimitVoltage;
    private readonly double _upperLimitVoltage;

    // The next leftover of the original multiplexed signal for analysis.
    // Leftover is usually not fully computable, so we cache it, taking it in the next block.
    private List<short> _leftoverCache = [];

    /// <summary>
    /// Each axis gets its own ZeroOffsetTracker built from the same two constants. The pulse
    /// threshold and the lower and upper limits, in volts, come from one of two constant sets,
    /// chosen by whether the exact channel range mapped from operatingRange equals one particular
    /// value.
    /// </summary>
    public TriaxialDemultiplexer(NumericRange<double> operatingRange)
    {
        _xChannelOffsetTracker = new ZeroOffsetTracker((uint)ConstantProvider.ith(11), (uint)ConstantProvider.ith(388));
        _yChannelOffsetTracker = new ZeroOffsetTracker((uint)ConstantProvider.ith(11), (uint)ConstantProvider.ith(388));
        _zChannelOffsetTracker = new ZeroOffsetTracker((uint)ConstantProvider.ith(11), (uint)ConstantProvider.ith(388));

        if ((int)ExactChannelRangeMapper.GetExactChannelRange(operatingRange) != ConstantProvider.ith(387))
        {
            _pulseThresholdVoltage = ConstantProvider.itk(53);
            _lowerLimitVoltage = ConstantProvider.itk(54);
            _upperLimitVoltage = ConstantProvider.itk(55);
        }
        else
        {
            _pulseThresholdVoltage = ConstantProvider.itk(50);
            _lowerLimitVoltage = ConstantProvider.itk(51);
            _upperLimitVoltage = ConstantProvider.itk(52);
        }
    }

    /// <summary>
    /// Each DemultiplexSignal call updates exactly one of these two UTC timestamps, so comparing
    /// them tells which kind of block came last; both stay null until the first call ends.
    /// </summary>
    public DateTime? LastOverRangeVoltageReportTime { get; internal set; } = null;
    public DateTime? LastWithinVoltageRangeReportTime { get; internal set; } = null;

    /// <summary>
    /// The demultiplexer method.
    /// Multiplexed signal is one NVH box acquisition channel, containing the pulses of the 3 axes one after another.
    /// </summary>
    /// <param name="multiplexedInputSignal">The original multiplexed signal to be demultiplexed.</param>
    /// <returns>The calculated signal of every axis.</returns>
    public IReadOnlyList<SignalS> DemultiplexSignal(SignalS multiplexedInputSignal)
    {
        bool isOverRangeVoltage = false;
        // Ratio of the X range length to the sample count; the edge and row lengths below, given
        // by constants, are divided by it and rounded to whole samples.
        var sampleUpsampleFactor = multiplexedInputSignal.RangeX.Length / multiplexedInputSignal.Length;
        var risingEdgeLength = (int)Round(ConstantProvider.itk(56) / sampleUpsampleFactor);
        var sampleRowLength = (int)Round(ConstantProvider.itk(57) / sampleUpsampleFactor);
        var dataSampleOffset = (int)Round((sampleRowLength - risingEdgeLength) * ConstantProvider.itk(27));
        // The voltage limits are converted to raw sample units so they can be compared with the
        // short data directly.
        var yLowLevelThreshold = multiplexedInputSignal.ConvertY(_lowerLimitVoltage);
        var yHighLevelThreshold = multiplexedInputSignal.ConvertY(_upperLimitVoltage);
        var signalWindow = new SignalWindow(multiplexedInputSignal.ConvertY(_pulseThresholdVoltage), sampleRowLength, risingEdgeLength, dataSampleOffset);
        // The old leftover goes first so a frame that straddled the previous block boundary is
        // read whole.
        var multiplexedSignalData = new List<short>(_leftoverCache);
        multiplexedSignalData.AddRange(multiplexedInputSignal.Data); // Add the signal reading to the last leftover cache, forming the complete unprocessed source.
        // Cleared here, so afterwards the cache holds only what this call stores when the loop
        // breaks, or nothing.
        _leftoverCache.Clear();
        // Only a starting capacity for the three lists; a wrong guess affects allocation, not
        // results.
        var estimatedLength = 8 + multiplexedSignalData.Count / sampleRowLength / 4;
        var xDemultiplexedsignalData = new List<short>(estimatedLength);
        var yDemultiplexedsignalData = new List<short>(estimatedLength);
        var zDemultiplexedsignalData = new List<short>(estimatedLength);

        var i = 0;
        var sampleOffset = sampleRowLength * 3;
        while (i < multiplexedSignalData.Count)
        {
            i = FindFirstRisingEdgePosition(multiplexedSignalData, signalWindow, i, out int? risingEdgeStartPos);
            // With a position of 10 and a row length of 20, samples are read at 30, 50 and 70, so
            // the data must hold more than 70 samples; otherwise, or when no edge was found, the
            // loop ends.
            if (i < 0 || multiplexedSignalData.Count <= i + sampleOffset)
            {
                // Copy the leftover to the cache for the next round.
                if (risingEdgeStartPos.HasValue)
                    _leftoverCache = multiplexedSignalData.Skip(risingEdgeStartPos.Value).ToList();
                // The tail is kept only when a rising edge start was recorded; otherwise the
                // unprocessed samples are not carried over and the cache stays empty.
                break;
            }

            // After the three reads i rests on the Z sample, so the next search starts past this
            // frame.
            i += sampleRowLength;

            short calculatedX80Sample = multiplexedSignalData[i];
            i += sampleRowLength;
            short calculatedX81Sample = multiplexedSignalData[i];
            i += sampleRowLength;
            short calculatedZSample = multiplexedSignalData[i];
            // A frame is over range when any of its three samples lies outside the raw limits, and
            // one such frame marks the whole block.
            bool isOverRangeSample = yHighLevelThreshold < calculatedX80Sample || yHighLevelThreshold < calculatedX81Sample || yHighLevelThreshold < calculatedZSample
                || yLowLevelThreshold > calculatedX80Sample || yLowLevelThreshold > calculatedX81Sample || yLowLevelThreshold > calculatedZSample;
            isOverRangeVoltage |= isOverRangeSample;

            // Clamping all three is harmless for the samples already inside the limits, since Min
            // and Max leave them unchanged.
            if (isOverRangeSample)
            {
                // Shift raw values into the operating range if they're shifted outside.
                calculatedX80Sample = Min(Max(calculatedX80Sample, yLowLevelThreshold), yHighLevelThreshold);
                calculatedX81Sample = Min(Max(calculatedX81Sample, yLowLevelThreshold), yHighLevelThreshold);
                calculatedZSample = Min(Max(calculatedZSample, yLowLevelThreshold), yHighLevelThreshold);
            }

            // The X, Y and Z lists receive the first, second and third row samples through their
            // own trackers.
            AddXChannelSample(xDemultiplexedsignalData, _xChannelOffsetTracker, calculatedX80Sample);
            AddXChannelSample(yDemultiplexedsignalData, _yChannelOffsetTracker, calculatedX81Sample);
            AddXChannelSample(zDemultiplexedsignalData, _zChannelOffsetTracker, calculatedZSample);
        }

        // Create demultiplexed signal instaces
        Duet<List<short>, string>[] results =
        [
            new(xDemultiplexedsignalData, StringLookup.itb(60010)),
            new(yDemultiplexedsignalData, StringLookup.itb(59942)),
            new(zDemultiplexedsignalData, StringLookup.itb(59949)),
        ];
        // Remember when the demultiplexer last saw an over-range voltage.
        if (isOverRangeVoltage)
            LastOverRangeVoltageReportTime = DateTime.UtcNow;
        else
            LastWithinVoltageRangeReportTime = DateTime.UtcNow;

        // Each axis list becomes a clone of the input signal with its X unit, Y unit, X offset and
        // Y scale; the Y offset and X scale come from constants. If CloneEmpty does not yield a
        // SignalS, the as cast gives null and that null is returned in the list.
        return
        [
            .. results.Select(result =>
            {
                var newSignal = multiplexedInputSignal.CloneEmpty(result.GetFirst().Count) as SignalS;
                if (newSignal is not null)
                {
                    newSignal.Data = [.. result.GetFirst()];
                    newSignal.Text = result.GetSecond();
                    newSignal.UnitX = multiplexedInputSignal.UnitX;
                    newSignal.UnitY = multiplexedInputSignal.UnitY;
                    newSignal.OffsetX = multiplexedInputSignal.OffsetX;
                    newSignal.OffsetY = ConstantProvider.itk(1);
                    newSignal.ScaleX = ConstantProvider.itk(58);
                    newSignal.ScaleY = multiplexedInputSignal.ScaleY;
                    // Called after all properties are set on the new signal.
                    newSignal.Invalidate();
                }
                return newSignal;
            })
        ];
    }
    
    /// <summary>
    /// Returns an index from which the caller counts rows, or -1 when the data ends first;
    /// GetSampleIndex serves as the level threshold. Starting inside a high run that lasts at least
    /// GetRemainder samples returns the run end minus that remainder: a run from 5 to 14 with a
    /// remainder of 4 returns 11. From a low level it finds the first sample not below the
    /// threshold and returns that index plus GetSecondPart once that many further samples stay at
    /// or above it.
    /// </summary>
    private static int FindFirstRisingEdgePosition(List<short> multiplexedAcceleratmeterChannelSignal, SignalWindow signalWindow, int searchStartPos, out int? risingEdgeStartPosition)
    {
        var isFound = false;
        var foundPosition = -1;
        risingEdgeStartPosition = null;
        if (searchStartPos < 0)
            return foundPosition;

        while (!isFound && searchStartPos < multiplexedAcceleratmeterChannelSignal.Count)
        {
            if (multiplexedAcceleratmeterChannelSignal[searchStartPos] > signalWindow.GetSampleIndex())
            {
                var highLevelStart = searchStartPos;
                do
                {
                    ++searchStartPos;
                }
                while (searchStartPos < multiplexedAcceleratmeterChannelSignal.Count
                    && multiplexedAcceleratmeterChannelSignal[searchStartPos] > signalWindow.GetSampleIndex());

                var remainder = signalWindow.GetRemainder();
                // A shorter high run is skipped, together with the sample that ended it.
                if (searchStartPos - highLevelStart >= remainder)
                    return searchStartPos - remainder;

                ++searchStartPos;
            }
            else
            {
                do
                {
                    ++searchStartPos;
                }
                while (searchStartPos < multiplexedAcceleratmeterChannelSignal.Count
                    && multiplexedAcceleratmeterChannelSignal[searchStartPos] < signalWindow.GetSampleIndex());

                // Overwritten on each low-to-high crossing, so the caller's leftover starts at the
                // last edge seen; a return from a high run leaves it at its earlier value, null on
                // the first pass.
                risingEdgeStartPosition = searchStartPos;
                // An edge with fewer than GetSecondPart samples after it is not confirmed here;
                // the caller then caches from the recorded start.
                if (searchStartPos + signalWindow.GetSecondPart() < multiplexedAcceleratmeterChannelSignal.Count)
                {
                    var remainingSamples = signalWindow.GetSecondPart();
                    while (++searchStartPos < multiplexedAcceleratmeterChannelSignal.Count
                        && multiplexedAcceleratmeterChannelSignal[searchStartPos] >= signalWindow.GetSampleIndex())
                    {
                        if (--remainingSamples <= 0)
                        {
                            isFound = true;
                            foundPosition = searchStartPos;
                            break;
                        }
                    }
                }

                // Steps past the sample where confirmation failed; after a success isFound ends
                // the outer loop.
                ++searchStartPos;
            }
        }

        return foundPosition;
    }

    /// <summary>
    /// Used for all three axes: Track is fed the sample before ApplyOffset gives the value that is
    /// stored.
    /// </summary>
    private static void AddXChannelSample(List<short> xChannelSignal, ZeroOffsetTracker offsetTracker, short sample)
    {
        offsetTracker.Track(sample);
        xChannelSignal.Add(offsetTracker.ApplyOffset(sample));
    }
}
