/*
 * A wizard-stage view model that follows a diagnostic interface's connection to a vehicle and
 * turns the tach controller's events into display strings and flags. The constructor copies the
 * controller's input type, subscribes to its events and runs the handler-changed logic once, so a
 * communication handler that already exists is attached at once. Each handler swap detaches the
 * old handler's events, resets the name, VIN and state message, then attaches the new handler and
 * replays its values. ConnectVci starts a one-shot timer; reaching a connected state stops it, and
 * expiry sets TimeoutError.
 */
using System.Timers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;
using Velbebex.Automotive.OBD;
using Velbebex.Common;
using Timer = System.Timers.Timer;

namespace NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;

public sealed partial class DiagnosticConnectStageViewModel : ObservableObject, IDisposable
{
    #region Fields

    /// <summary>
    /// One-shot timeout for a connect attempt. With AutoReset false, Elapsed fires at most once per
    /// Start. Without a SynchronizingObject it fires on a thread-pool thread, so TimeoutError can
    /// change off the UI thread.
    /// </summary>
    private readonly Timer _timer;
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// The handler whose three events are currently subscribed, kept so they can be detached when
    /// the controller swaps handlers.
    /// </summary>
    private VciCommunicationHandler? _communicationHandler;
    private bool _isDisposed;
    /// <summary>
    /// Backing field for Connected. It is written only through the setter, so the timer and VIN
    /// side effects always run.
    /// </summary>
    private bool _isDeviceConnected;

    #endregion

    #region Constructors

    public DiagnosticConnectStageViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _timer = new Timer { Interval = ConstantProvider.itk(8), AutoReset = false };

