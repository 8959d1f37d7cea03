/*
 * Splits a requested stretch of recorded vibration signal into fixed-length scan sections, runs an
 * FFT on every valid channel of each section on a worker pool, and merges the per-section spectra
 * into per-channel vibration results. Section spectra are cached by time range in a dictionary
 * shared with the workers and guarded by resultsLock, so repeated calls over overlapping ranges
 * only compute new sections. The cache is cleared when the FFT size setting or the vibration
 * controller changes, and entries whose start falls outside the current history are pruned after
 * each call. Analyse waits for all of its queued sections before building results.
 */
using MelnoZa.Common;

using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;

using Velbebex.Automotive.DSP.Spectrum;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Numerics;

using BrivaVik.Signals;
using BrivaVik.Units;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

internal sealed class VibrationSpectrumAnalyser : IDisposable
{
    private readonly VibrationController vibrationController;
    private readonly VibrationSettings vibrationSettings;
    private readonly AdvancedOptions advancedOptionsSettings;

    private readonly Lock resultsLock = new Lock();
    private FFTUnit fftUnit;
    /// <summary>
    /// Cache keyed by section time range, then by channel index; each entry keeps the spectrum
    /// together with its display channel so the enabled state can be read again on a later hit.
    /// </summary>
    private Dictionary<NumericRange<double>, Dictionary<ScopeChannelIndex, Tuple<SpectrumResultSet, DisplayChannel>>> scannedResults = new Dictionary<NumericRange<double>, Dictionary<ScopeChannelIndex, Tuple<SpectrumResultSet, DisplayChannel>>>();

    private readonly WorkerPool workerPool = new WorkerPool();

    private bool disposed;

    public VibrationSpectrumAnalyser(VibrationController vibrationController, VibrationSettings vibrationSettings)
    {
        this.vibrationSettings = vibrationSettings;
        this.advancedOptionsSettings = vibrationSettings.AdvancedOptions;
        // A cancellation request drains the queued section jobs; their finally blocks still signal
        // completion.
        this.vibrationSettings.PerformCancellationRequest += workerPool.DrainQueue;
        lock (advancedOptionsSettings.Lock)
        {
            this.vibrationController = vibrationController;
            this.vibrationController.Changed += VibrationController_Changed;
        }
        // The FFT size comes from the FftCount setting and is replaced whenever that setting
        // changes.
        this.fftUnit = new FFTUnit(advancedOptionsSettings.FftCount);

        this.advancedOptionsSettings.SettingChanged += AnalyserSettings_SettingChanged;
    }

