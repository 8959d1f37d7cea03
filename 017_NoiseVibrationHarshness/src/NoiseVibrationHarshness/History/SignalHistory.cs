/*
 * Keeps the rolling record of a vibration capture: per-channel sample signals in a sparse array
 * indexed by scope channel, down-sampled aggregated copies of them, and RPM, road speed, gear and
 * OBD-II PID points stamped with the current end time of the first signal. Capture data arrives
 * through Concatenate, which appends samples and trims the side lists, and through tach controller
 * and VCI handler events, which record only while the delegate given to SetIsCapturing returns
 * true. Load, LoadV2, LoadV3 and Save turn the same state into a binary stream, and captured PID
 * data goes to a separate embedded file. Markers, filtered sub-section extraction and
 * step-averaged RPM and road speed serve the analysis views. Two locks guard the state, and code
 * that needs both takes the signal lock before the PID list lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using QuavoRix.EventTypes;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.DSP.FilterController;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Common;
using Velbebex.Numerics;
using TorleLia;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik;
using BrivaVik.Signals;
using BrivaVik.Units;

using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.History
{
    public partial class SignalHistory : ISignalHistorySavable, IDisposable, IVciCommunicationHandlerListener
    {
        /// <summary>
        /// Unit given to the Y axis of RpmSignal.
        /// </summary>
        private static readonly FrequencyRpm RpmBase = FrequencyRpm.Instance;
        /// <summary>
        /// Orders markers by their Start value; RecordMarker re-sorts the marker list with it after
        /// each insert.
        /// </summary>
        private static readonly NumericRangeStartComparer<double> NumericRangeStartComparer = new();

        /// <summary>
        /// Marker ranges on the time axis. RecordMarker keeps them sorted by Start and rejects a
        /// second marker with the same Start. Loaders append markers in the order they were read.
        /// </summary>
        private readonly List<NumericRange<double>> _signalMarkers;
        /// <summary>
        /// Time-stamped values: X is seconds on the signal time axis and Y is the value. The same
        /// layout is used for road speed and gears, where Y is the gear number.
        /// </summary>
        private readonly List<Point<double>> _rpm;
        private readonly List<Point<double>> _roadSpeed;
        private readonly List<Point<double>> _gears;
        private readonly VibrationSettings _vibrationSettings;
        private readonly AdvancedOptions _advancedOptions;
        private readonly ITachController _tachController;
        /// <summary>
        /// Captured signals indexed by ScopeChannelIndex cast to int; ExpandOnWrite lets a write to
        /// a new channel index grow the array.
        /// </summary>
        private readonly SparseArray<Signal> _signals = new() { ExpandOnWrite = true };
        /// <summary>
        /// Down-sampled display copies of _signals, kept at the same indexes.
        /// CreateAggregatedSample fills them and Concatenate appends to them.
        /// </summary>
        private readonly SparseArray<AggregatedSignal> _aggregatedSignals = new() { ExpandOnWrite = true };

        /// <summary>
        /// Unit of the stored road speed values. ScaleRoadSpeed changes it and
        /// SubSignalSectionAtTime reads it to decide whether a kph-to-mph conversion is needed.
        /// </summary>
        private UnitBase _roadSpeedUnits;

        /// <summary>
        /// Current VCI handler taken from the tach controller. OnVciCommunicationHandlerChanged
        /// swaps it and moves the PID subscription over to the new handler.
        /// </summary>
        private VciCommunicationHandler _vciCommunicationHandler;
        
        /// <summary>
        /// Reduces raw samples into aggregated samples. It is rebuilt whenever aggregated buffers
        /// are recreated, and Concatenate falls back to raw data while it is null.
        /// </summary>
        private Aggregator _aggregator;

        /// <summary>
        /// Index into _signalMarkers used by CurrentSignalMarker; Back and Forward keep it between
        /// 0 and Count - 1.
        /// </summary>
        private int _currentSignalMarker;
        /// <summary>
        /// Length of history kept, in seconds. It sizes the signal buffers and aggregated buffers,
        /// and GetSignal trims side lists to this span.
        /// </summary>
        private int _maximumSignalTimeInSeconds = 50;
        private Func<bool> _isCapturingDelegate;

        private readonly int _sampleRate;

        /// <summary>
        /// Only the loaders set this, and Save writes it back unchanged.
        /// </summary>
        private double _timeRange = 1d;
        /// <summary>
        /// Becomes true once a signal exists, either given to a constructor or created by the first
        /// Concatenate for a channel.
        /// </summary>
        private bool _signalCreationComplete;

        /// <summary>
        /// One entry per custom OBD-II PID being recorded, each with its own time-stamped values.
        /// Access it under _capturingPidListLockObject.
        /// </summary>
        private readonly List<ObdiiCustomPidArray> _capturingPidList = [];
        /// <summary>
        /// Guards signals, aggregated signals, markers and the RPM, road speed and gear lists.
        /// </summary>
        private readonly object _signalHistoryLockObject = new();
        /// <summary>
        /// Guards _capturingPidList. When both locks are needed, this one is taken second.
        /// </summary>
        private readonly object _capturingPidListLockObject = new();

        /// <summary>
        /// Full restore constructor used by LoadV3. The chain runs through the RPM constructor and
        /// the signal constructor, which already calls RecalculateAggregatedSignals with the
        /// default 50 seconds. After overwriting _maximumSignalTimeInSeconds it recalculates again,
        /// so the aggregated buffers are sized for the loaded time span.
        /// </summary>
        public SignalHistory(SparseArray<Signal> signals, int signalMarkerCount,
            List<Point<double>> rpm, List<Point<double>> gearChanges, List<Point<double>> roadSpeed,
            int maxSignalTime, VibrationSettings vibrationSettings, ITachController tachController,
            UnitBase roadSpeedUnits) : this(signals, signalMarkerCount, rpm, vibrationSettings, tachController,
            roadSpeedUnits)
        {
            // These replace the empty lists created by the base constructor.
            _gears = gearChanges;
            _roadSpeed = roadSpeed;
            _maximumSignalTimeInSeconds = maxSignalTime;

            RecalculateAggregatedSignals();
        }

        /// <summary>
        /// Base of every constructor chain. It creates empty side lists, falls back to
        /// CoreConstants.DefaultFs when no sample rate is given, and subscribes to four tach
        /// controller events. The subscriptions keep this instance referenced until Dispose removes
        /// them.
        /// </summary>
        internal SignalHistory(VibrationSettings vibrationSettings, ITachController tachController, 
            UnitBase roadSpeedUnits, int? sampleRate, int signalMarkerCount = 50)
        {
            _signalMarkers = new List<NumericRange<double>>(signalMarkerCount);
            _rpm = [];
            _roadSpeed = [];
            _gears = [];

            _advancedOptions = vibrationSettings.AdvancedOptions;
            _sampleRate = sampleRate ?? CoreConstants.DefaultFs;
            _vibrationSettings = vibrationSettings;
            _tachController = tachController;
            _roadSpeedUnits = roadSpeedUnits;
            
            // The handlers below do nothing while IsCapturing returns false, so subscribing before
            // a capture delegate exists adds no points.
            tachController.RpmCaptured += OnRpmCaptured;
            tachController.GearChanged += OnGearChanged;
            tachController.VciCommunicationHandlerChanged += OnVciCommunicationHandlerChanged;
            tachController.RoadSpeedCaptured += OnRoadSpeedCaptured;
        }

        /// <summary>
        /// Used by Load and LoadV2. It builds the instance from existing signals and then replaces
        /// the empty RPM list with the loaded points. Road speed and gears stay empty.
        /// </summary>
        private SignalHistory(SparseArray<Signal> signals, int signalMarkerCount, List<Point<double>> rpm,
            VibrationSettings vibrationSettings, ITachController tachController, UnitBase roadSpeedUnits)
            : this(signals, signalMarkerCount, vibrationSettings, tachController, roadSpeedUnits, null)
        {
            _rpm = rpm;
        }

        /// <summary>
        /// Builds a history around existing signals when no RPM or road speed was recorded. When
        /// channel index 1 holds a signal, both lists are filled with zero-valued points spaced 60
        /// seconds apart up to that signal's end time.
        /// </summary>
        internal SignalHistory(SparseArray<Signal> signals, int signalMarkerCount,
            VibrationSettings vibrationSettings, ITachController tachController,
            int sampleRate, UnitBase roadSpeedUnits)
            : this(signals, signalMarkerCount, vibrationSettings, tachController, roadSpeedUnits, sampleRate)
        {
            // Only channel index 1 is checked; a signal at any other index leaves both lists
            // empty.
            var firstSignal = signals[1];
            if (firstSignal != null)
            {
                // Example: a signal ending at 130 s gives points at 0, 60, 120 and 130, all with
                // value 0.
                _rpm = GetRpmBasedOnTime(firstSignal.RangeX.High, 60).ToList();
                _roadSpeed = GetRpmBasedOnTime(firstSignal.RangeX.High, 60).ToList();
            }
            else
            {
                _rpm = [];
                _roadSpeed = [];
            }
        }

        /// <summary>
        /// Adopts the given signal array in place of the empty default and marks creation complete.
        /// It then builds aggregated buffers for every channel; CreateAggregatedSample needs the
        /// hardware configuration to map each channel index to a box.
        /// </summary>
        private SignalHistory(SparseArray<Signal> signals, int signalMarkerCount,
            VibrationSettings vibrationSettings, ITachController tachController, 
            UnitBase roadSpeedUnits, int? sampleRate) 
            : this(vibrationSettings, tachController, roadSpeedUnits, sampleRate, signalMarkerCount)
        {
            // The chained base constructor has already run when this check executes.
            ArgumentNullException.ThrowIfNull(signals, nameof(signals));

            _signals = signals;
            SignalCreationComplete = true;

            RecalculateAggregatedSignals();
        }

        public bool UsesMicrophone => _vibrationSettings.NvhHardwareConfiguration.UsesMicrophone;

        public int SampleRate => _sampleRate;

        public int SampleRateInHzForAudioExports
        {
            get
            {
                // Largest per-channel sample rate. DefaultIfEmpty(0) keeps Max from throwing when
                // no channel exists, and the next line raises the result to at least DefaultFs.
                var channelMaximumSampleRate = _signals.SparseSelect(x => (int)x.SampleRateInHz()).DefaultIfEmpty(0).Max();
                var writeSampleRate = Math.Max(CoreConstants.DefaultFs, channelMaximumSampleRate);
                return writeSampleRate;
            }
        }

        public double TimeRange { get => _timeRange; private set => _timeRange = value; }

        /// <summary>
        /// Returns the live list, not a copy. Callers that change or enumerate it must hold
        /// CapturingPidListLockObject.
        /// </summary>
        public List<ObdiiCustomPidArray> CapturingPidList => _capturingPidList;

        public IReadOnlyCollection<ObdiiCustomPidArray> ObdiiPids
        {
            get
            {
                // Takes a snapshot under the PID lock, so Save can enumerate it while events keep
                // appending.
                lock (CapturingPidListLockObject) { return new ReadOnlyCollection<ObdiiCustomPidArray>(CapturingPidList.ToArray()); }
            }
        }

        /// <summary>
        /// Exposed so callers can group several operations under the same lock the class uses
        /// internally.
        /// </summary>
        public object SignalHistoryLockObject => _signalHistoryLockObject;

        public object CapturingPidListLockObject => _capturingPidListLockObject;

        /// <summary>
        /// Time range of the lowest-indexed signal, or an empty range when no signal exists. Unlike
        /// Range it never returns null.
        /// </summary>
        public NumericRange<double> RangeX => Signals.FirstSparseValueOrDefault()?.RangeX.ToNumericRange() ?? new NumericRange<double>();

        public SparseArray<Signal> Signals
        {
            // The lock covers only fetching the reference. The array returned is the live one that
            // Concatenate writes to.
            get { lock (SignalHistoryLockObject) { return _signals; } }
        }

        public XYSignalD RpmSignal
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    // GetSignal removes points older than MaximumSignalTimeInSeconds from _rpm
                    // itself, so reading this property also trims the stored list. Re-entering the
                    // lock inside MaximumSignalTimeInSeconds is allowed because Monitor locks are
                    // re-entrant.
                    var calculatedSignal = GetSignal(_rpm, 1);
                    calculatedSignal.UnitY = RpmBase;
                    return calculatedSignal;
                }
            }
        }

        public IReadOnlyCollection<Point<double>> Rpm
        {
            // ToArray makes a snapshot, so later captures do not change the returned collection.
            get { lock (SignalHistoryLockObject) { return new ReadOnlyCollection<Point<double>>(_rpm.ToArray()); } }
        }

        public XYSignalD RoadSpeedSignal
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    // As with RpmSignal, this trims _roadSpeed in place to the maximum signal
                    // time.
                    var calculatedSignal = GetSignal(_roadSpeed, 1);
                    calculatedSignal.UnitY = _roadSpeedUnits;
                    return calculatedSignal;
                }
            }
        }

        public IReadOnlyCollection<Point<double>> RoadSpeed
        {
            get { lock (SignalHistoryLockObject) { return new ReadOnlyCollection<Point<double>>(_roadSpeed.ToArray()); } }
        }

        public XYSignalD GearSignal
        {
            get { lock (SignalHistoryLockObject) { return GetSignal(_gears, 1); } }
        }

        public IReadOnlyCollection<Point<double>> Gears
        {
            // AsReadOnly wraps the live list, so unlike Rpm and RoadSpeed the returned view
            // follows later changes.
            get { lock (SignalHistoryLockObject) { return _gears.AsReadOnly(); } }
        }

        public IReadOnlyCollection<NumericRange<double>> SignalMarkers
        {
            // A read-only view of the live sorted marker list.
            get { lock (SignalHistoryLockObject) { return _signalMarkers.AsReadOnly(); } }
        }

        /// <summary>
        /// Null when no signal exists, unlike RangeX, which returns an empty range.
        /// </summary>
        public NumericRange<double>? Range
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    var firstSignal = GetFirstSignalOrDefault();
                    if (firstSignal == null) { return default; }

                    return firstSignal.RangeX.ToNumericRange();
                }
            }
        }

        public SparseArray<AggregatedSignal> AggregatedSignals
        {
            // Returns a clone so the aggregated signal getters below can enumerate without holding
            // the lock.
            get { lock (SignalHistoryLockObject) { return _aggregatedSignals.Clone(); } }
        }

        public NumericRange<double> CurrentSignalMarker
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    // _currentSignalMarker can point past the end after markers are removed. The
                    // indexer then throws, and the code falls back to the first marker or to an
                    // empty range when the list is empty.
                    try
                    {
                        return _signalMarkers[_currentSignalMarker];
                    }
                    catch (IndexOutOfRangeException ex)
                    {
                        Tracer.WriteInfo("IndexOutOfRange: " + ex);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        /* Handle Empty List */
                    }

                    return _signalMarkers.Count != 0 ? _signalMarkers[0] : new();
                }
            }
        }

        public int MaximumSignalTimeInSeconds
        {
            get { lock (SignalHistoryLockObject) { return _maximumSignalTimeInSeconds; } }
            // Changing the span rebuilds every aggregated buffer, because their capacity is
            // derived from this value in CreateAggregatedSample.
            set
            {
                lock (SignalHistoryLockObject)
                {
                    _maximumSignalTimeInSeconds = value;
                    RecalculateAggregatedSignals();
                }
            }
        }

        public bool SignalCreationComplete { get => _signalCreationComplete; private set => _signalCreationComplete = value; }

        public bool SignalActive
        {
            // True once the lowest-indexed signal holds at least one sample.
            get { lock (SignalHistoryLockObject) { return (GetFirstSignalOrDefault()?.Length ?? 0) > 0; } }
        }

        public Signal AggregatedAccelerometerSignal
        {
            get
            {
                // Non-microphone aggregated signals. Null slots from the sparse array and signals
                // without data are dropped before they are combined.
                var signals = AggregatedSignals.Select(x => x is null || x.IsMicrophone ? null : x.Signal).WhereNotNull().ToArray();
                var signl = CreateTotalSignal(signals);

                if (signl is null) { return null; }

                // CreateTotalSignal returns the input itself when there is only one signal, so
                // cloning keeps the unit change below from affecting the stored aggregated signal.
                // Length is copied explicitly onto the clone.
                var returnSignal = signl.Clone();
                returnSignal.Length = signl.Length;
                // The aggregated accelerometer data is in g (CreateAggregatedSample sets
                // GForceBase). For m/s² output, the Y scale is multiplied by the gravitational
                // constant, so each stored count keeps its value and only its meaning changes.
                if (_advancedOptions.AccelerationUnitType.Equals(AccelerationUnitType.Ms2))
                {
                    returnSignal.UnitY = SiAccelerationBase.Instance;
                    returnSignal.ScaleY = signl.ScaleY * CoreConstants.GraviationalAcceleration;
                }

                return returnSignal;
            }
        }

        /// <summary>
        /// Same combination as AggregatedAccelerometerSignal, but limited to microphone channels
        /// and returned without cloning or unit change.
        /// </summary>
        public Signal AggregatedMicSignal
        {
            get
            {
                var signalsToGather = new List<Signal>();
                foreach (var aggregatedSignal in AggregatedSignals.SparseValuesWithoutIndexes
                             .WhereNotNull())
                {
                    if (!aggregatedSignal.IsMicrophone) { continue; }
                    var realSignal = aggregatedSignal.Signal;
                    if (realSignal is not null)
                    {
                        signalsToGather.Add(realSignal);
                    }
                }

                return CreateTotalSignal(signalsToGather.ToArray());
            }
        }

        /// <summary>
        /// Gives the down-sampling factor used by the aggregator and by the aggregated buffer
        /// sizes. ScaleX cancels out, so the result is 7 for any first signal with a non-zero
        /// ScaleX, for example 7 × (1/48000) / (1/48000) = 7. It is 1 when no signal exists.
        /// </summary>
        private int DetermineAggregationSampleScale()
        {
            var firstSignal = Signals.FirstSparseValueOrDefault();
            if (firstSignal is null) { return 1; }
            var scaleX = firstSignal.ScaleX;

            var range = 7 * scaleX;
            var unitScaler = range / scaleX;
            return unitScaler < 1 ? 1 : (int)unitScaler;
        }

        /// <summary>
        /// Identify the total time of the signal
        /// </summary>
        /// <returns>Total time in seconds</returns>
        private double GetSignalTotalTime()
        {
            // The end time of the lowest-indexed signal is the timestamp given to every RPM, road
            // speed, gear and PID point, which keeps the side data on the signal's time axis.
            var firstSignal = GetFirstSignalOrDefault();
            return firstSignal?.RangeX.High ?? 0;
        }

        private bool IsCapturing()
        {
            // Without a delegate the history is treated as not capturing, so event handlers record
            // nothing.
            return _isCapturingDelegate != null && _isCapturingDelegate();
        }

        /// <summary>
        /// Reads the single-signal layout: one signal, then markers, RPM as (time, value) pairs,
        /// and the time range. Road speed and gears are not part of this layout and stay empty.
        /// </summary>
        public static SignalHistory Load(BinaryReader reader, VibrationSettings vibrationSettings, ITachController tachController, UnitBase roadSpeedUnits)
        {
            Tracer.WriteInfo("Entering " + nameof(Load));
            // The loaded signal is converted to SignalS, since Concatenate, CreateTotalSignal and
            // SubSignalSectionAtTime all cast channel signals to that type.
            var vibrationSignal = SignalS.Convert(Signal.LoadOne(reader));
            var signalsMarkers = SignalMarkerReadWrite(reader);
            var rpm = RpmReadWrite(reader);
            var signalHist = new SignalHistory(
                new() { vibrationSignal },
                signalsMarkers.ToArray().Length, rpm, vibrationSettings, tachController, roadSpeedUnits);
            signalHist.TimeRange = reader.ReadDouble();
            signalHist._signalMarkers.AddRange(signalsMarkers.ToArray());
            Tracer.WriteInfo("Exiting " + nameof(Load));
            return signalHist;
        }

        /// <summary>
        /// Reads the multi-channel layout without a stored signal count. Channels are filled in
        /// configuration order up to CoreConstants.MinClampValue signals. Markers, RPM pairs and
        /// the time range follow.
        /// </summary>
        public static SignalHistory LoadV2(BinaryReader reader, VibrationSettings vibrationSettings, ITachController tachController, UnitBase roadSpeedUnits)
        {
            Tracer.WriteInfo($"Entering {nameof(LoadV2)}");

            var signals = LoadSignalSparseArray(reader, vibrationSettings.ChannelsConfiguration);
            var signalsMarkers = SignalMarkerReadWrite(reader);
            var rpm = RpmReadWrite(reader);
            var timeRange = reader.ReadDouble();

            var signalHist = new SignalHistory(
                signals,
                signalsMarkers.ToArray().Length, rpm, vibrationSettings, tachController, roadSpeedUnits);
            signalHist._signalMarkers.AddRange(signalsMarkers.ToArray());
            signalHist.TimeRange = timeRange;

            Tracer.WriteInfo($"Exiting {nameof(LoadV2)}");
            return signalHist;
        }

        /// <summary>
        /// Reads the layout that Save writes. Each section must be read in the same order it was
        /// written, because every reader consumes its bytes from the shared stream.
        /// </summary>
        public static SignalHistory LoadV3(BinaryReader reader, int minorVersion, VibrationSettings vibrationSettings,
            ITachController tachController, UnitBase roadSpeedUnits, AppendedFileDataReader appendedFileDataReader)
        {
            // This value was written by Save as CoreConstants.MinorVersion. It is separate from
            // the minorVersion argument, which controls the sections read below.
            var savedMinorVersion = reader.ReadInt32();
            // Saves up to minor version 5 are forced into single-channel mode with the
            // channel-1-microphone sensor setup before the channels are mapped.
            if (savedMinorVersion <= 5)
            {
                vibrationSettings.NvhHardwareConfiguration.IsSingleChannelVersion = true;
                vibrationSettings.NvhHardwareConfiguration.SensorSetup = SensorSetup.Channel1Mic2Accel;
            }

            Tracer.WriteInfo($"Entering {nameof(LoadV3)}");

            // For minorVersion 4 and later, this reads the int that Save writes right after the
            // version, the MaximumSignalTimeInSeconds value. It is passed below in the
            // constructor's maximum signal time position.
            var savedSampleRate = LoadSampleRate(reader, minorVersion);

            var numberOfSignals = reader.ReadInt32();
            var signals = LoadSignalSparseArray(reader, vibrationSettings.ChannelsConfiguration, numberOfSignals);
            var signalsMarkers = SignalMarkerReadWrite(reader);
            // Save writes RPM in the compound form (time, count, values), so the compound reader
            // is used here.
            var rpm = RpmReadWrite2(reader);
            var roadSpeed = RoadSpeedReadWrite(reader, minorVersion);
            var gearsList = GearReadWrite(reader, minorVersion);

            var timeRange = reader.ReadDouble();
            // The microphone flag exists only after saved minor version 4. Short-circuiting skips
            // reading the bool for older files. The flag is true only when it was saved as true
            // and exactly one channel signal was loaded.
            var hasMicSignal = savedMinorVersion > 4
                               && reader.ReadBoolean()
                               && signals.WhereNotNull().ToArray().Length == 1;

            // UsesMicrophone is changed only for saved minor version 5; other versions keep the
            // setting from the configuration.
            if (savedMinorVersion == 5 && hasMicSignal)
            {
                vibrationSettings.NvhHardwareConfiguration.UsesMicrophone = hasMicSignal;
            }

            Tracer.WriteInfo($"UsesMicrophone loaded: {hasMicSignal}");

            var signalHist = new SignalHistory(
                signals,
                signalsMarkers.ToArray().Length,
                rpm,
                gearsList,
                roadSpeed,
                savedSampleRate,
                vibrationSettings,
                tachController,
                roadSpeedUnits);
            signalHist._signalMarkers.AddRange(signalsMarkers.ToArray());
            signalHist.TimeRange = timeRange;
            // Captured PID values are stored in a separate embedded file rather than in this
            // stream.
            signalHist.LoadCapturedObdiiData(appendedFileDataReader);

            return signalHist;
        }

        /// <summary>
        /// Section order must match LoadV3: version, maximum signal time, signals, markers, RPM,
        /// road speed, gears, time range, microphone flag. The PID data goes into filesToEmbed
        /// under CoreConstants.ObdiiCapturedRpmFilename.
        /// </summary>
        public static void Save(ISignalHistorySavable signalHistory, BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed, ChannelsConfiguration<NvhChannelsConfigurationBehaviour> channelsConfiguration)
        {
            /* This should no longer be incremented unless reading code is changed to handle this change*/
            writer.Write(CoreConstants.MinorVersion);

            writer.Write(signalHistory.MaximumSignalTimeInSeconds);
            SignalHistorySerializer.SaveHistory(signalHistory, writer, channelsConfiguration);
            SignalMarkerReadWrite(signalHistory.SignalMarkers, writer);
            RpmReadWrite(signalHistory.Rpm, writer);
            RoadSpeedReadWrite(signalHistory.RoadSpeed, writer);
            GearReadWrite(signalHistory.Gears, writer);
            writer.Write(signalHistory.TimeRange);
            writer.Write(signalHistory.UsesMicrophone);
            SaveCapturedObdiiData(signalHistory, filesToEmbed);
        }

        /// <summary>
        /// Converts time-stamped points into an XY signal with a time X unit. First it drops points
        /// from the front of the list while the span from the oldest to the newest point is over
        /// MaximumSignalTimeInSeconds. Example with a 50 s limit and points at 0, 10 and 60: 60 - 0
        /// = 60 removes the first point, then 60 - 10 = 50 stops. The caller's list is changed.
        /// </summary>
        public XYSignalD GetSignal(List<Point<double>> signal, float scale)
        {
            if (signal != null && signal.Count > 0)
            {
                /* Limiting List Size */
                var latestTime = signal[^1].X;
                while (latestTime - signal[0].X > MaximumSignalTimeInSeconds)
                {
                    signal.RemoveAt(0);
                }
            }

            var xySignal = new XYSignalD { UnitX = StaticUnits.Time };
            if (signal != null)
            {
                xySignal.AddSamples(signal.Select(x => x.ToBrivaVikPoint()).ToArray());
            }

            // With a scale of exactly 1 the copy loop is skipped; otherwise every Y is multiplied.
            if (!scale.Equals(1f))
            {
                for (var x = 0; x < xySignal.Data.Length; x++)
                {
                    xySignal.Data[x].Y *= scale;
                }
            }

            return xySignal;
        }

        /// <summary>
        /// Same trimming and conversion for an immutable list. RemoveAt returns a new list, so the
        /// trimmed list is handed back through modifiedSignal for the caller to store.
        /// </summary>
        public XYSignalD GetSignal(ImmutableList<Point<double>> signal, out ImmutableList<Point<double>> modifiedSignal, float scale)
        {
            if (signal != null && signal.Count > 0)
            {
                /* Limiting List Size */
                var latestTime = signal[^1].X;
                while (latestTime - signal[0].X > MaximumSignalTimeInSeconds)
                {
                    signal = signal.RemoveAt(0);
                }
            }

            var xySignal = new XYSignalD { UnitX = StaticUnits.Time };
            if (signal != null)
            {
                xySignal.AddSamples(signal.Select(x => x.ToBrivaVikPoint()).ToArray());
            }

            if (!scale.Equals(1f))
            {
                for (var x = 0; x < xySignal.Data.Length; x++)
                {
                    xySignal.Data[x].Y *= scale;
                }
            }

            modifiedSignal = signal;
            return xySignal;
        }

        /// <summary>
        /// Rebuilds CapturingPidList from the embedded PID file. The list is cleared first, so a
        /// file without that entry leaves no stale PIDs. Records are read one after another until
        /// the stream is used up.
        /// </summary>
        public void LoadCapturedObdiiData(AppendedFileDataReader appendedFileDataReader)
        {
            var data = appendedFileDataReader.GetEmbeddedFileData(CoreConstants.ObdiiCapturedRpmFilename, false);
            lock (CapturingPidListLockObject)
            {
                CapturingPidList.Clear();
                if (data == null) { return; }

                using var memoryStream = new MemoryStream(data.ToArray(), false);
                using var binaryReader = new BinaryReader(memoryStream, Encoding.UTF8, true);
                while (memoryStream.Position < memoryStream.Length)
                {
                    var obdiiPidArray = new ObdiiCustomPidArray() { RecordedPidData = [] };
                    obdiiPidArray.LoadFromBinaryReader(binaryReader);
                    CapturingPidList.Add(obdiiPidArray);
                }
            }
        }

        public void ScaleRoadSpeed(UnitBase units)
        {
            _roadSpeedUnits = units;
            // Going to mph divides by 1.609, any other unit multiplies by it. For example 100 kph
            // becomes about 62.15 mph. Only _roadSpeed is rescaled.
            var scale = units == RoadSpeedUnits.Mph ? 1 / 1.609f : 1.609f;
            ScaleRoadSpeed(scale);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each RPM reading is stamped with the current end of the first signal, so it lines up
        /// with the most recent samples.
        /// </summary>
        public void OnRpmCaptured(object sender, ValueCapturedEventArgs<double> rpm)
        {
            if (IsCapturing())
            {
                lock (SignalHistoryLockObject)
                {
                    _rpm.Add(new(GetSignalTotalTime(), rpm.Data));
                }
            }
        }

        public void OnRoadSpeedCaptured(object sender, ValueCapturedEventArgs<VehicleSpeed> roadSpeed)
        {
            if (IsCapturing())
            {
                lock (SignalHistoryLockObject)
                {
                    _roadSpeed.Add(new(GetSignalTotalTime(), roadSpeed.Data.Value));
                }
            }
        }

        /// <summary>
        /// A point is added only when the controller's current gear differs from the last recorded
        /// one. The -1 starting value makes sure the first gear seen is always recorded.
        /// </summary>
        public void OnGearChanged(object sender, EventArgs e)
        {
            if (IsCapturing() && sender is ITachController tachController)
            {
                lock (SignalHistoryLockObject)
                {
                    var currentGear = _gears.Count > 0 ? (int)_gears[^1].Y : -1;
                    if (currentGear != tachController.CurrentGear)
                    {
                        _gears.Add(new(GetSignalTotalTime(), tachController.CurrentGear));
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the RPM value of every point inside the selected region, limited to the
        /// signal's range. Point times are not changed.
        /// </summary>
        public void EditRpmSamples(double rpm, NumericRange<double> selectedRegion)
        {
            EditXSamples(_rpm, rpm, selectedRegion);
        }

        public void EditRoadSpeedSamples(double roadSpeed, NumericRange<double> selectedRegion)
        {
            EditXSamples(_roadSpeed, roadSpeed, selectedRegion);
        }

        /// <summary>
        /// Removes every gear change whose time falls inside the selected region. Unlike the edit
        /// methods, the region is not limited to RangeX.
        /// </summary>
        public void RemoveGearSamples(NumericRange<double> selectedRegion)
        {
            lock (SignalHistoryLockObject)
            {
                _gears.RemoveAll(x => selectedRegion.Contains(x.X));
            }
        }

        /// <summary>
        /// Maps the enabled microphone channels from channel numbers to scope channel indexes, the
        /// indexes used in _signals.
        /// </summary>
        public List<ScopeChannelIndex> GetEnabledMicChannelIndexes()
        {
            var channelsConfiguration = _vibrationSettings.ChannelsConfiguration;
            var enabledChannels = channelsConfiguration.ConfigurationBehaviour.GetEnabledVibrationChannelInformation();
            var micChannels = enabledChannels
                .Where(x => x.IsMicrophone).Select(x => channelsConfiguration.GetChannelIndexFromChannelNumber(x.ChannelNumber))
                .ToList();

            return micChannels;
        }

        /// <summary>
        /// Appends a PID result only when the request is a custom OBD-II PID that
        /// CapturingListUpdated already put in the list. Results for other PIDs are ignored.
        /// RecordedPidData.Add returns a new collection, which is stored back into the entry.
        /// </summary>
        public void OnNewPidValueReceived(object sender, PidValueEventArgs e)
        {
            if (e.Request is not ObdiiCustom obdiiCustom) { return; }
            if (!IsCapturing()) { return; }

            lock (CapturingPidListLockObject)
            {
                var index = CapturingPidList.FindIndex(x => x.ObdiiCustom.Equals(obdiiCustom));
                if (index < 0) { return; }

                var obdiiPidArray = CapturingPidList[index];
                obdiiPidArray.RecordedPidData = obdiiPidArray.RecordedPidData.Add(new(GetSignalTotalTime(), obdiiCustom.Result));
            }
        }

        public void CapturingListUpdated()
        {
            // Leaves the list alone when there is no handler. It also does nothing when a
            // recording exists but capture has stopped, so the PIDs of a finished recording are
            // not replaced.
            if (_vciCommunicationHandler == null || (SignalActive && !IsCapturing())) { return; }

            lock (SignalHistoryLockObject) // Signal Lock first, Classic lockout scenario ABBA
            {
                var activePids = _vciCommunicationHandler.GetActiveObdiiCommands();
                var capturedObdiiPids = activePids.Select(x => x as ObdiiCustom).WhereNotNull();

                lock (CapturingPidListLockObject)
                {
                    // Every entry starts with empty recorded data, so values captured before this
                    // call are discarded.
                    CapturingPidList.Clear();
                    foreach (var obdiiCustomPid in capturedObdiiPids)
                    {
                        var obdiiCustomPidArray = new ObdiiCustomPidArray() { ObdiiCustom = obdiiCustomPid, RecordedPidData = [] };
                        CapturingPidList.Add(obdiiCustomPidArray);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the PID subscription and listener registration from the old handler to the new
        /// one, so only one handler feeds this history. The PID list is cleared when the new
        /// handler is null.
        /// </summary>
        public void OnVciCommunicationHandlerChanged(object sender, EventArgs e)
        {
            if (sender is ITachController tachController)
            {
                if (_vciCommunicationHandler is not null)
                {
                    _vciCommunicationHandler.NewPidValueReceived -= OnNewPidValueReceived;
                    _vciCommunicationHandler.RemoveEvents(this);
                }

                _vciCommunicationHandler = tachController.VciCommunicationHandler;
                if (_vciCommunicationHandler == null)
                {
                    lock (CapturingPidListLockObject) { CapturingPidList.Clear(); }
                }

                if (_vciCommunicationHandler is not null)
                {
                    _vciCommunicationHandler.NewPidValueReceived += OnNewPidValueReceived;
                    _vciCommunicationHandler?.AddObdiiListener(this);
                }
            }
        }

        /// <summary>
        /// Appends a block of samples to one channel. The first block for a channel allocates a
        /// buffer holding MaximumSignalTimeInSeconds of data; later blocks are written into the
        /// existing buffer. Each block is also aggregated into the channel's display copy.
        /// Afterwards, side data older than the signal start is dropped.
        /// </summary>
        public void Concatenate(Signal input, ScopeChannelIndex signalIndex)
        {
            lock (SignalHistoryLockObject)
            {
                try
                {
                    // Makes sure the aggregated slot for this channel exists before it is used
                    // below.
                    CreateSignalIfNecessary(signalIndex);
                    if (_signals[(int)signalIndex] is SignalS signalS)
                    {
                        signalS.WriteC(input.Data);
                        signalS.UnwrapC();
                        // Before any aggregator exists, the raw input data is appended to the
                        // aggregated signal unchanged.
                        var calculatedSignal = _aggregator is not null ? _aggregator.Aggregate(((SignalS)input).Data, signalIndex) : ((SignalS)input).Data;
                        if (_aggregatedSignals[(int)signalIndex]?.Signal is SignalS aggregatedSignalS)
                        {
                            aggregatedSignalS.WriteC(calculatedSignal);
                            aggregatedSignalS.UnwrapC();
                        }
                    }
                    else
                    {
                        // Buffer capacity is samples per second × seconds kept. Example: ScaleX
                        // 1/48000 and 50 s give 2,400,000 samples.
                        var totalSignalLength = 1d / input.ScaleX * _maximumSignalTimeInSeconds;
                        var totalSignal = input.CloneEmpty((int)totalSignalLength);

                        // The new signal must be stored before CreateAggregatedSample, which reads
                        // this channel's ScaleX from _signals.
                        _signals[(int)signalIndex] = totalSignal;
                        SignalCreationComplete = true;
                        totalSignal.Start = 0;
                        totalSignal.Length = 0;
                        ((SignalS)totalSignal).WriteC(input.Data);

                        // A new aggregator is created for every newly created channel, using the
                        // scale from the lowest-indexed signal.
                        _aggregator = new(DetermineAggregationSampleScale());
                        CreateAggregatedSample(signalIndex);
                        var aggregatedTimeOnDataTimingScale = _aggregator.Aggregate(((SignalS)input).Data, signalIndex);
                        if (_aggregatedSignals[(int)signalIndex]?.Signal is SignalS aggregatedSignalS)
                        {
                            aggregatedSignalS.WriteC(aggregatedTimeOnDataTimingScale);
                        }
                    }

                    // Removes RPM, gear, road speed and PID points that now lie before
                    // RangeX.Start, so the side data covers the same span as the signal.
                    UpdateSignalTime();
                }
                catch (OutOfMemoryException ex)
                {
                    // The exception is logged and then rethrown, so callers still see the
                    // allocation failure.
                    Tracer.WriteInfo("Out of Memory Exception during Concatenation");
                    Tracer.WriteException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the gear in effect at a time, treating each gear point as lasting until the next
        /// one. Example with points (0,1), (5,2), (9,3): time 7 falls in 5..9 and gives 2. Time 12
        /// matches no interval and gives the last gear, 3. An empty list gives 0.
        /// </summary>
        public int GearAt(double time)
        {
            lock (SignalHistoryLockObject)
            {
                if (_gears.Count == 0) { return 0; }

                if (_gears.Count < 2) { return (int)_gears[0].Y; }

                for (int i = 0; i < _gears.Count - 1; ++i)
                {
                    var current = _gears[i];
                    var next = _gears[i + 1];
                    var range = new NumericRange<double>((double)current.X, (double)next.X);

                    if (range.Contains(time))
                    {
                        return (int)current.Y;
                    }
                }

                // Times after the last change, and also times before the first one, fall through
                // to the last recorded gear.
                return (int)_gears[^1].Y;
            }
        }

        /// <summary>
        /// Disposes this instance first, which unhooks its tach and VCI events, and returns a fresh
        /// empty history on the same tach controller. The road speed unit comes from the common
        /// options, with kph when unset. Only the maximum signal time is carried over.
        /// </summary>
        public SignalHistory CloneEmpty(VibrationSettings vibrationSettings)
        {
            lock (SignalHistoryLockObject)
            {
                Dispose();
                var selectedUnit = SimpleIoC.Current.Resolve<ICommonOptions>().Option(MelnoZa.Common.Options.OptionConstants.MeasuredValues.RoadSpeedUnit).Value as Unit;
                var roadSpeedUnits = selectedUnit?.Base ?? RoadSpeedUnits.Kph;

                var clonedHistory = new SignalHistory(vibrationSettings, _tachController, roadSpeedUnits, vibrationSettings?.SampleRate)
                {
                    _maximumSignalTimeInSeconds = _maximumSignalTimeInSeconds
                };
                return clonedHistory;
            }
        }

        /// <summary>
        /// Adds a zero-length marker at the current end of the signal and keeps the list sorted by
        /// Start. Returns null when a marker already starts at that exact time.
        /// </summary>
        public NumericRange<double>? RecordMarker()
        {
            lock (SignalHistoryLockObject)
            {
                var time = GetSignalTotalTime();

                /* Prevent multiple records without moving anywhere along the X-Axis */
                if (_signalMarkers.Any(x => x.Start == time)) { return default; }

                var signalMarker = new NumericRange<double>(time, time);
                _signalMarkers.Add(signalMarker);
                _signalMarkers.Sort(NumericRangeStartComparer);
                return signalMarker;
            }
        }

        /// <summary>
        /// Same as the other RecordMarker overload, but at a time supplied by the caller.
        /// </summary>
        public NumericRange<double>? RecordMarker(double time)
        {
            lock (SignalHistoryLockObject)
            {
                var signalMarker = new NumericRange<double>(time, time);

                /* Prevent multiple records without moving anywhere along the X-Axis */
                if (_signalMarkers.Any(x => x.Start == time)) { return default; }

                _signalMarkers.Add(signalMarker);
                _signalMarkers.Sort(NumericRangeStartComparer);
                return signalMarker;
            }
        }

        /// <summary>
        /// Removes the marker whose Start is nearest to the given time, within 0.2 s as found by
        /// GetMarkerAtLocation. Returns the removed marker, or null when none was close enough.
        /// </summary>
        public NumericRange<double>? RemoveMarker(double time)
        {
            NumericRange<double>? signalMarkerToSearchFor;
            lock (SignalHistoryLockObject)
            {
                signalMarkerToSearchFor = GetMarkerAtLocation(time);
                if (signalMarkerToSearchFor.HasValue)
                {
                    var signalMarker = (NumericRange<double>)signalMarkerToSearchFor.Value;
                    _signalMarkers.Remove(signalMarker);
                    return signalMarkerToSearchFor;
                }

                return default;
            }
        }

        /// <summary>
        /// Removes a marker by value; nothing happens when no equal range is in the list.
        /// </summary>
        public void RemoveMarker(NumericRange<double> signalMarker)
        {
            lock (SignalHistoryLockObject)
            {
                _signalMarkers.Remove(signalMarker);
            }
        }

        public void Back()
        {
            lock (SignalHistoryLockObject)
            {
                // Stops at index 0, so repeated Back calls never make the index negative.
                if (_currentSignalMarker - 1 >= 0)
                {
                    --_currentSignalMarker;
                }
            }
        }

        public void Forward()
        {
            lock (SignalHistoryLockObject)
            {
                // Stops at the last marker; with no markers the index stays at 0.
                if (_currentSignalMarker + 1 < _signalMarkers.Count)
                {
                    ++_currentSignalMarker;
                }
            }
        }

        /// <summary>
        /// Provide a AltaVanSignal SignalF from (Scaled Float) a BrivaVik SignalD (Scaled Double) like data source and maximize accuracy by providing a Filter 
        /// Note: This is targeted to do an FFT on the subsection requested.
        /// </summary>
        /// <param name="subSectionStartTimeInSeconds">Subsection Start Time</param>
        /// <param name="subSectionDurationInSeconds">Number of Seconds</param>
        /// <param name="calculatedRpm">The filtered data will need to have the correct magnitude</param>
        /// <param name="calculatedRoadSpeed">The filtered data will need to have the correct magnitude</param>
        /// <param name="getRpmRoadSpeed">Get the associated RPM and Road speed at the time captured</param>
        /// <param name="callsiteIndicator">If unknown, ex: from Test, Sweep or List Milliseconds. If known Spectrum or WaterFall</param>
        /// <returns>SparseArray&lt;ScopeChannelIndex, SignalF&gt; where each ScopeChannelIndex is the ScopeIndex and where SignalF is the signal at the subsection identified</returns>
        public SparseArray<SignalF> SubSignalSectionAtTime(double subSectionStartTimeInSeconds, double subSectionDurationInSeconds,
            bool getRpmRoadSpeed, out double calculatedRpm, out double calculatedRoadSpeed, char callsiteIndicator = '?')
        {
            // Start and duration are clamped to RangeX first. Example: with RangeX 0..10, start 8
            // and duration 5 become start 8 and duration 2, ending at 10. A request entirely
            // outside the range leaves a duration of zero or less and returns null.
            lock (SignalHistoryLockObject)
            {
                // -1 is returned in both outputs when getRpmRoadSpeed is false or the method
                // returns early.
                calculatedRpm = -1;
                calculatedRoadSpeed = -1;

                var rangeX = RangeX;
                subSectionStartTimeInSeconds = Math.Max(rangeX.Start, subSectionStartTimeInSeconds);
                subSectionDurationInSeconds = Math.Min(rangeX.End - subSectionStartTimeInSeconds, subSectionDurationInSeconds);
                var subSectionEndTimeInSeconds = subSectionStartTimeInSeconds + subSectionDurationInSeconds;

                if (subSectionDurationInSeconds <= 0) { return null; }

                if (getRpmRoadSpeed)
                {
                    // Both values are time-weighted averages over the section from CalculateArea,
                    // not single samples.
                    calculatedRpm = CalculateArea(_rpm, subSectionStartTimeInSeconds, subSectionEndTimeInSeconds);
                    calculatedRoadSpeed = CalculateArea(_roadSpeed, subSectionStartTimeInSeconds, subSectionEndTimeInSeconds);

                    // Road speed is always reported in mph, so values stored in any other unit are
                    // treated as kph and converted.
                    if (_roadSpeedUnits != RoadSpeedUnits.Mph)
                    {
                        calculatedRoadSpeed = calculatedRoadSpeed.ConvertKphToMph();
                    }
                }

                var signalFsAtSubSection = new SparseArray<SignalF>() { ExpandOnWrite = true };
                var filterParameters = _advancedOptions.GetFilterParameters();
                // With a filter active, each side of the section is padded by
                // CoreConstants.MicFMax samples. The filter then runs over extra data and its
                // edges fall outside the part kept. Without a filter there is no padding.
                var filterExtra = filterParameters.Filter == Filter.None ? 0 : (int)CoreConstants.MicFMax;

                foreach (var signal in _signals.SparseValuesWithIndexes)
                {
                    var signalIndex = (ScopeChannelIndex)signal.Index;

                    var channelSignal = signal.Value;
                    // Channels that are empty or have no time scale are left out of the result.
                    if (channelSignal.Length <= 0 || channelSignal.ScaleX == 0) { continue; }

                    var channelSignalStart = channelSignal.OffsetX;
                    // A channel covers OffsetX to OffsetX + ScaleX × Length in seconds. Only its
                    // overlap with the requested section is used, so channels can have different
                    // offsets.
                    var channelSignalEnd = channelSignalStart + (channelSignal.ScaleX * channelSignal.Length);

                    var consideredSignalStart = Math.Max(channelSignalStart, subSectionStartTimeInSeconds);
                    var consideredSignalEnd = Math.Min(channelSignalEnd, subSectionEndTimeInSeconds);
                    if (consideredSignalEnd <= consideredSignalStart) { continue; /* nothing to do */ }

                    int sampleFrom;
                    try
                    {
                        sampleFrom = channelSignal.ConvertX(consideredSignalStart);
                    }
                    catch (Exception ex)
                    {
                        // The log records every value used in the conversion plus the callsite
                        // indicator, and the caller's frame is logged below, before rethrowing.
                        Tracer.WriteError($"Indexing error sampleFrom! {channelSignal.Length} {channelSignal.ScaleX} {channelSignal.OffsetX} {consideredSignalStart} {subSectionDurationInSeconds} {signalIndex} {subSectionStartTimeInSeconds} {channelSignal is SignalS} {callsiteIndicator} {ex.Message}");
                        var sf = new StackTrace().GetFrame(1);
                        if (sf is not null)
                        {
                            var method = sf.GetMethod();
                            if (method is not null)
                            {
                                if (method.DeclaringType is not null)
                                {
                                    Tracer.WriteInfo("Caller was: " + (method.Name ?? "UnknownMethod") + ", in Type: " + method.DeclaringType.Name);
                                }
                            }
                        }

                        throw;
                    }

                    int sampleTo;
                    try
                    {
                        sampleTo = channelSignal.ConvertX(consideredSignalEnd);
                    }
                    catch (Exception ex)
                    {
                        Tracer.WriteError($"Indexing error sampleTo! {channelSignal.Length} {channelSignal.ScaleX} {channelSignal.OffsetX} {consideredSignalEnd} {subSectionDurationInSeconds} {signalIndex} {subSectionStartTimeInSeconds} {channelSignal is SignalS} {callsiteIndicator} {ex.Message}");
                        var sf = new StackTrace().GetFrame(1);
                        if (sf is not null)
                        {
                            var method = sf.GetMethod();
                            if (method is not null)
                            {
                                if (method.DeclaringType is not null)
                                {
                                    Tracer.WriteInfo("Caller was: " + (method.Name ?? "UnknownMethod") + ", in Type: " + method.DeclaringType.Name);
                                }
                            }
                        }

                        throw;
                    }

                    // The padded range is clamped to the channel. Example with padding E and
                    // sampleFrom 100 where E > 100: filterRangeStart becomes 0, and the kept part
                    // later starts at index 100 of the filtered block.
                    var filterRangeStart = Math.Max(0, sampleFrom - filterExtra);
                    var filterRangeEnd = Math.Min(channelSignal.Length - 1, sampleTo + filterExtra);
                    // The cast requires every channel signal to be a SignalS; any other type
                    // throws InvalidCastException.
                    var filterSignalAtSubSection = Velbebex.Automotive.SignalExtensions.SubSignal((SignalS)channelSignal, filterRangeStart, filterRangeEnd);
                    var filteredSignalSection = filterParameters.ApplyFilter(new SignalF(filterSignalAtSubSection));
                    // The filtered copy gets the source offset back, so the final sub-signal keeps
                    // its position on the time axis.
                    filteredSignalSection.OffsetX = filterSignalAtSubSection.OffsetX;
                    // Offsets are relative to the padded block, which cuts the padding off again
                    // and leaves exactly sampleFrom..sampleTo.
                    signalFsAtSubSection[(int)signalIndex] = Velbebex.Automotive.SignalExtensions.SubSignal(filteredSignalSection, sampleFrom - filterRangeStart,
                        sampleTo - filterRangeStart);
                }

                return signalFsAtSubSection;
            }
        }

        /// <summary>
        /// Looks at every configured microphone channel, enabled or not. Their signals are combined
        /// with ZipMany, each combined group of values is summed, and the largest absolute sum is
        /// returned.
        /// </summary>
        public double GetPeakTotalMicrophoneIntensity()
        {
            var channelsConfiguration = _vibrationSettings.ChannelsConfiguration;
            var allEnabledChannels = channelsConfiguration.ConfigurationBehaviour.GetEnabledAndDisabledVibrationChannels();
            var allMicChannels = allEnabledChannels
                .Where(x => x.IsMicrophone).Select(x => channelsConfiguration.GetChannelIndexFromChannelNumber(x.ChannelNumber));

            var micScopeChannels = allMicChannels.ToArray();

            var micSignals = _signals.SparseValuesWithIndexes
                .Where(x => micScopeChannels.Contains((ScopeChannelIndex)x.Index))
                .Select(x => x.Value);

            var peakTotalSignalVolume = micSignals
                .Select(x => new SignalF((SignalS)x).Data)
                .ZipMany()
                .Select(x => Math.Abs(x.Sum(value => (double)value)))
                .Max();

            return peakTotalSignalVolume;
        }

        /// <summary>
        /// Yields zero-valued points from 0 in steps of step seconds while below endTime, then one
        /// final point at endTime. For endTime 120 and step 60 the points are 0, 60 and 120.
        /// </summary>
        private static IEnumerable<Point<double>> GetRpmBasedOnTime(double endTime, double step)
        {
            for (var time = 0d; time < endTime; time += step)
            {
                yield return new(time, 0);
            }

            yield return new(endTime, 0);
        }

        /// <summary>
        /// Capture-gated handlers call this delegate on every event, so it is read each time rather
        /// than stored as a flag.
        /// </summary>
        public void SetIsCapturing(Func<bool> capturingDelegate)
        {
            _isCapturingDelegate = capturingDelegate;
        }

        /// <summary>
        /// Removes the four tach controller subscriptions made by the base constructor and
        /// unregisters from the current VCI handler.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Tracer.WriteInfo(nameof(SignalHistory) + " is being Disposed");
                _tachController.GearChanged -= OnGearChanged;
                _tachController.RpmCaptured -= OnRpmCaptured;
                _tachController.VciCommunicationHandlerChanged -= OnVciCommunicationHandlerChanged;
                _tachController.RoadSpeedCaptured -= OnRoadSpeedCaptured;
                _vciCommunicationHandler?.RemoveEvents(this);
            }
        }

        /// <summary>
        /// Time-weighted average of a step function in which each point's value holds until the
        /// next point. Example with points (0,1000), (10,2000), (20,3000), start 5, end 15: the
        /// loop adds 5×1000, then 10×2000, then subtracts 5×2000 when it passes the end, giving
        /// 15000 / 10 = 1500. An empty list gives 0.
        /// </summary>
        private static double CalculateArea(List<Point<double>> points, double startTime, double endTime)
        {
            if (points.Count == 0) { return 0; }

            // The end is pulled back to the last point, since no value is known after it.
            if (endTime > points[^1].X)
            {
                endTime = points[^1].X;
            }

            var totalSignal = 0d;
            var passedStart = false;

            // Walks along time in forward direction recording points to make up area in O(n)
            for (var i = 1; i < points.Count; ++i)
            {
                var currentStep = points[i];
                var stepFrom = points[i - 1];
                // The first segment past the start counts only from startTime, not from the
                // previous point.
                if (startTime < currentStep.X)
                {
                    if (!passedStart)
                    {
                        totalSignal += (currentStep.X - startTime) * stepFrom.Y;
                        passedStart = true;
                    }
                    else
                    {
                        totalSignal += (currentStep.X - stepFrom.X) * stepFrom.Y;
                    }
                }

                // The segment that overshoots endTime was added in full above, so the overshoot
                // (endTime - X is negative) is taken back out before stopping.
                if (endTime < currentStep.X)
                {
                    totalSignal += (endTime - currentStep.X) * stepFrom.Y;
                    break;
                }
            }

            var averageRpm = totalSignal / (endTime - startTime);
            return averageRpm;
        }

        #region Static Functions

        /// <summary>
        /// Reads a non-negative item count and, on seekable streams, rejects counts that could not
        /// fit in the remaining bytes. Example: 1000 items at 16 bytes each need 16,000 bytes. This
        /// stops corrupt counts from triggering huge allocations.
        /// </summary>
        private static int ReadItemCount(BinaryReader binaryReader, int minimumBytesPerItem)
        {
            var count = binaryReader.ReadInt32();
            if (count < 0)
            {
                throw new InvalidDataException($"Invalid item count {count} in signal history data.");
            }

            var stream = binaryReader.BaseStream;
            if (stream.CanSeek && (long)count * minimumBytesPerItem > stream.Length - stream.Position)
            {
                throw new InvalidDataException($"Item count {count} exceeds the remaining signal history data.");
            }

            return count;
        }

        /// <summary>
        /// Marker section: a count, then Start and End doubles for each marker, as written by the
        /// writer overload of the same name.
        /// </summary>
        private static List<NumericRange<double>> SignalMarkerReadWrite(BinaryReader binaryReader)
        {
            var signalMarkerListSize = ReadItemCount(binaryReader, 2 * sizeof(double));
            List<NumericRange<double>> signalMarkers = new(signalMarkerListSize);

            Tracer.WriteInfo("SignalMarkerSize:" + signalMarkerListSize);
            for (var i = 0; i < signalMarkerListSize; i++)
            {
                var start = binaryReader.ReadDouble();
                var end = binaryReader.ReadDouble();
                signalMarkers.Add(new(start, end));
            }

            return signalMarkers;
        }

        private static List<Point<double>> RoadSpeedReadWrite(BinaryReader binaryReader, int minorVersion)
        {
            // Files before minor version 4 have no road speed section, so nothing is read from the
            // stream.
            if (minorVersion < 4)
            {
                return [];
            }

            var signalMarkerListSize = ReadItemCount(binaryReader, 2 * sizeof(double));
            var rpmValues = new List<Point<double>>(signalMarkerListSize);

            Tracer.WriteInfo("RoadSpeedValuesSize:" + signalMarkerListSize);
            for (var i = 0; i < signalMarkerListSize; i++)
            {
                // Road speed is stored value first, then time; the order is swapped back into
                // (time, value).
                var roadSpeed = binaryReader.ReadDouble();
                var time = binaryReader.ReadDouble();
                rpmValues.Add(new(time, roadSpeed));
            }

            return rpmValues;
        }

        /// <summary>
        /// RPM in the plain (time, value) layout used by Load and LoadV2.
        /// </summary>
        private static List<Point<double>> RpmReadWrite(BinaryReader binaryReader)
        {
            var signalMarkerListSize = ReadItemCount(binaryReader, 2 * sizeof(double));
            var rpmValues = new List<Point<double>>(signalMarkerListSize);

            Tracer.WriteInfo("RpmValuesSize:" + signalMarkerListSize);
            for (var i = 0; i < signalMarkerListSize; i++)
            {
                var time = binaryReader.ReadDouble();
                var rpm = binaryReader.ReadDouble();
                rpmValues.Add(new(time, rpm));
            }

            return rpmValues;
        }

        /// <summary>
        /// RPM in the compound layout: a time, an int count, then that many doubles. The minimum
        /// item size is one double plus one int. Only the first value of each entry is kept, and an
        /// entry with zero values is rejected.
        /// </summary>
        private static List<Point<double>> RpmReadWrite2(BinaryReader binaryReader)
        {
            var signalMarkerListSize = ReadItemCount(binaryReader, sizeof(double) + sizeof(int));
            var rpmValues = new List<Point<double>>(signalMarkerListSize);

            Tracer.WriteInfo("RpmValuesSize:" + signalMarkerListSize);
            for (var i = 0; i < signalMarkerListSize; i++)
            {
                var time = binaryReader.ReadDouble();
                int numberOfRpmToReadInCompound = ReadItemCount(binaryReader, sizeof(double));
                if (numberOfRpmToReadInCompound == 0)
                {
                    throw new InvalidDataException("Compound RPM entry contains no values.");
                }

                double[] rpmArray = new double[numberOfRpmToReadInCompound];

                for (int iterationOfCompoundedRpms = 0; iterationOfCompoundedRpms < numberOfRpmToReadInCompound; iterationOfCompoundedRpms++)
                {
                    var currentRpm = binaryReader.ReadDouble();
                    rpmArray[iterationOfCompoundedRpms] = currentRpm;
                }

                rpmValues.Add(new(time, rpmArray[0]));
            }

            return rpmValues;
        }

        /// <summary>
        /// Gear section: value then time for each entry. Files before minor version 3 store gears
        /// one lower, so 1 is added to line them up with current numbering.
        /// </summary>
        private static List<Point<double>> GearReadWrite(BinaryReader binaryReader, int minorVersion)
        {
            var signalMarkerListSize = ReadItemCount(binaryReader, 2 * sizeof(double));
            var rpmValues = new List<Point<double>>(signalMarkerListSize);

            Tracer.WriteInfo("GearValuesSize:" + signalMarkerListSize);
            for (var i = 0; i < signalMarkerListSize; i++)
            {
                var gear = binaryReader.ReadDouble();
                if (minorVersion < 3)
                {
                    gear += 1;
                }

                var time = binaryReader.ReadDouble();
                rpmValues.Add(new(time, gear));
            }

            return rpmValues;
        }

        /// <summary>
        /// Writer side of the marker section.
        /// </summary>
        private static void SignalMarkerReadWrite(IReadOnlyCollection<NumericRange<double>> signalMarkers, BinaryWriter binaryWriter)
        {
            var size = signalMarkers.Count;
            binaryWriter.Write(size);

            Tracer.WriteInfo("SignalMarkerSize:" + size);
            foreach (var signalMarker in signalMarkers)
            {
                binaryWriter.Write(signalMarker.Start);
                binaryWriter.Write(signalMarker.End);
            }
        }

        /// <summary>
        /// Writes value before time, matching RoadSpeedReadWrite on the reader side.
        /// </summary>
        private static void RoadSpeedReadWrite(IReadOnlyCollection<Point<double>> roadSpeeds, BinaryWriter binaryWriter)
        {
            var size = roadSpeeds.Count;
            binaryWriter.Write(size);

            Tracer.WriteInfo("RoadSpeedSize:" + size);
            foreach (var roadSpeed in roadSpeeds)
            {
                binaryWriter.Write(roadSpeed.Y);
                binaryWriter.Write(roadSpeed.X);
            }
        }

        /// <summary>
        /// Writes the compound RPM layout with a count of 1, which RpmReadWrite2 reads back.
        /// </summary>
        private static void RpmReadWrite(IReadOnlyCollection<Point<double>> rpms, BinaryWriter binaryWriter)
        {
            var size = rpms.Count;
            binaryWriter.Write(size);

            Tracer.WriteInfo("RpmValuesSize:" + size);
            foreach (var rpm in rpms)
            {
                binaryWriter.Write(rpm.X);
                // The literal 1 is an int, so it takes four bytes, matching the int count
                // RpmReadWrite2 reads.
                binaryWriter.Write(1);
                binaryWriter.Write(rpm.Y);
            }
        }

        private static void GearReadWrite(IReadOnlyCollection<Point<double>> gears, BinaryWriter binaryWriter)
        {
            var size = gears.Count;
            binaryWriter.Write(size);

            Tracer.WriteInfo("GearValuesSize:" + size);
            foreach (var gear in gears)
            {
                binaryWriter.Write(gear.Y);
                binaryWriter.Write(gear.X);
            }
        }

        /// <summary>
        /// Serialises every captured PID and its values one after another into one buffer. The
        /// result is stored as an embedded file, and an empty buffer is stored when no PIDs exist.
        /// </summary>
        private static void SaveCapturedObdiiData(ISignalHistorySavable signalHistory, Dictionary<string, byte[]> filesToEmbed)
        {
            using var memoryStream = new MemoryStream();
            using var binaryWriter = new BinaryWriter(memoryStream, Encoding.UTF8, true);
            foreach (var obdiiPidArray in signalHistory.ObdiiPids)
            {
                ObdiiCustomPidArray.SaveToBinaryWriter(binaryWriter, obdiiPidArray.RecordedPidData, obdiiPidArray.ObdiiCustom);
            }

            var outputArray = memoryStream.ToArray();
            filesToEmbed[CoreConstants.ObdiiCapturedRpmFilename] = outputArray;
        }

        private static int LoadSampleRate(BinaryReader binaryReader, int minorVersion)
        {
            // Older files have no stored value; 50 is returned without reading, the same as the
            // field's default maximum signal time.
            if (minorVersion < 4)
            {
                return 50;
            }

            return binaryReader.ReadInt32();
        }

        /// <summary>
        /// Assigns signals to channels in the order of the configuration's valid channels, up to
        /// the count read or CoreConstants.MinClampValue when none is given. Each signal is stored
        /// at the scope index mapped from its channel number.
        /// </summary>
        private static SparseArray<Signal> LoadSignalSparseArray(BinaryReader binaryReader, ChannelsConfiguration<NvhChannelsConfigurationBehaviour> channelsConfiguration, int? numberOfChannels = null)
        {
            var signalsRead = numberOfChannels ?? CoreConstants.MinClampValue;
            var validVibrationChannels = channelsConfiguration.ConfigurationBehaviour.GetValidVibrationChannels(AlwaysValidChannelValidator.Instance);
            var sparseArray = new SparseArray<Signal>() { ExpandOnWrite = true };

            foreach (var channelTagNumber in validVibrationChannels)
            {
                if (signalsRead <= 0) { break; }

                var scopeChannelIndex = channelsConfiguration.GetChannelIndexFromChannelNumber(channelTagNumber);
                sparseArray[(int)scopeChannelIndex] = Signal.LoadOne(binaryReader);

                --signalsRead;
            }

            // With an explicit count, signals beyond the configured channels are still read and
            // discarded, so the stream is positioned at the marker section for the next reader.
            if (numberOfChannels is not null)
            {
                var signalRead = false;
                for (; signalsRead > 0; --signalsRead)
                {
                    signalRead = true;
                    Signal.LoadOne(binaryReader);
                }

                if (signalRead)
                {
                    Tracer.WriteWarning("There were unloaded signals from XML or File Corruption");
                }
            }

            return sparseArray;
        }

        /// <summary>
        /// Combines several signals into one. No signals gives null, and one signal gives that same
        /// instance. Otherwise the result takes its shape from the signal with the largest Y range,
        /// covers only the shortest length, and keeps the maximum of the rescaled samples at even
        /// indexes and the minimum at odd ones.
        /// </summary>
        private static Signal CreateTotalSignal(Signal[] signals)
        {
            var signalsLength = signals.Length;
            if (signalsLength == 0) { return default; }
            if (signalsLength == 1) { return signals.First(); }

            var shortest = signals.Min(x => x.Length);
            // Every input must be a SignalS, or this cast throws.
            var signalS = signals.Cast<SignalS>().ToArray();
            var maximumSignal = signals.Max(LengthComparer.GetInstance());
            var totalSignal = maximumSignal?.CloneEmpty();

            if (totalSignal is not null)
            {
                var normal = new short[shortest];
                for (var iteratingAlongArray = 0; iteratingAlongArray < shortest; ++iteratingAlongArray)
                {
                    var average = new short[signalsLength];
                    for (int i = 0; i < signalsLength; ++i)
                    {
                        // Each sample is rescaled to the template's Y scale. Example: template
                        // ScaleY 0.02, a sample of 100 at ScaleY 0.01 becomes 50, and a sample of
                        // 40 at 0.02 stays 40. The index is even, so 50 is kept. The cast to short
                        // drops fractions.
                        average[i] = (short)(signalS[i].Data[iteratingAlongArray] * (signalS[i].ScaleY / totalSignal.ScaleY));
                    }

                    var selected = (iteratingAlongArray % 2 == 0) ? average.Max() : average.Min();
                    normal[iteratingAlongArray] = selected;
                }

                ((SignalS)totalSignal).Data = normal;
            }

            return totalSignal;
        }

        private Signal GetFirstSignalOrDefault()
        {
            return _signals.FirstSparseValueOrDefault();
        }

        /// <summary>
        /// Ensures an aggregated slot exists for the channel. It only creates the holder object;
        /// CreateAggregatedSample gives it a signal.
        /// </summary>
        private void CreateSignalIfNecessary(ScopeChannelIndex scopeIndex)
        {
            if (_aggregatedSignals[(int)scopeIndex] == _aggregatedSignals.DefaultValue)
            {
                _aggregatedSignals[(int)scopeIndex] = new();
            }
        }

        /// <summary>
        /// Drops side data timed before the signal's current start. The signal lock is held by the
        /// caller, and the PID lock is taken second, in the same order as in CapturingListUpdated.
        /// </summary>
        private void UpdateSignalTime()
        {
            var trimBefore = RangeX.Start;
            _rpm.RemoveAll(x => x.X < trimBefore);
            _gears.RemoveAll(x => x.X < trimBefore);
            _roadSpeed.RemoveAll(x => x.X < trimBefore);

            lock (CapturingPidListLockObject)
            {
                foreach (var capturedObdiiRpm in CapturingPidList)
                {
                    var cleanedSignal = capturedObdiiRpm.RecordedPidData.RemoveAll(x => x.X < trimBefore);
                    capturedObdiiRpm.RecordedPidData = cleanedSignal;
                }
            }
        }

        /// <summary>
        /// Rebuilds the aggregator and every channel's aggregated buffer from the complete raw
        /// data. The constructors and the MaximumSignalTimeInSeconds setter call it.
        /// </summary>
        private void RecalculateAggregatedSignals()
        {
            lock (SignalHistoryLockObject)
            {
                _aggregator = new(DetermineAggregationSampleScale());
                foreach (var signal in _signals.SparseValuesWithIndexes)
                {
                    var scopeChannelIndex = (ScopeChannelIndex)signal.Index;
                    var channelSignal = signal.Value;
                    CreateAggregatedSample(scopeChannelIndex);

                    if (_aggregatedSignals[(int)scopeChannelIndex]?.Signal is SignalS aggregatedSignalS)
                    {
                        // Data is assigned outright here, replacing any previous content, whereas
                        // Concatenate appends.
                        aggregatedSignalS.Data = _aggregator.Aggregate(((SignalS)channelSignal).Data, scopeChannelIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies every stored road speed by the factor; times are not changed.
        /// </summary>
        private void ScaleRoadSpeed(double scale)
        {
            var i = 0;
            while (i < _roadSpeed.Count)
            {
                var currentPoint = _roadSpeed[i];
                currentPoint = new(currentPoint.X, currentPoint.Y * scale);
                _roadSpeed[i] = currentPoint;
                ++i;
            }
        }

        /// <summary>
        /// Find Closest Pinned Marker on Range start
        /// </summary>
        /// <param name="time"></param>
        /// <param name="threshold">threshold time in seconds around the pin location</param>
        /// <returns></returns>
        private NumericRange<double>? GetMarkerAtLocation(double time, double threshold = 0.2)
        {
            var findMarkersWithin = _signalMarkers.Where(x => Math.Abs(x.Start - time) < threshold);
            var isEmpty = !findMarkersWithin.Any();
            if (isEmpty) { return null; }

            return findMarkersWithin.ElementAtMin(x => Math.Abs(x.Start - time));
        }

        #endregion

        #region TachControllerHandlers

        /// <summary>
        /// Region edits are limited to the time span the signal actually covers. Points outside it
        /// keep their values even when they lie inside the selection.
        /// </summary>
        private void EditXSamples(List<Point<double>> points, double rpm, NumericRange<double> selectedRegion)
        {
            lock (SignalHistoryLockObject)
            {
                var intersection = new NumericRange<double>(Math.Max(selectedRegion.Start, RangeX.Start), Math.Min(selectedRegion.End, RangeX.End));
                foreach (var index in Enumerable.Range(0, points.Count))
                {
                    if (intersection.Contains(points[index].X))
                    {
                        points[index] = new(points[index].X, rpm);
                    }
                }
            }
        }

        /// <summary>
        /// Follows scope index to the active channel configuration, then to its tag number, then to
        /// the interface box index, and returns that box's hardware configuration.
        /// </summary>
        private NvhBoxConfiguration GetConfigurationBox(ScopeChannelIndex scopeChannelIndex)
        {
            var channelsConfiguration = _vibrationSettings.ChannelsConfiguration;
            var tagNumber = channelsConfiguration.ConfigurationBehaviour.GetChannelsConfigurationThatIsActive()[(int)scopeChannelIndex].GetNumber();
            var vciInterfaceBoxIndex = channelsConfiguration.ConfigurationBehaviour.GetNvhInterfaceBoxIndex(tagNumber);
            return _vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[vciInterfaceBoxIndex];
        }

        /// <summary>
        /// Creates an empty aggregated buffer for a channel, sized and scaled for down-sampled
        /// data. The channel must already exist in _signals.
        /// </summary>
        private void CreateAggregatedSample(ScopeChannelIndex scopeChannelIndex)
        {
            var configBox = GetConfigurationBox(scopeChannelIndex);
            var isMic = configBox.Sensor.IsMicrophone;
            // Microphones use the shared microphone calibration constant; accelerometers use the
            // calibration of their own box.
            var calibrationValue = isMic ? CoreConstants.MicCalibrationValue : configBox.CalibrationValue;

            var totalSignalLength = 1d / _signals[(int)scopeChannelIndex].ScaleX * _maximumSignalTimeInSeconds;

            CreateSignalIfNecessary(scopeChannelIndex);

            var total = _aggregatedSignals[(int)scopeChannelIndex];
            // Capacity is twice the down-sampled length. Example: 2,400,000 raw samples divided by
            // 7 gives 342857 after truncation, times 2 gives 685714.
            total.Signal = _signals[(int)scopeChannelIndex].CloneEmpty(2 * (int)(totalSignalLength / DetermineAggregationSampleScale()));
            total.Signal.Start = 0;
            total.Signal.Length = 0;
            // The X step grows by the aggregation factor, since each aggregated sample covers that
            // many raw samples, and is then divided by CoreConstants.MinutesToSeconds.
            total.Signal.ScaleX = _signals[(int)scopeChannelIndex].ScaleX * DetermineAggregationSampleScale() / CoreConstants.MinutesToSeconds;
            // Dividing the Y scale by the calibration value turns raw counts into pressure for
            // microphones or g for accelerometers, matching the UnitY set next.
            total.Signal.ScaleY = _signals[(int)scopeChannelIndex].ScaleY / calibrationValue;
            total.Signal.UnitY = isMic ? StaticUnits.Pressure : GForceBase.Instance;
            total.IsMicrophone = isMic;
        }

        #endregion

        /// <summary>
        /// Orders signals by the span of their Y range, despite its name, with null below any
        /// signal. CreateTotalSignal uses it to pick its template signal.
        /// </summary>
        private class LengthComparer : IComparer<Signal>
        {
            private static readonly LengthComparer Instance = new();

            public static LengthComparer GetInstance()
            {
                return Instance;
            }

            public int Compare(Signal x, Signal y)
            {
                if (x is null)
                {
                    return y is not null ? -1 : 0;
                }

                if (y is null) { return 1; }

                return x.RangeY.Length.CompareTo(y.RangeY.Length);
            }
        }
    }
}
