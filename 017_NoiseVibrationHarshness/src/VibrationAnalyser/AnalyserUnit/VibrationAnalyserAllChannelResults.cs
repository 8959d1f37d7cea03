/*
 * Turns per-channel FFT results into the list shown for the current display mode, and builds
 * matching time-domain results from the recorded signals. The constructor splits the incoming
 * results once into a group that gets aggregated and a group that is passed through. It makes that
 * split by NVH box mode or by the acceleration unit of each result.
 * FftResultsForCurrentDisplayMode aggregates the first group with an RMS, averaging or maximum
 * calculator, using sensor-setup grouping, then appends the second group unchanged;
 * PeakFftAllChannelResultForCurrentDisplayMode picks its top entry. TimeDomainSignals builds
 * single-channel or aggregated time-domain results from the enabled channel configuration on first
 * read and caches them.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    /// <summary>
    /// The box configuration behind the split is read only at construction, while the display mode
    /// and sensor setup are read again on every FFT property read, so changing either of those
    /// affects results without a new instance.
    /// </summary>
    public class VibrationAnalyserAllChannelResults
    {
        public const bool AllowFftAggregationMathOnMicrophones = false;

        private readonly VibrationSettings vibrationSettings;
        private readonly IEnumerable<IVibrationAnalyserAllChannelResults> vibrationAnalyserAllChannelResults;
        /// <summary>
        /// Recorded signals indexed by (int)ScopeChannelIndex; when null, TimeDomainSignals returns
        /// null and no time-domain results are built.
        /// </summary>
        private readonly Velbebex.Collections.Generic.SparseArrayTools.SparseArray<SignalS>? timeDomainSignals;
        /// <summary>
        /// Filled on the first read of TimeDomainSignals for the display mode current at that
        /// moment and never cleared, so a later mode change does not rebuild it.
        /// </summary>
        private IEnumerable<ITimeDomainResults>? timeDomainsignalsCache;

        /// <summary>
        /// Results the display-mode calculators aggregate; filled only by
        /// SearchVibrationsSignalsAndCreateNewGroupedList.
        /// </summary>
        private readonly List<IVibrationAnalyserAllChannelResults> vibrationResultsList = new List<IVibrationAnalyserAllChannelResults>();
        /// <summary>
        /// Results appended unaggregated after the calculator outputs for VectorSum, Average and
        /// Peak.
        /// </summary>
        private readonly List<IVibrationAnalyserAllChannelResults> microphoneAndOtherResults = new List<IVibrationAnalyserAllChannelResults>();

        public VibrationAnalyserAllChannelResults(IEnumerable<IVibrationAnalyserAllChannelResults> resultsAllChannels, Velbebex.Collections.Generic.SparseArrayTools.SparseArray<SignalS>? timeDomainSignals, VibrationSettings vibrationSettings)
        {
            vibrationAnalyserAllChannelResults = resultsAllChannels;
            this.timeDomainSignals = timeDomainSignals;
            this.vibrationSettings = vibrationSettings;
            // Must run after the fields are set, because the split reads both
            // FftResultsAllChannels and vibrationSettings.
            SearchVibrationsSignalsAndCreateNewGroupedList();
        }

        public IEnumerable<ITimeDomainResults>? TimeDomainSignals
        {
            get
            {
                if (this.timeDomainSignals is null)
                    return null;
                // The ??= stores the built list, so the per-mode work runs once per instance; an
                // empty list from an unhandled mode is cached too.
                return timeDomainsignalsCache ??= GetTimeDomainResultsForCurrentDisplayMode(vibrationSettings.CurrentDisplayMode);
            }
        }

        public IEnumerable<IVibrationAnalyserAllChannelResults> FftResultsForCurrentDisplayMode
        {
            get
            {
                IEnumerable<IVibrationAnalyserAllChannelResults> fftResultsForCurrentDisplayMode;

                // Each read constructs new calculator objects from the split lists rather than
                // reusing earlier ones.
                switch (vibrationSettings.CurrentDisplayMode)
                {
                    case DisplayMode.VectorSum:
                        fftResultsForCurrentDisplayMode = GetVectorSumFftResults();
                        break;
                    case DisplayMode.Average:
                        fftResultsForCurrentDisplayMode = GetSignalChainFftResults();
                        break;
                    case DisplayMode.Peak:
                        fftResultsForCurrentDisplayMode = GetHighestFftResults();
                        break;
                    // Any other mode, such as SingleAxis, shows every channel as it came in; the
                    // split lists are not used and nothing is appended.
                    default:
                        return FftResultsAllChannels;
                }

                // Pass-through results follow the aggregates, so aggregated spectra always come
                // first in the list.
                if (microphoneAndOtherResults.Count > 0)
                    fftResultsForCurrentDisplayMode = fftResultsForCurrentDisplayMode.Concat(microphoneAndOtherResults);

                return fftResultsForCurrentDisplayMode;
            }
        }



        /// <summary>
        /// Returns the <see cref="IVibrationAnalyserAllChannelResults"/> of the current display mode whose spectrum has the highest value.
        /// </summary>
        /// <returns>A <see cref="IVibrationAnalyserAllChannelResults"/> with the spectrum containing the greatest value. Can return null.</returns>
        public IVibrationAnalyserAllChannelResults? PeakFftAllChannelResultForCurrentDisplayMode
        {
            get
            {
                // Each read rebuilds the display-mode list and its calculators. OrderByDescending
                // is stable, so when two spectra share the highest RangeY.High the one earlier in
                // the list wins, for example an aggregate before a passed-through channel.
                IVibrationAnalyserAllChannelResults[] fftResultsForCurrentDisplayMode = FftResultsForCurrentDisplayMode.WhereNotNull().OrderByDescending(a => a.Spectrum.RangeY.High).ToArray();

                // Null when the list is empty or holds only null entries.
                return fftResultsForCurrentDisplayMode.FirstOrDefault();

            }
        }

        /// <summary>
        /// The sequence given to the constructor, returned as is; it may hold null entries, which
        /// the code here skips with WhereNotNull or null checks.
        /// </summary>
        public IEnumerable<IVibrationAnalyserAllChannelResults> FftResultsAllChannels => vibrationAnalyserAllChannelResults;

        /// <summary>
        /// Selects results in vibrationResultsList whose UnitBase is an acceleration unit; these
        /// are the ones split into sensor-setup groups by the aggregating methods.
        /// </summary>
        private IVibrationAnalyserAllChannelResults[] EnabledMicrophones()
        {
            return vibrationResultsList.WhereNotNull().Where(a => Velbebex.Automotive.DSP.AccelerationUnitConverter.IsAcceleration(a.UnitBase)).ToArray();
        }
        /// <summary>
        /// Complement of EnabledMicrophones within vibrationResultsList: the non-acceleration
        /// results, which are aggregated together as one group.
        /// </summary>
        private IVibrationAnalyserAllChannelResults[] EnabledVibrations()
        {
            return vibrationResultsList.WhereNotNull().Where(a => !Velbebex.Automotive.DSP.AccelerationUnitConverter.IsAcceleration(a.UnitBase)).ToArray();
        }

        public double GetLowestTime()
        {
            // Takes the smallest DataRange.Start among non-null results; First throws
            // InvalidOperationException when there is none.
            return FftResultsAllChannels.WhereNotNull().OrderBy(a => a.DataRange.Start).First().DataRange.Start;
        }

        /// <summary>
        /// Keeps only non-virtual channels; the caller aggregates them together as one result.
        /// </summary>
        private static List<TimeDomainResults> GetHandheldPhysicalChannelsAsList(List<TimeDomainResults> timeDomainSignals)
        {
            return timeDomainSignals.Where(a => ChannelIndexesNamesAndNumbers.IsNotVirtualChannel(a.ChannelIndex)).ToList();
        }

        /// <summary>
        /// Groups virtual-channel results by the physical channel each belongs to, so each physical
        /// channel's virtual set gets its own aggregate.
        /// </summary>
        private static IEnumerable<IGrouping<ScopeChannelIndex, TimeDomainResults>> GetVirtualChannelsAsList(List<TimeDomainResults> timeDomainSignals)
        {
            return timeDomainSignals.Where(a => ChannelIndexesNamesAndNumbers.IsVirtualChannel(a.ChannelIndex)).GroupBy(a => ChannelIndexesNamesAndNumbers.GetAssociatedPhysicalChannelIndexForVirtualChannel(a.ChannelIndex));
        }

        /// <summary>
        /// Rebuilds both lists from scratch, so every non-null result lands in exactly one of them.
        /// </summary>
        private void SearchVibrationsSignalsAndCreateNewGroupedList()
        {
            vibrationResultsList.Clear();
            microphoneAndOtherResults.Clear();

            IReadOnlyList<NvhBoxConfiguration> nvhBoxConfigurations = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations;
            // One box in ConditionMonitoring mode is enough to switch the whole split to per-box
            // routing.
            if (nvhBoxConfigurations.Any(a => a.NvhBoxMode == NvhBoxMode.ConditionMonitoring))
            {
                foreach (IVibrationAnalyserAllChannelResults? tempResult in FftResultsAllChannels)
                {
                    // Null entries are dropped and appear in neither list.
                    if (tempResult is null) continue;
                    // When no tag is configured for the channel, the tag is taken as the channel
                    // index plus one, e.g. index value 2 gives tag 3.
                    ChannelTagNumber associatedChannelTag = ChannelIndexesNamesAndNumbers.GetChannelTagNumber(tempResult.ChannelIndex, vibrationSettings.ChannelsConfiguration) ?? (ChannelTagNumber)((int)tempResult.ChannelIndex + 1);
                    int nvhBoxIndex = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetNvhInterfaceBoxIndex(associatedChannelTag);

                    // A result is aggregated only when its own box is in ConditionMonitoring;
                    // results from boxes in any other mode are passed through.
                    if (nvhBoxConfigurations[nvhBoxIndex].NvhBoxMode is NvhBoxMode.ConditionMonitoring)
                        vibrationResultsList.Add(tempResult);
                    else
                    {
                        microphoneAndOtherResults.Add(tempResult);
                    }
                }
            }
            else
            {
                // Without ConditionMonitoring the split goes by unit alone.
                List<IVibrationAnalyserAllChannelResults> microphones = FftResultsAllChannels.WhereNotNull().Where(a => Velbebex.Automotive.DSP.AccelerationUnitConverter.IsAcceleration(a.UnitBase)).ToList();
                List<IVibrationAnalyserAllChannelResults> vibrations = FftResultsAllChannels.WhereNotNull().Where(a => !Velbebex.Automotive.DSP.AccelerationUnitConverter.IsAcceleration(a.UnitBase)).ToList();

                // A single acceleration result is passed through instead of aggregated: three
                // acceleration results go to vibrationResultsList, while one alone would go to
                // microphoneAndOtherResults.
                bool internalMicrophonesExist = microphones.Count > 1;

                if (internalMicrophonesExist) vibrationResultsList.AddRange(microphones);
                else microphoneAndOtherResults.AddRange(microphones);

                // On this path non-acceleration results are always passed through, so
                // EnabledVibrations finds nothing afterwards.
                microphoneAndOtherResults.AddRange(vibrations);
            }
        }

        /// <summary>
        /// One unaggregated result per enabled channel flagged as microphone; its signal is looked
        /// up in the sparse array at the channel index and is null when no signal array was given.
        /// </summary>
        private List<TimeDomainResults> GetTimeDomainResultsForMicrophones()
        {
            List<TimeDomainResults> timeDomainResults = [];
            
            IEnumerable<NvhChannelInformation> enabledVibrationChannels = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetEnabledVibrationChannelInformation().Where(a => a.IsMicrophone);
            foreach (NvhChannelInformation nvhChannelInformation in enabledVibrationChannels)
            {
                ScopeChannelIndex channelIndex = vibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelNumber(nvhChannelInformation.ChannelNumber);
                timeDomainResults.Add(new TimeDomainResults(channelIndex, timeDomainSignals?[(int)channelIndex], vibrationSettings));
            }
            return timeDomainResults;
        }

        /// <summary>
        /// Same lookup for enabled channels that are neither microphone, three-axis nor triaxial.
        /// </summary>
        private List<TimeDomainResults> GetTimeDomainResultsForSingleAxisChannels()
        {
            List<TimeDomainResults> timeDomainResults = [];

            IEnumerable<NvhChannelInformation> enabledVibrationChannels = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetEnabledVibrationChannelInformation().Where(a => !a.IsMicrophone && !a.IsThreeAxis && !a.IsTriAxial);
            foreach (NvhChannelInformation nvhChannelInformation in enabledVibrationChannels)
            {
                ScopeChannelIndex channelIndex = vibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelNumber(nvhChannelInformation.ChannelNumber);
                timeDomainResults.Add(new TimeDomainResults(channelIndex, timeDomainSignals?[(int)channelIndex], vibrationSettings));
            }
            return timeDomainResults;
        }

        /// <summary>
        /// Same lookup for enabled non-microphone channels that are three-axis or triaxial; the
        /// caller splits these into physical and virtual channels.
        /// </summary>
        private List<TimeDomainResults> GetTimeDomainResultsForThreeAxisChannels()
        {
            List<TimeDomainResults> timeDomainResults = [];

            IEnumerable<NvhChannelInformation> enabledVibrationChannels = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetEnabledVibrationChannelInformation().Where(a => a is { IsMicrophone: false, IsThreeAxisOrTriaxial: true });
            foreach (NvhChannelInformation nvhChannelInformation in enabledVibrationChannels)
            {
                ScopeChannelIndex channelIndex = vibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelNumber(nvhChannelInformation.ChannelNumber);
                timeDomainResults.Add(new TimeDomainResults(channelIndex, timeDomainSignals?[(int)channelIndex], vibrationSettings));
            }
            return timeDomainResults;
        }

        /// <summary>
        /// SingleAxis gives raw per-channel results. VectorSum, Average and Peak combine three-axis
        /// channels with the matching math operation, and also single-axis channels except under
        /// VectorSum. Any other mode yields an empty list.
        /// </summary>
        private List<ITimeDomainResults> GetTimeDomainResultsForCurrentDisplayMode(DisplayMode displayMode)
        {
            if (displayMode is DisplayMode.SingleAxis)
                return GetTimeDomainResults();

            IMultiSignalMathOperation? aggregatedMathOperationToUse = displayMode switch
            {
                DisplayMode.VectorSum => new VectorSumMathOperation(),
                DisplayMode.Average => new AverageMathOperation(),
                DisplayMode.Peak => new PeakMathOperation(),
                _ => null
            };

            if (aggregatedMathOperationToUse is null)
                return [];

            // Three-axis channels are fetched once and then split, so the physical and virtual
            // lists come from the same set.
            List<TimeDomainResults> timeDomainResults = GetTimeDomainResultsForThreeAxisChannels();
            IEnumerable<IGrouping<ScopeChannelIndex, TimeDomainResults>> virtualChannelResults = GetVirtualChannelsAsList(timeDomainResults);
            List<TimeDomainResults> physicalChannelResults = GetHandheldPhysicalChannelsAsList(timeDomainResults);
            List<TimeDomainResults> singleAxisChannelResults = GetTimeDomainResultsForSingleAxisChannels();
            List<TimeDomainResults> microphoneChannelResults = GetTimeDomainResultsForMicrophones();
            List<ITimeDomainResults> results = [];

            // The list order is physical three-axis aggregate, one aggregate per virtual group,
            // single-axis entries, then microphones; the physical aggregate is added even when its
            // input list is empty.
            results.Add(new TimeDomainAggregatedResults(aggregatedMathOperationToUse, physicalChannelResults, vibrationSettings));
            results.AddRange(virtualChannelResults.Select(a => new TimeDomainAggregatedResults(aggregatedMathOperationToUse, a, vibrationSettings)));
            // Under VectorSum single-axis channels stay separate; in Average and Peak they are
            // combined into one aggregate, added even when there are none.
            if (displayMode is DisplayMode.VectorSum)
                results.AddRange(singleAxisChannelResults);
            else
                results.Add(new TimeDomainAggregatedResults(aggregatedMathOperationToUse, singleAxisChannelResults, vibrationSettings));
            // Microphone channels are never combined, whatever the mode.
            results.AddRange(microphoneChannelResults);

            results = results.WhereNotNull().ToList();
            return results;
        }

        /// <summary>
        /// Gets a time domain result for each enabled vibration channel, without applying any math operation.
        /// </summary>
        private List<ITimeDomainResults> GetTimeDomainResults()
        {
            List<NvhChannelInformation> enabledChannels = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetEnabledVibrationChannelInformation();
            List<ITimeDomainResults> results = new(enabledChannels.Count);

            // Covers every enabled vibration channel, microphones included, in the order the
            // configuration returns them.
            foreach (NvhChannelInformation? nvhChannelInformation in enabledChannels)
            {
                ScopeChannelIndex channelIndex = vibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelNumber(nvhChannelInformation.ChannelNumber);
                results.Add(new TimeDomainResults(channelIndex, timeDomainSignals?[(int)channelIndex], vibrationSettings));
            }

            return results;
        }

        /// <summary>
        /// Gets the results for Vector Sum Display Mode.
        /// </summary>
        private List<IVibrationAnalyserAllChannelResults> GetVectorSumFftResults()
        {
            // Acceleration results are split into sensor-setup groups, each non-empty group
            // becoming one RMS calculator; the non-acceleration results of vibrationResultsList
            // form one more calculator.
            IVibrationAnalyserAllChannelResults[][] microphoneAndVibrationGroups = GroupResultsForSensorSetup(EnabledMicrophones());
            IVibrationAnalyserAllChannelResults[] microphoneAndOtherResults = EnabledVibrations();

            List<IVibrationAnalyserAllChannelResults> results = [];
            foreach (IVibrationAnalyserAllChannelResults[] vibrationResults in microphoneAndVibrationGroups)
            {
                // Skipping empty groups avoids a calculator with no input, which occurs when a
                // setup has only virtual or only physical channels.
                if (vibrationResults.Length > 0) results.Add(new AllChannelRmsSpectrumCalculator(vibrationResults, vibrationSettings));
            }
            if (microphoneAndOtherResults.Length > 0) results.Add(new AllChannelRmsSpectrumCalculator(microphoneAndOtherResults, vibrationSettings));
            return results;
        }

        /// <summary>
        /// Gets the results for Signal Chain Display Mode.
        /// </summary>
        private List<IVibrationAnalyserAllChannelResults> GetSignalChainFftResults()
        {
            // Same grouping as GetVectorSumFftResults, with AveragedSpectrumAnalysis as the
            // calculator.
            IVibrationAnalyserAllChannelResults[][] microphoneAndVibrationGroups = GroupResultsForSensorSetup(EnabledMicrophones());
            IVibrationAnalyserAllChannelResults[] microphoneAndOtherResults = EnabledVibrations();

            List<IVibrationAnalyserAllChannelResults> results = [];
            foreach (IVibrationAnalyserAllChannelResults[] vibrationResults in microphoneAndVibrationGroups)
            {
                if (vibrationResults.Length > 0) results.Add(new AveragedSpectrumAnalysis(vibrationResults, vibrationSettings));
            }
            if (microphoneAndOtherResults.Length > 0) results.Add(new AveragedSpectrumAnalysis(microphoneAndOtherResults, vibrationSettings));
            return results;
        }
        /// <summary>
        /// Gets the results for Highest Display Mode.
        /// </summary>
        private List<IVibrationAnalyserAllChannelResults> GetHighestFftResults()
        {
            // Same grouping again, with MaxSpectrumAnalysis as the calculator.
            IVibrationAnalyserAllChannelResults[][] microphoneAndVibrationGroups = GroupResultsForSensorSetup(EnabledMicrophones());
            IVibrationAnalyserAllChannelResults[] microphoneAndOtherResults = EnabledVibrations();

            List<IVibrationAnalyserAllChannelResults> results = [];
            foreach (IVibrationAnalyserAllChannelResults[] vibrationResults in microphoneAndVibrationGroups)
            {
                if (vibrationResults.Length > 0) results.Add(new MaxSpectrumAnalysis(vibrationResults, vibrationSettings));
            }
            if (microphoneAndOtherResults.Length > 0) results.Add(new MaxSpectrumAnalysis(microphoneAndOtherResults, vibrationSettings));
            return results;
        }

        /// <summary>
        /// For AdvanceChannels, TriaxialChannels and ThreeAxisBoxA3401 the first group holds all
        /// physical channels and each further group holds the virtual channels of one physical
        /// channel; physical A and B with virtual v1, v2 tied to A and v3 tied to B give
        /// [[A,B],[v1,v2],[v3]].
        /// </summary>
        private IVibrationAnalyserAllChannelResults[][] GroupResultsForSensorSetup(IVibrationAnalyserAllChannelResults[] channelResults)
        {
            SensorSetup currentSensorSetup = vibrationSettings.NvhHardwareConfiguration.SensorSetup;
            if (currentSensorSetup is SensorSetup.AdvanceChannels or SensorSetup.TriaxialChannels or SensorSetup.ThreeAxisBoxA3401)
            {
                List<IVibrationAnalyserAllChannelResults[]> temp = [];
                // This group can be empty; the callers skip empty groups.
                temp.Add(channelResults.Where(a => ChannelIndexesNamesAndNumbers.IsNotVirtualChannel(a.ChannelIndex)).ToArray());
                temp.AddRange(channelResults.Where(a => ChannelIndexesNamesAndNumbers.IsVirtualChannel(a.ChannelIndex))
                                    .GroupBy(a => ChannelIndexesNamesAndNumbers.GetAssociatedPhysicalChannelIndexForVirtualChannel(a.ChannelIndex))
                                    .Select(a => a.ToArray()));
                return temp.ToArray();
            }
            else
            {
                // Any other setup aggregates all given results as a single group; the input array
                // itself is placed in it.
                IVibrationAnalyserAllChannelResults[][] container = new IVibrationAnalyserAllChannelResults[1][];
                container[0] = channelResults;
                return container;
            }
        }
    }
}
