/*
 * Holds one scope channel's results, built from a list of periodic spectrum result sets, and
 * derives display and report data from them on demand. The combined spectrum is built by folding
 * every set's spectrum into a clone of the first with ILevels.MaxEvery. It is then scaled with the
 * calibration value of the channel's interface box for Spectrum, and left unscaled for
 * UnscaledSpectrum. RPM, road speed and gear all come from the first set, so the list must not be
 * empty. Derived values are cached in fields on first access; only ReevaluateUnknownsByFrequency
 * replaces a cached value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelnoZa.Common;
using Velbebex.Automotive.DSP;
using Velbebex.Interfaces.Performance;
using Velbebex.Numerics;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Settings;
using Velbebex.Automotive.DSP.Spectrum;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.AnalyserUnit;

public class VibrationAnalyserChannelResults : IVibrationAnalyserAllChannelResults, IResults, IComparable
{
    /// <summary>
    /// Index 0 supplies the speed and gear values and the starting spectrum, so at least one set is
    /// required.
    /// </summary>
    readonly List<SpectrumResultSet> periodicResults;
    readonly SoundPressureWeightings weighting;
    List<VibrationResultSet>? reportResults;
    SignalF? spectrum;
    SignalF? unscaledSpectrum;
    SignalF? rpmDisplaySpectrumF;
    SignalF? roadSpeedDisplaySpectrumF;
    SpectrumMarkerPoints[]? markerPoints;
    readonly ScopeChannelIndex scopeIndex;
    readonly ITachController tachCalculator;
    readonly NumericRange<double> dataRange;
    readonly SIUnitBase conversionUnit;
    readonly UnitBase vibrationFrequencyUnit;
    readonly VibrationController vibrationController;
    readonly VibrationSettings vibrationSettings;

    public VibrationAnalyserChannelResults(List<SpectrumResultSet> results, ScopeChannelIndex channelIndex, VibrationController vibrationController, ITachController tachController, NumericRange<double> dataRange, VibrationSettings vibrationSettings)
    {
        weighting = new();
        this.vibrationSettings = vibrationSettings;
        this.vibrationFrequencyUnit = FrequencyUnitFactory.Create(this.vibrationSettings.AdvancedOptions.MaxFrequencyOfInterestUnits);
        conversionUnit = vibrationSettings.GetConversionUnits(channelIndex, false);
        this.dataRange = dataRange;
        periodicResults = results;
        this.tachCalculator = tachController;
        scopeIndex = channelIndex;
        this.vibrationController = vibrationController;
    }

    /// <summary>
    /// Cached by ??=, which keeps a null result as null, so a null spectrum is recalculated on
    /// every read.
    /// </summary>
    public SignalF? Spectrum => spectrum ??= CalculateSpectrum(false);

    public SignalF? UnscaledSpectrum => unscaledSpectrum ??= CalculateSpectrum(true);

    public float RPM => (float)periodicResults[0].Rpm;

    public float RoadSpeedInMph => (float)periodicResults[0].RoadSpeedInMph;

    public int Gear => periodicResults[0].Gear;

    public SignalF? NormalizedRpmDisplay => rpmDisplaySpectrumF ??= CreateRpmDisplaySpectrum();

    public string ListViewTitle => new SingleChannelResultsNameCreator(VibrationSettings, ChannelIndex).CreateListViewTitle();

    public string TooltipHeader => new SingleChannelResultsNameCreator(VibrationSettings, ChannelIndex).CreateTooltipHeader();

    public string Notes => VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetNotes(ChannelIndex, DisplayMode.SingleAxis);

    public SignalF? NormalizedRoadSpeedDisplay => roadSpeedDisplaySpectrumF ??= CreateRoadSpeedDisplaySpectrum();

    public SpectrumMarkerPoints[] MarkerPoints => markerPoints ??= Analyser.CreateMarkerPoints(VibrationController, this.RPM, this.RoadSpeedInMph, this.Gear);

    public IEnumerable<VibrationResultSet> ReportResults => reportResults ??= Analyser.CreateReportData(this.RPM, this.RoadSpeedInMph, this.Gear, VibrationController, this.Spectrum, null);

    public ScopeChannelIndex ChannelIndex => scopeIndex;

    public NumericRange<double> DataRange => dataRange;

    public SIUnitBase UnitBase => conversionUnit;

    public UnitBase FrequencyUnit => vibrationFrequencyUnit;

    public VibrationController VibrationController => vibrationController;

    public VibrationSettings VibrationSettings => vibrationSettings;

    public IEnumerable<VibrationResultSet> ReevaluateUnknownsByFrequency(double[] unknownFrequencies)
    {
        // Overwrites the cached report data, so later reads of ReportResults return this
        // evaluation rather than the default one.
        reportResults = Analyser.CreateReportData(this.RPM, this.RoadSpeedInMph, this.Gear, VibrationController, this.Spectrum, unknownFrequencies);
        return reportResults;
    }

    /// <summary>
    /// Orders by the start of the data range. A null argument ranks after this object, and an
    /// argument of any other type makes the cast throw InvalidCastException.
    /// </summary>
    public int CompareTo(object? obj)
    {
        if (obj is null)
        {
            return -1;
        }

        return this.DataRange.Start.CompareTo(((VibrationAnalyserChannelResults)obj).DataRange.Start);
    }

    SignalF? ScaleSignal(SignalF s, double calibrationValue)
    {
        return (UnitsConverter.Scale(this.UnitBase, weighting, s, calibrationValue));
    }

    SignalF? CalculateSpectrum(bool calculateRaw)
    {
        // Cloning keeps the in-place MaxEvery calls from writing into the stored first result set.
        SignalF rpmSum = periodicResults[0].Spectrum.Clone();

        for (int i = 1; i < periodicResults.Count; i++)
        {
            Velbebex.SimpleIoC.Current.Resolve<ILevels>().MaxEvery(periodicResults[i].Spectrum.Data, rpmSum.Data);
        }

        if (!calculateRaw)
        {
            // The calibration value belongs to the interface box that serves this channel, found
            // through the channel's tag number.
            int boxIndex = VibrationAnalyserResultsHelpers.ConvertVibrationResultsChannelIndexToBoxIndex(VibrationSettings, this.ChannelIndex);
            double calibrationValue = VibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[boxIndex].CalibrationValue;
            // The scaled result is taken as non-null here.
            rpmSum = ScaleSignal(rpmSum, calibrationValue)!;
        }

        return rpmSum;
    }

    SignalF? CreateRpmDisplaySpectrum()
    {
        // Stays 0 when no engine order vibration is enabled, and each order is truncated to an
        // integer before comparing.
        int maxOrder = 0;

        foreach (var vibration in VibrationController.EnabledVibrations())
        {
            if (vibration is EngineOrderVibration)
            {
                maxOrder = (int)Math.Max(maxOrder, vibration.Order);
            }
        }

        // Display spectra use the unscaled spectrum, so they do not depend on the calibration
        // value.
        return SpectrumRPMAccumulator.Process(this.UnscaledSpectrum!, this.RPM, maxOrder);
    }

    SignalF? CreateRoadSpeedDisplaySpectrum()
    {
        SignalF sp = this.UnscaledSpectrum!;

        // Wheel
        var frequencyOfChannel = tachCalculator.RoadSpeedCalculator.WheelFrequency(periodicResults[0].Rpm, periodicResults[0].RoadSpeedInMph, periodicResults[0].Gear);
        // The wheel frequency is divided by 60; for example, 600 becomes 10.
        float rpmX1 = (float)frequencyOfChannel / 60.0f;

        int maxOrder = 0;
        int propshaftMaxOrder = 0;

        foreach (var vibration in VibrationController.EnabledVibrations())
        {
            if (vibration is WheelVibration)
            {
                maxOrder = (int)Math.Max(maxOrder, vibration.Order);
            }

            if (vibration is PropshaftVibration2)
            {
                propshaftMaxOrder = (int)Math.Max(propshaftMaxOrder, vibration.Order);
            }
        }

        // A propshaft order above 1 can widen the range because it is re-expressed against the
        // wheel. Example: a propshaft frequency of 25 and a wheel frequency of 10 give 1 + 2.5 =
        // 3.5, truncated to order 3.
        if (propshaftMaxOrder > 1)
        {
            var propshaftFrequency = PropshaftVibration2.CalculatePropshaftFrequency(VibrationController, periodicResults[0].RoadSpeedInMph, 1, propshaftMaxOrder);
            var wheelFrequency = WheelVibration.CalculateWheelFrequency(VibrationController, periodicResults[0].RoadSpeedInMph, 1, 0);

            maxOrder = Math.Max(maxOrder, (int)(1 + propshaftFrequency / wheelFrequency));
        }

        // Assigning the field here and also through the property's ??= stores the same value, so
        // either path leaves the cache filled.
        roadSpeedDisplaySpectrumF = SpectrumRPMAccumulator.Process(sp, rpmX1, maxOrder);

        return roadSpeedDisplaySpectrumF;
    }
}
