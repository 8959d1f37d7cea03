/*
 * Estimates each cylinder's contribution from an engine signal and reports results, warnings and
 * errors through a CylinderBalanceAnalyzeResult. Analyze takes one of two paths, chosen by the
 * constructor's signal type. Crank pulses go through CrankSignalToEngSpeedFilter and
 * ProcessEvents. Raw voltage goes through CreateEvents, which derives engine speed from ripple
 * peak spacing, then through range trimming, correlation and rate checks. Both paths turn engine
 * speed into alternating valley and peak turning points, split them into per-cylinder amplitudes,
 * and normalise those amplitudes before computing statistics and misfires. _crankRpm, the cached
 * virtual triggers, the static _searchDepth counter and the persisted cylinder pattern carry state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylinderBalance;
using MelnoZa.Common;
using Velbebex.Automotive;
using Velbebex.Automotive.CrankSensor;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Common.Dsp;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using static CylinderBalance.Properties.Resources;
using static System.Math;
using RDFTF = BrivaVik.RealDft;

/// <summary>
/// signalType decides which branch of Analyze runs; any other InputSignal value runs neither.
/// squirts is used throughout as the number of events per engine cycle and as the number of
/// per-cylinder rows, so one cycle spans 2 * squirts turning points, one valley and one peak per
/// event.
/// </summary>
internal sealed class CylinderBalanceAnalyzer(InputSignal signalType, int squirts)
{
    private InputSignal _signalType=signalType;
    private int _squirts=squirts;
    /// <summary>
    /// Static, so every instance shares it. It counts FindEventStart recursion and must be zeroed
    /// around each search, which both hardware-trigger extractors do.
    /// </summary>
    private static int _searchDepth;
    /// <summary>
    /// Engine rate used by the raw-voltage path to size the step detector and to set the
    /// engine-speed filter cutoff in CreateEvents. It starts from a table value and is overwritten
    /// with the Rpm that path derives, so one analysis tunes the next.
    /// </summary>
    private double _crankRpm=ConstantTables.GetDouble(15);
    /// <summary>
    /// Start time of each cycle from the last equal-spacing extraction. While it is null, runs
    /// without hardware triggers use ExtractEventsEqualSpacing, which fills it. Once it is set,
    /// they align to it through the virtual-trigger overload, which rebuilds the same list in
    /// place.
    /// </summary>
    private List<double>? _cachedNoiseTriggerTimesForCarbon;

    /// <summary>
    /// Returns each element's position in ascending order. The inner loop does not stop at the
    /// first match, so equal values all get the index of the last equal entry. For example, [3,1,2]
    /// gives [2,0,1] and [5,5] gives [1,1]. The cost grows with the square of the length.
    /// </summary>
    public static byte[] ComputeRanks(float[] array)
    {
        var result = new byte[array.Length];
        var copy = new float[array.Length];
        Array.Copy(array, copy, array.Length);
        Array.Sort(copy);
        for (var i = 0; i < array.Length; i++)
        {
            for (var j = 0; j < array.Length; j++)
            {
                if (array[i] == copy[j])
                    result[i] = (byte)j;
            }
        }
        return result;
    }

    /// <summary>
    /// Dropping the cache makes the next run without hardware triggers fall back to equal spacing
    /// and record fresh virtual triggers.
    /// </summary>
    public void ClearVirtualTriggers()
    {
        _cachedNoiseTriggerTimesForCarbon = null;
    }

    /// <summary>
    /// Invalid arguments are reported through the returned result rather than thrown. Most later
    /// failures land in result.Exception or result.Warning with an early return. Only exceptions
    /// that reach the outer catch, such as the rate-mismatch check, are logged and rethrown to the
    /// caller.
    /// </summary>
    public CylinderBalanceAnalyzeResult Analyze(CylinderBalanceAnalyzeArgs args)
    {
        if (args.Signal is null)
            return new CylinderBalanceAnalyzeResult(new ArgumentNullException(nameof(args)));
        if (args.CylinderCount < 1 || args.CylinderCount > ConstantTables.GetInt(39))
            return new CylinderBalanceAnalyzeResult(new ArgumentOutOfRangeException(nameof(args)));
        var result=new CylinderBalanceAnalyzeResult();

        try
        {
            result.Signal=args.Signal;
            result.Trigger=args.Trigger;
            result.TriggerType=args.TriggerType;
            result.CylinderCount=args.CylinderCount;
            // A missing trigger is not fatal: NoTriggerFoundException is only logged and
            // TriggerEvents stays null. The analysis then falls back to equal spacing or cached
            // virtual triggers. Any other failure is stored, which ends the raw-voltage path right
            // after CreateEvents.
            try
            {
                result.TriggerEvents=FindStandardTrigger(result.Trigger, result.TriggerType);
            }
            catch(NoTriggerFoundException err)
            {
                Tracer.WriteError(
                    $"{err.TriggerTypes}{StringResources.LookupString(26063)}", "", true,
                    nameof(CylinderBalanceAnalyzer), nameof(Analyze), ConstantTables.GetInt(41));
                Tracer.WriteException(err, true);
            }
            catch (Exception err)
            {
                Tracer.WriteException(err, true);
                result.Exception = err;
            }

            // Crank-pulse path: engine speed comes straight from the filter, and an Rpm outside
            // the accepted range returns the result without cylinder data. This early return, like
            // those below, skips the final lowest-cylinder and coefficient-signal steps.
            if (_signalType==InputSignal.EngineSpeedSignalCrankPulse)
            {
                result.FilteredSignal=SignalF.Convert(result.Signal);
                var processor=new CrankSignalToEngSpeedFilter();
                result.RawEngineSpeed=processor.Run(args.Signal);
                if (result.RawEngineSpeed is null)
                {
                    result.Exception=new Exception(ResourceText55());
                    return result;
                }
                result.Rpm=processor.Rpm;
                if (!SignalMath.IsInRpmRange(result.Rpm)) return result;
                try
                {
                    // Exceptions from event processing are logged and end the analysis with
                    // whatever ProcessEvents had already written into the result.
                    ProcessEvents(result, processor,_squirts, args.FireOrder);
                }
                catch(Exception err)
                {
                    Tracer.WriteException(err, true);
                    return result;
                }
            }


            // Raw-voltage path. CreateEvents can set result.Exception itself without throwing, for
            // a short or flat signal, weak ripple or high noise. The check after the try therefore
            // covers both kinds of failure.
            if (_signalType==InputSignal.EventSignalRawVoltage)
            {
                try
                {
                    CreateEvents(result);
                }
                catch(Exception err)
                {
                    Tracer.WriteException(err, true);
                    if (result.Exception is null)
                        result.Exception = err;
                }
                if (result.Exception is not null)
                    return result;

                // When the engine speed lies inside the valid band in more than one segment, only
                // the longest segment is kept, and it must be longer than 2.0 X units. A single
                // segment, or none, leaves the signal untouched. Both failures here clear the
                // virtual trigger cache.
                RangeD[] validRanges = FindValidRanges(result.EngineSpeed);
                if(validRanges.Length>1)
                {
                    ArrayTools.SortI(validRanges, RangeD.Comparisons.ByLengthDescending);
                    if(validRanges[0].Length > 2.0)
                    {
                        try
                        {
                            result.EngineSpeed = new SignalF(result.EngineSpeed, validRanges[0].Low, validRanges[0].High);
                        }
                        catch (Exception err)
                        {
                            ClearVirtualTriggers();
                            Tracer.WriteExceptionAsInfo(err, true);
                            return result;
                        }
                    } else
                    {
                        ClearVirtualTriggers();
                        result.Exception = new Exception(ResourceText61());
                        return result;
                    }
                }


                // Replaces EngineSpeed's data in place with the correlation output, so the
                // turning-point search below runs on the correlated data.
                FindEventTimes(result.EngineSpeed);


                TurningPoint[]? results=null;
                try
                {
                    // Uses _crankRpm, which is the rate from the previous raw-voltage run or the
                    // initial table value.
                    results=FindEventPulsesDirectly(result.EngineSpeed, _crankRpm);
                }
                catch(Exception err)
                {
                    Tracer.WriteException(err, true);

                    if(results is not null)
                        result.Times=SignalMath.GetEventTimes(results);
                    result.Exception = err;
                    return result;
                }
                // With hardware triggers, two rates are compared. One comes from the turning
                // points: half the point count over their time span, scaled by a table factor and
                // divided by _squirts. The other is the mean per-interval rate of the trigger
                // times. A difference above a table limit throws out of Analyze; otherwise the
                // trigger-based rate becomes Rpm.
                if (result.TriggerEvents is not null)
                {
                    var rpmCalc = results.Length/2.0/(results[^1].X - results[0].X)*ConstantTables.GetDouble(16)/_squirts;
                    var rpm=SignalMath.ComputeAverageInterval(result.TriggerEvents);
                    double rpmDelta=Abs(rpmCalc - rpm);
                    if(rpmDelta> ConstantTables.GetDouble(17))
                    {
                        throw new Exception(ResourceText121());
                    }
                    
                    result.Rpm = rpm;
                    Tracer.WriteInfo($"Pass 2: trigger times used to determine Rps. Rps={rpm}", "", true, false, nameof(CylinderBalanceAnalyzer), nameof(Analyze), ConstantTables.GetInt(42));

                } else
                {
                    // Without triggers, the rate comes from whole valley-to-valley spans. With 41
                    // points, squirtsPerCycle is 20, and points 0 to 40 cover 20 event intervals,
                    // giving 20 over that span, scaled by the table factor and divided by
                    // _squirts. Integer division drops a trailing point, so 40 points use 19
                    // intervals.
                    int squirtsPerCycle=(results.Length-1)/2;
                    result.Rpm=squirtsPerCycle/(results[2*squirtsPerCycle].X - results[0].X)*ConstantTables.GetDouble(16)/_squirts;
                }

                // Stored before the range check, so even an out-of-range rate seeds the next run's
                // turning-point search.
                _crankRpm = result.Rpm;
                if(!SignalMath.IsInRpmRange(result.Rpm))
                {
                    result.Warning = ResourceText28();
                    return result;
                }
                result.Times = SignalMath.GetEventTimes(results);
                // HasStableSpacing returns true when the spread of one-cycle spans is large
                // relative to their mean, and this code treats that as an error.
                if (SignalMath.HasStableSpacing(results, _squirts))
                {
                    result.Exception = new Exception(ResourceText58());
                    return result;
                }

                // Only whole cycles count. 50 points with _squirts 4 give 50/4/2 = 6 cycles, using
                // the first 48 points. Fewer than 2 * _squirts points give zero cycles and stop
                // here.
                result.CycleCount = results.Length/_squirts/2;
                var cycles = result.CycleCount;
                if(cycles<=0)
                {
                    result.Exception = new Exception("Not enough data for analysis; check input signal");
                    return result;
                }

                // With hardware triggers and a fire order, events go to their fire-order rows; for
                // petrol injector triggers the start moves _squirts/2 turning points past the
                // found start. Triggers without a fire order use the plain trigger overload.
                // Without triggers, the cache decides between equal spacing and virtual-trigger
                // alignment.
                double[][] events;
                if(result.TriggerEvents is not null)
                {
                    events=args.FireOrder is not null?
                        ExtractEventsUsingTriggerTimes(results, result.TriggerEvents, args.FireOrder, args.TriggerType==TriggerTypes.PetrolInjector?_squirts/2:0):
                        ExtractEventsUsingTriggerTimes(cycles,results,result.TriggerEvents);
                }
                else
                {
                    events=_cachedNoiseTriggerTimesForCarbon is null?
                        ExtractEventsEqualSpacing(cycles,results):
                        ExtractEventsUsingTriggerTimes(cycles,results,_cachedNoiseTriggerTimesForCarbon,args.FireOrder);
                }

                var avg=new float[_squirts+1];
                for(int i=0;i<_squirts;i++)
                {
                    avg[i]=(float)ArrayTools.Average(events[i]);
                }

                // The extra slot gets the smaller of a table value and the negated lowest average.
                // SortPeaks then rotates only the first _squirts entries and returns a fresh array
                // whose extra slot is zero, and that array is what NormaliseEvents receives.
                var min=ArrayTools.Min(avg);
                avg[_squirts]=Min(ConstantTables.GetFloat(4), -min);
                avg=SortPeaks(avg);
                var normalisedEvents=NormaliseEvents(ref avg, events);
                result.Cylinder=CalculateEventStatistics(normalisedEvents,avg);

                // For each cylinder, the largest Variation.High across cylinders becomes
                // VariationMaxValue and misfires are counted and summed. Each cylinder signal is
                // offset by its position over _squirts, so cylinder 1 of 4 starts at 0.25.
                for (int i = 0; i < _squirts; i++)
                {
                    result.VariationMaxValue = Max(result.Cylinder[i].Variation.High, result.VariationMaxValue);
                    SignalMath.ComputeMisfires(ref result.Cylinder[i]);
                    result.TotalMisfireCount += result.Cylinder[i].MisfireCount;
                    SignalMath.BuildCylinderSignal(ref result.Cylinder[i], (double)i / _squirts);
                }
            }
        }
        catch (Exception err)
        {
            // Anything reaching here, including the rate-mismatch exception, is logged and
            // rethrown. Callers must therefore handle thrown exceptions as well as
            // result.Exception.
            Tracer.WriteException(err, true);
            throw;
        }
        // Reached only when no early return happened. The lowest-average cylinder is folded into
        // CylinderMaxMisfireIndex modulo _squirts. A current value of 0, a lowest cylinder of 2
        // and _squirts of 4 give 3.
        var minEvents=SignalMath.FindLowestAverageCylinder(result.Cylinder);
        result.CylinderMaxMisfireIndex = (result.CylinderMaxMisfireIndex + minEvents + 1)%_squirts;

        // The result gets its own array copy of the virtual triggers, or null when none are
        // cached.
        result.VirtualTriggers=_cachedNoiseTriggerTimesForCarbon?.ToArray();
        SignalMath.BuildCoefficientSignal(result);
        return result;
    }

    /// <summary>
    /// Rotates left with wraparound: [a,b,c,d] with shift 1 gives [b,c,d,a]. shift must lie within
    /// 0..Length-1 because the first read uses it unchecked, and an out-of-range read is logged and
    /// rethrown. An empty input returns an empty array.
    /// </summary>
    private static float[] ShiftLeft(float[] input, int shift)
    {
        float[] result = new float[input.Length];
        try
        {
            int source = shift;
            for(int i = 0; i < result.Length; i++)
            {
                result[i] = input[source];
                source++;
                if (source <= result.Length - 1) continue;
                source = 0;
            }
        }
        catch (Exception err)
        {
            Tracer.WriteException(err, true);
            throw;
        }
        return result;
    }

    /// <summary>
    /// Starts at the turning point nearest time. Each recursive call re-searches from the next
    /// point's time until the next point's Y is higher than the current one, and returns that
    /// index; the last index is returned as is. Each call increments the shared _searchDepth, and
    /// exceeding maxDepth zeroes it and throws. FindNearestIndex gives -1 when no point lies within
    /// its tolerance.
    /// </summary>
    private static int FindEventStart(TurningPoint[] times, double time, int maxDepth)
    {
        _searchDepth++;
        int index = SignalMath.FindNearestIndex(times, time);
        if (_searchDepth > maxDepth)
        {
            _searchDepth = 0;
            throw new Exception(StringResources.LookupString(28546));
        }
        if (index >= times.Length - 1)
            return index;
        if (times[index + 1].Y - times[index].Y > 0.0)
            return index;
        return FindEventStart(times, times[index + 1].X, maxDepth);
    }

    /// <summary>
    /// Rotates input left one step at a time until its largest value sits at the position of the
    /// largest rank in pattern. Pattern [0,3,1,2] peaks at 1, while input [4,1,9,2] peaks at 2, so
    /// one shift gives [1,9,2,4] and the loop stops. The first shift happens before any check, so
    /// an already aligned input goes through all Length rotations back to where it began.
    /// </summary>
    private static float[] AdPatternAdjustment(float[] input, byte[] pattern)
    {
        byte[] order = ComputeRanks(input);
        int patternPeak = 0;
        int currentPeak = 0;
        for(var i = 0; i < input.Length; i++)
        {
            if (pattern[i] == input.Length-1)
            {
                patternPeak=i;
            }
        }
        for(var i = 0; i < input.Length; i++)
        {
            if (order[i]==input.Length-1)
            {
                currentPeak=i;
            }
        }
        for(int loops = 0; loops < input.Length + 1; loops++)
        {
            input = ShiftLeft(input, 1);
            order = ComputeRanks(input);
            for(int i = 0; i < input.Length; i++)
            {
                if (order[i]==input.Length-1)
                {
                    currentPeak=i;
                }
            }
            if (patternPeak == currentPeak)
                break;
        }
        return input;
    }

    /// <summary>
    /// Drops the last (extra) slot, rotates the rest to match the persisted CylinderPattern, then
    /// re-appends a slot that Array.Resize fills with zero. Here the shared pattern is replaced,
    /// with the current ranks, only when its length differs from the cylinder count.
    /// </summary>
    private static float[] SortPeaks(float[] input)
    {
        var copy = new float[input.Length-1];
        for(int j = 0; j < input.Length-1; j++)
        {
            copy[j] = input[j];
        }
        if(Persistence.CylinderPattern.Length!=copy.Length)
        {
            Persistence.CylinderPattern=ComputeRanks(copy);
        }
        copy=AdPatternAdjustment(copy,Persistence.CylinderPattern);
        Array.Resize(ref copy, copy.Length + 1);
        return copy;
    }

    /// <summary>
    /// Returns null only for TriggerTypes.None. Every other type either yields event times or
    /// throws NoTriggerFoundException; a type the switch does not handle leaves events null and so
    /// also throws. The capacitive case inverts the passed signal itself, changing the caller's
    /// trigger signal. For crank signals, only crossings at tooth index 0 are kept.
    /// </summary>
    private double[]? FindStandardTrigger(SignalS signal, TriggerTypes type)
    {
        if (type==TriggerTypes.None) return null;
        double[]? events= null;
        switch (type)
        {
            case TriggerTypes.InductiveIgnition :
                events=InductiveIgnitionSignal.GetEvents(signal);break;
            
            case TriggerTypes.CapacitiveIgnition :
                if(CapacitiveIgnitionSignal.IsInverted(signal)) 
                    signal.Invert();
                events=CapacitiveIgnitionSignal.GetEvents(signal);break;

            case TriggerTypes.CrankSignal :
                var eventsInfo=CrankSignal.GetInfo(signal);
                var times=new List<double>();
                for(var j = 0; j < eventsInfo.ToothIndex.Length; j++)
                {
                    if (eventsInfo.ToothIndex[j] == 0)
                        times.Add(eventsInfo.CrossingTime[j]);
                }
                events = times.ToArray();break;

            case TriggerTypes.DieselInjectorCurrent :
                events=DieselInjectorCurrentClamp.GetEvents(signal);break;
            
            case TriggerTypes.PetrolInjector :
                events = PetrolInjectorVoltage.GetEvents(signal,_squirts);break;
        } 
        if(events is null) throw new NoTriggerFoundException(type);
        return events;
    }

    /// <summary>
    /// Crank-pulse counterpart of the raw-voltage steps in Analyze: it low-passes engine speed,
    /// finds turning points, splits them into cylinder rows and derives statistics. It uses a fixed
    /// table rate for step detection instead of _crankRpm, runs no SortPeaks, and passes a start
    /// offset of zero to the fire-order extractor.
    /// </summary>
    private void ProcessEvents(CylinderBalanceAnalyzeResult result, CrankSignalToEngSpeedFilter processor, int squirts, int[]? fireOrder)
    {
        // The cutoff is Rpm divided by a table factor and multiplied by _squirts, at a sample rate
        // of 1/ScaleX of the raw speed signal.
        FilterF filter = FilterF.LowPass(result.Rpm/ConstantTables.GetDouble(16)*_squirts,
            1.0/result.RawEngineSpeed.ScaleX);

        var engineSpeed = SignalF.Convert(result.RawEngineSpeed);
        // The delay line is seeded with the first sample. The filtered output is then trimmed on
        // the left by the difference between the input and output X offsets.
        filter.ClearDelayLine(engineSpeed.Data[0]);
        result.EngineSpeed = filter.Run(engineSpeed);
        result.EngineSpeed.TruncateLeft(engineSpeed.OffsetX - result.EngineSpeed.OffsetX);

        var times = FindEventPulsesDirectly(result.EngineSpeed, ConstantTables.GetDouble(18));
        result.Times = SignalMath.GetEventTimes(times);
        result.CycleCount = times.Length/_squirts/2;

        double[][] eventMatrix;
        if (result.TriggerEvents is not null)
        {
            eventMatrix=fireOrder is not null?
                ExtractEventsUsingTriggerTimes(times, result.TriggerEvents, fireOrder, 0):
                ExtractEventsUsingTriggerTimes(result.CycleCount, times, result.TriggerEvents);
        } 
        else
        {
            eventMatrix=_cachedNoiseTriggerTimesForCarbon is null?
                ExtractEventsEqualSpacing(result.CycleCount, times):
                ExtractEventsUsingTriggerTimes(result.CycleCount, times, _cachedNoiseTriggerTimesForCarbon, fireOrder);
        }

        // As in Analyze, the extra slot holds the smaller of a table value and the negated lowest
        // average. Because no SortPeaks runs here, that value reaches NormaliseEvents.
        var x = new float[_squirts+1];
        for(int i=0;i<_squirts;i++)
        {
            x[i]=(float)ArrayTools.Average(eventMatrix[i]);
        }
        var min=ArrayTools.Min(x);
        x[_squirts]=Min(ConstantTables.GetFloat(4), -min);
        var normalisedEvents=NormaliseEvents(ref x, eventMatrix);
        result.Cylinder = CalculateEventStatistics(normalisedEvents, x);

        for (int i = 0; i < _squirts; i++)
        {
            result.VariationMaxValue = Max(result.Cylinder[i].Variation.High, result.VariationMaxValue);
            SignalMath.ComputeMisfires(ref result.Cylinder[i]);
            result.TotalMisfireCount += result.Cylinder[i].MisfireCount;
            SignalMath.BuildCylinderSignal(ref result.Cylinder[i], (double)i / _squirts);
        }
    }

    /// <summary>
    /// Builds an acceptance band around the mean engine speed, using the standard deviation
    /// relative to the mean. More than four events per cycle gives a band symmetric about a table
    /// multiple of the mean. Exactly four uses separate table multipliers below and above. Fewer
    /// uses two fixed table fractions of the mean. Analyze sorts the ranges that
    /// RangeFinder.InRange returns by length.
    /// </summary>
    private RangeD[] FindValidRanges(SignalF allEvents)
    {
        float average = (float)SignalF.Average(allEvents);
        float sD = StatsClass.CalculateSD( allEvents.Data, 0, allEvents.Length ) / average;
        RangeD globalRange;
        if (_squirts > 4)
        {
            float mul = sD * ConstantTables.GetFloat(5);
            globalRange = new RangeD(average * (ConstantTables.GetFloat(6) - mul), average * (ConstantTables.GetFloat(6) + mul));
        }
        else if (_squirts == 4)
        {
            globalRange = new RangeD(average * (ConstantTables.GetFloat(6) - sD * ConstantTables.GetFloat(7)), average * (ConstantTables.GetFloat(6) + sD * ConstantTables.GetFloat(8)));
        }
        else
        {
            globalRange = new RangeD(average * ConstantTables.GetDouble(19), average * ConstantTables.GetDouble(20));
        }
        return RangeFinder.InRange(allEvents, globalRange);
    }

    /// <summary>
    /// FindSteppedEvents emits peak-then-valley pairs. Dropping a leading peak and a trailing
    /// valley leaves valleys at even indices and peaks at odd ones, which every extractor assumes:
    /// valley at 2c and peak at 2c+1 from a cycle start. Both repair passes insert and remove
    /// points two at a time. At least one point is required.
    /// </summary>
    private TurningPoint[] FindEventPulsesDirectly(SignalF allEvents, double rpm)
    {
        TurningPoint[] times = FindSteppedEvents(allEvents, rpm);
        if (times[0].Type == TurningPointType.Maximum) ArrayTools.TruncateLeft(ref times, 1);
        if (times[^1].Type == TurningPointType.Minimum) ArrayTools.TruncateRight(ref times, 1);

        times = AddMissedEvents(times, allEvents);
        times = RemoveExcessEvents(times, allEvents);
        return times;
    }

    /// <summary>
    /// EstimatePeriod looks at no more than the first 2.0 X units and returns the reciprocal of the
    /// strongest spectral peak. When a table constant divided by that value exceeds a second table
    /// limit, the value is multiplied by _squirts.
    /// </summary>
    private double GetFrequencyOfRipple(SignalF allEvents)
    {
        var result = SignalMath.EstimatePeriod(allEvents, allEvents.RangeX.Low, Min(allEvents.RangeX.High, allEvents.RangeX.Low + 2.0));
        if(ConstantTables.GetDouble(16)/result > ConstantTables.GetDouble(21)) result*=_squirts;
        return result;
    }

    /// <summary>
    /// Builds a symmetric kernel and replaces the signal's data with the cross-correlation. The
    /// kernel length is the ripple value divided by _squirts, a table factor and the sample
    /// spacing, raised to 4 when it comes out at 3 or less. Each half holds angle*sin(angle) with
    /// angle = table value * i / width, mirrored. For example, length 4 gives width 2, zeros at
    /// both ends and the i = 1 value in the middle two slots. An odd length leaves the centre at
    /// zero.
    /// </summary>
    private void FindEventTimes(SignalF allEvents)
    {
        var ratio = (int)(GetFrequencyOfRipple(allEvents) / _squirts / ConstantTables.GetDouble(22) / allEvents.ScaleX);
        ratio = ratio <= 3 ? 4 : ratio;
        var filterArray = new float[ratio];
        int width = filterArray.Length / 2;
        for (int i = 0; i < width; i++)
        {
            var angle = ConstantTables.GetDouble(23) * i / width;
            filterArray[filterArray.Length - i - 1] = filterArray[i] = (float)(Sin(angle) * angle);
        }
        var results = Correlation.CrossCorrelation(filterArray, allEvents.Data, filterArray.Length);
        allEvents.Data=results;
    }

    /// <summary>
    /// Each cylinder gets its event row, the matching entry of avg and the min-max range of its
    /// events, so avg needs at least _squirts entries.
    /// </summary>
    private Cylinder[] CalculateEventStatistics(double[][] eventMatrix, float[] avg)
    {
        var result = new Cylinder[_squirts];
        for (var cylinder = 0; cylinder < _squirts; cylinder++)
        {
            result[cylinder].Events=eventMatrix[cylinder];
            result[cylinder].Average=avg[cylinder];
            result[cylinder].Variation=(RangeF)ArrayTools.Range(eventMatrix[cylinder]);
        }
        return result;
    }

    /// <summary>
    /// Assumes each cycle is exactly 2 * _squirts turning points starting at a valley. With
    /// _squirts 4, cycle 1 starts at index 8, and cylinder 2 takes peak 13 minus valley 12. Each
    /// cycle's first time replaces the cached virtual triggers, so the next run without hardware
    /// triggers aligns to these times.
    /// </summary>
    private double[][] ExtractEventsEqualSpacing(int cycles, TurningPoint[] times)
    {
        var result = new double[_squirts][];
        for (int cylinder = 0; cylinder < _squirts; cylinder++)
        {
            result[cylinder] = new double[cycles];
        }
        var triggerTimes = new List<double>();
        for (int cycle = 0; cycle < cycles; cycle++)
        {
            int start = cycle * _squirts * 2;
            triggerTimes.Add(times[start].X);
            for (int cylinder = 0; cylinder < _squirts; cylinder++)
            {
                int peak = start + cylinder * 2 + 1;
                int valley = start + cylinder * 2;
                result[cylinder][cycle] = times[peak].Y - times[valley].Y;
            }
        }
        _cachedNoiseTriggerTimesForCarbon = triggerTimes;
        return result;
    }

    /// <summary>
    /// Both callers pass the cache itself, which is cleared and refilled here with this run's cycle
    /// start times. Rows have cycles - 1 entries. The alignment offset, with 1 treated as 0, is
    /// added to every cycle's start index. Cycles or events whose indices run past the turning
    /// points are skipped and stay 0. A fire order sends position c to row fireOrder[c].
    /// </summary>
    private double[][] ExtractEventsUsingTriggerTimes(int cycles, TurningPoint[] times, List<double> virtualTriggers, int[]? fireOrder)
    {
        var result = new double[_squirts][];
        for (int cylinder = 0; cylinder < _squirts; cylinder++)
        {
            result[cylinder] = new double[cycles - 1];
        }
        int offset = virtualTriggers.Count == 0 ? 0 : SignalMath.FindAlignmentOffset(times, virtualTriggers);
        offset = offset == 1 ? 0 : offset;
        virtualTriggers.Clear();
        for (int cycle = 0; cycle < cycles - 1; cycle++)
        {
            int start = cycle * _squirts * 2 + offset;
            if (times.Length <= start)
                continue;
            virtualTriggers.Add(times[start].X);
            for (int cylinder = 0; cylinder < _squirts; cylinder++)
            {
                int peak = start + cylinder * 2 + 1;
                int valley = start + cylinder * 2;
                if (peak >= times.Length)
                    continue;
                if (valley >= times.Length)
                    continue;
                result[fireOrder is null ? cylinder : fireOrder[cylinder]][cycle] = times[peak].Y - times[valley].Y;
            }
        }
        return result;
    }

    /// <summary>
    /// One column per hardware trigger. Each trigger must lie within the turning points' time span,
    /// and FindEventStart finds the first point followed by a higher one. Each cylinder then takes
    /// the absolute peak-minus-valley amplitude. Any exception ends the loop and is logged, whether
    /// from a trigger outside the span, a search deeper than _squirts calls or more triggers than
    /// cycles. Columns not yet filled stay 0.
    /// </summary>
    private double[][] ExtractEventsUsingTriggerTimes(int cycles, TurningPoint[] times, double[] triggers)
    {
        var result = new double[_squirts][];
        for (int cylinder = 0; cylinder < _squirts; cylinder++)
        {
            result[cylinder] = new double[cycles];
        }
        try
        {
            for (int index = 0; index < triggers.Length; index++)
            {
                double trigger = triggers[index];
                if (!SignalMath.GetTimeRange(times).Includes(trigger))
                    throw new ExceptionTimeTriggerMismatch();
                _searchDepth = 0;
                int start = FindEventStart(times, trigger, _squirts);
                for (int cylinder = 0; cylinder < _squirts; cylinder++)
                {
                    int peak = start + cylinder * 2 + 1;
                    int valley = start + cylinder * 2;
                    result[cylinder][index] = Abs(times[peak].Y - times[valley].Y);
                }
            }
        }
        catch (ExceptionTimeTriggerMismatch err)
        {
            Tracer.WriteException(err, true);
        }
        catch (Exception err)
        {
            Tracer.WriteException(err, true);
        }
        return result;
    }

    /// <summary>
    /// Fire-order variant with triggers.Length - 1 columns. Triggers 1 to Length-2 fill the
    /// same-numbered columns, and the first trigger is unused. Column 0, never written by the loop,
    /// is copied from column 1 afterwards. With 5 triggers there are 4 columns: triggers 1 to 3
    /// fill columns 1 to 3, and column 0 copies column 1. Negative amplitudes are logged and
    /// clamped to 0.
    /// </summary>
    private double[][] ExtractEventsUsingTriggerTimes(TurningPoint[] times, double[] triggers, int[] fireOrder, int offset)
    {
        var result = new double[_squirts][];
        for (int cylinder = 0; cylinder < _squirts; cylinder++)
        {
            result[cylinder] = new double[triggers.Length - 1];
        }
        try
        {
            for (int index = 1; index < triggers.Length - 1; index++)
            {
                double trigger = triggers[index];
                if (!SignalMath.GetTimeRange(times).Includes(trigger))
                    throw new ExceptionTimeTriggerMismatch();
                int start = FindEventStart(times, trigger, _squirts) + offset;
                _searchDepth = 0;
                for (int cylinder = 0; cylinder < _squirts; cylinder++)
                {
                    int peak = start + cylinder * 2 + 1;
                    int valley = start + cylinder * 2;
                    double amplitude = times[peak].Y - times[valley].Y;
                    if (amplitude < 0.0)
                    {
                        Tracer.WriteInfo($"{StringResources.LookupString(27321)}{trigger}{StringResources.LookupString(27369)}{amplitude}", "", true, false,
                            StringResources.LookupString(30061), StringResources.LookupString(30031), ConstantTables.GetInt(44));
                        amplitude = 0.0;
                    }
                    result[fireOrder[cylinder]][index] = amplitude;
                }
            }
        }
        catch (ExceptionTimeTriggerMismatch err)
        {
            Tracer.WriteException(err, true);
        }
        catch (Exception err)
        {
            Tracer.WriteException(err, true);
        }
        foreach (var cylinderEvents in result)
        {
            if (cylinderEvents[0] == 0.0)
                cylinderEvents[0] = cylinderEvents[1];
        }
        return result;
    }

    /// <summary>
    /// Normalises the averages, extra slot included, between two table bounds and lets
    /// ComputeNormalizedOffset choose the scale. It then trims the averages to _squirts entries and
    /// applies scale and offset to them. Every event row gets the same scale and offset as new
    /// arrays. The averages returned through ref are mapped through the Contribution polynomial and
    /// clamped: values below table value 24 become the lower bound, and values above the upper
    /// bound become the upper bound. The events are not mapped.
    /// </summary>
    private double[][] NormaliseEvents(ref float[] averages, double[][] events)
    {
        ArrayTools.NormaliseI(averages, ConstantTables.GetFloat(4), ConstantTables.GetFloat(6), out float offset, out float factor);
        SignalMath.ComputeNormalizedOffset(averages, factor, out float scale);
        Array.Resize(ref averages, _squirts);
        ArrayTools.AddI(ArrayTools.MultiplyI(averages, scale), offset);
        var result = new double[_squirts][];
        for (int cylinder = 0; cylinder < _squirts; cylinder++)
        {
            result[cylinder] = ArrayTools.AddI(ArrayTools.Multiply(events[cylinder], (double)scale), (double)offset);
        }
        var mapped = new float[averages.Length];
        for (int i = 0; i < averages.Length; i++)
        {
            var value = (float)ProcessingFunctions.EvaluatePolynomial(averages[i], PolynomialCoefficients.Contribution, PolynomialCoefficients.Contribution.Length - 1);
            mapped[i] = value < ConstantTables.GetDouble(24) ? ConstantTables.GetFloat(4) : value;
            mapped[i] = mapped[i] > ConstantTables.GetFloat(6) ? ConstantTables.GetFloat(6) : mapped[i];
        }
        averages = mapped;
        return result;
    }

    /// <summary>
    /// Derives engine speed from a raw voltage signal by timing ripple peaks. A signal that is too
    /// short or too flat fails at once. A weak ripple or a noise factor above a limit is recorded
    /// in result.Exception while processing continues, so RippleTimes, FilteredSignal and both
    /// speed signals are still filled. Analyze stops after this call.
    /// </summary>
    private void CreateEvents(CylinderBalanceAnalyzeResult result)
    {
        if (result.Signal.RangeX.Length < ConstantTables.GetDouble(5))
        {
            result.Exception = new Exception(ResourceText60());
            return;
        }
        if (result.Signal.RangeY.Length < ConstantTables.GetDouble(7))
        {
            result.Exception = new Exception(ResourceText54());
            return;
        }
        var signal = SignalF.Convert(result.Signal);
        // If the opening window averages above a table level, a table-given span is cut from the
        // start before the ripple search.
        if (Signal.Average(signal, new RangeD(signal.RangeX.Low, signal.RangeX.Low + ConstantTables.GetDouble(7))) > ConstantTables.GetDouble(25))
        {
            signal.TruncateLeft(ConstantTables.GetDouble(5));
        }
        // This table frequency is kept if the spectrum search throws. FindRippleSpectrumPeak also
        // fills Spectrum, RippleAmplitude, NoiseFloor and NoiseFactor on the result.
        double rippleFrequency = ConstantTables.GetDouble(26);
        try
        {
            rippleFrequency = SignalMath.FindRippleSpectrumPeak(result, signal).X;
        }
        catch (Exception err)
        {
            Tracer.WriteError(StringResources.LookupString(31190), "", true, StringResources.LookupString(31136), StringResources.LookupString(31109), ConstantTables.GetInt(45));
            Tracer.WriteException(err, true);
        }
        if (result.RippleAmplitude is null || result.RippleAmplitude < ConstantTables.GetDouble(27))
        {
            result.Exception = new RippleDetectionException(ResourceText56());
        }
        // RippleAmplitude may still be null here. Reading Value then throws, and like any
        // glitch-removal failure this is logged and the signal is kept as it was.
        try
        {
            signal = SignalMath.RemoveGlitches(signal, rippleFrequency, result.RippleAmplitude.Value);
            result.Signal = SignalS.Convert(signal);
        }
        catch (Exception err)
        {
            Tracer.WriteError(StringResources.LookupString(30785), "", true, StringResources.LookupString(31136), StringResources.LookupString(31109), ConstantTables.GetInt(46));
            Tracer.WriteException(err, true);
        }
        if (result.NoiseFactor is not null && result.NoiseFactor.Value > ConstantTables.GetDouble(5))
        {
            result.Exception = new NoiseLevelException(ResourceText59());
        }
        var filter = FilterFD.LowPass(rippleFrequency, 1.0 / signal.ScaleX);
        filter.ClearDelayLine(signal.Data[0]);
        SignalF filtered = filter.Run(signal);
        result.FilteredSignal = filtered;
        if (result.Signal.RangeY.Length < ConstantTables.GetDouble(7))
        {
            result.Exception = new Exception(string.Format(ResourceText100(), StringResources.LookupString(30764)));
            return;
        }

        // Peak times of the low-passed ripple are regularised with a table tolerance and become
        // RippleTimes. Each spacing's reciprocal, averaged over 6 values, is the speed at the
        // matching ripple time. speedPoints holds one fewer point than speeds.
        double[] rippleTimes = SignalMath.ExtractIntervals(
            TurningPoints.FindMaxima(SharedFunctions.FilterAcRippleToPeaks(filtered, ConstantTables.GetDouble(6) / rippleFrequency), 0.0),
            ConstantTables.GetDouble(28));
        result.RippleTimes = new double[rippleTimes.Length];
        for (int i = 0; i < rippleTimes.Length; i++)
        {
            result.RippleTimes[i] = rippleTimes[i];
        }
        double[] spacings = SignalMath.ComputeSpacingDifferences(rippleTimes);
        double[] speeds = ArrayTools.SlidingAverage(ArrayTools.DivideI(1.0, spacings), 6);
        var speedPoints = new XYSignalD(speeds.Length - 1) { DataLength = speeds.Length - 1 };
        for (int i = 0; i < speedPoints.DataLength; i++)
        {
            speedPoints.Data[i].X = rippleTimes[i];
            speedPoints.Data[i].Y = speeds[i];
        }
        speedPoints.Invalidate();

        // The ripple frequency doubles as the resampling rate. _crankRpm is rounded with
        // Convert.ToInt32, which rounds halves to even (12.5 becomes 12). That rounded value sets
        // the filter cutoff together with _squirts and two table divisors.
        float sampleRate = (float)rippleFrequency;
        float rpm = Convert.ToInt32(_crankRpm);
        SignalD speedSignal = speedPoints.ConvertToSignalD(sampleRate);
        result.RawEngineSpeed = SignalS.Convert(speedSignal);
        var engineFilter = FilterD.LowPass(_squirts * rpm / ConstantTables.GetFloat(9) / ConstantTables.GetFloat(10), sampleRate);
        engineFilter.ClearDelayLine(speedSignal.Data[0]);
        result.EngineSpeed = SignalF.Convert(engineFilter.Run(speedSignal));
        result.EngineSpeed.UnitX = StaticUnits.Time;
    }

    /// <summary>
    /// width, in samples, is a table constant over rpm * _squirts. At each sample away from the
    /// edges, the rise from width samples before and the drop to width samples after are each
    /// floored at a table value and multiplied. Every maximum of that product except the last gives
    /// a peak at its own time and a valley midway to the next. Maxima at 0.10, 0.20 and 0.30 yield
    /// peak 0.10, valley 0.15, peak 0.20 and valley 0.25.
    /// </summary>
    private TurningPoint[] FindSteppedEvents(SignalF events, double rpm)
    {
        int width = (int)Round(ConstantTables.GetDouble(29) / (rpm * _squirts) / events.ScaleX);
        SignalF steps = events.CloneEmpty();
        steps.Data = new float[events.Data.Length];
        for(int i = width; i < events.Data.Length-width; i++)
        {
            var y1 = events.Data[i]-events.Data[i-width];
            var y2 = events.Data[i]-events.Data[i+width];
            if(y1<ConstantTables.GetFloat(4)) y1=ConstantTables.GetFloat(4);
            if(y2<ConstantTables.GetFloat(4)) y2=ConstantTables.GetFloat(4);
            steps.Data[i]=y1*y2;
        }

        var evts = TurningPoints.FindMaxima(steps, 0.0);
        var result = new List<TurningPoint>();
        for(int i = 0; i < evts.Length-1; i++)
        {
            TurningPoint peak = new(evts[i].X, events.GetValue(evts[i].X), TurningPointType.Maximum);
            result.Add(peak);
            var middle = (evts[i].X + evts[i+1].X) / 2.0;
            TurningPoint valley = new(middle, events.GetValue(middle), TurningPointType.Minimum);
            result.Add(valley);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Walks the peaks forward using tSquirt, the median of the most recent _squirts + 1 two-point
    /// spans (peak to peak or valley to valley), seeded from the first spans. Points are inserted
    /// and removed in pairs. limit is recomputed after each count change, so the walk stays six
    /// points short of the end. The list needs at least _squirts + 3 points.
    /// </summary>
    private TurningPoint[] AddMissedEvents(TurningPoint[] times, SignalF events)
    {
        var timesList = times.ToList();
        int windowSize = _squirts + 1;
        var squirtPeriodes = new Queue<double>(windowSize);
        for(var i = 0; i < windowSize; i++)
        {
            squirtPeriodes.Enqueue(timesList[2 + i].X - timesList[i].X);
        }
        int limit = timesList.Count - 6;
        for(var i = 2; i < limit; i++)
        {
            if(timesList[i].Type!=TurningPointType.Maximum)
                continue;

            var squirtPeriode = timesList[i].X - timesList[i-2].X;
            squirtPeriodes.Enqueue(squirtPeriode);
            if(squirtPeriodes.Count > windowSize)
                squirtPeriodes.Dequeue();
            var tSquirt = ArrayTools.Median(squirtPeriodes.ToArray());

            if((timesList[i+2].X-timesList[i].X)/tSquirt>ConstantTables.GetDouble(30))
            {
                // The gap to the next peak exceeds a table multiple of tSquirt, so a peak is
                // inserted at the midpoint and a valley midway before it. With tSquirt 10 and a
                // gap of 25, the ratio 2.5 is what gets compared with the table value.
                var newTime = (timesList[i].X+timesList[i+2].X)/2.0;
                timesList.Insert(i+1,new(newTime,events.GetValue(newTime),TurningPointType.Maximum));
                newTime = (timesList[i].X+timesList[i+1].X)/2.0;
                timesList.Insert(i+1,new(newTime,events.GetValue(newTime),TurningPointType.Minimum));
                limit = timesList.Count - 6;
            }
            else if(Abs((timesList[i+4].X-timesList[i].X)/tSquirt-1.0)<Abs((timesList[i+2].X-timesList[i].X)/tSquirt-1.0)
                    && Abs((timesList[i+4].X-timesList[i].X)/tSquirt-1.0)<ConstantTables.GetDouble(7))
            {
                // The peak two ahead is nearer one period than the next one, so the next peak and
                // the valley after it are dropped and the remaining valley is re-centred.
                timesList.RemoveAt(i+2);
                timesList.RemoveAt(i+2);
                var newTime = (timesList[i].X+timesList[i+2].X)/2.0;
                timesList[i+1]=new(newTime,events.GetValue(newTime),TurningPointType.Minimum);
                limit = timesList.Count - 6;
            }
            else if((timesList[i+4].X-timesList[i+2].X)/tSquirt>ConstantTables.GetDouble(30))
            {
                // The gap after the next peak is too long. One peak is inserted, one period after
                // that peak when the gap is very long and at the midpoint otherwise, together with
                // its valley, and the valley that follows is re-centred.
                double newTime;
                if((timesList[i+4].X-timesList[i+2].X)/tSquirt>ConstantTables.GetDouble(31))
                    newTime = timesList[i+2].X+tSquirt;
                else
                    newTime = (timesList[i+2].X+timesList[i+4].X)/2.0;
                timesList.Insert(i+3,new(newTime,events.GetValue(newTime),TurningPointType.Maximum));
                newTime = (timesList[i+2].X+timesList[i+3].X)/2.0;
                timesList.Insert(i+3,new(newTime,events.GetValue(newTime),TurningPointType.Minimum));
                newTime = (timesList[i+4].X+timesList[i+6].X)/2.0;
                timesList[i+5]=new(newTime,events.GetValue(newTime),TurningPointType.Minimum);
                limit = timesList.Count - 6;
            }
            else if(timesList[i].Y>timesList[i+1].Y
                    && (timesList[i+2].X-timesList[i].X)/tSquirt<ConstantTables.GetDouble(32)
                    && (timesList[i+4].X-timesList[i-1].X)/tSquirt/ConstantTables.GetDouble(33)>ConstantTables.GetDouble(19)
                    && (timesList[i+4].X-timesList[i+2].X)/(timesList[i+2].X-timesList[i].X)>ConstantTables.GetDouble(34))
            {
                // By table ratios, the next peak is early and the following gap long. The next
                // peak moves midway between the current peak and the one after, and the valley
                // before it is re-centred. The point count does not change.
                var newTime = (timesList[i].X+timesList[i+4].X)/2.0;
                timesList[i+2]=new(newTime,events.GetValue(newTime),TurningPointType.Maximum);
                newTime = (timesList[i].X+timesList[i+2].X)/2.0;
                timesList[i+1]=new(newTime,events.GetValue(newTime),TurningPointType.Minimum);
            }
            else if(timesList[i+2].X-timesList[i].X<tSquirt*ConstantTables.GetDouble(35)
                    && Abs((timesList[i+4].X-timesList[i].X)/tSquirt-1.0)<ConstantTables.GetDouble(7))
            {
                // The next peak is too close while the one after sits about one period away, so
                // that valley and the close peak are removed.
                timesList.RemoveAt(i+1);
                timesList.RemoveAt(i+1);
                limit = timesList.Count - 6;
            }
            else if(Round((timesList[i+6].X-timesList[i].X)/tSquirt)==2.0
                    && Round((timesList[i+4].X-timesList[i].X)/tSquirt)==1.0
                    && Round((timesList[i+2].X-timesList[i].X)/tSquirt)==1.0)
            {
                // Rounded spans of 1, 1 and 2 periods to the next three peaks mean two peaks share
                // one period. Whichever of the two lies nearer one period away is kept, the other
                // is removed with its valley, and the valley left between is re-centred.
                if(Abs((timesList[i+4].X-timesList[i].X)/tSquirt-1.0)<Abs((timesList[i+2].X-timesList[i].X)/tSquirt-1.0))
                {
                    timesList.RemoveAt(i+2);
                    timesList.RemoveAt(i+2);
                    var newTime = (timesList[i].X+timesList[i+2].X)/2.0;
                    timesList[i+1]=new(newTime,events.GetValue(newTime),TurningPointType.Minimum);
                }
                else
                {
                    timesList.RemoveAt(i+4);
                    timesList.RemoveAt(i+4);
                    var newTime = (timesList[i+2].X+timesList[i+4].X)/2.0;
                    timesList[i+3]=new(newTime,events.GetValue(newTime),TurningPointType.Minimum);
                }
                limit = timesList.Count - 6;
            }
        }
        return timesList.ToArray();
    }

    /// <summary>
    /// Walks peaks backwards from near the end down to index 5. The median window of 2 * _squirts +
    /// 1 spans is seeded with a period estimated from the last 2 * windowSize + 1 points. With
    /// _squirts 4, that is 19 points covering about 9 periods, so 2 * span / 18. The list needs at
    /// least that many points.
    /// </summary>
    private TurningPoint[] RemoveExcessEvents(TurningPoint[] times, SignalF events)
    {
        var result=times.ToList();
        int windowSize = 2 * _squirts + 1;
        var squirtPeriodes=new Queue<double>(windowSize);
        int start = times.Length - 2 * windowSize;
        double initialPeriode = 2.0 * (times[^1].X - times[start - 1].X) / (times.Length - start);
        for(var i = 0; i < windowSize; i++)
        {
            squirtPeriodes.Enqueue(initialPeriode);
        }

        for(int index = result.Count - 4; index > 4; index--)
        {
            if(result[index].Type!=TurningPointType.Maximum)
                continue;

            var squirtPeriode = result[index+2].X-result[index].X;
            squirtPeriodes.Enqueue(squirtPeriode);
            if(squirtPeriodes.Count > windowSize)
                squirtPeriodes.Dequeue();
            var tSquirt = ArrayTools.Median(squirtPeriodes.ToArray());
            // previous moves back two points at a time while the point just before it is closer to
            // one period before the current peak. The pairs skipped, minus one, count extra
            // events, so an unmoved previous gives -1.
            var expected = result[index].X - tSquirt;
            int previous = index;
            while(Abs(result[previous-1].X-expected)<Abs(result[previous].X-expected))
            {
                previous -= 2;
            }
            int extraEvents=(index-previous)/2-1;

            // For two or three extra events, the 2 * extraEvents points just before the current
            // peak are removed.
            if(extraEvents>1 && extraEvents<4)
            {
                for(int i = 0; i < extraEvents; i++)
                {
                    if(index-extraEvents*2>0)
                    {
                        result.RemoveAt(index-extraEvents*2);
                        result.RemoveAt(index-extraEvents*2);
                    }
                }
            }
            else if(result[index].X-result[index-2].X<ConstantTables.GetDouble(35)*tSquirt)
            {
                // The previous peak is too close. It and the valley after it are dropped when the
                // peak four points back lies within a table fraction of one period.
                if(index>=4 && Abs(result[index].X-result[index-4].X-tSquirt)/tSquirt<ConstantTables.GetDouble(6))
                {
                    result.RemoveAt(index-2);
                    result.RemoveAt(index-2);
                }
                else if(index<4)
                {
                    result.RemoveAt(index-2);
                    result.RemoveAt(index-2);
                }
            }
            else
            {
                // The gap to the previous peak exceeds a table multiple of tSquirt. A midpoint
                // peak is inserted with a valley before it, and the valley between the new and the
                // current peak is re-centred. continue skips the pattern check.
                if(result[index].X-result[index-2].X>ConstantTables.GetDouble(36)*tSquirt)
                {
                    var newTrigger = (result[index-2].X+result[index].X)/2.0;
                    result.Insert(index-1,new(newTrigger,events.GetValue(newTrigger),TurningPointType.Maximum));
                    newTrigger = (result[index-2].X+result[index-1].X)/2.0;
                    result.Insert(index-1,new(newTrigger,events.GetValue(newTrigger),TurningPointType.Minimum));
                    newTrigger = (result[index].X+result[index+2].X)/2.0;
                    result[index+1]=new(newTrigger,events.GetValue(newTrigger),TurningPointType.Minimum);
                    continue;
                }
                // When the span back to the peak four points earlier rounds to table value 37
                // periods, whichever of the two earlier peaks lies nearer one period back is kept.
                // The other is removed with the valley following it.
                if(Round((result[index-4].X-result[index].X)/tSquirt)==ConstantTables.GetDouble(37))
                {
                    if(Abs((result[index-4].X-result[index].X)/tSquirt+1.0)<Abs((result[index-2].X-result[index].X)/tSquirt+1.0))
                    {
                        result.RemoveAt(index-2);
                        result.RemoveAt(index-2);
                        continue;
                    }
                    result.RemoveAt(index-4);
                    result.RemoveAt(index-4);
                }
            }
        }
        return result.ToArray();
    }

    private static class SignalMath
    {
        /// <summary>
        /// Samples the Contribution polynomial at a table count of points, using the same step as
        /// ScaleX. NormaliseEvents maps the averages through the same polynomial.
        /// </summary>
        public static void BuildCoefficientSignal(CylinderBalanceAnalyzeResult result)
        {
            result.CoeffSignal=new SignalF(ConstantTables.GetInt(47)) { ScaleX=ConstantTables.GetDouble(38) };
            for(int i = 0; i < ConstantTables.GetInt(47); i++)
            {
                result.CoeffSignal.Data[i]=(float)ProcessingFunctions.EvaluatePolynomial(i*ConstantTables.GetDouble(38),PolynomialCoefficients.Contribution,PolynomialCoefficients.Contribution.Length-1);
            }
            result.CoeffSignal.Invalidate();
        }

        /// <summary>
        /// Returns the mean of the per-interval rates (a table constant over each gap), not the
        /// rate of the mean interval. Triggers 0, 0.1 and 0.3 give 10K and 5K, with a mean of 7.5K.
        /// A single trigger gives 0/0, which is NaN.
        /// </summary>
        public static double ComputeAverageInterval(double[] triggerTimes)
        {
            double sum = 0.0;
            for (var i = 0; i < triggerTimes.Length - 1; i++)
            {
                double rate = 1.0 / (triggerTimes[i + 1] - triggerTimes[i]);
                rate *= ConstantTables.GetDouble(29);
                sum += rate;
            }
            return sum / (triggerTimes.Length - 1);
        }

        /// <summary>
        /// Assumes times are in ascending X order.
        /// </summary>
        public static RangeD GetTimeRange(TurningPoint[] times)
        {
            return new RangeD(times[0].X, times[^1].X);
        }

        /// <summary>
        /// Only points closer than a table tolerance count. Ties keep the earlier index, and -1
        /// means no point qualified.
        /// </summary>
        public static int FindNearestIndex(TurningPoint[] times, double time)
        {
            double deltaRef = ConstantTables.GetDouble(39);
            int result = -1;
            for (var index = 0; index < times.Length; index++)
            {
                var delta = Abs(times[index].X - time);
                if (!(delta < deltaRef)) continue;
                deltaRef = delta;
                result = index;
            }
            return result;
        }

        /// <summary>
        /// Cleans the spacings in two passes. First, a spacing above a table factor times the one
        /// before it (already cleaned) is replaced by that one. Then any interior spacing above the
        /// mean times the standard deviation, both taken before cleaning, is replaced by
        /// LinearResample.InterpolatePoint of its neighbours.
        /// </summary>
        public static double[] ComputeSpacingDifferences(double[] triggerT)
        {
            double[] result = ArrayTools.Diff(triggerT);
            double avg = ArrayTools.Average(result);
            double sD = StatsClass.CalculateSD(CommonFilteringOperations.ConvertDataToFloat(result),0,result.Length);
            for (var index = 1; index < result.Length; index++)
            {
                if (result[index] > ConstantTables.GetDouble(34) * result[index - 1]) 
                {
                    result[index] = result[index - 1];
                }
            }
            for (var index = 1; index < result.Length - 1; index++)
            {
                if (result[index] > avg * sD) 
                {
                    result[index]=Velbebex.Automotive.DSP.Resample.LinearResample.InterpolatePoint(result[index-1],result[index+1], ConstantTables.GetDouble(5));
                }
            }
            return result;
        }

        /// <summary>
        /// Measures every one-cycle span, 2 * cylinders points apart. Returns true when (max - min)
        /// over the mean of max and min, scaled by a table factor, exceeds a table limit. Spans of
        /// 0.19 and 0.21 give 0.02 / 0.20 = 0.1 before scaling.
        /// </summary>
        public static bool HasStableSpacing(TurningPoint[] times, int cylinders)
        {
            double min = times[cylinders * 2].X - times[0].X;
            double max = min;
            for (int i = cylinders * 2; i < times.Length; i++)
            {
                double spacing = times[i].X - times[i - cylinders * 2].X;
                if (spacing < min)
                {
                    min = spacing;
                    continue;
                }
                if (spacing > max)
                    max = spacing;
            }
            return (max - min) / ((max + min) / 2.0) * ConstantTables.GetDouble(8) > ConstantTables.GetDouble(17);
        }

        /// <summary>
        /// Transforms the first power-of-two block, averages the spectrum into coarse bins, stores
        /// the binned spectrum as result.Spectrum and picks the largest bin within a table window.
        /// Ripple amplitude is the sum of the bins from two below to two above the peak index.
        /// Noise floor is the larger maximum below and above the peak, with two bins left clear on
        /// each side, and NoiseFactor is floor over amplitude. The returned X is the ripple
        /// frequency.
        /// </summary>
        public static PointD FindRippleSpectrumPeak(CylinderBalanceAnalyzeResult result, SignalF sig)
        {
            ArgumentNullException.ThrowIfNull(result, StringResources.LookupString(25899));
            ArgumentNullException.ThrowIfNull(sig, StringResources.LookupString(25880));
            if (sig.Data is null)
                throw new ArgumentException(StringResources.LookupString(26050));
            int start = FFT.GetNearestPow2((int)(ConstantTables.GetDouble(7)/sig.ScaleX));
            using var rdft = new RDFTF(start);
            var signal = new SignalF(sig,0,start);
            signal = rdft.Run(signal);

            float[] events=new float[(int)(signal.RangeX.Length/ConstantTables.GetDouble(17))];
            for(int i=0;i<events.Length;i++)
            {
                events[i]=(float)SignalF.Average(signal,new RangeD(i*ConstantTables.GetInt(48),(i+1)*ConstantTables.GetInt(48)));
            }
            signal.ScaleX=ConstantTables.GetDouble(17);
            signal.Data=events;
            signal.Invalidate();
            result.Spectrum=signal;
            PointD results=TurningPoints.FindMaximum(signal,ConstantTables.GetDouble(40),ConstantTables.GetDouble(41));

            results.Y=ArrayTools.Sum(signal.Data,(int)Round(results.X/signal.ScaleX-2.0),(int)Round(results.X/signal.ScaleX+2.0));
            result.RippleAmplitude=new Voltage(results.Y);
            result.NoiseFloor=new Voltage(Max(
                TurningPoints.FindMaximum(signal,results.X*2.0/ConstantTables.GetDouble(33),results.X-2.0*signal.ScaleX).Y,
                TurningPoints.FindMaximum(signal,results.X+2.0*signal.ScaleX,(results.X-signal.ScaleX)*2.0).Y)
            );
            result.NoiseFactor=new Percentage(result.NoiseFloor.Value/result.RippleAmplitude.Value);
            return results;
        }

        /// <summary>
        /// Autocorrelates the section and removes its mean. It then truncates or extends the
        /// section to a power of two no smaller than a table minimum, and returns the reciprocal of
        /// the X of the strongest DFT peak between two table bounds.
        /// </summary>
        public static double EstimatePeriod(SignalF signal, double start, double end)
        {
            var section = new SignalF(signal, start, end);
            section = Correlation.AutoCorrelation(section);
            ArrayTools.AddI(section.Data, -(float)SignalF.Average(section));
            int size = FFT.GetNearestPow2(section.Data.Length);
            if (size < ConstantTables.GetInt(49))
                size = ConstantTables.GetInt(49);
            using var rdft = new RDFTF(size);
            if (size < section.Data.Length)
                section.TruncateRight(section.Data.Length - size);
            else if (size > section.Data.Length)
                section.ExtendRight(size - section.Data.Length);
            section = rdft.Run(section);
            double peak = TurningPoints.FindMaximum(section, ConstantTables.GetDouble(0), Min(ConstantTables.GetDouble(8), section.RangeX.High)).X;
            return 1.0 / peak;
        }

        public static double[] GetEventTimes(TurningPoint[] times)
        {
            var result = new List<double>();
            for (int i = 0; i < times.Length; i++)
            {
                if (times[i].Type == TurningPointType.Maximum)
                    result.Add(times[i].X);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Works on a clone. The threshold is frequencyOfSinusoid * noiseFactor * ScaleX * a table
        /// factor. Scanning forward, a step above the threshold replaces the next sample with its
        /// two neighbours' sum over a table divisor, and that new value is used in the following
        /// comparison. The first and last samples are never replaced.
        /// </summary>
        public static SignalF RemoveGlitches(SignalF filtered, double frequencyOfSinusoid, double noiseFactor)
        {
            var result = filtered.Clone();
            int end = result.Length - 2;
            var threshold = frequencyOfSinusoid * noiseFactor / (1.0 / result.ScaleX) * ConstantTables.GetDouble(18);
            for(var i = 0; i < end; i++)
            {
                if (Abs(result.Data[i + 1]- result.Data[i])>threshold)
                {
                    result.Data[i+1]=(result.Data[i]+result.Data[i+2]) / ConstantTables.GetFloat(10);
                }
            }
            result.Invalidate();
            return result;
        }

        /// <summary>
        /// Returns the index, among the event times, nearest to the first virtual trigger at or
        /// after the second event time. Distances are rounded to 3 decimals and ties keep the
        /// earlier index. Returns 0 when no trigger qualifies.
        /// </summary>
        public static int FindAlignmentOffset(IEnumerable<TurningPoint> times, IEnumerable<double> virtualTriggers)
        {
            IList<double> eventTimes = SharedFunctions.ExtractTimes(times);
            double[] candidates = SelectFrom(virtualTriggers, eventTimes[1]);
            if (candidates.Length == 0)
                return 0;
            double first = candidates[0];
            Tracer.WriteInfo($"{StringResources.LookupString(25825)}{first}", "", true, false,
                StringResources.LookupString(25809), StringResources.LookupString(25802), ConstantTables.GetInt(50));
            var nearest = FindNearestTime(first, eventTimes, 3);
            return nearest.Value;
        }

        /// <summary>
        /// Keeps factor unless the scaled min or max would fall outside two table bounds. In that
        /// case the values are normalised again and that scale is used.
        /// </summary>
        public static void ComputeNormalizedOffset(float[] values, float factor, out float scale)
        {
            StatsClass.MinMax(values, out float min, out float max, 0);
            float scaledMax = max * factor;
            float scaledMin = min * factor;
            if (scaledMax > ConstantTables.GetFloat(11) || scaledMin < ConstantTables.GetFloat(12))
            {
                ArrayTools.NormaliseI(values, ConstantTables.GetFloat(4), ConstantTables.GetFloat(6), out _, out float normalisedScale);
                scale = normalisedScale;
                return;
            }
            scale = factor;
        }

        /// <summary>
        /// Inclusive range between two table limits; NaN falls outside.
        /// </summary>
        public static bool IsInRpmRange(double rpm)
        {
            if (rpm >= ConstantTables.GetDouble(42))
                return rpm <= ConstantTables.GetDouble(43);
            return false;
        }

        /// <summary>
        /// Index of the lowest Average, earliest on ties; an empty array throws.
        /// </summary>
        public static int FindLowestAverageCylinder(Cylinder[] cylinders)
        {
            int nRet = 0;
            float avg = cylinders[0].Average;
            for (int index = 1; index < cylinders.Length; index++)
            {
                if (cylinders[index].Average<avg)
                {
                    avg = cylinders[index].Average;
                    nRet = index;
                }
            }
            return nRet;
        }

        /// <summary>
        /// Counts events strictly below a table fraction of the cylinder's average. MisfireFactor
        /// is their share, so 2 of 8 gives 0.25, and an empty row gives 0/0, which is NaN.
        /// </summary>
        public static void ComputeMisfires(ref Cylinder cylinder)
        {
            int misfires = 0;
            float threshold = ConstantTables.GetFloat(13) * cylinder.Average;
            for (int i = 0; i < cylinder.Events.Length; i++)
            {
                if (cylinder.Events[i] < threshold)
                    misfires++;
            }
            cylinder.MisfireCount = misfires;
            cylinder.MisfireFactor = (float)misfires / cylinder.Events.Length;
        }

        /// <summary>
        /// offset places the cylinder within one X unit: cylinder 1 of 4 adds 0.25 to OffsetX.
        /// </summary>
        public static void BuildCylinderSignal(ref Cylinder cylinder, double offset)
        {
            var values = new float[cylinder.Events.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = (float)cylinder.Events[i];
            }
            var signal = new SignalF { Data = values };
            signal.UnitY = StaticUnits.Percentage;
            signal.UnitX = StaticUnits.Unit;
            signal.OffsetX += offset;
            cylinder.Signal = signal;
        }

        public static double[] ExtractIntervals(PointD[] points, double tolerance)
        {
            var times = new double[points.Length];
            for (int i = 0; i < times.Length; i++)
            {
                times[i] = points[i].X;
            }
            return RegularizeTimes(times, tolerance);
        }

        /// <summary>
        /// Needs a table minimum of times. It first drops any time closer than a minimum spacing to
        /// the last kept one. That spacing is the sorted spacing at a table quantile, less five
        /// places, times the same factor. It then walks the times against a median of recent
        /// spacings, corrects steps that deviate by more than tolerance, and finally sorts.
        /// </summary>
        private static double[] RegularizeTimes(double[] times, double tolerance)
        {
            if (times.Length < ConstantTables.GetInt(43))
                throw new ArgumentException(ResourceText57(), StringResources.LookupString(26484));
            var sortedSpacings = (double[])ArrayTools.Diff(times).Clone();
            Array.Sort(sortedSpacings);
            double minSpacing = sortedSpacings[(int)(sortedSpacings.Length * ConstantTables.GetDouble(12)) - 5] * ConstantTables.GetDouble(12);

            List<double> result = [times[0]];
            for (int i = 1; i < times.Length; i++)
            {
                if (times[i] - result[^1] > minSpacing)
                    result.Add(times[i]);
            }

            var spacings = new Queue<double>(ConstantTables.GetInt(39));
            for (int i = 1; i < ConstantTables.GetInt(39); i++)
            {
                spacings.Enqueue(result[i] - result[i - 1]);
            }

            int limit = result.Count - 2;
            for (int i = 1; i < limit; i++)
            {
                double spacing = result[i] - result[i - 1];
                if (spacings.Count == ConstantTables.GetInt(39))
                    spacings.Dequeue();
                spacings.Enqueue(spacing);

                double median = ArrayTools.Median(spacings.ToArray());
                double step = result[i + 1] - result[i];
                double doubleStep = result[i + 2] - result[i];
                double deviation = Abs(step / median - 1.0);
                // Example with tolerance 0.2 and median 10: times 100, 104 and 120 give a step of
                // 4 (deviation 0.6), but the double step of 20 is exactly two medians, so 104
                // moves to 110.
                if (!(deviation > tolerance))
                    continue;
                if (Abs(doubleStep / median / 2.0 - 1.0) < tolerance)
                {
                    result[i + 1] = result[i] + doubleStep / 2.0;
                    continue;
                }

                // A step above a table multiple of the median gets a point inserted one median
                // later.
                if (step / median > ConstantTables.GetDouble(44))
                {
                    result.Insert(i + 1, result[i] + median);
                }
                else if (Abs(doubleStep / median / ConstantTables.GetDouble(33) - 1.0) < tolerance * ConstantTables.GetDouble(32)
                         && Abs(median / median - 1.0) < ConstantTables.GetDouble(7)
                         && Abs(doubleStep / step / 2.0 - 1.0) > tolerance)
                {
                    // The double step is near a table multiple of the median. The next point moves
                    // to one such fraction of it, and another point is inserted at two fractions.
                    result[i + 1] = result[i] + doubleStep / ConstantTables.GetDouble(33);
                    result.Insert(i + 2, result[i] + 2.0 * doubleStep / ConstantTables.GetDouble(33));
                }
                else if (Abs(doubleStep / median / 2.0 - 1.0) < tolerance * 2.0
                         && Abs(doubleStep / step / 2.0 - 1.0) > tolerance)
                {
                    // A double step within twice the tolerance of two medians, with the steps
                    // disagreeing, puts the next point one median on.
                    result[i + 1] = result[i] + median;
                }
                else if (deviation > tolerance)
                {
                    // Removes following points until a step fits the median or the step pattern
                    // fits, then skips ahead one.
                    while (true)
                    {
                        result.RemoveAt(i + 1);
                        if (i + 3 >= result.Count)
                            break;
                        step = result[i + 2] - result[i + 1];
                        doubleStep = result[i + 3] - result[i + 1];
                        if (!(Abs(step / median - 1.0) > tolerance))
                            break;
                        if (!(Abs(doubleStep / step / 2.0 - 1.0) > tolerance))
                            break;
                    }
                    limit = result.Count - 2;
                    i++;
                }
            }
            result.Sort();
            return result.ToArray();
        }

        private static double[] SelectFrom(IEnumerable<double> values, double start)
        {
            var result = new List<double>();
            foreach (var value in values)
            {
                if (value >= start)
                    result.Add(value);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns the rounded distance and its index; times must not be empty.
        /// </summary>
        private static KeyValuePair<double, int> FindNearestTime(double time, IList<double> times, int digits)
        {
            int index = 0;
            double best = Round(Abs(times[0] - time), digits);
            for (int i = 1; i < times.Count; i++)
            {
                double distance = Round(Abs(times[i] - time), digits);
                if (!(distance < best))
                    continue;
                best = distance;
                index = i;
            }
            return new KeyValuePair<double, int>(best, index);
        }
    }
}
