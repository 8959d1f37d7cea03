using Velbebex.Common;
using System;
using System.Timers;

namespace Velbebex.Devices;

/// <summary>
/// Encapsulates state and status of device openings that do not complete in time for a timely return value.
/// </summary>
public abstract class AsyncOpenResult<T> : IAsyncOpenResult, IAsyncResult, IDisposable where T : IConverter
{
    private System.Timers.Timer? io_hUpdateProgressTimer;
    private EventHandler? io_hProgressChanged;
    private readonly T io_hDevice;
    private int io_iProgress;
    private States io_eState;

    /// <summary>
    /// OpenUnitAsync is called from this constructor, so a derived override runs before the derived
    /// constructor body.
    /// </summary>
    internal AsyncOpenResult(T device) {
        // One-shot 30 ms timer: each Elapsed handler restarts it at its end, so ticks never
        // overlap.
        io_hUpdateProgressTimer = new System.Timers.Timer(30)
        {
            AutoReset = false,
        };
        io_hUpdateProgressTimer.Elapsed += UpdateProgressTimer_Elapsed;
        io_hDevice = device;
        BeginOpenConnection();
    }

    ~AsyncOpenResult() {
        if (io_eState != States.Disposed) {
            Dispose();
        }
    }

    /// <summary>
    /// Gets the device on which this operation was initiated.
    /// </summary>
    public T Device => io_hDevice;

    #region Event Members

    /// <summary>
    /// Raised when the progress of the opening of the device has changed.
    /// </summary>
    public event EventHandler? ProgressChanged {
        // Make sure handler adding and removing is (without
        // additional effort) thread safe. Since we do not 
        // ever modify the delegate (e.g., scbe = scbe + myHandler),
        // there should also be no change in threading behavior
        // by not implementing locked statements here.
        add {
            // Each attempt builds a new combined delegate and retries only if another thread
            // replaced the field between the read and the exchange.
            EventHandler? savedEventHandler;
            EventHandler? currentEventHandler = io_hProgressChanged;
            do {
                savedEventHandler = currentEventHandler;
                currentEventHandler = System.Threading.Interlocked.CompareExchange(ref io_hProgressChanged, savedEventHandler + value, savedEventHandler);
            } while (currentEventHandler != savedEventHandler);
        }
        remove {
            EventHandler? savedEventHandler;
            EventHandler? currentEventHandler = io_hProgressChanged;
            do {
                savedEventHandler = currentEventHandler;
                currentEventHandler = System.Threading.Interlocked.CompareExchange(ref io_hProgressChanged, savedEventHandler - value, savedEventHandler);
            } while (currentEventHandler != savedEventHandler);
        }
    }

    /// <summary>
    /// Raises the <see cref="ProgressChanged"/> event.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="args">
    /// The event arguments (event data).
    /// </param>
    protected void OnProgressChanged(object? sender, EventArgs args) {
        // The local copy keeps a concurrent remove from nulling the field between the check and
        // the call.
        var handler = io_hProgressChanged;
        if (handler == null) return;
        handler(sender, args);
    }

    #endregion

    #region AsyncOpenResult Members

    /// <summary>
    /// The progress status of the operation.
    /// </summary>
    protected enum ProgressResult
    {
        /// <summary>
        /// The operation has completed.
        /// </summary>
        Complete,
        /// <summary>
        /// The operation is still (seemingly) proceeding.
        /// </summary>
        Pending,
        /// <summary>
        /// The operation has terminated unsuccessfully (without exception).
        /// </summary>
        Failed,
        /// <summary>
        /// Aliases share values with the names above, so a switch can list only one name per value.
        /// </summary>
        Success = Complete,
        Busy = Pending,
        InProgress = Pending,
        Failure = Failed,
        Error = Failed,
    }

    /// <summary>
    /// The result of the request to perform the external operation.
    /// </summary>
    protected enum OpenResult
    {
        /// <summary>
        /// Success
        /// </summary>
        Success,
        /// <summary>
        /// Driver reports the device could not be found
        /// </summary>
        DeviceNotFound,
        /// <summary>
        /// Unable to invoke the operation due to driver error.
        /// </summary>
        DriverError,
        /// <summary>
        /// Busy has DeviceNotFound's value and takes that branch in BeginOpenConnection; Complete,
        /// Started and PendingCall all count as Success.
        /// </summary>
        Complete = Success,
        Started = Success,
        PendingCall = Success,
        Busy = DeviceNotFound,
        Error = DriverError,
    }

    /// <summary>
    /// Encapsulates the various states of a connection request.
    /// </summary>
    public enum States
    {
        /// <summary>
        /// Open has not been yet called
        /// </summary>
        Idle,
        /// <summary>
        /// Opening is in progress; same as <see cref="Connecting"/>.
        /// </summary>
        Opening = 1,
        /// <summary>
        /// Connecting is in progress; properties may be accessed, but values may change.
        /// </summary>
        Connecting = 1,
        /// <summary>
        /// Operation failed or device not found.
        /// </summary>
        Failed = Connecting + 1,
        /// <summary>
        /// Connected.
        /// </summary>
        Success = Failed + 1,
        /// <summary>
        /// Driver error.
        /// </summary>
        DriverError = Success + 1,
        /// <summary>
        /// Disposed.
        /// </summary>
        Disposed = DriverError + 1,
        /// <summary>
        /// Only six distinct values exist; NotFound, Timeout and Error cannot be told apart from
        /// Failed, and ToString may print any name sharing a value.
        /// </summary>
        NotFound = Failed,
        Timeout = Failed,
        Error = Failed,
        PowerError = DriverError,
        Locked = DriverError,
        Connected = Success,
        Opened = Success,
        OspDone = Success,
    }

