using System;
using System.Windows.Forms;
using CylinderCompression.Analyser;
using CylinderCompression.CompensationSettings;
using MelnoZa.Common.Controls;

namespace CylinderCompression
{
    /// <summary>
    /// Owns one popup hosting the compensation values view for this object's lifetime, and reports
    /// every close of that popup through UpdateReady.
    /// </summary>
    public class CompensationPopupControls : IDisposable
    {
        // Define Ui
        private readonly CompressionTestArguments _compressionArguments;
        private readonly Popup _screen;
        private readonly CompensationValuesUI _compensationValuesUi;

        private bool _disposed;
        private EventHandler _updateReady;

        /// <summary>
        /// Initialise the popup with the compensation values view inside.
        /// </summary>
        public CompensationPopupControls(CompressionTestArguments compressionArguments)
        {
            _compressionArguments = compressionArguments;

            // Set up pop up & keep both in memory while progaming is running.
            _compensationValuesUi = new CompensationValuesUI(_compressionArguments);
            _screen = new Popup(_compensationValuesUi, true);
            // Any close of the popup raises UpdateReady.
            _screen.Closed += ScreenOnClosed;
        }



        #region Public Methods


        public event EventHandler UpdateReady
        {
            add
            {
                EventHandler previousHandler;
                EventHandler currentHandler = _updateReady;
                // Lock-free subscribe. Delegates are immutable, so a new combined list is built
                // and swapped in only if the field still holds the list it was built from.
                // Otherwise it retries with the newer list.
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _updateReady, newHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler previousHandler;
                EventHandler currentHandler = _updateReady;
                // Same retry loop as add. Removing a handler that is not subscribed leaves the
                // list unchanged.
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref _updateReady, newHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
        }

        /// <summary>
        /// Shows the compensation values popup in the passed parent control.
        /// </summary>
        /// <param name="parent">The control to show the popup in.</param>
        /// <param name="numberOfCylinders">The number of cylinders to show values for.</param>
        public void Show(Control parent, int numberOfCylinders)
        {
            _compensationValuesUi.UpdateValuesToScreen();
            _screen.Show(parent);
            _compensationValuesUi.NumberOfCylinders = numberOfCylinders;
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }



        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first Dispose do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    _screen.Dispose();
                    _compensationValuesUi?.Dispose();
                }

                _disposed = true;
            }
        }

        #region UIComponments

        /// <summary>
        /// Event called when the UI is close, passes it on to the caller for processing.
        /// </summary>
        private void ScreenOnClosed(object sender, EventArgs e)
        {
            // The field is read once, so a handler removed on another thread cannot cause a null
            // call here. Handlers receive null, not EventArgs.Empty.
            _updateReady?.Invoke(this, null);
        }


        #endregion

    }
}
