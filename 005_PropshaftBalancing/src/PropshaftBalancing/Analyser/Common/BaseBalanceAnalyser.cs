using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common.Capture;
using MelnoZa.Common.License;
using MelnoZa.Common.Security;
using Velbebex.Common;
using Velbebex.Devices;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Device;
using PropshaftBalancing.Printing;
using PropshaftBalancing.WeightPlacement;
using BrivaVik.Signals;
using ThreadPool = Velbebex.Common.ThreadPool;

namespace PropshaftBalancing.Analyser.Common;

/// <summary>
///     Abstract base class for balance analysers, providing common functionality for device control, data processing, and
///     UI integration for propshaft balancing procedures.
/// </summary>
public abstract partial class BaseBalanceAnalyser : IBalanceAnalyser, INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// The lock and stopwatch are static, so the one-second beep limit is shared by every analyser
    /// instance in the process, not kept per analyser.
    /// </summary>
    private static readonly Lock LOCK = new();
    private static Stopwatch? STOP_WATCH;

    private readonly IBalanceUIControl balanceUi;
    private readonly Lock dataLock = new();
    private readonly CircularBufferRPMEstimator estimator;
    /// <summary>
    /// Volatile so that pool threads running OnNewData see a Dispose that started on another thread
    /// without first taking dataLock.
    /// </summary>
    private volatile bool isDisposing;
    /// <summary>
    /// isMainControl is false until InstanceConstructionComplete runs. isMainControlSpecified
    /// records that a controller was assigned before then and still needs starting.
    /// </summary>
    private bool isMainControl;
    private bool isMainControlSpecified;
    private PropertyChangedEventHandler? propertyChangedHandler;
    private bool running;
    private BaseDeviceController? controller;
    private readonly List<Action> refreshMethods;
    private readonly IBalanceConfig configuration;
    private int currentRPM;
    private int percentageComplete;
    private bool strobeSignalValid;
    private bool vibrationSignalValid;
    private Dictionary<BalancingVectorType, BalancingVector> currentPhasePoints;
    private SignalF? vibrationSignal;
    private SignalF? strobeSignal;
    private SignalF? fftSignal;
    private StepController stepController;
    private readonly Action<Action> invokeOnUiThreadFunction;
    private Action<double, double>? recordSpeedMethod;
    private readonly IWeightPlacement weightPlacement;

    /// <summary>
    ///     Initializes a new instance of the <see cref="BaseBalanceAnalyser" /> class using the specified UI control,
    ///     configuration, and weight placement strategy.
    /// </summary>
    /// <remarks>
    ///     Derived classes should not assume that the device controller is started until
    ///     <see cref="InstanceConstructionComplete" /> has been called.
    /// </remarks>
    /// <param name="invokeOnUiThreadFunction">Function that marshals actions to the UI thread for thread-safe updates.</param>
    /// <param name="balanceUi">UI control used for displaying balancing progress and vectors to the user.</param>
    /// <param name="configuration">Balance configuration settings that define balancing parameters and device behavior.</param>
    /// <param name="weightPlacement">Weight placement strategy used for calculating recommended correction weights.</param>
    protected BaseBalanceAnalyser(Action<Action> invokeOnUiThreadFunction,
                                  IBalanceUIControl balanceUi,
                                  IBalanceConfig configuration,
                                  IWeightPlacement weightPlacement
    )
    {
        this.balanceUi = balanceUi;

        this.invokeOnUiThreadFunction = invokeOnUiThreadFunction;
        // Assigned before the remaining fields are set. While isMainControl is false, the
        // Controller setter only subscribes and defers the start, so no device data reaches this
        // instance before construction finishes.
        Controller = new BalanceDeviceController(SetupDevice,
                                                 converter =>
                                                 {
                                                     var featuresLookup  = FeaturesLookup.GetInstance();
                                                     // The cast requires balanceUi to also implement
                                                     // IWin32Window; any other type throws
                                                     // InvalidCastException when the callback runs. The
                                                     // UI control is used as the owner window for the key
                                                     // prompt.
                                                     var licenseState = Licensing.GetLicenseStateAndPromptForKeyIfRequired((IWin32Window)balanceUi,
                                                                                                                           converter, LicensePlugInNames.PropshaftBalancing, featuresLookup);


                                                     // Only the Licensed flag counts. Any other
                                                     // combination of LicenseState flags makes the
                                                     // callback return false.
                                                     return licenseState.HasFlag(LicenseState.Licensed);
                                                 });

        // RefreshResults is always the first entry. Anything added to RefreshMethods runs after
        // it, on the worker thread and outside dataLock.
        refreshMethods = [RefreshResults];
        this.weightPlacement = weightPlacement;
        estimator            = new CircularBufferRPMEstimator();
        StepController       = new StepController(this.balanceUi);
        CurrentPhasePoints   = [];

        this.configuration = configuration;
    }

    #region Events and Properties

    /// <summary>
    ///     Occurs when a public property value changes.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged
    {
        add
        {
            // Lock-free subscribe. The combined delegate is published only if no other add or
            // remove replaced the handler since it was read; otherwise the loop retries, so
            // concurrent subscriptions are never lost.
            var oldHandler = propertyChangedHandler;
            PropertyChangedEventHandler? assumedHandler;
            do
            {
                assumedHandler = oldHandler;
                var newHandler = (PropertyChangedEventHandler)Delegate.Combine(assumedHandler, value!);
                oldHandler = Interlocked.CompareExchange(ref propertyChangedHandler,
                                                         newHandler,
                                                         assumedHandler);
            } while (oldHandler != assumedHandler);
        }
        remove
        {
            var oldHandler = propertyChangedHandler;
            PropertyChangedEventHandler? assumedHandler;
            do
            {
                assumedHandler = oldHandler;
                // Removing a handler that was never added leaves the list unchanged. Removing the
                // last one sets the field back to null.
                var newHandler = (PropertyChangedEventHandler?)Delegate.Remove(assumedHandler, value);
                oldHandler = Interlocked.CompareExchange(ref propertyChangedHandler,
                                                         newHandler,
                                                         assumedHandler);
            } while (oldHandler != assumedHandler);
        }
    }

    /// <summary>
    ///     Gets the style of correction weight used for this balance measurement.
    /// </summary>
    public static WeightStyle Style => WeightStyle.Jubilee;

    /// <summary>
    ///     Gets or sets a value indicating whether the analyser is currently running a balance measurement.
    /// </summary>
    public bool Running
    {
        get => running;
        set
        {
            if (value.Equals(running))
            {
                return;
            }

            running = value;
            OnPropertyChanged(nameof(Running));
        }
    }

    /// <summary>
    ///     Gets or sets the device controller responsible for managing communication with the balancing device.
    /// </summary>
    public BaseDeviceController? Controller
    {
        get => controller;
        set
        {
            // Taken so that a controller swap cannot interleave with DataReady or with the
            // disconnect reset, which hold the same lock.
            using (dataLock.EnterScope())
            {
                if (controller != null)
                {
                    // Handlers are detached before StopController, so the old controller cannot
                    // deliver data or disconnect events into this analyser once it has been
                    // replaced.
                    controller.Disconnected -= ConnectionStatusChanged;
                    controller.NewData -= OnNewData;
                    controller.StopController();
                }

                controller = value;
                if (controller != null)
                {
                    controller.NewData += OnNewData;
                    controller.Disconnected += ConnectionStatusChanged;
                    // After InstanceConstructionComplete, a newly assigned controller starts at
                    // once, unless Dispose has begun. Before that, the start is deferred.
                    if (isMainControl)
                    {
                        isMainControlSpecified = false;
                        if (!isDisposing)
                        {
                            controller.StartController();
                        }
                    }
                    else
                    {
                        // Marks the start as pending for InstanceConstructionComplete. Assigning
                        // null leaves this flag as it was.
                        isMainControlSpecified = true;
                    }
                }
            }
        }
    }

    /// <summary>
    ///     Gets the collection of action delegates that are executed whenever new data arrives from the device.
    /// </summary>
    public List<Action> RefreshMethods => refreshMethods;

    /// <summary>
    ///     Gets the balance configuration settings that define the balancing parameters, device model, and analysis behavior.
    /// </summary>
    public IBalanceConfig Config => configuration;

    /// <summary>
    ///     Gets the current rotational speed of the propshaft in revolutions per minute (RPM).
    /// </summary>
    public int CurrentRPM
    {
        get => currentRPM;
        internal set
        {
            if (value == currentRPM)
            {
                return;
            }

            currentRPM = value;
            OnPropertyChanged(nameof(CurrentRPM));
        }
    }

    /// <summary>
    ///     Gets the completion percentage of the balancing procedure, ranging from 0 to 100.
    /// </summary>
    public int PercentageComplete
    {
        get => percentageComplete;
        internal set
        {
            if (value == percentageComplete)
            {
                return;
            }

            percentageComplete = value;
            OnPropertyChanged(nameof(PercentageComplete));
        }
    }

    /// <summary>
    ///     Gets a value indicating whether the strobe signal from the optical sensor is valid and within acceptable amplitude
    ///     and frequency thresholds.
    /// </summary>
    public bool StrobeSignalValid
    {
        get => strobeSignalValid;
        private set
        {
            if (value.Equals(strobeSignalValid))
            {
                return;
            }

            strobeSignalValid = value;
            OnPropertyChanged(nameof(StrobeSignalValid));
        }
    }

    /// <summary>
    ///     Gets a value indicating whether the vibration signal from the accelerometer is valid and within acceptable
    ///     amplitude thresholds.
    /// </summary>
    public bool VibrationSignalValid
    {
        get => vibrationSignalValid;
        internal set
        {
            if (value.Equals(vibrationSignalValid))
            {
                return;
            }

            vibrationSignalValid = value;
            OnPropertyChanged(nameof(VibrationSignalValid));
        }
    }

    /// <summary>
    ///     Gets or sets the dictionary of current balancing vector phase points keyed by <see cref="BalancingVectorType" />,
    ///     representing the measured vibration amplitude and phase for uncorrected, static corrected, and fully corrected
    ///     states.
    /// </summary>
    public Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints
    {
        get => currentPhasePoints;
        set
        {
            if (Equals(value, currentPhasePoints))
            {
                return;
            }

            currentPhasePoints = value;
            OnPropertyChanged(nameof(CurrentPhasePoints));
        }
    }

    /// <summary>
    ///     Gets a list of weight placement points representing where correction weights are recommended to be placed during
    ///     balancing.
    /// </summary>
    public List<WeightPlacementPoint> WeightPlacementPoints
    {
        get => WeightPlacement.Weights;
        set => throw new NotImplementedException();
    }

    #endregion

    #region Properties

    /// <summary>
    ///     Gets or sets the vibration signal captured from the balancing device.
    /// </summary>
    public SignalF? VibrationSignal
    {
        get => vibrationSignal;
        set
        {
            if (Equals(value, vibrationSignal))
            {
                return;
            }

            vibrationSignal = value;
            OnPropertyChanged(nameof(VibrationSignal));
            // Validation runs only when the reference changes. Clearing the signal to null also
            // re-runs it, so any override must accept null.
            ValidateVibration(vibrationSignal);
        }
    }

    /// <summary>
    ///     Gets or sets the strobe/optical signal captured from the balancing device.
    /// </summary>
    public SignalF? StrobeSignal
    {
        get => strobeSignal;
        set
        {
            if (Equals(value, strobeSignal))
            {
                return;
            }

            strobeSignal = value;
            OnPropertyChanged(nameof(StrobeSignal));
            ValidateStrobe(strobeSignal);
        }
    }

    /// <summary>
    ///     Gets or sets the Fast Fourier Transform (FFT) signal captured from the balancing device.
    /// </summary>
    public SignalF? FFTSignal
    {
        get => fftSignal;
        set
        {
            if (Equals(value, fftSignal))
            {
                return;
            }

            fftSignal = value;
            OnPropertyChanged(nameof(FFTSignal));
        }
    }

    /// <summary>
    ///     Gets or sets the step controller that manages the sequential workflow of the propshaft balancing procedure.
    /// </summary>
    public StepController StepController
    {
        get => stepController;
        internal set => stepController = value;
    }

    /// <summary>
    ///     Gets the function used to invoke actions on the UI thread.
    /// </summary>
    /// <returns>The action delegate for invoking operations on the UI thread.</returns>
    internal Action<Action> GetInvokeOnUiThreadFunction() => invokeOnUiThreadFunction;

    /// <summary>
    ///     Gets the method used to record speed measurements during the balancing procedure.
    /// </summary>
    /// <returns>The method for recording speed data.</returns>
    internal Action<double, double>? GetRecordSpeedMethod() => recordSpeedMethod;

    /// <summary>
    ///     Sets the speed recording method to use for capturing speed data.
    /// </summary>
    /// <param name="value">The method to record speed measurements.</param>
    internal void SetRecordSpeedMethod(Action<double, double>? value) => recordSpeedMethod = value;

    /// <summary>
    ///     Gets a value indicating whether the current RPM is within the desired range specified in the configuration.
    /// </summary>
    protected virtual bool WithinRpmRange => CurrentRPM > Config.DesiredRPM - (Config.DesiredRPMRange / 2)
                                             && CurrentRPM < Config.DesiredRPM + (Config.DesiredRPMRange / 2);

    /// <summary>
    ///     Gets the weight placement strategy used to calculate correction weight positions.
    /// </summary>
    protected IWeightPlacement WeightPlacement => weightPlacement;

    #endregion

    #region Abstract Methods and Properties

    /// <summary>
    ///     When implemented in a derived class, configures the balancing device using the specified converter instance.
    /// </summary>
    /// <param name="converter">The converter instance used to communicate with the balancing device.</param>
    public abstract void SetupDevice(IConverter converter);

    /// <summary>
    ///     When implemented in a derived class, gets a value indicating whether print data is available from the completed
    ///     balance measurement.
    /// </summary>
    public abstract bool HasPrintData { get; }

    /// <summary>
    ///     When implemented in a derived class, gets a value indicating whether printing is supported.
    /// </summary>
    public abstract bool PrintingSupported { get; }

    /// <summary>
    ///     When implemented in a derived class, gets the print result containing formatted output suitable for rendering to a
    ///     PDF or printer.
    /// </summary>
    public abstract BalancingPrintResult PrintResult { get; }

    /// <summary>
    ///     When implemented in a derived class, processes incoming data from the balancing device and performs balance
    ///     analysis.
    /// </summary>
    /// <param name="vibration">The raw vibration signal from the accelerometer.</param>
    /// <param name="vibration2">The filtered vibration signal from the digital filter.</param>
    /// <param name="strobe">The strobe/optical signal from the tachometer sensor.</param>
    protected abstract void DataReady(SignalF vibration,
                                      SignalF vibration2,
                                      SignalF strobe);

    #endregion

    #region IDisposable Implementation

    /// <summary>
    ///     Releases all resources used by the <see cref="BaseBalanceAnalyser" />.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    ///     Releases the unmanaged resources used by the <see cref="BaseBalanceAnalyser" />.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Set first, so that OnNewData work already queued or running returns early instead of
            // processing data during teardown.
            isDisposing = true;

            var ctlr = Controller;
            // Going through the setter detaches the handlers and stops the controller. Dispose is
            // called only afterwards, on the captured reference. There is no finalizer, so
            // disposing false does nothing.
            Controller = null;

            ctlr?.Dispose();
        }
    }

    #endregion

    /// <summary>
    ///     Validates the vibration signal and updates the <see cref="VibrationSignalValid" /> property accordingly.
    /// </summary>
    /// <remarks>
    ///     Derived classes may override this at any point to implement thread safe, custom-specific validation.
    /// </remarks>
    /// <param name="vibrationSignal">The vibration signal to validate.</param>
    protected virtual void ValidateVibration(SignalF? vibrationSignal)
    {
        /* no op here but available for derived classes to override */
    }

    /// <summary>
    ///     Validates the strobe signal and updates the StrobeSignalValid property accordingly.
    /// </summary>
    /// <remarks>
    ///     Derived classes may override this at any point to implement thread safe, custom-specific validation.
    /// </remarks>
    /// <param name="optoSignal">The strobe signal to validate.</param>
    protected virtual void ValidateStrobe(SignalF? optoSignal)
    {
        // Also called with null when a disconnect clears StrobeSignal.
        StrobeSignalValid = CircularBufferRPMEstimator.IsStrobeSignalValid(optoSignal);
    }

    /// <summary>
    ///     Raises the <see cref="PropertyChanged" /> event for the specified property on the UI thread.
    /// </summary>
    /// <param name="propertyName">The name of the property that has changed.</param>
    protected virtual void OnPropertyChanged(string propertyName)
    {
        // The handler is captured once, so an unsubscribe between the null check and the call
        // cannot leave it null.
        var propertyHandler = propertyChangedHandler;
        if (propertyHandler == null)
        {
            return;
        }

        // Without a marshalling function, listeners are called on whichever thread changed the
        // property, often a pool thread. With one, they are queued to the UI thread.
        if (GetInvokeOnUiThreadFunction() is null)
        {
            propertyHandler(this, new PropertyChangedEventArgs(propertyName));
        }
        else
        {
            GetInvokeOnUiThreadFunction()(() => propertyHandler(this, new PropertyChangedEventArgs(propertyName)));
        }
    }

    /// <summary>
    ///     Executes the post-construction setup logic required after the analyser instance has been fully constructed.
    /// </summary>
    /// <remarks>
    ///     This method must be called after instance construction. It indicates the controller is ready to
    ///     use, preventing issues where the controller may not be initialized during construction. Any derived class should
    ///     be called from the factory method, and not within the constructor.
    /// </remarks>
    protected virtual void InstanceConstructionComplete()
    {
        // Must be called exactly once, after the most-derived constructor has finished. Later
        // calls find isMainControl already true and do nothing.
        using (dataLock.EnterScope())
        {
            if (!isMainControl)
            {
                isMainControl = true;
                // Starts the controller only if one was assigned during construction. If none was,
                // the next Controller assignment starts it directly.
                if (isMainControlSpecified)
                {
                    isMainControlSpecified = false;
                    if (!isDisposing)
                    {
                        Controller?.StartController();
                    }
                }
            }
        }
    }

    /// <summary>
    ///     Resets the balance analyser, clearing all progress and returning to initial state.
    /// </summary>
    public void Reset()
    {
        StepController.Reset();
    }

    /// <summary>
    ///     Plays an audible beep to indicate successful data capture, rate-limited to once per second.
    /// </summary>
    private static void BeepCapture()
    {
        // Thread-safe rate limiting using a stopwatch
        using (LOCK.EnterScope())
        {
            // The very first call always beeps, because the stopwatch does not exist yet. After
            // that, beeps closer than one second apart are dropped, not queued.
            if (STOP_WATCH != null && STOP_WATCH.Elapsed < TimeSpan.FromSeconds(1))
            {
                return; // Too soon since last beep
            }

            // The stopwatch is restarted only after a beep is played, so the one-second window is
            // measured from the last beep.
            SystemSounds.Beep.Play();
            STOP_WATCH ??= new Stopwatch();
            STOP_WATCH.Stop();
            STOP_WATCH.Reset();
            STOP_WATCH.Start();
        }
    }

    /// <summary>
    ///     Handles changes to the device connection state.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Event data containing information about the connection state.</param>
    private void ConnectionStatusChanged(object? sender, EventArgs e)
    {
        using (dataLock.EnterScope())
        {
            // Runs for the controller's Disconnected event. Live readings are cleared under
            // dataLock, so a DataReady already in progress finishes before they are reset.
            CurrentRPM           = 0;
            VibrationSignal      = null;
            VibrationSignalValid = false;
            StrobeSignalValid    = false;
            StrobeSignal         = null;
            FFTSignal            = null;

            // Only the uncorrected vector is dropped. Static and fully corrected results survive a
            // disconnect. The dictionary is changed in place, so no CurrentPhasePoints change
            // notification is raised.
            CurrentPhasePoints.Remove(BalancingVectorType.Uncorrected);
        }
    }

    /// <summary>
    ///     Plays the capture beep depending on the current validity of the vibration and strobe signals.
    /// </summary>
    private void RefreshResults()
    {
        // A valid strobe is required only for configurations that implement IStrobeBalanceConfig;
        // any other configuration beeps on vibration validity alone.
        if (!(VibrationSignalValid && (StrobeSignalValid || Config is not IStrobeBalanceConfig)))
        {
            return;
        }

        BeepCapture();
    }

    /// <summary>
    ///     Receives new data from the balancing device and processes it on a worker thread.
    /// </summary>
    private void OnNewData(SignalF vibration, SignalF vibration2, SignalF strobe)
    {
        // The disposing flag is checked three times: before queuing, when the worker starts, and
        // again under dataLock. Dispose can begin between any of these points.
        if (isDisposing)
        {
            return;
        }

        ThreadPool.StartNew(_ =>
                            {
                                if (isDisposing)
                                {
                                    return;
                                }

                                // Set before the refresh methods run, so their setters have
                                // already updated the validity flags for this frame. These
                                // assignments are made outside dataLock.
                                VibrationSignal = vibration;
                                StrobeSignal    = strobe;
                                foreach (var method in RefreshMethods)
                                {
                                    method();
                                }

                                // DataReady and OnResultsChanged run serially under dataLock.
                                // Concurrent frames, controller swaps and disconnect resets cannot
                                // interleave with an analysis step.
                                using (dataLock.EnterScope())
                                {
                                    if (isDisposing)
                                    {
                                        return;
                                    }

                                    DataReady(vibration, vibration2, strobe);
                                    OnResultsChanged();
                                }
                            },
                            nameof(DataReady),
                            null);
    }
}
