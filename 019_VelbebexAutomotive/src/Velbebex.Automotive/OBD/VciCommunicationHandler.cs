/*
 * Runs a background state machine that connects to a vehicle communication interface, then to the
 * vehicle, detects supported PIDs, ECUs and DIDs, reads the VIN, and then polls values, raising
 * events for each result. The constructor stores its settings and starts the loop task last. Each
 * pass of the loop first blocks until the scope, wizard and enabled events are all signaled, then
 * runs the handler for the current state. Exceptions of the known disconnect types move the state
 * back to a reconnect step, and every exception is logged and swallowed so the loop keeps going.
 * Public setters share data with the loop through locks, a volatile flag and the manual-reset
 * events. Dispose opens all three events so the loop can see its stop flag, and cancels the task
 * only as a last step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using QuavoRix;
using QuavoRix.EventTypes;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.Iso22900;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.ELM327;
using Velbebex.Automotive.Properties;
using Velbebex.Automotive.RP1210;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Common;
using Velbebex.VehicleCommunications;
using BrivaVik.Units;

namespace Velbebex.Automotive.OBD;

public sealed partial class VciCommunicationHandler : IDisposable
{
    #region Private Fields

    /// <summary>
    /// Guarded by listenersLockObj. Each listener gets CapturingListUpdated when it is added and
    /// again whenever the command list changes.
    /// </summary>
    private readonly List<IVciCommunicationHandlerListener> listeners;
    /// <summary>
    /// Serializes adding and removing listeners with the loop that notifies them, so the list is
    /// never changed while it is being enumerated.
    /// </summary>
    private readonly Lock listenersLockObj    = new();
    /// <summary>
    /// Guards access to the active command list in customObdiiStoringClass and the read-and-clear
    /// of shouldDiscardNextObdiiCommandList.
    /// </summary>
    private readonly Lock obdiiListLockObj    = new();
    /// <summary>
    /// Guards the PID library held by customObdiiStoringClass, which is separate from the active
    /// command list.
    /// </summary>
    private readonly Lock pidLibraryLockObj   = new();
    /// <summary>
    /// This is one of three gates, together with wizardComplete and scopeIsOpen. The loop only
    /// talks to the vehicle while all three are signaled. It starts unsignaled, so nothing is sent
    /// until a caller sets Enabled.
    /// </summary>
    private readonly ManualResetEvent enabled = new(false);
    /// <summary>
    /// Signaled or reset through SetWizardComplete. It starts unsignaled, so it blocks the loop at
    /// first.
    /// </summary>
    private readonly ManualResetEvent wizardComplete  = new(false);
    /// <summary>
    /// Signaled or reset through UpdateScopeConnectionOpen. It starts unsignaled, so it blocks the
    /// loop at first.
    /// </summary>
    private readonly ManualResetEvent scopeIsOpen     = new(false);
    /// <summary>
    /// Holds both the active command list and the PID library. Its CapturingListUpdated event is
    /// hooked in the constructor.
    /// </summary>
    private readonly CustomObdiiStoringClass customObdiiStoringClass;
    /// <summary>
    /// Passed to VIN acquisition and to the J1939 VIN retry.
    /// </summary>
    private readonly bool runningValvivelOemVersionOfApplication;
    /// <summary>
    /// A DeepClone copy taken in the constructor. It is passed to every
    /// ConnectToVehicleCommunicationInterface call.
    /// </summary>
    private readonly AdvancedConfiguration _advancedConfiguration;

    // Configuration
    private readonly VehicleType vehicleType;
    /// <summary>
    /// Opens the interface in ConnectToVci. Its descriptor name and protocol are also written to
    /// the log by Initialize.
    /// </summary>
    private readonly VciAndProtocol selectedVciAndProtocol;
    /// <summary>
    /// Its token is given to Task.Run and checked by the loop. Dispose cancels it only when the
    /// task is still running after the 3 second wait and no ELM method is executing.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource = new();
    /// <summary>
    /// Read by Dispose. When true, Dispose waits for the loop to finish instead of cancelling it.
    /// </summary>
    private readonly ValueReference<bool> isAttemptingToCancelObdiiMethods = new(false);
    /// <summary>
    /// Volatile because it is set from caller threads and from the list-updated event, and read by
    /// the polling loop. When true, the loop drops the rest of its current list and picks up the
    /// new active list.
    /// </summary>
    private volatile bool shouldDiscardNextObdiiCommandList;
    /// <summary>
    /// Backing field for the VehicleIdentificationNumber property, which raises its event only when
    /// the value really changes.
    /// </summary>
    private string vehicleIdentificationNumber;
    /// <summary>
    /// Used for each connection attempt and pushed live to interfaces that implement
    /// IConfigurableScanInterval.
    /// </summary>
    private TimeSpan scanInterval;
    /// <summary>
    /// Passed to every VCI connection attempt.
    /// </summary>
    private Guid? requestedPduVehicle;
    /// <summary>
    /// Sent once at the start of every polling cycle, before the regular list. Its result is raised
    /// through NewLiveEditingPidValueReceived instead of NewPidValueReceived.
    /// </summary>
    private IObdiiPidLowerRequest liveTestingObdiiCommand;

    // Threads
    private Task readCommunicationValuesTask;
    /// <summary>
    /// The loop keeps running while this is true. StartVciHandler sets it true and Dispose sets it
    /// false. Both the loop and the polling cycle check it so they can exit early.
    /// </summary>
    private bool canStopReadCommunicationValuesTask;
    /// <summary>
    /// A clone of the units from SetRoadSpeedUnits. The loop applies it to the active command list
    /// while in the UpdateRoadSpeedUnits state.
    /// </summary>
    private UnitBase roadSpeedUnits;

    // State machine
    private VciStateMachineState stateMachineState;
    /// <summary>
    /// The state the loop returns to after it handles UpdateRoadSpeedUnits. SetRoadSpeedUnits never
    /// stores UpdateRoadSpeedUnits here, and HandleRoadSpeedUnitsStateActions throws if it ever
    /// does.
    /// </summary>
    private VciStateMachineState previousStateExcludingRoadSpeedUnitsSetState;

    /// <summary>
    /// Bit flags built once in the constructor. They are passed to the interface's AcquireVin and
    /// checked to decide whether J1939 VIN work happens.
    /// </summary>
    private VinAcquisitionMethods vinAcquisitionMethods = VinAcquisitionMethods.None;
    /// <summary>
    /// Index into VehicleType.Connections. It is advanced modulo the connection count after each
    /// connect attempt, so it always stays in range.
    /// </summary>
    private int nextVehicleTypeConnectionToTryIndex;
    /// <summary>
    /// Replaced only through SetVehicleCommunicationInterface, so the Disconnected subscription
    /// always follows the current interface.
    /// </summary>
    private IVehicleCommunicationInterface vehicleCommunicationInterface;

    #endregion

    #region Public Constructors

    /// <summary>
    ///     Instantiates a new OBD communication handler.
    /// </summary>
    public VciCommunicationHandler(VciCommunicationHandlerConstructorArguments arguments)
    {
        // Created before anything that could notify listeners.
        listeners = new List<IVciCommunicationHandlerListener>();
        scanInterval = arguments.ScanInterval;
        customObdiiStoringClass = arguments.CustomObdiiStoringClass;
        // Any change to the stored list sets the discard flag and notifies listeners through
        // IndividualListUpdateUpdated.
        customObdiiStoringClass.CapturingListUpdated += IndividualListUpdateUpdated;
        // The loop's first state, which opens the communication interface.
        StateMachineState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
        // Seeded with the initial state, so a road speed units change before any transition
        // returns the loop to connecting.
        previousStateExcludingRoadSpeedUnitsSetState = StateMachineState;
        runningValvivelOemVersionOfApplication = arguments.RunningValvivelOemVersionOfApplication;
        selectedVciAndProtocol = arguments.UserSelectedVciAndProtocol;
        vehicleType = arguments.VehicleType;
        RequestedPduVehicle = arguments.VehiclePduId;
        // Must run before StartVciHandler, because the loop's AcquireVin reads these flags.
        CreateVinAcquisitionMethods(arguments);
        Initialize();
        // Set before StartVciHandler, because ConnectToVci reads it from the background task.
        _advancedConfiguration = arguments.AdvancedConfiguration.DeepClone();
        if (runningValvivelOemVersionOfApplication)
        {
            Tracer.WriteInfo(nameof(Properties.Resources.RunWithCvnUpdateDisabled));
        }

        // Started last, so every field the loop reads is already assigned. The task then blocks
        // until all three gate events are signaled.
        StartVciHandler();
    }

    #endregion

    #region Public Events

    /// <summary>
    /// Raised on every real state change, on the thread that made the change, which is usually the
    /// background loop.
    /// </summary>
    public event EventHandler? VciStateMachineStateChanged;

    /// <summary>
    /// Raised after a connection attempt returns a non-null interface.
    /// </summary>
    public event EventHandler? VciDeviceNameChanged;

    /// <summary>
    /// Raised only when the VIN changes to a different string.
    /// </summary>
    public event EventHandler? VehicleIdentificationNumberChanged;

    public event EventHandler<J1939MessageUpdateEventArgs>? J1939MessageReceived;

    /// <summary>
    /// Carries engine speed and road speed values pushed by a VehicleConnection's handlers.
    /// </summary>
    public event EventHandler<Iso22900MessageUpdateEventArgs>? Iso22900DataReceived;

    /// <summary>
    /// Raised for each polled command and for each WWH-OBD or UDS DID response.
    /// </summary>
    public event EventHandler<PidValueEventArgs>? NewPidValueReceived;

    /// <summary>
    /// Raised only for the live testing command.
    /// </summary>
    public event EventHandler<PidValueEventArgs>? NewLiveEditingPidValueReceived;

    /// <summary>
    /// Forwarded from the current interface's Disconnected event.
    /// </summary>
    public event EventHandler? VciDeviceLostConnection;

    #endregion

    #region Public Properties

    public VehicleType VehicleType => vehicleType;

    // ----------------------------------------------------------------------
    public bool SupportsCustomPids =>
        GetVehicleCommunicationInterface() is not (J1939Interface or VehicleConnection);

    // ----------------------------------------------------------------------
    public string VciName => GetVehicleCommunicationInterface()?.Name ?? string.Empty;

    // ----------------------------------------------------------------------
    public string VehicleIdentificationNumber
    {
        get => vehicleIdentificationNumber;
        private set
        {
            // Ordinal equality, so null and an empty string count as different values and
            // switching between them raises the event.
            if (vehicleIdentificationNumber == value)
            {
                return;
            }

            vehicleIdentificationNumber = value;
            VehicleIdentificationNumberChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    // ----------------------------------------------------------------------
    public Connection? NextVehicleTypeConnectionToTry =>
        vehicleType != null && nextVehicleTypeConnectionToTryIndex < vehicleType.Connections.Count
            ? vehicleType.Connections[nextVehicleTypeConnectionToTryIndex]
            : null;

    // ----------------------------------------------------------------------
    public TimeSpan ScanInterval
    {
        get => scanInterval;
        set
        {
            // Skips the push to the interface when the value is unchanged.
            if (scanInterval == value)
            {
                return;
            }

            scanInterval = value;
            // Applies the new interval to a running interface immediately. The stored value is
            // also used for the next connection attempt.
            if (GetVehicleCommunicationInterface() is IConfigurableScanInterval configurableScanInterval)
            {
                configurableScanInterval.ScanInterval = value;
            }
        }
    }

    // ----------------------------------------------------------------------
    public Guid? RequestedPduVehicle
    {
        get => requestedPduVehicle;
        set => requestedPduVehicle = value;
    }

    // ----------------------------------------------------------------------
    public IObdiiPidLowerRequest LiveTestingObdiiCommand
    {
        get => liveTestingObdiiCommand;
        set => liveTestingObdiiCommand = value;
    }

    /// <summary>
    /// Read by the loop and by callers without a lock. The setter raises
    /// VciStateMachineStateChanged only when the value differs.
    /// </summary>
    public VciStateMachineState StateMachineState
    {
        get => stateMachineState;
        private set
        {
            if (stateMachineState != value)
            {
                stateMachineState = value;
                OnVciStateMachineStateChanged(stateMachineState);
            }
        }
    }

    #endregion

    #region Public Methods

    // ----------------------------------------------------------------------
    public bool IsVciConnected()
    {
        // Passes the current state to the overload that takes a state argument.
        return IsVciConnected(StateMachineState);
    }

    // ----------------------------------------------------------------------
    public bool IsVehicleConnected()
    {
        // The vehicle counts as connected only in the AcquireVin or Connected state.
        return IsVehicleConnected(StateMachineState);
    }

    // ----------------------------------------------------------------------
    public void MoveToNextVehicleTypeConnection()
    {
        // Wraps around. With 2 connections, index 1 goes back to 0. ConnectToVci also advances
        // this index after each attempt.
        if (vehicleType != null && vehicleType.Connections.Count > 0)
        {
            nextVehicleTypeConnectionToTryIndex =
                (nextVehicleTypeConnectionToTryIndex + 1) % vehicleType.Connections.Count;
        }
    }

    // ----------------------------------------------------------------------
    public ObdiiCommandList GetActiveObdiiCommands()
    {
        using Lock.Scope obdiiListScope = obdiiListLockObj.EnterScope();
        // Taken under obdiiListLockObj, the same lock the loop uses when it swaps lists.
        return customObdiiStoringClass.GetActiveCommandList();
    }

    // ----------------------------------------------------------------------
    public void SetActiveCommandList(ObdiiCommandList newCommandList)
    {
        using (obdiiListLockObj.EnterScope())
        {
            // The storing class's return value becomes the discard flag. The polling cycle checks
            // it before each command.
            shouldDiscardNextObdiiCommandList = customObdiiStoringClass.SetActiveCommandList(newCommandList);
        }

        // Called outside the lock. It sets the discard flag true and notifies every listener,
        // whatever SetActiveCommandList returned.
        IndividualListUpdateUpdated();
    }

    // ----------------------------------------------------------------------
    public ObdiiCommandList GetPidLibrary()
    {
        using Lock.Scope pidLibraryScope = pidLibraryLockObj.EnterScope();
        return customObdiiStoringClass.GetPidLibrary();
    }

    // ----------------------------------------------------------------------
    public void SetPidLibrary(ObdiiCommandList value)
    {
        using Lock.Scope pidLibraryScope = pidLibraryLockObj.EnterScope();
        // The library has its own lock, so updating it never blocks the active command list.
        customObdiiStoringClass.SetPidLibrary(value);
    }

    // ----------------------------------------------------------------------
    public void SetWizardComplete(bool value)
    {
        // Setting it lets the loop continue. Resetting it pauses the loop at its next WaitAll.
        if (value)
        {
            wizardComplete.Set();
        }
        else
        {
            wizardComplete.Reset();
        }
    }

    // ----------------------------------------------------------------------
    public void UpdateScopeConnectionOpen(bool value)
    {
        // Same gate behavior as SetWizardComplete, for the scope event.
        if (value)
        {
            scopeIsOpen.Set();
        }
        else
        {
            scopeIsOpen.Reset();
        }
    }

    // ----------------------------------------------------------------------
    public void AddObdiiListener(IVciCommunicationHandlerListener listener)
    {
        using Lock.Scope scope = listenersLockObj.EnterScope();
        listeners.Add(listener);
        // The listener is notified at once, while the lock is still held, so it starts from the
        // current list.
        listener.CapturingListUpdated();
    }

    // ----------------------------------------------------------------------
    public void RemoveEvents(IVciCommunicationHandlerListener listener)
    {
        using Lock.Scope scope = listenersLockObj.EnterScope();
        listeners.Remove(listener);
    }

    // ----------------------------------------------------------------------
    public void SetRoadSpeedUnits(UnitBase unitBase)
    {
        using (pidLibraryLockObj.EnterScope())
        {
            // The library is updated right away under its lock. The active command list is updated
            // later by the loop.
            customObdiiStoringClass.SetRoadSpeedUnitsForAllLibraryObjects(unitBase);
        }

        // Keeps the real state when two unit changes arrive before the loop runs. For example,
        // from Connected, a second call while in UpdateRoadSpeedUnits still leaves Connected as
        // the state to return to.
        if (StateMachineState != VciStateMachineState.UpdateRoadSpeedUnits)
        {
            previousStateExcludingRoadSpeedUnitsSetState = StateMachineState;
        }

        // The loop applies a clone, not the caller's object.
        roadSpeedUnits = (UnitBase)unitBase.Clone();
        // On its next pass the loop applies the units and then restores the saved state.
        StateMachineState = VciStateMachineState.UpdateRoadSpeedUnits;
    }

    // ----------------------------------------------------------------------
    public void ResetVisibility()
    {
        customObdiiStoringClass.ResetVisibility();
    }

    // ----------------------------------------------------------------------
    public void Dispose()
    {
        Trace.WriteLine("Dispose");
        // Cancels the ELM interface's shared cancellation source before anything else, to stop an
        // ELM call that may be in progress.
        ElmInterface.CancellationSource.Cancel();
        if (GetVehicleCommunicationInterface() is IConnectedVehicleCommunicationInterface connectedVci)
        {
            // Disconnects first, so a loop blocked on the device can fail out.
            connectedVci.Disconnect();
        }

        if (readCommunicationValuesTask != null && readCommunicationValuesTask.Status == TaskStatus.Running)
        {
            // Clearing the flag ends the while loop after the current pass. It also makes
            // HandleCommunication and the polling cycle return early.
            canStopReadCommunicationValuesTask = false;
            // Signals all three gates to wake a loop blocked in WaitAll, so it can see the cleared
            // flag.
            scopeIsOpen.Set();
            wizardComplete.Set();
            enabled.Set();
            TimeSpan timeOut = TimeSpan.FromSeconds(3);
            // Waits up to 3 seconds for the task to end on its own.
            readCommunicationValuesTask.Wait(timeOut);
            if (readCommunicationValuesTask.Status == TaskStatus.Running)
            {
                // While an ELM method is executing or cancellation of OBD methods is in progress,
                // Dispose waits longer instead of cancelling the token.
                if (ElmInterface.MethodExecuting || isAttemptingToCancelObdiiMethods.Value)
                {
                    WaitForReadCommunicationValuesTaskValuesTaskToFinish();
                }
                else
                {
                    Tracer.WriteWarning("Communication task did not stop in time, cancelling it.");
                    // The loop then throws OperationCanceledException at its next token check,
                    // which ends the task.
                    cancellationTokenSource.Cancel();
                }
            }
        }

        // Disposed, then detached, which also removes the Disconnected handler.
        GetVehicleCommunicationInterface()?.Dispose();
        SetVehicleCommunicationInterface(null);
        cancellationTokenSource?.Dispose();
        enabled?.Dispose();
        wizardComplete?.Dispose();
        scopeIsOpen?.Dispose();
        Trace.WriteLine("Dispose End");
    }

    #endregion

    #region Public Enabled Property

    // ----------------------------------------------------------------------
    public bool Enabled
    {
        // A zero timeout reads the event's state without blocking.
        get => enabled.WaitOne(0);
        set
        {
            if (value)
            {
                enabled.Set();
            }
            else
            {
                enabled.Reset();
            }
        }
    }

    #endregion

    #region Private Methods

    // ----------------------------------------------------------------------
    private bool TestingWizardAndOscopeAreNotOpen()
    {
        var events = new WaitHandle[] { scopeIsOpen, wizardComplete, enabled };
        // True only when all three events are signaled at this moment. The zero timeout means it
        // never blocks.
        return WaitHandle.WaitAll(events, 0, false);
    }

    // ----------------------------------------------------------------------
    private IVehicleCommunicationInterface? GetVehicleCommunicationInterface()
    {
        return vehicleCommunicationInterface;
    }

    // ----------------------------------------------------------------------
    private void SetVehicleCommunicationInterface(IVehicleCommunicationInterface? value)
    {
        // Returning early for the same instance avoids subscribing to Disconnected twice.
        if (vehicleCommunicationInterface == value)
        {
            return;
        }

        if (vehicleCommunicationInterface is IConnectedVehicleCommunicationInterface pastConnectedVci)
        {
            // Unhooked so an interface that is no longer current cannot raise
            // VciDeviceLostConnection.
            pastConnectedVci.Disconnected -= OnDeviceLostConnection;
        }

        vehicleCommunicationInterface = value;
        if (vehicleCommunicationInterface is not IConnectedVehicleCommunicationInterface connectedVci)
        {
            return;
        }

        // Only interfaces that implement IConnectedVehicleCommunicationInterface report lost
        // connections.
        connectedVci.Disconnected += OnDeviceLostConnection;
    }

    // ----------------------------------------------------------------------
    private bool VehicleCommunicationInterfaceIsJ1939()
    {
        return GetVehicleCommunicationInterface() is J1939Interface;
    }

    #endregion

    #region Event Handlers

    // ----------------------------------------------------------------------
    private void OnDeviceLostConnection(object? sender, EventArgs e)
    {
        // Raised with the handler as sender, not the interface.
        VciDeviceLostConnection?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    #region Public Static Helper Methods

    // ----------------------------------------------------------------------
    public static void TraceException(string line, Exception exception)
    {
        Tracer.WriteInfo(line);
        Tracer.WriteExceptionAsInfo(exception);
    }

    // ----------------------------------------------------------------------
    public static bool IsVehicleConnected(VciStateMachineState stateMachineState)
    {
        // Only AcquireVin and Connected count, so the VIN step already counts as connected to the
        // vehicle.
        return stateMachineState.In(VciStateMachineState.AcquireVin,
            VciStateMachineState.Connected);
    }

    // ----------------------------------------------------------------------
    public static string GetErrorMessageForResultState(ObdiiCustomResultState? errorState, string errorMessage,
        bool ignoreSuccess = true)
    {
        var actualErrorMessage = string.Empty;
        if (errorState == null)
        {
            // A null state gives the same generic message as the default case.
            return Properties.Resources.GetLocalizedString67();
        }

        switch (errorState)
        {
            case ObdiiCustomResultState.VehicleException:
            case ObdiiCustomResultState.CommunicationTimeout:
                // For these two states the caller's own message is returned unchanged.
                actualErrorMessage = errorMessage;
                break;
            case ObdiiCustomResultState.IsEmpty:
                actualErrorMessage = Properties.Resources.GetLocalizedString73();
                break;
            case ObdiiCustomResultState.IsNonPhysical:
                actualErrorMessage = Properties.Resources.GetLocalizedString83();
                break;
            case ObdiiCustomResultState.Success:
                // With the default ignoreSuccess = true, Success returns an empty string. Passing
                // false returns a success message instead.
                if (!ignoreSuccess)
                {
                    actualErrorMessage = Properties.Resources.GetLocalizedString72();
                }

                break;
            default:
                actualErrorMessage = Properties.Resources.GetLocalizedString67();
                break;
        }

        return actualErrorMessage;
    }

    #endregion

    #region More Private Methods

    // ----------------------------------------------------------------------
    private void Initialize()
    {
        // Logs the vehicle type name when one was given, otherwise the protocol.
        if (VehicleType != null)
        {
            Tracer.WriteInfo(Properties.Resources.usingSelectedVciWithSelectedProtocol +
                             selectedVciAndProtocol?.VehicleCommunicationInterfaceDescriptor?.DisplayName +
                             Properties.Resources._andName_ + VehicleType.Name + Properties.Resources._tryingToConnect);
        }
        else
        {
            Tracer.WriteInfo(Properties.Resources.usingSelectedVciWithSelectedProtocol +
                             selectedVciAndProtocol?.VehicleCommunicationInterfaceDescriptor?.DisplayName +
                             Properties.Resources._andName_ + selectedVciAndProtocol?.Protocol +
                             Properties.Resources._tryingToConnect);
        }
    }

    // ----------------------------------------------------------------------
    private void CreateVinAcquisitionMethods(VciCommunicationHandlerConstructorArguments arguments)
    {
        // Each enabled argument adds one flag. For example, enabling OBD-II and J1939 only gives
        // Obdii | J1939, and enabling none leaves None.
        var newVinAcquisitionMethods = VinAcquisitionMethods.None;
        if (arguments.ObdiiVinCaptureEnabled)
        {
            newVinAcquisitionMethods |= VinAcquisitionMethods.Obdii;
        }

        if (arguments.WwhObdVinCaptureEnabled)
        {
            newVinAcquisitionMethods |= VinAcquisitionMethods.WwhObd;
        }

        if (arguments.UdsOnCanVinCaptureEnabled)
        {
            newVinAcquisitionMethods |= VinAcquisitionMethods.UdsOnCan;
        }

        if (arguments.J1939VinCaptureEnabled)
        {
            newVinAcquisitionMethods |= VinAcquisitionMethods.J1939;
        }

        if (arguments.UdsPinOnCanCaptureEnabled)
        {
            newVinAcquisitionMethods |= VinAcquisitionMethods.UdsPinOnCan;
        }

        if (arguments.Kwp2000PinOnIso15765Enabled)
        {
            newVinAcquisitionMethods |= VinAcquisitionMethods.Kwp2000PinOnIso15765;
        }

        vinAcquisitionMethods = newVinAcquisitionMethods;
    }

    // ----------------------------------------------------------------------
    private bool VinAcquisitionMethodsContainsJ1939()
    {
        return vinAcquisitionMethods.HasFlag(VinAcquisitionMethods.J1939);
    }

    // ----------------------------------------------------------------------
    private ObdiiCommandList GetNextCommandListIfSetActiveListWasCalled()
    {
        // Null tells the caller to keep its current list.
        ObdiiCommandList nextCommandList = null;
        using (obdiiListLockObj.EnterScope())
        {
            // Read and cleared under the same lock SetActiveCommandList writes under, so a swap is
            // taken at most once.
            if (shouldDiscardNextObdiiCommandList)
            {
                // GetActiveObdiiCommands enters obdiiListLockObj again. This works because
                // System.Threading.Lock allows the owning thread to enter it again.
                nextCommandList = GetActiveObdiiCommands(); // If a new list was set, take it and clear the flag
                shouldDiscardNextObdiiCommandList = false;
            }
        }

        return nextCommandList;
    }

    // ----------------------------------------------------------------------
    private void IndividualListUpdateUpdated()
    {
        // Set before notifying, so the polling cycle drops the old list even if a listener is
        // slow.
        shouldDiscardNextObdiiCommandList = true;
        using Lock.Scope scope = listenersLockObj.EnterScope();
        // Enumerated under the listener lock so AddObdiiListener and RemoveEvents cannot change
        // the list mid-loop.
        var enumerator = listeners.GetEnumerator();
        while (enumerator.MoveNext())
        {
            enumerator.Current.CapturingListUpdated();
        }
    }

    // ----------------------------------------------------------------------
    private void OnNewPidValue(IObdiiPidLowerRequest obdiiPidLowerRequest)
    {
        // Copied to a local so an unsubscribe between the check and the call cannot leave a null
        // delegate.
        var newPidValueReceivedEventArgs = NewPidValueReceived;
        if (newPidValueReceivedEventArgs == null)
        {
            return;
        }

        newPidValueReceivedEventArgs(this, new PidValueEventArgs(obdiiPidLowerRequest));
    }

    // ----------------------------------------------------------------------
    private void OnVciStateMachineStateChanged(VciStateMachineState newVciStateMachineState)
    {
        VciStateMachineStateChanged?.Invoke(this, EventArgs.Empty);
        Tracer.WriteVerbose($"{nameof(VciCommunicationHandler)}.VciStateMachineState = {newVciStateMachineState}");
    }

    #endregion

    #region Private Methods - Communication Loop

    // ----------------------------------------------------------------------
    private void StartVciHandler()
    {
        // Must be true before the task starts, otherwise the while loop would exit immediately.
        canStopReadCommunicationValuesTask = true;
        // If the token is already cancelled, Task.Run does not start the loop.
        readCommunicationValuesTask = Task.Run(RunCommunicationLoop, cancellationTokenSource.Token);
    }

    // ----------------------------------------------------------------------
    private void CommunicationValuesLoop(CancellationToken cancellationToken)
    {
        Tracer.WriteInfo(Properties.Resources.ObdiiHandlerTaskEnterCommunicationLoop);
        // Initial snapshot. HandleCommunication replaces it through ref when a new list is picked
        // up mid-cycle.
        var obdiiCommandList = GetActiveObdiiCommands();
        while (canStopReadCommunicationValuesTask)
        {
            // Cancellation is checked here, outside HandleCommunication's catch-all, so the throw
            // ends the task instead of being swallowed.
            cancellationToken.ThrowIfCancellationRequested();
            HandleCommunication(ref obdiiCommandList, cancellationToken);
        }
    }

    // ----------------------------------------------------------------------
    private void HandleCommunication(ref ObdiiCommandList obdiiCommandList, CancellationToken cancelToken)
    {
        try
        {
            try
            {
                // Blocks without a timeout until all three gates are signaled.
                WaitForOscopeBeforeCommunicating();
                // Dispose clears the flag and then signals the gates, so this return skips any
                // further device work.
                if (!canStopReadCommunicationValuesTask)
                {
                    return;
                }

                // Handled before the switch, so the state it restores is the one the switch
                // dispatches on.
                HandleRoadSpeedUnitsStateActions(obdiiCommandList);
                if (StateMachineState != VciStateMachineState.ConnectingToVehicleCommunicationInterface)
                {
                    // Uses & rather than &&, so all three waits run, each for up to 1 second. The
                    // gates were just found signaled, so this is false only if one was reset in
                    // the meantime. In that case the vehicle connection is restarted.
                    var handled = scopeIsOpen.WaitOne(1000) & wizardComplete.WaitOne(1000) & enabled.WaitOne(
                        1000);
                    if (!handled)
                    {
                        StateMachineState = VciStateMachineState.ConnectingToVehicle;
                    }
                }

                // A missing interface forces a reconnect whatever the current state.
                if (vehicleCommunicationInterface == null)
                {
                    StateMachineState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
                }

                // A cancellation thrown here is caught by the outer catch. The loop's own token
                // check then ends the task.
                cancelToken.ThrowIfCancellationRequested();
                switch (StateMachineState)
                {
                    case VciStateMachineState.ConnectingToVehicleCommunicationInterface:
                        ConnectToVci();
                        break;
                    case VciStateMachineState.ConnectingToVehicle:
                        ConnectToVehicle();
                        break;
                    case VciStateMachineState.QuerySupportedPids:
                        DetectObdiiSupportedPids();
                        break;
                    case VciStateMachineState.DetectingAvailableEcus:
                        DetectAvailableEcus();
                        break;
                    case VciStateMachineState.DetectingAvailablePids:
                        DetectAvailablePids();
                        break;
                    case VciStateMachineState.AcquireVin:
                        AcquireVin();
                        // The state moves to Connected even when AcquireVin returned early.
                        StateMachineState = VciStateMachineState.Connected;
                        break;
                    case VciStateMachineState.Connected:
                        // The gates are checked again, because a caller may have reset one since
                        // the wait at the top.
                        if (canStopReadCommunicationValuesTask && TestingWizardAndOscopeAreNotOpen())
                        {
                            CallReadCommunication(ref obdiiCommandList);
                        }

                        break;
                    case VciStateMachineState.VehicleDisconnected:
                        CallControllerClose();
                        // Keeps the interface open, only resets vehicle-level state, and then
                        // retries the vehicle.
                        StateMachineState = VciStateMachineState.ConnectingToVehicle;
                        break;
                    case VciStateMachineState.VehicleCommunicationInterfaceDisconnected:
                        CallControllerReset();
                        // After the interface is disposed, the next pass opens a new one.
                        StateMachineState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
                        break;
                }
            }
            catch (ObdiiVehicleNotConnectedException)
            {
                StateMachineState = VciStateMachineState.VehicleDisconnected;
                // Rethrown so the outer catch logs it. The next pass then runs the
                // VehicleDisconnected handling.
                throw;
            }
            catch (PassThruException)
            {
                // This exception, the ELM protocol exception and the J1939 disconnect exception
                // mean the interface itself is gone, so it is reset and reopened.
                StateMachineState = VciStateMachineState.VehicleCommunicationInterfaceDisconnected;
                throw;
            }
            catch (ElmProtocolException)
            {
                StateMachineState = VciStateMachineState.VehicleCommunicationInterfaceDisconnected;
                throw;
            }
            catch (J1939DeviceDisconnectedException)
            {
                StateMachineState = VciStateMachineState.VehicleCommunicationInterfaceDisconnected;
                throw;
            }
            catch (VehicleMessagingException)
            {
                StateMachineState = VciStateMachineState.VehicleDisconnected;
                throw;
            }
        }
        catch (Exception exception)
        {
            // Every exception is logged and swallowed so the loop keeps running. The
            // failed-response counters of the current list are then reset to zero.
            TraceException(exception.Message, exception);
            obdiiCommandList.SetFailedResponsesPropertyToZeroForAllCommandObjects();
        }
    }

    // ----------------------------------------------------------------------
    private void CallControllerReset()
    {
        // Clearing the VIN raises VehicleIdentificationNumberChanged when one had been read.
        VehicleIdentificationNumber = string.Empty;
        if (vehicleCommunicationInterface is ObdiiVehicleCommunicationInterface obdiiVehicleCommunicationInterface)
        {
            // An OBD-II interface only has its PID support reset. Other connected interfaces are
            // disconnected.
            obdiiVehicleCommunicationInterface.ResetPidSupport();
        }
        else if (vehicleCommunicationInterface
                 is IConnectedVehicleCommunicationInterface connectedVehicleCommunicationInterface)
        {
            connectedVehicleCommunicationInterface.Disconnect();
        }

        // The interface is then disposed and detached either way.
        CallRp1210DisconnectDeviceWithoutStateCheck();
    }

    // ----------------------------------------------------------------------
    private void CallControllerClose()
    {
        // OBD-II only resets PID support, and a VehicleConnection only stops scanning. The
        // interface stays open in both cases.
        if (vehicleCommunicationInterface is ObdiiVehicleCommunicationInterface obdiiVehicleCommunicationInterface)
        {
            obdiiVehicleCommunicationInterface.ResetPidSupport();
            return;
        }

        if (vehicleCommunicationInterface is VehicleConnection vehicleConnection)
        {
            vehicleConnection.StopScanning();
        }
    }

    // ----------------------------------------------------------------------
    private void CallReadCommunication(ref ObdiiCommandList obdiiCommandList)
    {
        // A VehicleConnection pushes its values through the speed handlers, so it only needs
        // scanning to be started once.
        if (vehicleCommunicationInterface is VehicleConnection vehicleConnection)
        {
            if (!vehicleConnection.IsScanning())
            {
                vehicleConnection.StartScanning();
            }

            return;
        }

        if (vehicleCommunicationInterface is J1939Interface j1939Interface)
        {
            ReadJ1939Values(j1939Interface);
            // The J1939 VIN request is retried only when J1939 VIN capture is enabled.
            if (VinAcquisitionMethodsContainsJ1939())
            {
                j1939Interface.RetrySendingRequestForVinIfNeeded(runningValvivelOemVersionOfApplication);
            }

            return;
        }

        if (vehicleCommunicationInterface is PassThruVehicleInterface passThruVehicleInterface)
        {
            // PassThru interfaces check WWH-OBD first, then UDS. A PassThru interface using
            // neither falls through to OBD-II polling.
            if (passThruVehicleInterface.UsesWwhObd())
            {
                PublishWwhObdDidResponses(passThruVehicleInterface);
                return;
            }

            if (passThruVehicleInterface.UsesUdsProtocol())
            {
                PublishUdsDidResponses(passThruVehicleInterface);
                return;
            }
        }

        // AttemptToWriteDataRequest does nothing unless the interface is an
        // ObdiiVehicleCommunicationInterface.
        ReadObdiiValues(ref obdiiCommandList);
    }

    // ----------------------------------------------------------------------
    private void ReadObdiiValues(ref ObdiiCommandList obdiiCommandList)
    {
        // The returned list replaces the caller's when SetActiveCommandList was called during the
        // cycle.
        obdiiCommandList = ParseAndExecuteTestingWizardCustomCommand(obdiiCommandList);
    }

    // ----------------------------------------------------------------------
    private void AcquireVin()
    {
        if (vehicleCommunicationInterface == null)
        {
            return;
        }

        // A J1939 interface reads the VIN only when the J1939 method is enabled.
        if (VehicleCommunicationInterfaceIsJ1939() && !VinAcquisitionMethodsContainsJ1939())
        {
            return;
        }

        vehicleCommunicationInterface.AcquireVin(vinAcquisitionMethods, runningValvivelOemVersionOfApplication);
        // Interfaces that raise VinChanged update the VIN through VciDeviceOfOnVinChanged. All
        // others are read once here.
        if (vehicleCommunicationInterface is not INotifyVinChanged)
        {
            VehicleIdentificationNumber = vehicleCommunicationInterface.VehicleIdentificationNumber;
        }
    }

    // ----------------------------------------------------------------------
    private void DetectAvailablePids()
    {
        // The state stays here while DetectSupportedDids returns true, so detection repeats each
        // pass. Any non-PassThru interface goes straight to AcquireVin.
        if (vehicleCommunicationInterface is not PassThruVehicleInterface passThruVehicleInterface ||
            !passThruVehicleInterface.DetectSupportedDids())
        {
            StateMachineState = VciStateMachineState.AcquireVin;
        }
    }

    // ----------------------------------------------------------------------
    private void DetectAvailableEcus()
    {
        // The state stays here while TryDetectPids returns true. Any non-PassThru interface moves
        // on to DID detection.
        if (vehicleCommunicationInterface is not PassThruVehicleInterface passThruVehicleInterface ||
            !passThruVehicleInterface.TryDetectPids())
        {
            StateMachineState = VciStateMachineState.DetectingAvailablePids;
        }
    }

    // ----------------------------------------------------------------------
    private void DetectObdiiSupportedPids()
    {
        // Only OBD-II interfaces have PID support checks. Any other interface goes straight to VIN
        // acquisition.
        if (vehicleCommunicationInterface is not ObdiiVehicleCommunicationInterface obdiiCommunicationInterface)
        {
            StateMachineState = VciStateMachineState.AcquireVin;
            return;
        }

        // One batch of checks runs per pass, so the loop can react to gates and state changes
        // between batches.
        obdiiCommunicationInterface.CheckSupportForMorePids();
        if (obdiiCommunicationInterface.AllPidSupportChecksAreComplete)
        {
            StateMachineState = VciStateMachineState.AcquireVin;
        }
    }

    // ----------------------------------------------------------------------
    private void ConnectToVci()
    {
        // No connection is attempted unless all three gates are signaled.
        if (!TestingWizardAndOscopeAreNotOpen())
        {
            return;
        }

        var connectionTimer = Stopwatch.StartNew();
        // Connects with the currently selected vehicle connection, the configuration copy, the PDU
        // vehicle id and the scan interval.
        SetVehicleCommunicationInterface(selectedVciAndProtocol.ConnectToVehicleCommunicationInterface(
            _advancedConfiguration, NextVehicleTypeConnectionToTry, RequestedPduVehicle, ScanInterval));
        // The index advances whether or not the attempt worked, so repeated attempts cycle through
        // the connections. With 3 connections, index 2 wraps to 0.
        if (VehicleType != null && VehicleType.Connections.Count > 0)
        {
            nextVehicleTypeConnectionToTryIndex =
                (nextVehicleTypeConnectionToTryIndex + 1) % VehicleType.Connections.Count;
        }

        if (vehicleCommunicationInterface != null)
        {
            if (vehicleCommunicationInterface is INotifyVinChanged notifyVinChanged)
            {
                // VIN updates from this interface arrive through its event, not through the
                // AcquireVin read.
                notifyVinChanged.VinChanged += VciDeviceOfOnVinChanged;
            }

            if (vehicleCommunicationInterface is VehicleConnection vehicleConnection)
            {
                vehicleConnection.AddRoadSpeedHandler(OnRoadSpeedCaptured);
                vehicleConnection.AddEngineSpeedHandler(OnEngineSpeedCaptured);
            }

            // Raised so listeners can read the new VciName.
            VciDeviceNameChanged?.Invoke(this, EventArgs.Empty);
            StateMachineState = VciStateMachineState.ConnectingToVehicle;
            return;
        }

        // An attempt that already took 2 seconds or more is retried at once. A faster failure, for
        // example after 300 ms, sleeps 2000 ms before the next pass.
        if (connectionTimer.ElapsedMilliseconds >= 2000)
        {
            return;
        }

        Thread.Sleep(2000); // Give the device some time to reset.
    }

    // ----------------------------------------------------------------------
    private void OnEngineSpeedCaptured(object? sender, ValueCapturedEventArgs<double> valueCapturedEventArgs)
    {
        // Wraps the captured value with the EngineSpeed data type.
        Iso22900DataReceived?.Invoke(this,
            new Iso22900MessageUpdateEventArgs(valueCapturedEventArgs.Data,
                Iso22900MessageUpdateEventArgs.DataType.EngineSpeed));
    }

    // ----------------------------------------------------------------------
    private void OnRoadSpeedCaptured(object? sender, ValueCapturedEventArgs<double> valueCapturedEventArgs)
    {
        // Wraps the captured value with the RoadSpeed data type.
        Iso22900DataReceived?.Invoke(this,
            new Iso22900MessageUpdateEventArgs(valueCapturedEventArgs.Data,
                Iso22900MessageUpdateEventArgs.DataType.RoadSpeed));
    }

    // ----------------------------------------------------------------------
    private void VciDeviceOfOnVinChanged(object? sender, EventArgs e)
    {
        // Senders that do not implement INotifyVinChanged are ignored.
        if (sender is not INotifyVinChanged notifyVIN)
        {
            return;
        }

        VehicleIdentificationNumber = ((IVehicleCommunicationInterface)notifyVIN).VehicleIdentificationNumber;
    }

    // ----------------------------------------------------------------------
    private void DisconnectFromVehicle()
    {
        // Unhooks the VIN and speed handlers that ConnectToVci attached.
        if (vehicleCommunicationInterface is INotifyVinChanged notifyVinChanged)
        {
            notifyVinChanged.VinChanged -= VciDeviceOfOnVinChanged;
        }

        if (vehicleCommunicationInterface is VehicleConnection vehicleConnection)
        {
            vehicleConnection.RemoveRoadSpeedHandler(OnRoadSpeedCaptured);
            vehicleConnection.RemoveEngineSpeedHandler(OnEngineSpeedCaptured);
        }

        // Only with more than one vehicle connection is the interface closed to try the next one.
        // Otherwise it stays open.
        if (VehicleType == null || VehicleType.Connections.Count <= 1)
        {
            return;
        }

        Tracer.WriteInfo("Disconnecting to try the next vehicle connection.");
        // Disposes and detaches the interface. The new state then reconnects using the already
        // advanced connection index.
        CallRp1210DisconnectDeviceWithoutStateCheck();
        StateMachineState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
    }

    // ----------------------------------------------------------------------
    private void PublishWwhObdDidResponses(PassThruVehicleInterface passThruVehicleInterface)
    {
        // The VIN comes back with the responses. Only a non-empty VIN replaces the stored one.
        var responses = passThruVehicleInterface.GetWwhDidResponses(out var vin);
        if (!string.IsNullOrEmpty(vin))
        {
            VehicleIdentificationNumber = vin;
        }

        // Each response is raised through NewPidValueReceived.
        foreach (var response in responses)
        {
            OnNewPidValue(response);
        }
    }

    // ----------------------------------------------------------------------
    private void PublishUdsDidResponses(PassThruVehicleInterface passThruVehicleInterface)
    {
        // Same handling as the WWH-OBD path, but through GetAnyDidResponses.
        var responses = passThruVehicleInterface.GetAnyDidResponses(out var vin);
        if (!string.IsNullOrEmpty(vin))
        {
            VehicleIdentificationNumber = vin;
        }

        foreach (var response in responses)
        {
            OnNewPidValue(response);
        }
    }

    // ----------------------------------------------------------------------
    private void HandleRoadSpeedUnitsStateActions(ObdiiCommandList obdiiCommandList)
    {
        // Does nothing unless a unit change is pending.
        if (StateMachineState != VciStateMachineState.UpdateRoadSpeedUnits)
        {
            return;
        }

        // Updates both the loop's own copy of the list and the stored active list, so a later swap
        // still has the new units.
        obdiiCommandList.SetRoadSpeedUnitsForAllCommandObjects(roadSpeedUnits);
        using (obdiiListLockObj.EnterScope())
        {
            customObdiiStoringClass.SetRoadSpeedUnitsForAllCommandObjects(roadSpeedUnits);
        }

        // A saved state equal to UpdateRoadSpeedUnits would leave the loop stuck here.
        // SetRoadSpeedUnits never saves it, so this throw guards that rule.
        if (previousStateExcludingRoadSpeedUnitsSetState == StateMachineState)
        {
            throw new InvalidOperationException(Properties.Resources
                .PreviousStateExcludingRoadSpeedUnitsSetStateShouldNeverEqualStateMachineState);
        }

        // Returns to whatever state was current before the first pending unit change.
        StateMachineState = previousStateExcludingRoadSpeedUnitsSetState;
    }

    // ----------------------------------------------------------------------
    private ObdiiCommandList ParseAndExecuteTestingWizardCustomCommand(ObdiiCommandList obdiiCommandList)
    {
        // The live testing command is sent first in each cycle, before the gate checks. A null
        // command is skipped inside AttemptToWriteDataRequest.
        AttemptToWriteDataRequest(LiveTestingObdiiCommand, ObdiiDataRequestType.LiveTestingWithoutTrigger);
        foreach (var command in obdiiCommandList)
        {
            // Dispose clears this flag, so the cycle stops between commands.
            if (!canStopReadCommunicationValuesTask)
            {
                break;
            }

            // Stops the cycle if any gate was reset during polling.
            if (!TestingWizardAndOscopeAreNotOpen())
            {
                break;
            }

            // Checked before each command, so a new list is picked up within one request.
            var newCommandList = GetNextCommandListIfSetActiveListWasCalled();
            if (newCommandList != null)
            {
                // The rest of the old list is not sent. The new list is polled from its start on
                // the next pass.
                obdiiCommandList = newCommandList; // A new list was set, discard the rest of this cycle
                break;
            }

            AttemptToWriteDataRequest(command, ObdiiDataRequestType.Polling);
        }

        return obdiiCommandList;
    }

    // ----------------------------------------------------------------------
    private void WaitForOscopeBeforeCommunicating()
    {
        var events = new[] { scopeIsOpen, wizardComplete, enabled };
        // No timeout. The loop blocks until all three gates are signaled, which Dispose forces.
        WaitHandle.WaitAll(events);
    }

    // ----------------------------------------------------------------------
    private void AttemptToWriteDataRequest(IObdiiPidLowerRequest? command, ObdiiDataRequestType requestType)
    {
        // Non-OBD interfaces and null commands return without sending or publishing anything.
        var obdiiVehicleCommunicationInterface = vehicleCommunicationInterface as ObdiiVehicleCommunicationInterface;
        if (command == null || obdiiVehicleCommunicationInterface == null)
        {
            return;
        }

        // PID 2 commands receive the interface's current OBD-II protocol as a parameter before
        // each request.
        if (command is IObdCommand obdCommand && command.Pid == 2)
        {
            obdCommand.SetParameters(new object[] { obdiiVehicleCommunicationInterface.ObdiiProtocol });
        }

        var pidSupportStatus = obdiiVehicleCommunicationInterface.PidSupport.GetPidSupportStatus((int)command.Pid);
        // Custom commands whose PID is not reported as supported are marked unsupported without a
        // request. Other commands are always sent.
        if (command is ObdiiCustom obdiiCustom && pidSupportStatus != PidSupportStatus.Supports)
        {
            obdiiCustom.SetPidNotSupportedByDeviceState();
        }
        else
        {
            var response = obdiiVehicleCommunicationInterface.PidRequest(command, true);
            // A null response leaves the command's previous data unchanged.
            if (response != null)
            {
                command.InterpretRawResponseData(response);
            }
        }

        // Published even when the command was marked unsupported or got no response.
        PublishNewData(command, requestType);
    }

    // ----------------------------------------------------------------------
    private void PublishNewData(IObdiiPidLowerRequest obdiiPidLowerRequest, ObdiiDataRequestType requestType)
    {
        // Polling results go to NewPidValueReceived and live testing results to
        // NewLiveEditingPidValueReceived. Any other request type raises nothing.
        switch (requestType)
        {
            case ObdiiDataRequestType.Polling:
                OnNewPidValue(obdiiPidLowerRequest);
                break;
            case ObdiiDataRequestType.LiveTestingWithoutTrigger:
            {
                var invokeEventControllerNewLiveEditingPidValue = NewLiveEditingPidValueReceived;
                if (invokeEventControllerNewLiveEditingPidValue == null)
                {
                    return;
                }

                invokeEventControllerNewLiveEditingPidValue(this, new PidValueEventArgs(obdiiPidLowerRequest));
                break;
            }
        }
    }

    // ----------------------------------------------------------------------
    private void WaitForReadCommunicationValuesTaskValuesTaskToFinish()
    {
        TimeSpan timeOut = TimeSpan.FromSeconds(3);
        // Gives the loop another 3 seconds.
        readCommunicationValuesTask?.Wait(timeOut);
        if (readCommunicationValuesTask?.Status != TaskStatus.Running)
        {
            return;
        }

        Tracer.WriteWarning(nameof(Properties.Resources.cannotJoinReadCommunicationTask));
        // Flushed so the warning is written out before the wait below, which has no timeout.
        Tracer.Flush();
        // Blocks until the task ends, however long that takes.
        readCommunicationValuesTask.Wait();
        Tracer.WriteWarning("Read communication task has finished.");
    }

    // ----------------------------------------------------------------------
    private void CallRp1210DisconnectDeviceWithoutStateCheck()
    {
        var handlerInterface = GetVehicleCommunicationInterface();
        try
        {
            if (handlerInterface == null)
                return;
            // Dispose is called on the interface even though the method name mentions only RP1210.
            handlerInterface.Dispose();
        }
        finally
        {
            // Runs in finally, so the interface is detached and its Disconnected handler removed
            // even if Dispose throws.
            SetVehicleCommunicationInterface(null);
        }
    }

    // ----------------------------------------------------------------------
    private void RunCommunicationLoop()
    {
        // Uses the same token that was given to Task.Run.
        CommunicationValuesLoop(cancellationTokenSource.Token);
    }

    #endregion
}