    public VibrationAnalyserAllChannelResults Analyse(Request request, SignalHistory history, ITachController tachController)
    {
        if (!request.Cancelled)
        {
            const double scanTimeCorrection = 0.00001;

            float scanTime = advancedOptionsSettings.ScanTime;

            NumericRange<double> scanRange = request.DataRange;

            // The start is aligned down to a multiple of MinScanTime and the length is kept, so
            // consecutive requests produce the same section keys and hit the cache.
            scanRange = ApplySamplingFrequencyLimit(scanRange, advancedOptionsSettings.MinScanTime);

            int maxFrequency = advancedOptionsSettings.MaxFrequencyOfInterestValue;

            int frequencyLimitInHz = vibrationSettings.NvhHardwareConfiguration.MaximumSensorFrequencyResponseInHz;
            int? analyserFrequencyLimit = vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit;
            {
                // With no file-loading limit the sensor response caps the band; with one, the
                // higher of the two is used, always capped by the frequency of interest. Example:
                // sensor 1000, file 2000, max 1500 gives 1500; sensor 1000, file 500, max 1500
                // gives 1000.
                if (!analyserFrequencyLimit.HasValue)
                {
                    frequencyLimitInHz = Math.Min(maxFrequency, frequencyLimitInHz);
                }
                else
                {
                    frequencyLimitInHz = Math.Min(maxFrequency, Math.Max(frequencyLimitInHz, analyserFrequencyLimit.Value));
                }
            }

            FFTUnit unit;
            // The unit is taken once under the lock so every section of this call uses the same
            // FFT size, and workers can tell if it was swapped meanwhile.
            using (resultsLock.EnterScope())
            {
                unit = fftUnit;
            }
            AnalyserFFT analyser = new AnalyserFFT(unit, advancedOptionsSettings.Window, new FrequencyValue(frequencyLimitInHz, FrequencyUnitFactory.Create(FrequencyBase.Instance.Symbol)));

            List<System.Threading.WaitHandle> waitHandles = new List<System.Threading.WaitHandle>();

            // The small correction stops floating error from dropping a section: a length of 2.0
            // with scanTime 0.5 giving 3.9999999 still yields 4. A range shorter than one scan
            // still gets one section.
            int numScans = Math.Max(1, (int)((scanRange.Length / scanTime) + scanTimeCorrection));

            ChannelsConfiguration<NvhChannelsConfigurationBehaviour> channelsConfiguration = vibrationSettings.ChannelsConfiguration;

            List<ChannelTagNumber> channelTags = channelsConfiguration.ConfigurationBehaviour.GetValidVibrationChannels(AlwaysValidChannelValidator.Instance);

            Dictionary<ScopeChannelIndex, Dictionary<int, SpectrumResultSet>> channelResults = new Dictionary<ScopeChannelIndex, Dictionary<int, SpectrumResultSet>>();

            int i;
            for (i = 0; i < numScans; ++i)
            {
                // Copy of the loop counter for the closure, so each job keeps its own section
                // index.
                int index = i;

                NumericRange<double> historyRange = history.RangeX;
                // Sections are clamped to the start of the history, so early sections can share
                // one start and therefore one cache key.
                double scanStart = Math.Max(historyRange.Start, scanRange.Start + (index * scanTime));

                NumericRange<double> sectionRange = new NumericRange<double>(scanStart, scanStart + scanTime);
                // On a hit the cached spectra are copied into channelResults under this index and
                // no job is queued.
                if (scannedResults_CheckCache(sectionRange, index, channelResults))
                {
                    continue;
                }

                // Every queued job gets its own event, which the finally block sets on every exit
                // path so the wait loop below cannot hang.
                ManualResetEvent doneEvent = new ManualResetEvent(false);
                waitHandles.Add(doneEvent);
                workerPool.Enqueue(new System.Windows.Forms.MethodInvoker(() =>
                {
                    try
                    {
                        if (request.Cancelled)
                        {
                            return;
                        }

                        // Skip the section if recording stopped or the history has already
                        // scrolled past the requested start.
                        if (!history.SignalActive || history.RangeX.Start > request.DataRange.Start)
                        {
                            return;
                        }

                        using Lock.Scope lkScope = resultsLock.EnterScope();

                        // If the FFT size changed after this call began, the computed spectra
                        // would not match the new cache, so the section is dropped.
                        if (unit != fftUnit)
                        {
                            return;
                        }

                        // Checked again under the lock because another call may have cached this
                        // range since the first check; it also prevents Dictionary.Add from
                        // throwing on a duplicate key.
                        if (scannedResults_CheckCache(sectionRange, index, channelResults))
                        {
                            return;
                        }

                        Velbebex.Collections.Generic.SparseArrayTools.SparseArray<SignalF> fftData = history.SubSignalSectionAtTime(sectionRange.Start, sectionRange.Length, true, out double dataMinimum, out double dataMaximum);
                        if (fftData == null)
                        {
                            return;
                        }

                        // Each channel's section is transformed with the analyser built for this
                        // call; the result array is indexed by channel index.
                        Velbebex.Collections.Generic.SparseArrayTools.SparseArray<SignalF> results = fftData.SparseSelect(ProcessSignal, fftData.DefaultValue);
                        results.ExpandOnWrite = true;

                        int gear = history.GearAt(sectionRange.Start);

                        Dictionary<ScopeChannelIndex, Tuple<SpectrumResultSet, DisplayChannel>> channelDataDictionary = new Dictionary<ScopeChannelIndex, Tuple<SpectrumResultSet, DisplayChannel>>();

                        for (int j = 0; j < channelTags.Count; ++j)
                        {
                            ChannelTagNumber channelTag = channelTags[j];
                            ScopeChannelIndex key = channelsConfiguration.GetChannelIndexFromChannelNumber(channelTag);

                            // Channels that do not map to a scope channel return a negative index
                            // and are skipped.
                            if ((int)key < 0)
                            {
                                continue;
                            }

                            // A channel with no data in this section has no SignalF entry and is
                            // left out.
                            if (results[(int)key] is not SignalF result)
                            {
                                continue;
                            }

                            SpectrumResultSet resultSet = new SpectrumResultSet(result, dataMinimum, dataMaximum, gear);
                            DisplayChannel displayChannel = vibrationSettings.DisplayChannels.FirstOrDefault((DisplayChannel dc) => dc.ChannelNumber == channelTag);

                            channelDataDictionary.Add(key, new Tuple<SpectrumResultSet, DisplayChannel>(resultSet, displayChannel));

                            // Several workers write into channelResults at once, so each update
                            // holds its sync root.
                            lock (((System.Collections.ICollection)channelResults).SyncRoot)
                            {
                                if (!channelResults.TryGetValue(key, out Dictionary<int, SpectrumResultSet> subDictionary))
                                {
                                    channelResults[key] = subDictionary = new Dictionary<int, SpectrumResultSet>();
                                }
                                // Disabled or unmatched channels still get a null placeholder for
                                // this index; nulls are filtered out when results are assembled.
                                subDictionary[index] = (displayChannel != null && displayChannel.ChannelEnabled) ? resultSet : null;
                            }
                        }

                        // The section enters the cache with all its channels, including disabled
                        // ones.
                        scannedResults.Add(sectionRange, channelDataDictionary);
                    }
                    finally
                    {
                        doneEvent.Set();
                    }
                }), request);
            }

            // The whole requested range is read in one piece and converted to SignalS for the
            // returned results, independent of the per-section FFTs.
            Velbebex.Collections.Generic.SparseArrayTools.SparseArray<SignalF> overallData = history.SubSignalSectionAtTime(request.DataRange.Start, request.DataRange.Length, false, out _, out _);
            Velbebex.Collections.Generic.SparseArrayTools.SparseArray<SignalS> signals = null;
            if (overallData != null)
            {
                signals = overallData.SparseSelect((SignalF signal) => new SignalS(signal), (SignalS)null);
            }

            NumericRange<double>? dataRange = history.Range;
            if (dataRange.HasValue)
            {
                // Pruning runs on a thread pool thread and takes resultsLock itself, so it can
                // overlap the section jobs.
                Velbebex.Common.ThreadPool.StartNew(new WaitCallback(_ => scannedResults_RemoveCacheRange(dataRange.Value)), "RemoveCacheRange", null);
            }

            // Results are only read once every queued section has finished or returned early.
            if (waitHandles.Count > 0)
            {
                foreach (WaitHandle handle in waitHandles)
                {
                    handle.WaitOne();
                }
            }

            // When cancelled or when no section produced data, an empty result set is returned
            // that still carries the raw signals.
            if (channelResults.Count == 0 || request.Cancelled)
            {
                return new VibrationAnalyserAllChannelResults(Array.Empty<IVibrationAnalyserAllChannelResults>(), signals, vibrationSettings);
            }

            List<VibrationResultSet> allResults = new List<VibrationResultSet>();

            VibrationAnalyserChannelResults[] channelAnalysis = channelResults
                .Select(
                    (KeyValuePair<ScopeChannelIndex, Dictionary<int, SpectrumResultSet>> channelData) =>
                    {
                        // Spectra are put in scan order by section index, and the null
                        // placeholders of disabled channels are dropped; a channel with none left
                        // is omitted.
                        List<SpectrumResultSet> spectrumResults = channelData.Value.OrderBy((KeyValuePair<int, SpectrumResultSet> idRes) => idRes.Key).Select((KeyValuePair<int, SpectrumResultSet> idRes) => idRes.Value).WhereNotNull().ToList();
                        if (spectrumResults.Count == 0)
                        {
                            return null;
                        }

                        VibrationAnalyserChannelResults vibrationAnalyserChannelResults = new VibrationAnalyserChannelResults(spectrumResults, channelData.Key, vibrationController, tachController, scanRange, vibrationSettings);
                        // Report entries of unknown type from all channels are gathered so
                        // frequencies can be compared across channels.
                        allResults.AddRange(vibrationAnalyserChannelResults.ReportResults.Where((VibrationResultSet res) => res.Id.Type == VibrationType.Unknown));

                        return vibrationAnalyserChannelResults;
                    })
                .WhereNotNull()
                .ToArray();

            // The twelve highest-amplitude distinct frequencies among those unknowns become the
            // shared candidate list.
            double[] strongCandidates = allResults.OrderByDescending((VibrationResultSet res) => res.ScaledAmplitude).Select((VibrationResultSet res) => res.Frequency).Distinct().Take(12).ToArray();

            // Each channel reclassifies its unknown entries against the candidates found over all
            // channels.
            foreach (VibrationAnalyserChannelResults channel in channelAnalysis)
            {
                channel.ReevaluateUnknownsByFrequency(strongCandidates);
            }

            return new VibrationAnalyserAllChannelResults(channelAnalysis, signals, vibrationSettings);

            /**********************/
            /*********LOCAL********/
            /**********************/

            SignalF ProcessSignal(SignalF signal)
            {
                return analyser.Process(signal);
            }
        }

        // A request already cancelled on entry gives null rather than an empty result.
        return null;
    }

