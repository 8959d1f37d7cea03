using BrivaVik.Signals;
using Velbebex.Common;
using Velbebex.Devices;
using System;
using System.Threading;

namespace MelnoZa.Common.Capture;

/// <summary>
/// Handles the creation and management of a capture thread
/// </summary>
public class CaptureController : IDisposable
{
    #region Declarations

    /// <summary>
    /// The history length required in seconds
    /// </summary>
    public const double RequiredHistory = 60.0;

    /// <summary>
    /// Default number of channels to be controlled
    /// </summary>
    public const int DefaultNumberOfChannels = 1;

    /// <summary>
    /// myState guards capture state transitions. myConverterLock guards all converter use on the
    /// capture thread.
    /// </summary>
    private readonly Lock myState = new();
    private readonly object myConverterLock;
    private readonly EventWaitHandle myStartStopEvent;
    /// <summary>
    /// These fields are volatile because the capture thread reads them without taking a lock.
    /// </summary>
    private volatile bool myIsRunning;
    private volatile CaptureMode myCaptureMode = CaptureMode.None;

    private IConverter? myConverter;
    private DataCaptureComplete? myDataHistoryComplete;
    private volatile CaptureState myCaptureState;
    private double myCaptureTime;
    private DataCaptureComplete? myStreamingDataHistoryComplete;
    private int myUpdateInterval;
    private EventWaitHandle? blockModeCaptureCompleteEvent;

    private bool haveDisposed;

    /// <summary>
    /// Occurs when the capture engine switches to block mode
    /// </summary>
    public event EventHandler? BlockModeUpdateEvent;

    /// <summary>
    /// Occurs when the time loop buffer is complete
    /// </summary>
    public event EventHandler? BufferingComplete;

    /// <summary>
    /// Occurs when the capture engine detects connection has been unexpectedly lost
    /// </summary>
    public event EventHandler? DeviceDisconnected;

    #endregion

    #region Nested types

    /// <summary>
    /// The capture modes.
    /// </summary>
    public enum CaptureMode
    {
        Block = 0,
        Streaming = 1,
        None = 2,
    }

    /// <summary>
    /// Receives the captured signals.
    /// </summary>
    /// <param name="signals">The captured signals.</param>
    public delegate void DataCaptureComplete(Signal[] signals);

    /// <summary>
    /// Stop moves Playing to Stopping, and Run then moves Stopping to Stopped. Start returns either
    /// of these to Playing.
    /// </summary>
    internal enum CaptureState
    {
        Playing = 0,
        Stopped = 1,
        Stopping = 2,
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets <see langword="true"/> if this instance is stopped.
    /// </summary>
    public bool Stopped
    {
        get { return myCaptureState == CaptureState.Stopped; }
    }

    /// <summary>
    /// Gets <see langword="true"/> if this instance is stopping.
    /// </summary>
    public bool Stopping
    {
        get { return myCaptureState == CaptureState.Stopping; }
    }

    /// <summary>
    /// Sets the data converter.
    /// </summary>
    /// <value>The converter type.</value>
    public IConverter? Converter
    {
        // Setting the converter also arms the loop in Run, even when the value is null. It must be
        // set before Run starts, or Run returns at once.
        set { myIsRunning = true; myConverter = value; }
    }

    /// <summary>
    /// Gets <see langword="false"/> if the converter is not ready.
    /// </summary>
    public bool CheckConverter
    {
        get { return myConverter is not null; }
    }

    /// <summary>
    /// Sets the get/update interval.
    /// </summary>
    /// <value>The update interval.</value>
    public int UpdateInterval
    {
        set { myUpdateInterval = value; }
    }

    /// <summary>
    /// Gets the loop.
    /// </summary>
    /// <value>The loop.</value>
    public TimeSignalLoops? TimeSignalLoop { get; private set; }

    /// <summary>
    /// Gets or sets the current capture mode.
    /// </summary>
    public CaptureMode CurrentCaptureMode
    {
        get { return myCaptureMode; }
        set { myCaptureMode = value; }
    }

    /// <summary>
    /// Gets the number of channels in use.
    /// </summary>
    public int NumberOfChannels { get; }

    /// <summary>
    /// Gets the capture time.
    /// </summary>
    /// <value>The capture time.</value>
    public double CaptureTime
    {
        get { return myCaptureTime; }
        // Changing the capture time discards all buffered history, because the loop is rebuilt
        // with the new length.
        set { myCaptureTime = value; Reset(); }
    }

