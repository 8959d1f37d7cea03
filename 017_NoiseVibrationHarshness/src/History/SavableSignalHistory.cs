namespace NoiseVibrationHarshness.History
{
    #region Using directives

    using System.Collections.Generic;
    using NoiseVibrationHarshness.Settings;
    using Velbebex.Collections.Generic.SparseArrayTools;
    using Velbebex.Numerics;
    using BrivaVik.Signals;

    #endregion

    /// <summary>
    /// Represents a set of signal history data that can be saved.
    /// </summary>
    public class SavableSignalHistory : ISignalHistorySavable
    {
        #region Private Constants and Fields

        /// <summary>
        /// The vibration settings in the loaded NVH project.
        /// </summary>
        /// <remarks>
        /// It is expected this is the same between saved/loaded sessions.
        /// </remarks>
        private VibrationSettings vibrationSettings;

        /// <summary>
        /// The maximum signal length, in seconds.
        /// </summary>
        private int maximumSignalTimeInSeconds;

        /// <summary>
        /// The signals recorded for this history.
        /// </summary>
        /// <remarks>
        /// The original index data for the IP sensor.
        /// </remarks>
        private readonly SparseArray<Signal> signals;

        /// <summary>
        /// The engine RPM values recorded to support <see cref="Signals"/>.
        /// </summary>
        private readonly IReadOnlyCollection<Point<double>> rpm;

        /// <summary>
        /// The road speed values recorded to support <see cref="Signals"/>.
        /// </summary>
        private readonly IReadOnlyCollection<Point<double>> roadSpeed;

        /// <summary>
        /// The gear values recorded to support <see cref="Signals"/>.
        /// </summary>
        private readonly IReadOnlyCollection<Point<double>> gears;

        /// <summary>
        /// The custom OBD-II PIDs recorded to support <see cref="Signals"/>.
        /// </summary>
        private readonly IReadOnlyCollection<ObdiiCustomPidArray> obdiiPids;

        /// <summary>
        /// The markers placed on the recorded signals.
        /// </summary>
        private readonly IReadOnlyCollection<NumericRange<double>> signalMarkers;

        #endregion

        /// <summary>
        /// Initialises a new instance of the <see cref="SavableSignalHistory"/> class.
        /// </summary>
        /// <param name="signals">
        /// The set of loaded signals.
        /// </param>
        /// <param name="rpm">
        /// The RPM values recorded for this analysis.
        /// </param>
        /// <param name="roadSpeed">
        /// The road speed values recorded for this analysis.
        /// </param>
        /// <param name="gears">
        /// The gear values recorded for this analysis.
        /// </param>
        /// <param name="obdiiPids">
        /// Empty, or the expected recorded PID custom data.
        /// </param>
        /// <param name="signalMarkers">
        /// The signal markers.
        /// </param>
        /// <param name="maxSignalTime">
        /// The maximum signal length, in seconds.
        /// </param>
        /// <param name="vibrationSettings">
        /// The vibration settings in the loaded NVH project.
        /// </param>
        public SavableSignalHistory(
            SparseArray<Signal> signals,
            IReadOnlyCollection<Point<double>> rpm,
            IReadOnlyCollection<Point<double>> roadSpeed,
            IReadOnlyCollection<Point<double>> gears,
            IReadOnlyCollection<ObdiiCustomPidArray> obdiiPids,
            IReadOnlyCollection<NumericRange<double>> signalMarkers,
            int maxSignalTime,
            VibrationSettings vibrationSettings)
        {
            // Every argument is stored as given, with no null checks and no copies, so this
            // history shares the caller's collections. A null vibrationSettings is accepted here
            // and only fails when UsesMicrophone is read, because that property reads through
            // vibrationSettings on every call rather than caching a value at construction.
            this.vibrationSettings = vibrationSettings;
            // Kept in seconds with no range check, so zero or negative values pass through
            // unchanged. It is the only value here with a public setter; everything else is fixed
            // once the constructor returns.
            maximumSignalTimeInSeconds = maxSignalTime;
            this.signals = signals;
            this.rpm = rpm;
            this.roadSpeed = roadSpeed;
            this.gears = gears;
            // May be empty when no custom PIDs were recorded. Each entry carries its own
            // ObdiiCustom definition alongside its recorded points.
            this.obdiiPids = obdiiPids;
            // Nothing here checks that the markers fall within the recorded signal time.
            this.signalMarkers = signalMarkers;
        }

        /// <summary>
        /// Gets or sets the maximum signal time in seconds.
        /// </summary>
        public int MaximumSignalTimeInSeconds
        {
            // The setter also has no range check, so a saved history can end up with a different
            // value from the one passed to the constructor.
            get => maximumSignalTimeInSeconds;
            set => maximumSignalTimeInSeconds = value;
        }

        /// <summary>
        /// Gets the signals recorded for this history.
        /// </summary>
        /// <remarks>
        /// The original index data for the IP sensor.
        /// </remarks>
        public SparseArray<Signal> Signals => signals;

        /// <summary>
        /// Gets the engine RPM values recorded to support <see cref="Signals"/>.
        /// </summary>
        public IReadOnlyCollection<Point<double>> Rpm => rpm;

        /// <summary>
        /// Gets the road speed values recorded to support <see cref="Signals"/>.
        /// </summary>
        public IReadOnlyCollection<Point<double>> RoadSpeed => roadSpeed;

        /// <summary>
        /// Gets the gear values recorded to support <see cref="Signals"/>.
        /// </summary>
        public IReadOnlyCollection<Point<double>> Gears => gears;

        /// <summary>
        /// Gets the custom OBD-II PIDs recorded to support <see cref="Signals"/>.
        /// </summary>
        public IReadOnlyCollection<ObdiiCustomPidArray> ObdiiPids => obdiiPids;

        /// <summary>
        /// Gets the markers placed on the recorded signals.
        /// </summary>
        public IReadOnlyCollection<NumericRange<double>> SignalMarkers => signalMarkers;

        /// <summary>
        /// Gets the unit-aware time range for this signal history upon creation. Ignored for this 
        /// implementation.
        /// </summary>
        public double TimeRange => 1;

        /// <summary>
        /// Gets a value indicating whether this session used a microphone.
        /// </summary>
        public bool UsesMicrophone => vibrationSettings.NvhHardwareConfiguration.UsesMicrophone;
    }
}