    public void ClearCache()
    {
        // Replaces the cache with a new dictionary instead of clearing the old one.
        lock (resultsLock)
        {
            scannedResults = new Dictionary<NumericRange<double>, Dictionary<ScopeChannelIndex, Tuple<SpectrumResultSet, DisplayChannel>>>();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        // Only the settings subscription is removed here; the worker pool and the current FFT unit
        // are disposed with it.
        if (disposing)
        {
            advancedOptionsSettings.SettingChanged -= AnalyserSettings_SettingChanged;
            workerPool.Dispose();
            fftUnit?.Dispose();
        }
        disposed = true;
    }

    private static NumericRange<double> ApplySamplingFrequencyLimit(NumericRange<double> range, double minScanSize)
    {
        // The cast truncates toward zero. Example: start 3.7 with size 0.5 gives 7 steps, so 3.5;
        // a start of -0.3 gives 0.
        double start = ((int)(range.Start / minScanSize)) * minScanSize;
        return new NumericRange<double>(start, start + range.Length);
    }

    private void scannedResults_RemoveCacheRange(NumericRange<double> range)
    {
        using Lock.Scope lkScope = resultsLock.EnterScope();

        // Keys whose start lies outside the given range are collected first, because the
        // dictionary cannot be changed while it is enumerated.
        List<NumericRange<double>> keys = scannedResults.Keys.Where((NumericRange<double> key) => range.Contains(key.Start) == false).ToList();
        foreach (NumericRange<double> key in keys)
        {
            _ = scannedResults.Remove(key);
        }
    }

    /// <summary>
    /// Returns whether the range is cached and, if so, fills scanResult for that scan number; the
    /// cache is read under resultsLock and the copy is made after the lock is released.
    /// </summary>
    private bool scannedResults_CheckCache(NumericRange<double> scanRange, int scanNumber, Dictionary<ScopeChannelIndex, Dictionary<int, SpectrumResultSet>> scanResult)
    {
        Dictionary<ScopeChannelIndex, Tuple<SpectrumResultSet, DisplayChannel>> cachedData;
        bool found;
        using (resultsLock.EnterScope())
        {
            found = scannedResults.TryGetValue(scanRange, out cachedData);
        }

        if (found)
        {
            foreach (KeyValuePair<ScopeChannelIndex, Tuple<SpectrumResultSet, DisplayChannel>> cachedChannel in cachedData)
            {
                lock (((System.Collections.ICollection)scanResult).SyncRoot)
                {
                    if (!scanResult.TryGetValue(cachedChannel.Key, out Dictionary<int, SpectrumResultSet> newRows))
                    {
                        scanResult[cachedChannel.Key] = newRows = new Dictionary<int, SpectrumResultSet>();
                    }
                    // The enabled state is read from the stored display channel at hit time, so a
                    // channel switched off since caching gets a null placeholder.
                    newRows[scanNumber] = (cachedChannel.Value.Item2 != null && cachedChannel.Value.Item2.ChannelEnabled) ? cachedChannel.Value.Item1 : null;
                }
            }
        }

        return found;
    }

    private void AnalyserSettings_SettingChanged(object sender, MelnoZa.Common.Settings.SettingChangedEventArgs e)
    {
        // Only a change of FFT size needs a new unit; other advanced settings are read from the
        // settings object on each call.
        if (e.SettingName == AdvancedOptions.FftCountSetting)
        {
            // The new unit is built outside the lock and swapped under it, so the old unit is
            // disposed only while no section job holds the lock.
            FFTUnit newUnit = new FFTUnit((int)((QuavoRix.EventTypes.ValueChangedEventArgs<object>)e).NewValue);
            using (resultsLock.EnterScope())
            {
                fftUnit?.Dispose();
                fftUnit = newUnit;
            }
            // Cached spectra came from the old FFT size and are discarded.
            ClearCache();
        }
    }

    private void VibrationController_Changed(object sender, EventArgs e)
    {
        // Cached spectra are discarded whenever the vibration controller reports a change.
        ClearCache();
    }
}