        var tachometerController = serviceProvider.GetRequiredService<ITachController>();
        TachometerInputType = tachometerController.TachometerInputType;
        tachometerController.TachInputChanged += TachometerController_TachInputChanged;
        tachometerController.VciCommunicationHandlerChanged += TachometerController_VciCommunicationHandlerChanged;
        // Called by hand with the controller as sender, so a handler that is already present is
        // hooked and its state is shown before any swap event arrives.
        TachometerController_VciCommunicationHandlerChanged(tachometerController, EventArgs.Empty);
        _timer.Elapsed += Timer_Elapsed;
    }

    #endregion

    #region Properties

    public bool StageRequired
        => TachometerInputType == TachInputType.Absent;

    [ObservableProperty]
    public partial bool TimeoutError { get; private set; }

    [ObservableProperty]
    public partial TachInputType TachometerInputType { get; private set; }

    /// <summary>
    /// ConnectionStatusMessage is notified too, because that message embeds the name while
    /// connected.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ConnectionStatusMessage))]
    public partial string VciName { get; private set; } = string.Empty;

    [ObservableProperty]
    public partial string VehicleIdentificationNumber { get; private set; } = Resources.VinNotFound;

    [ObservableProperty]
    public partial string MachineStateMessage { get; private set; } = string.Empty;

    /// <summary>
    /// For example, with Connected true and VciName "X", this gives "X", a space and the
    /// device-found text. While disconnected the name is ignored.
    /// </summary>
    public string ConnectionStatusMessage
        => Connected ? VciName + Resources.Space + Resources.DiagnosticDeviceFound : Resources.SearchingForDiagnosticProgress;

    public bool Connected
    {
        get => _isDeviceConnected;
        // Acts only on a real change. Becoming true stops the timeout timer, so a success cancels
        // the pending TimeoutError. Becoming false resets the VIN to the not-found text. Both
        // notifications are raised by hand because this is not a generated observable property.
        private set
        {
            if (_isDeviceConnected != value)
            {
                _isDeviceConnected = value;
                if (value)
                    _timer.Stop();
                else
                    VehicleIdentificationNumber = Resources.VinNotFound;
                OnPropertyChanged(nameof(Connected));
                OnPropertyChanged(nameof(ConnectionStatusMessage));
            }
        }
    }

    #endregion

    #region Methods

    public void Dispose()
    {
        // The flag makes repeated calls no-ops. The controller is resolved again, and
        // unsubscribing only takes effect if the provider returns the same instance the
        // constructor subscribed to.
        if (!_isDisposed)
        {
            ITachController tachometerController = _serviceProvider.GetRequiredService<ITachController>();
            tachometerController.VciCommunicationHandlerChanged -= TachometerController_VciCommunicationHandlerChanged;
            tachometerController.TachInputChanged -= TachometerController_TachInputChanged;
            _timer.Elapsed -= Timer_Elapsed;
            _timer?.Dispose();
            _isDisposed = true;
        }
    }

    [RelayCommand]
    private void ConnectVci()
    {
        // The controller is disconnected before connecting, so each press restarts from scratch.
        // TimeoutError is cleared before the timer starts, so an old timeout is hidden until this
        // attempt expires.
        Tracer.WriteInfo(Resources.CheckingCableConnectProgress, nameof(DiagnosticConnectStageViewModel));
        ITachController tachometerController = _serviceProvider.GetRequiredService<ITachController>();
        tachometerController.DisconnectVci();
        tachometerController.ConnectVci();
        TimeoutError = false;
        _timer.Start();
    }

    [RelayCommand]
    private void DisconnectVci()
    {
        Tracer.WriteInfo(Resources.ConnectRestart, nameof(DiagnosticConnectStageViewModel));
        ITachController tachometerController = _serviceProvider.GetRequiredService<ITachController>();
        // The error is cleared and the timer stopped before disconnecting, so an abandoned attempt
        // cannot report a timeout later.
        TimeoutError = false;
        _timer.Stop();
        tachometerController.DisconnectVci();
    }

    private void TachometerController_TachInputChanged(object? sender, EventArgs e)
    {
        // Raises from any sender other than an ITachController are ignored.
        if (sender is ITachController tachometerController)
        {
            TachometerInputType = tachometerController.TachometerInputType;
        }
    }

    private void TachometerController_VciCommunicationHandlerChanged(object? sender, EventArgs e)
    {
        if (sender is ITachController tachometerController)
        {
            // Detach the previous handler first, so its later events cannot overwrite values shown
            // for the new one.
            if (_communicationHandler is not null)
            {
                _communicationHandler.VciDeviceNameChanged -= VciCommunicationHandler_VciDeviceNameChanged;
                _communicationHandler.VehicleIdentificationNumberChanged -= VciCommunicationHandler_VehicleIdentificationNumberChanged;
                _communicationHandler.VciStateMachineStateChanged -= VciCommunicationHandler_VciStateMachineStateChanged;
                VciName = string.Empty;
                VehicleIdentificationNumber = Resources.VinNotFound;
                MachineStateMessage = Resources.DiagnosticDeviceNotDetected;
            }
            // This may be null when the controller has no handler; then nothing is attached.
            _communicationHandler = tachometerController.VciCommunicationHandler;
            if (_communicationHandler is not null)
            {
                _communicationHandler.VciDeviceNameChanged += VciCommunicationHandler_VciDeviceNameChanged;
                _communicationHandler.VehicleIdentificationNumberChanged += VciCommunicationHandler_VehicleIdentificationNumberChanged;
                _communicationHandler.VciStateMachineStateChanged += VciCommunicationHandler_VciStateMachineStateChanged;
                // Replay the current name and VIN, because the events only report later changes.
                VciCommunicationHandler_VciDeviceNameChanged(_communicationHandler, EventArgs.Empty);
                VciCommunicationHandler_VehicleIdentificationNumberChanged(_communicationHandler, EventArgs.Empty);
            }
            // Runs even when the handler is null. A null sender fails the type test, so the else
            // branch marks the stage disconnected.
            VciCommunicationHandler_VciStateMachineStateChanged(_communicationHandler, EventArgs.Empty);
        }
    }

    private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        // Only raises the flag. A connection that succeeds first has already stopped the timer
        // through the Connected setter.
        TimeoutError = true;
    }

    private void VciCommunicationHandler_VciDeviceNameChanged(object? sender, EventArgs e)
    {
        if (sender is VciCommunicationHandler vciCommunicationHandler)
        {
            VciName = vciCommunicationHandler.VciName;
        }
    }

    private void VciCommunicationHandler_VehicleIdentificationNumberChanged(object? sender, EventArgs e)
    {
        if (sender is VciCommunicationHandler vciCommunicationHandler)
        {
            string vin = vciCommunicationHandler.VehicleIdentificationNumber;
            // A null or empty VIN is shown as the not-found text rather than blank.
            VehicleIdentificationNumber = string.IsNullOrEmpty(vin) ? Resources.VinNotFound : vin;
        }
    }

    private void VciCommunicationHandler_VciStateMachineStateChanged(object? sender, EventArgs e)
    {
        if (sender is VciCommunicationHandler vciCommunicationHandler)
        {
            VciStateMachineState state = vciCommunicationHandler.StateMachineState;
            // Each state message is prefixed with VciName, except the interface-connecting state,
            // which uses a generic label. Unlisted states fall to the not-detected text.
            switch (state)
            {
                case VciStateMachineState.ConnectingToVehicleCommunicationInterface:
                    string applicationType = Resources.DiagnosticConnectStageView_VehicleCommunicationInterface;
                    MachineStateMessage = Resources.ScanToolConnecting + Resources.Colon + Resources.Space + applicationType;
                    break;
                case VciStateMachineState.ConnectingToVehicle:
                    MachineStateMessage = VciName + Resources.Colon + Resources.Space + Resources.DiagnosticDeviceConnectingToVehicle;
                    break;
                case VciStateMachineState.DetectingAvailableEcus:
                    MachineStateMessage = VciName + Resources.Colon + Resources.Space + Resources.DiagnosticDeviceDetectingEcus;
                    break;
                case VciStateMachineState.DetectingAvailablePids:
                    MachineStateMessage = VciName + Resources.Colon + Resources.Space + Resources.DiagnosticDeviceDetectingPids;
                    break;
                case VciStateMachineState.AcquireVin:
                    MachineStateMessage = VciName + Resources.Colon + Resources.Space + Resources.DiagnosticDeviceAcquiringVin;
                    break;
                case VciStateMachineState.Connected:
                    MachineStateMessage = VciName + Resources.Colon + Resources.Space + Resources.DiagnosticDeviceFound;
                    break;
                default:
                    MachineStateMessage = Resources.DiagnosticDeviceNotDetected;
                    break;
            }

            // Which states count as connected is decided by IsVehicleConnected, not by this
            // switch. A result of false also resets the VIN through the setter.
            Connected = VciCommunicationHandler.IsVehicleConnected(state);
        }
        else
        {
            Connected = false;
            MachineStateMessage = Resources.DiagnosticDeviceNotDetected;
        }
    }

    #endregion
}
