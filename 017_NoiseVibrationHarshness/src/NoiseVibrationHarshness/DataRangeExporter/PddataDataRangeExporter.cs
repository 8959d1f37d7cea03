/*
 * Builds a savable signal history holding only the data inside the current time selection, with
 * every timestamp shifted so the selection start becomes zero. The public method reads the shared
 * history and selection from the interface manager. It then trims sampled signals, rpm, road
 * speed, gears, OBD-II PID series and markers in that order, checking the cancellation token after
 * each stage. Gears may gain a leading point that carries the last gear value from before the
 * selection, placed at the time of the first trimmed road-speed point.
 */
using MelnoZa.Common.Interfaces;
using Velbebex.Automotive;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Numerics;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Resources;
using System.Threading;

namespace NoiseVibrationHarshness.DataRangeExporter
{
  /// <summary>
  /// Exports the selected data range as a savable signal history, with times normalized to the start of the selection
  /// </summary>
  public class PddataDataRangeExporter
  {
    private InterfaceManager interfaceManager;
    private Settings.VibrationSettings vibrationSettings;

    public PddataDataRangeExporter(InterfaceManager interfaceManager, Settings.VibrationSettings vibrationSettings)
    {
      this.interfaceManager = interfaceManager;
      this.vibrationSettings = vibrationSettings;
    }

    /// <summary>
    /// Throws InvalidOperationException when no selection exists. A cancellation request raises
    /// OperationCanceledException between stages, so a partially trimmed history is never returned.
    /// </summary>
    public History.ISignalHistorySavable GetSavableSignalHistoryForSelectedRegion(CancellationToken cancelToken)
    {
      var history = interfaceManager.SignalHistory;

      var selection = interfaceManager.CurrentSelection;
      if (selection == null)
        throw new InvalidOperationException("Trying to get SubSignalSection at null TimeSelection");

      var startTime = selection.Time;
      var duration = selection.Duration;

      var signals = trimSparseSignalsToSelection(history.Signals.Clone(), startTime, duration);
      if (cancelToken != null)
        cancelToken.ThrowIfCancellationRequested();


      var rpms = trimPointsToSelection(history.Rpm.ToArray(), startTime, duration);
      if (cancelToken != null)
        cancelToken.ThrowIfCancellationRequested();

      var roadSpeed = trimPointsToSelection(history.RoadSpeed.ToArray(), startTime, duration);
      if (cancelToken != null)
        cancelToken.ThrowIfCancellationRequested();

      // The first trimmed road-speed point serves as the gear notch, so an inserted gear point
      // lines up with the first speed sample.
      var point = roadSpeed.FirstOrDefault();

      var gears = trimPointsWithNotchToSelection(history.Gears.ToArray(), startTime, duration, point);
      if (cancelToken != null)
        cancelToken.ThrowIfCancellationRequested();


      var pidData = trimPointArraysToSelection(history.ObdiiPids, startTime, duration);
      if (cancelToken != null)
        cancelToken.ThrowIfCancellationRequested();


      var markers = trimMarkersToSelection(history.SignalMarkers, startTime, duration);
      if (cancelToken != null)
        cancelToken.ThrowIfCancellationRequested();


      // The maximum signal time is taken from the full history, not shortened to the selection.
      return new History.SavableSignalHistory(signals,
        rpms.ToImmutableList(),
        roadSpeed.ToImmutableList(),
        gears.ToImmutableList(),
        pidData.ToImmutableList(),
        markers.ToImmutableList(),
        history.MaximumSignalTimeInSeconds,
        vibrationSettings);

    }


    /// <summary>
    /// Normalize time stamps
    /// Ensure there is a data point at time 0, to replicate velocity at the time
    /// </summary>
    private static IEnumerable<Point<double>> trimPointsWithNotchToSelection(IEnumerable<Point<double>> points, double startTime, double duration, Point<double> notch)
    {
      // Gear points inside the selection, normalized; the second call keeps points from 0 up to
      // the selection start, unshifted because it subtracts 0.
      var pointsToAdd = trimPointsToSelection(points, startTime, duration);
      var precedingPoints = trimPointsToSelection(points, 0, startTime);

      // With no gear recorded before the selection, there is no earlier value to carry forward.
      if (!precedingPoints.Any())
        return pointsToAdd;

      var timeRange = new NumericRange<double>(0, 30);

      // If the trimmed gears already have a point within 0 to 30 of the selection start, no
      // carried-over point is added.
      if (pointsToAdd.Any(p => timeRange.Contains(p.X)))
        return pointsToAdd;

      // A notch equal to the default Point<double> adds no point.
      if (notch.Equals(default(Point<double>)))
        return pointsToAdd;

      // Takes the Y of the last preceding gear point and places it at the notch's X. For example,
      // gears (3, 2) and (8, 3) before the selection give (notch.X, 3).
      var last = precedingPoints.Select(p => new Point<double>(notch.X, p.Y)).Last();

      var result = pointsToAdd.ToList();
      result.Insert(0, last);

      return result;

    }