    /// <summary>
    /// When overridden in a derived class, contains the code that starts the operation.
    /// </summary>
    /// <returns>Enumeration of possible unit operation.</returns>
    protected abstract OpenResult OpenUnitAsync();

    /// <summary>
    /// When overridden in a derived class, gets the operation progress of the connection.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns>
    /// <see cref="ProgressResult.Complete"/> if the operation is complete,
    /// <see cref="ProgressResult.Pending"/> if it is still executing, or
    /// <see cref="ProgressResult.Failed"/> if it fails for any reason.
    /// </returns>
    protected abstract ProgressResult GetOpenUnitProgress(out short progress);

    /// <summary>
    /// Gets a value between 0 and 100 representing the percentage of the connection complete.
    /// </summary>
    public int Progress {
        get => io_iProgress;
        private set {
            // Writing the same value raises no event.
            if (io_iProgress != value) {
                io_iProgress = value;
                OnProgressChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether the connection has completed.
    /// </summary>
    public bool IsCompleted {
        get {
            // All six distinct values are listed; the discard arm only covers integers cast into
            // the enum.
            return io_eState switch
            {
                States.Idle or States.Connecting => false,
                States.Failed or States.Success or States.DriverError or States.Disposed => true,
                _ => false,
            };
        }
    }

    #endregion

    #region IAsyncResult Members

    object? IAsyncResult.AsyncState => null;

    System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle => null!;

    /// <summary>
    /// No wait handle is provided, so callers must poll IsCompleted or listen to ProgressChanged.
    /// </summary>
    bool IAsyncResult.CompletedSynchronously => true;

    #endregion

    internal States GetState() => io_eState;

    private void SetConnectionState(States value) => io_eState = value;

    #region IDisposable Members

    /// <summary>
    /// Disposes the connection.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        // prevent subsequent call to the finalizer
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes resources used by the instance of this object.
    /// <br>
    /// Terminates asynchronous opening of the device.
    /// </br>
    /// </summary>
    /// <param name="disposing"><see langword="true"/> if called explicit (the <see cref="Dispose()"/> method), and <see langword="false"/> if called automatically by the finalizer.</param>
	protected virtual void Dispose(bool disposing) {
        // The state check makes repeated Dispose calls do nothing.
        if (io_eState != States.Disposed) {
            if (disposing) {
                io_hUpdateProgressTimer?.Stop();
                io_hUpdateProgressTimer!.Elapsed -= UpdateProgressTimer_Elapsed;
                io_hUpdateProgressTimer.Dispose();
            }
            io_hUpdateProgressTimer = null;
            SetConnectionState(States.Disposed);
        }
    }

    #endregion

    #region Implementation

    private void BeginOpenConnection() {
        // A value outside the three named results returns without a state change or timer start,
        // leaving the state Idle.
        switch (OpenUnitAsync()) {
            case OpenResult.DriverError:
                // Immediate failures report 100 percent and never start the timer.
                Progress = 100;
                SetConnectionState(States.DriverError);
                return;
            case OpenResult.DeviceNotFound:
                Progress = 100;
                SetConnectionState(States.Failed);
                return;
            case OpenResult.Success:
                SetConnectionState(States.Connecting);
                break;
            default:
                return;
        }
        io_hUpdateProgressTimer!.Start();
    }

    /// <summary>
    /// Handles the async operation progress update timer ticking.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UpdateProgressTimer_Elapsed(object? sender, EventArgs e) {
        // Returning before the restart below ends polling for good once a driver error is
        // recorded.
        if (io_eState == States.DriverError) {
            return;
        }
        try {
            // After Success, each tick keeps checking the device and drops to Failed once it is no
            // longer connected.
            if (Device is null || (Device.State != DeviceStates.Connected && io_eState == States.Success)) {
                SetConnectionState(States.Failed);
            }

            if (io_eState == States.Connecting) {
                // If GetOpenUnitProgress throws before assigning, Progress is set to -1 by the
                // finally block.
                short progress = -1;
                try {
                    switch (GetOpenUnitProgress(out progress)) {
                        case ProgressResult.Failed:
                            SetConnectionState(States.Failed);
                            return;
                        case ProgressResult.Complete:
                            SetConnectionState(States.Success);
                            return;
                        case ProgressResult.Pending:
                            break;
                    }
                }
                finally {
                    // Runs also on the Failed and Complete returns, so the last progress is
                    // published, plus one extra ProgressChanged on reaching a terminal state.
                    Progress = progress;
                    if (io_eState == States.Success || io_eState == States.Failed) {
                        OnProgressChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        catch (Exception exc) {
            // Exceptions are logged and polling carries on.
            Tracer.WriteExceptionAsInfo(exc, true);
        }
        // Restarted even in Success and Failed, so the connection check above keeps running.
        io_hUpdateProgressTimer!.Start();
    }

    #endregion
}
