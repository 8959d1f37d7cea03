using Velbebex.Numerics;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// This class stores request specific data.
    /// </summary>
    public class Request
    {
        private readonly NumericRange<double>
            dataRange;

        /// <summary>
        /// The <see cref="Request"/> constructor.
        /// </summary>
        /// <param name="dataRange">The data range to analyze.</param>
        public Request(NumericRange<double> dataRange)
        {
            this.dataRange = dataRange;
        }

        /// <summary>
        /// The range of data to analyze.
        /// </summary>
        public NumericRange<double> DataRange
        {
            get { return dataRange; }
        }

        /// <summary>
        /// Indicates whether a request has been cancelled.
        /// </summary>
        public bool Cancelled
        {
            get => cancelled;
            private set => cancelled = value;
        }

        /// <summary>
        /// Cancels the current analysis.
        /// </summary>
        public void Cancel()
        {
            // Cancellation is one-way, because the setter is private and nothing resets it. It
            // only raises the flag, so the analysis has to poll Cancelled to stop.
            Cancelled = true;
        }
        private bool cancelled;
    }
}