    /// <summary>
    /// Sets the <see cref="EventWaitHandle"/> that is to act as the flag for watchers of the capture thread.
    /// </summary>
    public EventWaitHandle? WaitHandle
    {
        set { blockModeCaptureCompleteEvent = value; }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="CaptureController"/> class.
    /// </summary>
    /// <param name="requiredTime">The streaming time required.</param>
    public CaptureController(double requiredTime) : this(DefaultNumberOfChannels, requiredTime)
    {
    }

    /// <summary>
    /// Initialises a new instance of the <see cref="CaptureController"/> class.
    /// </summary>
    /// <param name="numberOfChannels">The number of channels.</param>
    /// <param name="requiredTime">The streaming time required.</param>
    CaptureController(int numberOfChannels, double requiredTime)
    {
        myConverterLock = new object();
        myStartStopEvent = new AutoResetEvent(false);
        myCaptureState = CaptureState.Stopped;
        NumberOfChannels = numberOfChannels;
        myCaptureTime = requiredTime;
        CreateLoop();
    }

    #endregion

    #region TimeSignalLoop Reset

    /// <summary>
    /// Resets the signal loop.
    /// </summary>
    public void Reset()
    {
        // The old loop is reset and then replaced by a new one built from the current CaptureTime.
        TimeSignalLoop?.Reset();

        CreateLoop();
    }

    #endregion

    #region Start and Stop methods

    /// <summary>
    /// Starts this instance.
    /// </summary>
    public void Start()
    {
        using (myState.EnterScope())
        {
            // Start from Stopping returns to Playing before the thread reaches Stopped, so the
            // wait handle is not set. Start while Playing does nothing.
            if (Stopping || Stopped)
            {
                Tracer.WriteInfo(string.Empty, color: Tracer.Comments);

                SetState(CaptureState.Playing);

                // Set the start/stop flag
                myStartStopEvent.Set();
            }
        }
    }

    /// <summary>
    /// Stops the capture thread.
    /// </summary>
    public void Stop()
    {
        using (myState.EnterScope())
        {
            Tracer.WriteInfo(string.Empty, color: Tracer.Comments);

            // Stop only requests Stopping. If Run is not looping, the state stays Stopping.
            if (myCaptureState != CaptureState.Stopped)
                SetState(CaptureState.Stopping);
        }
    }

    #endregion

    #region Streaming data update to UI

    #region Streming Signal Screen

    /// <summary>
    /// Makes the UI full update.
    /// </summary>
    public void StreamingScreen()
    {
        Signal? signal = TimeSignalLoop?[0];

        // Buffering counts as complete once channel 0 spans more than CaptureTime less 0.02. For a
        // CaptureTime of 10, that is above 9.98. Only channel 0 is checked.
        if (signal is not null && signal.RangeX.Length > CaptureTime - 0.02)
        {
            BufferingComplete?.Invoke(true, EventArgs.Empty);
            // Calls the delegate method that feed's the update
            Signal?[] signals = new Signal[NumberOfChannels];

            for (int i = 0; i < NumberOfChannels; i++)
                signals[i] = TimeSignalLoop![i];

            // The streaming callback must be set before streaming runs, or this call throws.
            myStreamingDataHistoryComplete!(signals!);
        }
    }

    #endregion
    #endregion

    #region Capture thread

    /// <summary>
    /// The capture thread (started by <see cref="CaptureControllerStart"/>): waits to be started, then
    /// captures in the <see cref="CurrentCaptureMode"/> every update interval until stopped, and returns
    /// when <see cref="EndThread"/> is called.
    /// </summary>
    public void Run()
    {
        while (myIsRunning)
        {
            if (myCaptureState != CaptureState.Playing)
            {
                using (myState.EnterScope())
                {
                    // Only the capture thread moves Stopping to Stopped, after its current pass
                    // has finished. The wait handle is then set, so watchers learn that capture
                    // has really halted.
                    if (myCaptureState == CaptureState.Stopping)
                    {
                        SetState(CaptureState.Stopped);
                        SetWaitHandle();
                    }
                }

                // The 100 ms timeout makes an idle thread recheck myIsRunning, so EndThread takes
                // effect without a Start. Start sets the event to wake the thread at once.
                myStartStopEvent.WaitOne(100);
                continue;
            }

            bool hadConverter;
            lock (myConverterLock)
            {
                hadConverter = myConverter is not null;

                if (myCaptureMode == CaptureMode.Block)
                    UpdateBlockMode();
                else if (myCaptureMode == CaptureMode.Streaming)
                    HandleData();
            }

            // hadConverter is read under the lock because the disconnect handlers in
            // UpdateBlockMode and HandleData close the converter and set it to null. A change from
            // set to null during this pass means the converter was lost. The event is raised
            // outside the lock, so handlers never run while myConverterLock is held.
            if (hadConverter && myConverter is null)
                DeviceDisconnected?.Invoke(this, EventArgs.Empty);

            // The floor of 1 ms means an unset or zero interval still yields instead of spinning.
            // It also keeps negative values away from Thread.Sleep, which would throw or block
            // forever.
            Thread.Sleep(Math.Max(1, myUpdateInterval));
        }
    }

    #endregion

    #region End thread

    /// <summary>
    /// Stops the thread loop without shutting down the thread.
    /// </summary>
    public void EndThread()
    {
        Tracer.WriteInfo(string.Empty, color: Tracer.Comments);

        // Run returns only after its current wait or sleep ends, which is up to 100 ms or one
        // update interval.
        myIsRunning = false;
    }

    /// <summary>
    /// Sets the signal history update call back.
    /// </summary>
    /// <param name="dataSectionComplete">The data section complete.</param>
    public void SetSignalHistoryUpdateCallBack(DataCaptureComplete dataSectionComplete)
    {
        myDataHistoryComplete = dataSectionComplete;
    }

    /// <summary>
    /// Sets the streaming signal history update call back.
    /// </summary>
    /// <param name="dataSectionComplete">The data section complete.</param>
    public void SetStreamingSignalHistoryUpdateCallBack(DataCaptureComplete dataSectionComplete)
    {
        myStreamingDataHistoryComplete = dataSectionComplete;
    }

    #endregion

    /// <summary>
    /// Sets the block mode wait handle.
    /// </summary>
    public void SetWaitHandle()
    {
        blockModeCaptureCompleteEvent?.Set();
    }

    /// <summary>
    /// Determines whether this instance [has signals].
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance [has signals]; otherwise, <c>false</c>.
    /// </returns>
    public bool IsTimeSignalLoopActive()
    {
        int active = TimeSignalLoop!.ActiveChannels;

        // This returns false when ActiveChannels is zero.
        for (int i = 0; i < active; i++)
        {
            if (TimeSignalLoop.CheckSignals())
                return true;
        }

        return false;
    }


    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
        // Run waits on myStartStopEvent, so the thread should have left Run before Dispose is
        // called.
        if (!haveDisposed)
        {
            haveDisposed = true;

            if (disposing)
                myStartStopEvent?.Dispose();
        }
    }

