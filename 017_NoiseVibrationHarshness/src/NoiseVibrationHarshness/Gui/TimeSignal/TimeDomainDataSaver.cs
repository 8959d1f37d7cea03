/*
 * Cuts the current time selection out of the loaded signal history so it can be saved on its own.
 * GetSavableSignalHistoryForSelectedRegion reads the selection's start and duration from the
 * interface manager and passes them to one extractor per kind of data: channel signals, RPM, road
 * speed, gears, OBD-II PID arrays and signal markers. Each extractor keeps only the data inside
 * the selection and shifts times so that the selection start becomes zero. The results are then
 * packed into a SavableSignalHistory together with the settings.
 */
using System.Collections.Immutable;
using MelnoZa.Common;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Numerics;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui.TimeSignal
{
    public class TimeDomainPddataExporter
    {
        private readonly InterfaceManager interfaceManager;
        private readonly VibrationSettings vibrationSettings;

        public TimeDomainPddataExporter(InterfaceManager interfaceManager, VibrationSettings vibrationSettings)
        {
            this.interfaceManager = interfaceManager;
            this.vibrationSettings = vibrationSettings;
        }

        public ISignalHistorySavable GetSavableSignalHistoryForSelectedRegion(CancellationToken cancelToken)
        {
            var signalHistory = interfaceManager.SignalHistory;
            var selectionEventArgs = interfaceManager.CurrentSelection;
            var selectedHistory = signalHistory.Signals.Clone(false);

            var selectedSignals =
                ExtractSelectedSignals(selectedHistory, selectionEventArgs.Time, selectionEventArgs.Duration);


            cancelToken.ThrowIfCancellationRequested();

            // ExtractSection is lazy. Apart from the FirstOrDefault and Any probes, the filtering
            // of these sections runs only when the collection expressions in the constructor call
            // enumerate them.
            var savableRpm =
                ExtractSection(signalHistory.Rpm.ToArray(), selectionEventArgs.Time,
                    selectionEventArgs.Duration);

            cancelToken.ThrowIfCancellationRequested();

            var savableRoadSpeed =
                ExtractSection(signalHistory.RoadSpeed.ToArray(), selectionEventArgs.Time,
                    selectionEventArgs.Duration);

            cancelToken.ThrowIfCancellationRequested();

            // This is already shifted, and its X is the time at which a carried-over gear is
            // placed. It is the default Point when the section has no road-speed samples, which
            // skips that carry-over.
            var firstRoadSpeed = savableRoadSpeed.FirstOrDefault();

            var savableGears =
                ExtractGearSection(signalHistory.Gears.ToArray(), selectionEventArgs.Time, selectionEventArgs.Duration,
                    firstRoadSpeed);

            cancelToken.ThrowIfCancellationRequested();

            var savableObdiiPidArrays = ExtractObdiiPidSection(signalHistory.ObdiiPids, selectionEventArgs.Time, selectionEventArgs.Duration);

            cancelToken.ThrowIfCancellationRequested();

            var savableSignalMarkers = ExtractSignalMarkerSection(signalHistory.SignalMarkers, selectionEventArgs.Time, selectionEventArgs.Duration);

            cancelToken.ThrowIfCancellationRequested();

            return new SavableSignalHistory(
                selectedSignals,
                [..savableRpm],
                [..savableRoadSpeed],
                [..savableGears],
                [..savableObdiiPidArrays], 
                [..savableSignalMarkers],
                signalHistory.MaximumSignalTimeInSeconds,
                vibrationSettings);
        }

        /// <summary>
        /// Returns the gear points inside the section. When the section has no gear point in its
        /// first 2.5 s, it prepends the last gear set before the section. Example: section start 10
        /// with gears (3, 2), (8, 3) and (14, 4); the section holds only (4, 4), so
        /// (firstRoadSpeed.X, 3) is inserted first.
        /// </summary>
        private static IEnumerable<Point<double>> ExtractGearSection(IEnumerable<Point<double>> points, double sectionBegin, double sectionDuration,
            Point<double> firstRoadSpeed)
        {
            var gearSection = ExtractSection(points, sectionBegin, sectionDuration);
            var gearsBeforeSection = ExtractSection(points, 0, sectionBegin);

            if (!gearsBeforeSection.Any())
                return gearSection;

            // Despite its name, this range is tested against X, the shifted time, so it covers the
            // first 2.5 s of the section.
            var startSpeed = new NumericRange<double>(0, 2.5);

            if (gearSection.Any(point => startSpeed.Contains(point.X)))
                return gearSection;

            if (!Equals(firstRoadSpeed, default(Point<double>)))
            {
                var savableGearsList =
                    gearsBeforeSection.Select(point => new Point<double>(firstRoadSpeed.X, point.Y)).Last();

                var returned = gearSection.ToList();
                returned.Insert(0, savableGearsList);
                return returned;
            }

            return gearSection;
        }

        /// <summary>
        /// Keeps markers whose Start lies in the section and shifts both ends by the section start.
        /// End is not clipped, so a marker from 12 to 30 in a 10..15 section becomes 2..20.
        /// </summary>
        private static IEnumerable<NumericRange<double>> ExtractSignalMarkerSection(IReadOnlyCollection<NumericRange<double>> signalMarkers, double sectionBegin, double sectionDuration)
        {
            var sectionRange = new NumericRange<double>(sectionBegin, sectionBegin + sectionDuration);
            return signalMarkers.Where(marker => sectionRange.Contains(marker.Start)).Select(markerWrapper =>
            {
                markerWrapper = new NumericRange<double>(markerWrapper.Start - sectionBegin, markerWrapper.End - sectionBegin);

                return markerWrapper;
            });
        }

        private static IEnumerable<ObdiiCustomPidArray> ExtractObdiiPidSection(
            IReadOnlyCollection<ObdiiCustomPidArray> obdiiCustomPidArrayList, double sectionBegin, double sectionDuration)
            {
            // Yields one output array per input array, even when its section is empty; only
            // RecordedPidData is cut and shifted.
            return obdiiCustomPidArrayList.Select(arrayWrapper => new ObdiiCustomPidArray
            {
                ObdiiCustom = arrayWrapper.ObdiiCustom,
                RecordedPidData = [..ExtractSection(arrayWrapper.RecordedPidData, sectionBegin, sectionDuration)]
            });
        }

        /// <summary>
        /// Keeps points whose X falls in begin..begin+duration and subtracts begin from X. Example:
        /// begin 10 and duration 5 turn (12.5, 800) into (2.5, 800) and drop (16, 900).
        /// </summary>
        private static IEnumerable<Point<double>> ExtractSection(IEnumerable<Point<double>> points, double sectionBegin, double sectionDuration)
        {
            var sectionRange = new NumericRange<double>(sectionBegin, sectionBegin + sectionDuration);
            return points.Where(point => sectionRange.Contains(point.X))
                .Select(point =>
                {
                    point = new Point<double>(point.X - sectionBegin, point.Y); // alter time to match new signal

                    return point;
                });
        }

        private static SparseArray<Signal> ExtractSelectedSignals(SparseArray<Signal> _allSignals, double sectionBegin,
            double sectionDuration)
        {
            var selected = new SparseArray<Signal>(null) { ExpandOnWrite = true };

            foreach (var item in _allSignals.SparseValuesWithIndexes)
            {
                var signal = (SignalS)item.Value;
                var idx = (ScopeChannelIndex)item.Index;

                // Intersects the selection with the signal's own span, which ends at RangeX.Low +
                // ScaleX * Length. Example: Low 0, ScaleX 0.001 and Length 20000 end at 20, so an
                // 18..23 selection becomes 18..20.
                var start = Math.Max(sectionBegin, signal.RangeX.Low);
                var end = Math.Min(sectionBegin + sectionDuration,
                    signal.RangeX.Low + signal.ScaleX * signal.Length);

                var startIndexX = signal.ConvertX(start);
                var endIndex = signal.ConvertX(end);

                // The clamps keep both indices within 0..Length-1 before SubSignal, so an end
                // index of 20000 becomes 19999.
                startIndexX = Math.Max(0, startIndexX);

                endIndex = Math.Min(signal.Length - 1, endIndex);

                var selectedSignal = signal.SubSignal(startIndexX, endIndex);

                // Rebases the sub-signal so its time starts at zero, matching the shifted times of
                // the other extractors.
                selectedSignal.OffsetX = 0;

                selected[(int)idx] = selectedSignal;
            }

            return selected;
        }
    }
}
