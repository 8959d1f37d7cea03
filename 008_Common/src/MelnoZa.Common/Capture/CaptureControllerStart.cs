using Velbebex.Common;
using Velbebex.Devices;

namespace MelnoZa.Common.Capture
{
    /// <summary>
    /// Runs the capture controller in a separate background thread.
    /// </summary>
    public class CaptureControllerStart
    {
        private readonly CaptureController _captureController;
        private static readonly string _objectName = "Start" + typeof(CaptureControllerStart);

        /// <summary>
        /// Volatile so that Running, read from other threads, sees the latest thread reference.
        /// </summary>
        private volatile System.Threading.Thread? _capturingThread;

        public CaptureControllerStart(CaptureController captureController)
        {
            Tracer.WriteInfo(_objectName);
            _captureController = captureController;
        }

        /// <summary>
        /// Gets a boolean value indicating whether there is an instance
        /// running.
        /// </summary>
        public bool Running => (_capturingThread != null) && _capturingThread.IsAlive;

        /// <summary>
        /// Starts capturing the data in a newly started thread.
        /// Does nothing if a capturing thread is already running.
        /// </summary>
        /// <exception cref="ConverterNotFoundException">Can't find any converters.</exception>
        public void Start()
        {
            Tracer.WriteInfo(_objectName);
            // The converter check comes first, so Start throws even while a capturing thread is
            // already running.
            if (!_captureController.CheckConverter)
            {
                throw new ConverterNotFoundException();
            }

            if (!Running)
            {
                // A background thread does not keep the process alive on shutdown.
                _capturingThread = new System.Threading.Thread(_captureController.Run) { Name = _objectName, IsBackground = true };
                _capturingThread.Start();
                // Yield until the new thread has left the Unstarted state, so the thread is under
                // way when Start returns.
                while ((_capturingThread.ThreadState & System.Threading.ThreadState.Unstarted) != 0)
                {
                    System.Threading.Thread.Sleep(0);
                }
            }
        }

        /// <summary>
        /// Start must have been called first, otherwise the field is null and this throws
        /// NullReferenceException.
        /// </summary>
        public void Join() => _capturingThread!.Join();
        public void Interrupt() => _capturingThread!.Interrupt();
    }
}