    #region Create and Append TimeSignalLoop

    void CreateLoop()
    {
        TimeSignalLoop = new TimeSignalLoops(NumberOfChannels, CaptureTime, RequiredHistory);
    }

    #endregion

    #region Private Block Mode Capture Data Received Methods

    void UpdateBlockMode()
    {
        // This exception is outside the try and escapes Run, which ends the capture thread.
        if (myDataHistoryComplete is null)
            throw new InvalidOperationException("No handler associated with BlockCaptureDataReceived");

        try
        {
            if (myConverter is not null)
            {
                BlockModeUpdateEvent?.Invoke(this, EventArgs.Empty);

                // Need to call for data
                if (myConverter.State != Velbebex.Devices.DeviceStates.Disconnected && myConverter.State != Velbebex.Devices.DeviceStates.Running)   // a block is read once captured
                {
                    Signal[]? signals = myConverter.GetData();

                    if (signals is not null)
                    {
                        // Capture is stopped before the block is handed on. StartCapture below
                        // re-arms for the next block even when GetData returned null.
                        myConverter.StopCapture();

                        myDataHistoryComplete?.Invoke(signals);
                    }

                    myConverter.StartCapture();
                }
            }
        }
        catch (ConverterDisconnectedException)
        {
            // Stop only marks Stopping; the next pass of Run completes it. The converter is
            // cleared here, under myConverterLock, so Run can detect the disconnect.
            Stop();

            myConverter?.Close();
            myConverter = null;
        }
    }

    #endregion

    #region Private Data Capture Methods

    void HandleData()
    {
        try
        {
            if (myConverter is not null)
            {
                // Streaming reads from a running scope: start it, as the block mode does after each block
                if (myConverter.State == Velbebex.Devices.DeviceStates.Open)
                    myConverter.StartCapture();

                Signal[]? signals = myConverter.GetData();

                if (signals is not null)
                {
                    // Append signal in loop
                    for (int i = 0; i < NumberOfChannels; i++)
                        TimeSignalLoop!.Append(i, signals[i]);

                    StreamingScreen();
                }
            }
        }
        catch (ConverterDisconnectedException)
        {
            Stop();

            myConverter?.Close();
            myConverter = null;
        }
    }

    #endregion

    #region State Control

    void SetState(CaptureState state)
    {
        Tracer.WriteInfo($"Capture State changed: {state}");

        myCaptureState = state;
    }

    #endregion
}
