namespace NoiseVibrationHarshness.History
{
    #region Using directives

    using BrivaVik.Signals;

    #endregion

    /// <summary>
    /// Represents combined data from one or more original signals (such as a signal and a microphone signal).
    /// </summary>
    public class AggregatedSignal
    {
        #region Private Constants and Fields

        /// <summary>
        /// The combined signal.
        /// </summary>
        private Signal signal;

        /// <summary>
        /// If <see langword="true"/>, the signal has been generated from a microphone.
        /// </summary>
        private bool isMicrophone;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the combined signal.
        /// </summary>
        public Signal Signal
        {
            // Plain storage with no validation or change notification; whatever the setter
            // receives is returned as is.
            get => signal;
            set => signal = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the signal has been generated from a microphone.
        /// </summary>
        public bool IsMicrophone
        {
            // No link to Signal is enforced, so this flag can disagree with the stored signal's
            // source.
            get => isMicrophone;
            set => isMicrophone = value;
        }

        #endregion
    }
}