    private static IEnumerable<NumericRange<double>> trimMarkersToSelection(IReadOnlyCollection<NumericRange<double>> markers, double startTime, double duration)
    {

      var endTime = startTime + duration;
      var eraTime = new NumericRange<double>(startTime, endTime);
      // A marker is kept only if its start lies in the selection, so its end may run past it. The
      // subtraction shifts the marker by startTime.
      return markers.Where(v => eraTime.Contains(v.Start)).Select(v => v - startTime);

    }

    private static IEnumerable<History.ObdiiCustomPidArray> trimPointArraysToSelection(IReadOnlyCollection<History.ObdiiCustomPidArray> points, double startTime, double duration)
    {

      // Each PID keeps its ObdiiCustom descriptor, while its recorded points are trimmed and
      // normalized like the other point series.
      return points.Select(
        v =>
          new History.ObdiiCustomPidArray()
          {
            ObdiiCustom = v.ObdiiCustom,
            RecordedPidData = ImmutableList.Create(trimPointsToSelection(v.RecordedPidData, startTime, duration).ToArray())
          });

    }

    /// <summary>
    /// Removes points not in our series, and the normalization, to ensure time at the start is zero, and all data falls after.
    /// </summary>
    private static IEnumerable<Point<double>> trimPointsToSelection(IEnumerable<Point<double>> points, double startTime, double duration)
    {

      var endTime = startTime + duration;
      var timeRange = new NumericRange<double>(startTime, endTime);
      // Example: startTime 10, duration 5 turns point (12, 3) into (2, 3) and drops (16, 1).
      return points.Where(p => timeRange.Contains(p.X)).
                    Select(p => new Point<double>(p.X - startTime, p.Y));

    }




    /// <summary>
    /// Returns only the portion of the signals where time points intersect
    /// Times are normalized to the total length
    /// </summary>
    private static SparseArray<BrivaVik.Signals.Signal> trimSparseSignalsToSelection(SparseArray<BrivaVik.Signals.Signal> signals, double startTime, double duration)
    {


      // Expands on write, so channels can be stored at their original indexes without presizing.
      // Unwritten indexes stay null.
      var rechanneler = new SparseArray<BrivaVik.Signals.Signal>(null){ExpandOnWrite = true};

      foreach (var s in signals.SparseValuesWithIndexes)
      {
        BrivaVik.Signals.SignalS signal = (BrivaVik.Signals.SignalS)s.Value;
        // Channels with no signal are skipped and left empty in the output.
        if (signal == null) continue;

        var outputindex = (MelnoZa.Common.ScopeChannelIndex)s.Index;

        // The window is the overlap of the selection and the signal's own span, which runs from
        // RangeX.Low for ScaleX times Length.
        double timeLow = Math.Max(startTime, signal.RangeX.Low);
        double timeHi = Math.Min(startTime + duration, signal.RangeX.Low + signal.ScaleX * signal.Length);
        int startindex = signal.ConvertX(timeLow);
        // Indexes are clamped to 0 through Length-1 so the sub-signal stays within the samples.
        int endIndex = Math.Min(signal.Length-1, signal.ConvertX(timeHi));
        startindex = Math.Max(0, startindex);

        var returnValue = Velbebex.Automotive.SignalExtensions.SubSignal(signal, startindex, endIndex);
        // Records how far after the selection start this signal begins. A signal that started at
        // 12 with a selection at 10 gets OffsetX 2, and one that started before the selection gets
        // 0.
        returnValue.OffsetX = Math.Max(0, signal.RangeX.Low - startTime);
        rechanneler[(int)outputindex] = returnValue;
    
      }

      return rechanneler;
    }
  }
}
