/*
 * Merges the per-channel vibration results of several channels into one all-channel result that
 * exposes the same interface. Channel metadata such as units, channel index, marker points and
 * data range comes from the first non-null result. Each spectrum property is computed on first
 * access through the abstract CalculateSpectrum and then cached. The subclasses decide how spectra
 * merge: MaxSpectrumAnalysis keeps a per-bin maximum and AveragedSpectrumAnalysis a per-bin mean.
 * The scaled Spectrum feeds the report data, and scaling uses the calibration value of the box
 * that the channel index maps to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using Velbebex.Numerics;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Settings;
using MelnoZa.Common;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Interfaces.Performance;
using ScopeChannelIndex = MelnoZa.Common.ScopeChannelIndex;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public abstract class VibrationAnalyserAllChannelMathResultBase : IVibrationAnalyserAllChannelResults
    {
        private readonly IEnumerable<IVibrationAnalyserAllChannelResults> resultsList;
        private List<VibrationResultSet> _vibrationResultSets;
        private readonly UnitBase _unitBase;
        private readonly SIUnitBase _unscaledUnitBase;
        private SignalF _spectrum;
        private SignalF _unscaledSpectrum;
        private readonly NumericRange<double> dataRange;
        private readonly ScopeChannelIndex channelIndex;
        private readonly SoundPressureWeightings _weightings = new();
        private SignalF _normalisedRoadSpeedDisplay;
        private SignalF _normalisedRpmDisplay;
        private readonly SpectrumMarkerPoints[] markerPoints = Array.Empty<SpectrumMarkerPoints>();
        private readonly VibrationSettings _vibrationSettings;

        /// <summary>
        /// Rejects a list for which IsNullOrEmpty is true. A list holding only nulls is accepted,
        /// and then the frequency unit falls back to FrequencyBase.Instance, marker points stay an
        /// empty array and the other metadata keeps its default value.
        /// </summary>
        internal VibrationAnalyserAllChannelMathResultBase(IEnumerable<IVibrationAnalyserAllChannelResults> resultsList,
            VibrationSettings vibrationSettings)
        {
            if (resultsList.IsNullOrEmpty())
            {
                throw new ArgumentException("No VibrationAnalyserResults", "results");
            }

            this.resultsList = resultsList;
            this._vibrationSettings = vibrationSettings;

            var vibrationAnalyserResults = resultsList.WhereNotNull().FirstOrDefault();
            if (vibrationAnalyserResults is not null)
            {
                _unitBase = vibrationAnalyserResults.FrequencyUnit;
                channelIndex = vibrationAnalyserResults.ChannelIndex;
                markerPoints = vibrationAnalyserResults.MarkerPoints;
                dataRange = vibrationAnalyserResults.DataRange;
                _unscaledUnitBase = vibrationAnalyserResults.UnitBase;
            }
            else
            {
                _unitBase = FrequencyBase.Instance;
            }
        }

        /// <summary>
        /// A new formatter is built on every read, so the title follows the current settings and is
        /// never cached.
        /// </summary>
        public string ListViewTitle => new ResultsNameFormatter(VibrationSettings, resultsList).CreateListViewTitle();

        public string TooltipHeader => new ResultsNameFormatter(VibrationSettings, resultsList).CreateTooltipHeader();

        public string Notes
        {
            get
            {
                // Notes are only produced when the sensor setup is not SEGS, and for SEGS an empty
                // string is returned.
                var isNotSegs = VibrationSettings.NvhHardwareConfiguration.SensorSetup is not NoiseVibrationHarshness.Settings.HardwareConfiguration.SensorSetup.SEGS;
                var notesConfiguration =
                    VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour;

                return isNotSegs ? notesConfiguration.GetNotes(ChannelIndex, VibrationSettings.CurrentDisplayMode) : string.Empty;
            }
        }

        public UnitBase FrequencyUnit => _unitBase;

        public SIUnitBase UnitBase => _unscaledUnitBase;

        /// <summary>
        /// Built from each result's UnscaledSpectrum with scaling applied. When the calculation
        /// yields null, the cache stays null and a fresh empty SignalF is returned, so the
        /// calculation runs again on the next read.
        /// </summary>
        public SignalF Spectrum =>
            (_spectrum ??= CalculateSpectrum(resultsList, i => i.UnscaledSpectrum, true)) ?? new SignalF();

        /// <summary>
        /// Unlike Spectrum, this can return null, for example when no result supplies a spectrum.
        /// </summary>
        public SignalF UnscaledSpectrum =>
            _unscaledSpectrum ??= CalculateSpectrum(resultsList, i => i.UnscaledSpectrum, false);

        public SpectrumMarkerPoints[] MarkerPoints => markerPoints;

        public NumericRange<double> DataRange => dataRange;

        public ScopeChannelIndex ChannelIndex => channelIndex;

        /// <summary>
        /// The normalised displays are merged the same way but are never scaled.
        /// </summary>
        public SignalF NormalizedRoadSpeedDisplay =>
            _normalisedRoadSpeedDisplay ??= CalculateSpectrum(resultsList, i => i.NormalizedRoadSpeedDisplay, false);

        public SignalF NormalizedRpmDisplay =>
            _normalisedRpmDisplay ??= CalculateSpectrum(resultsList, i => i.NormalizedRpmDisplay, false);

        public int Gear
        {
            get
            {
                // Takes the first entry without skipping nulls, so a null first entry gives -1
                // even when later entries exist.
                var vibrationResults = resultsList.FirstOrDefault();
                return vibrationResults is null ? -1 : vibrationResults.Gear;
            }
        }

        public IEnumerable<VibrationResultSet> ReportResults
        {
            get
            {
                // Computed once. When no entry is a VibrationAnalyserChannelResults, an empty list
                // is cached and returned on every later read.
                if (_vibrationResultSets is null)
                {
                    // Create a single result only
                    var vibrationAnalyserResult = resultsList.OfType<VibrationAnalyserChannelResults>().FirstOrDefault();

                    // Reading Spectrum here triggers the merged, scaled spectrum calculation if it
                    // has not run yet. RPM, speed, gear and controller come from the first channel
                    // result only.
                    _vibrationResultSets = vibrationAnalyserResult is not null
                        ? Analyser.CreateReportData(vibrationAnalyserResult.RPM,
                            vibrationAnalyserResult.RoadSpeedInMph,
                            vibrationAnalyserResult.Gear,
                            vibrationAnalyserResult.VibrationController, Spectrum, null)
                        : new List<VibrationResultSet>();
                }

                return _vibrationResultSets;
            }
        }

        protected VibrationSettings VibrationSettings => _vibrationSettings;

        /// <summary>
        /// Implementations get the whole list and a selector choosing which spectrum to merge. Both
        /// subclasses skip null entries and null spectra, and they return null when nothing was
        /// merged.
        /// </summary>
        protected abstract SignalF CalculateSpectrum(IEnumerable<IVibrationAnalyserAllChannelResults> results,
            Func<IVibrationAnalyserAllChannelResults, SignalF> getSpectrumFunction, bool applyScaling);

        protected SignalF ScaleSignal(SIUnitBase unitBase, SignalF signalToScale)
        {
            // The channel index is mapped to a hardware box index, and that box's calibration
            // value is passed to the converter as an offset along with the sound pressure
            // weightings.
            var boxIndex = VibrationAnalyserResultsHelpers.ConvertVibrationResultsChannelIndexToBoxIndex(VibrationSettings,
                ChannelIndex);
            var calibrationOffset =
                VibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[boxIndex].CalibrationValue;

            return UnitsConverter.Scale(unitBase, _weightings, signalToScale, calibrationOffset);
        }
    }
}

internal sealed class MaxSpectrumAnalysis(IEnumerable<IVibrationAnalyserAllChannelResults> results, VibrationSettings vibrationSettings)
    : VibrationAnalyserAllChannelMathResultBase(results, vibrationSettings)
{
    protected override SignalF CalculateSpectrum(IEnumerable<IVibrationAnalyserAllChannelResults> resultsList,
        Func<IVibrationAnalyserAllChannelResults, SignalF> getSpectrumFunction, bool applyScaling)
    {
        // Stays null until the first non-null spectrum, which is cloned to seed the running
        // maximum.
        SignalF reduction = null;
        SIUnitBase channelUnitBase = null;
        foreach (var point in resultsList)
        {
            if (point is null)
            {
                continue;
            }

            // The unit base comes from the first non-null result, even if that result's spectrum
            // turns out to be null.
            channelUnitBase ??= point.UnitBase;
            var spectrum = getSpectrumFunction(point);
            if (spectrum is null)
            {
                continue;
            }

            if (reduction is null)
            {
                reduction = spectrum.Clone();
            }
            else
            {
                // Going by MaxEvery, each later spectrum is folded into the running result bin by
                // bin, so [1, 5] and [3, 2] give [3, 5].
                SimpleIoC.Current.Resolve<ILevels>().MaxEvery(spectrum.Data, reduction.Data);
            }
        }

        if (reduction is not null)
        {
            if (applyScaling)
            {
                // Scaling needs a unit base, and without one the whole result becomes null.
                reduction = channelUnitBase is null ? null : ScaleSignal(channelUnitBase, reduction);
            }

            reduction?.Invalidate();
        }

        return reduction;
    }
}

internal sealed class AveragedSpectrumAnalysis(IEnumerable<IVibrationAnalyserAllChannelResults> results, VibrationSettings vibrationSettings)
    : VibrationAnalyserAllChannelMathResultBase(results, vibrationSettings)
{
    protected override SignalF CalculateSpectrum(IEnumerable<IVibrationAnalyserAllChannelResults> resultsList,
        Func<IVibrationAnalyserAllChannelResults, SignalF> getSpectrumFunction, bool applyScaling)
    {
        SIUnitBase channelUnitBase = null;
        // Counts only results that actually supplied a spectrum, so it is at least 1 whenever
        // reduction is non-null and the division below is never by zero.
        var divisor = 0;
        SignalF reduction = null;
        foreach (var point in resultsList)
        {
            if (point is null)
            {
                continue;
            }

            channelUnitBase ??= point.UnitBase;
            var spectrum = getSpectrumFunction(point);
            if (spectrum is null)
            {
                continue;
            }

            ++divisor;
            if (reduction is null)
            {
                // The sum starts at zero with the first spectrum's shape and length.
                reduction = spectrum.CloneEmpty();
                reduction.Data = new float[spectrum.Data.Length];
            }

            SimpleIoC.Current.Resolve<IMathsArray>().Add(spectrum.Data, reduction.Data);
        }

        if (reduction is not null)
        {
            // The sum is divided by the count, so spectra [2, 4] and [4, 8] sum to [6, 12], and
            // with a divisor of 2 they give [3, 6].
            SimpleIoC.Current.Resolve<IMaths>().DivideByConstant(reduction.Data, divisor);
            if (applyScaling)
            {
                // As in the maximum variant, a missing unit base turns the scaled result into
                // null.
                reduction = channelUnitBase is null ? null : ScaleSignal(channelUnitBase, reduction);
            }

            reduction?.Invalidate();
        }

        return reduction;
    }
}
