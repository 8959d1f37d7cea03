/*
 * Discovers oscilloscope devices of the PS3000, PS4000 and PS4000A families, opens them
 * asynchronously and keeps at most one opened converter as the shared Device. Turning
 * ListenForNewDevices on hooks each allowed family's OnConnection event and triggers one attempt
 * straight away. Each attempt's IAsyncOpenResult sits in a lock-guarded list until its progress
 * handler sees it complete. The handler then calls EndOpen, removes the result, keeps the scope if
 * it is Open or Running, and raises EnumerationComplete once the list is empty. Device, progress,
 * running-state and probe changes are forwarded to static events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.Dal.Management;
using Velbebex.Devices;

namespace MelnoZa;

/// <summary>
/// Provides global control of device connection and discovery via <see cref="Device"/>.
/// </summary>
public static class ScopeDeviceManager
{
    //
    // Private fields
    //

    static bool listenForConnections;
    /// <summary>
    /// Open attempts that have started but not finished. Entries are added before their first
    /// progress callback and removed once complete. Progress averages this list, and an empty list
    /// after a removal signals that enumeration is complete.
    /// </summary>
    static readonly List<IAsyncOpenResult> asyncOpenResults = [];
    /// <summary>
    /// Guards asyncOpenResults, which connection handlers, progress callbacks and the Progress
    /// getter all read or change.
    /// </summary>
    static readonly Lock @lock = new();

    /// <summary>
    /// Raised when the device changes.
    /// </summary>
    public static event EventHandler? DeviceChanged;

    /// <summary>
    /// Raised when the device device selection progress changes.
    /// </summary>
    public static event EventHandler? ProgressChanged;

    /// <summary>
    /// Raised when device enumeration is complete.
    /// </summary>
    public static event EventHandler? EnumerationComplete;

    /// <summary>
    /// Raised when a device changes from <see cref="DeviceStates.Open"/> to <see cref="DeviceStates.Running"/>.
    /// </summary>
    public static event EventHandler? StateRunning;

    /// <summary>
    /// Raised when an Intelligent probe is attached, detached, or a different probe is attached.
    /// </summary>
    public static event Action? IntelligentProbeStateChanged;

    /// <summary>
    /// Gets or sets a value that determines if the PS3000 devices are enumerated.
    /// </summary>
    public static bool AllowGarraRio3000 { get; set; }

    /// <summary>
    /// Gets or sets a value that determines if the PS4000 devices are enumerated.
    /// </summary>
    public static bool AllowGarraRio4000 { get; set; }

    /// <summary>
    /// Gets or sets a value that determines if the PS4000A devices are enumerated.
    /// </summary>
    public static bool AllowGarraRio4000A { get; set; }

    /// <summary>
    /// Sets a value that determines if <see cref="ScopeDeviceManager"/> enumerates GarraRio devices.
    /// </summary>
    public static bool ListenForNewDevices
    {
        set
        {
            // Setting the same value again does nothing, so handlers are never subscribed twice
            // and no extra open attempts start.
            if (listenForConnections == value)
                return;

            listenForConnections = value;
            ListenChanged();
        }
    }

    /// <summary>
    /// Gets the device.
    /// </summary>
    public static IConverter? Device
    {
        get; 
        private set
        {
            // Assigning the same reference again returns before the dispose and the DeviceChanged
            // event.
            if (field == value)
                return;

            if (field is not null)
            {
                // This must run before field is replaced, because UnsubscribeDeviceEvents reads
                // the old converter through the Device getter. Replacing a device also disposes
                // it, so a second successful open replaces and disposes the first.
                UnsubscribeDeviceEvents();
                field.Dispose();
            }

            field = value;

            // Subscribes after assignment, because SubscribeDeviceEvents reads the new value
            // through Device.
            if (field is not null)
                SubscribeDeviceEvents();

            // Raised for every real change, including a change to null.
            OnDeviceChanged(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Gets the async connect progress as a percentage if there is pending async connect that is not complete, 
    /// otherwise 0.
    /// </summary>
    public static int Progress
    {
        get
        {
            // Averages the progress of every pending attempt, reading under the lock so the list
            // cannot change while it is summed.
            int count = 0;
            int progress = 0;

            using (@lock.EnterScope())
            {
                foreach (IAsyncOpenResult result in asyncOpenResults)
                {
                    progress += result.Progress;
                    count++;
                }
            }

            // Math.Round uses banker's rounding here. For example, pending results at 40 and 75
            // give 115 / 2 = 57.5, which rounds to 58. With no pending attempts the result is 0,
            // not 100.
            return count == 0
                ? 0
                : (int)Math.Round((double)progress / count);
        }
    }

    /// <summary>
    /// Closes the device if connected.
    /// </summary>
    public static void CloseDevice()
    {
        IConverter? device = Device;

        if (device is null)
            return;

        // Clearing the property first detaches the handlers, disposes the converter and raises
        // DeviceChanged. Close is then called on the captured reference.
        Device = null;
        device.Close();
    }

    static void SubscribeDeviceEvents()
    {
        // Precondition: Device is non-null. The setter calls this only after assigning a non-null
        // value.
        IConverter device = Device!;
        device.Disconnected += OnDeviceDisconnected;
        device.StateRunning += OnStateRunning;
        device.IntelligentProbeStateChanged += OnIntelligentProbeStateChanged;
    }

    static void UnsubscribeDeviceEvents()
    {
        // Precondition: Device still holds the old, non-null converter. The setter calls this
        // before replacing it.
        IConverter device = Device!;
        device.IntelligentProbeStateChanged -= OnIntelligentProbeStateChanged;
        device.Disconnected -= OnDeviceDisconnected;
        device.StateRunning -= OnStateRunning;
    }

    #region Device Discovery

    static void ListenChanged()
    {
        // Stopping removes all three handlers, whatever the Allow flags now say.
        if (!listenForConnections)
        {
            PS3000.OnConnection -= OnConnection3000;
            PS4000.OnConnection -= OnConnection4000;
            PS4000A.OnConnection -= OnConnection4000A;
            return;
        }

        // The Allow flags are read only here. Changing them while listening has no effect until
        // listening is switched off and on again.
        if (AllowGarraRio3000)
        {
            PS3000.OnConnection += OnConnection3000;
            // The direct call starts one open attempt for a device that may already be attached,
            // without waiting for a connection event.
            OnConnection3000(null, EventArgs.Empty);
        }

        if (AllowGarraRio4000)
        {
            PS4000.OnConnection += OnConnection4000;
            OnConnection4000(null, EventArgs.Empty);
        }

        if (AllowGarraRio4000A)
        {
            PS4000A.OnConnection += OnConnection4000A;
            OnConnection4000A(null, EventArgs.Empty);
        }
    }

    static void OnConnection3000(object? sender, EventArgs e)
    {
        // No new attempt starts while the current device reports it is connected.
        if (Device != null && Device.IsConnected)
            return;

        IAsyncOpenResult asyncOpenResult = new PS3000().BeginOpen();
        asyncOpenResult.ProgressChanged += OnProgressChanged3000;

        using (@lock.EnterScope())
        {
            // The result must be in the list before the handler runs. Otherwise the Contains check
            // drops the call as untracked.
            asyncOpenResults.Add(asyncOpenResult);
        }

        // The direct call reports the starting progress. It also finishes the attempt if the
        // result is already complete.
        OnProgressChanged3000(asyncOpenResult, EventArgs.Empty);
    }

    static void OnProgressChanged3000(object? sender, EventArgs e)
    {
        // Only results created by OnConnection3000 are expected here. Any other sender is an
        // error.
        if (sender is not AsyncOpenResult<PS3000> asyncOpenResult)
            throw new InvalidOperationException("AsyncOpenResult not PS3000.");

        bool exists;

        using (@lock.EnterScope())
        {
            exists = asyncOpenResults.Contains(asyncOpenResult);
        }

        // A completed result has already been removed, so a later call for it stops here rather
        // than calling EndOpen again.
        if (!exists)
        {
            Tracer.WriteWarning("Unexpected; this event no longer being tracked.");
            return;
        }

        Tracer.WriteInfo($"Progress: {asyncOpenResult.Progress}%{(asyncOpenResult.IsCompleted ? " (complete)" : string.Empty)}");

        // Progress is reported to subscribers only while no device is selected.
        if (Device is null)
            OnProgressChanged(null, EventArgs.Empty);

        if (asyncOpenResult.IsCompleted)
        {
            PS3000 scope = asyncOpenResult.Device;
            scope.EndOpen(asyncOpenResult);

            using (@lock.EnterScope())
            {
                asyncOpenResults.Remove(asyncOpenResult);
            }

            // Only a scope that ended in Open or Running becomes the Device. Any other state is
            // just logged.
            if (scope.State is DeviceStates.Open or DeviceStates.Running)
            {
                DeviceInfo info = Manager.GetDeviceInfo(scope.Variant);
                Tracer.WriteInfo($"{info.Series} {info.Model} {info.Variant} {scope.Information.Serial} Confirmed.");
                Device = scope;
            }
            else
            {
                Tracer.WriteInfo($"{nameof(PS3000)} is not running.");
            }

            using (@lock.EnterScope())
            {
                // EnumerationComplete is raised when this completion leaves no attempts pending,
                // from any family. Its handlers run while the lock is held.
                if (asyncOpenResults.Count == 0)
                    OnEnumerationComplete(null, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Same flow as OnConnection3000, for the PS4000 family.
    /// </summary>
    static void OnConnection4000(object? sender, EventArgs e)
    {
        if (Device != null && Device.IsConnected)
            return;

        IAsyncOpenResult asyncOpenResult = new PS4000().BeginOpen();
        asyncOpenResult.ProgressChanged += OnProgressChanged4000;

        using (@lock.EnterScope())
        {
            asyncOpenResults.Add(asyncOpenResult);
        }

        OnProgressChanged4000(asyncOpenResult, EventArgs.Empty);
    }

    /// <summary>
    /// Same flow as OnProgressChanged3000, with extra tracing around EndOpen and list removal.
    /// </summary>
    static void OnProgressChanged4000(object? sender, EventArgs e)
    {
        if (sender is not AsyncOpenResult<PS4000> asyncOpenResult)
            throw new InvalidOperationException("AsyncOpenResult not PS4000.");

        bool exists;

        using (@lock.EnterScope())
        {
            exists = asyncOpenResults.Contains(asyncOpenResult);
        }

        if (!exists)
        {
            Tracer.WriteWarning("Unexpected; this event no longer being tracked.");
            return;
        }

        Tracer.WriteInfo($"Progress: {asyncOpenResult.Progress}%{(asyncOpenResult.IsCompleted ? " (complete)" : string.Empty)}");

        if (Device is null)
            OnProgressChanged(null, EventArgs.Empty);

        if (asyncOpenResult.IsCompleted)
        {
            Tracer.WriteInfo("Connected");
            PS4000 scope = asyncOpenResult.Device;

            Tracer.WriteInfo("EndOpen");
            scope.EndOpen(asyncOpenResult);
            Tracer.WriteInfo("EndOpen returned");

            using (@lock.EnterScope())
            {
                Tracer.WriteInfo("Remove");
                asyncOpenResults.Remove(asyncOpenResult);
            }

            if (scope.State is DeviceStates.Open or DeviceStates.Running)
            {
                DeviceInfo info = Manager.GetDeviceInfo(scope.Variant);
                Tracer.WriteInfo($"{info.Series} {info.Model} {info.Variant} {scope.Information.Serial} Confirmed.");
                Device = scope;
            }
            else
            {
                Tracer.WriteInfo($"{nameof(PS4000)} is not running: {scope.State}");
            }

            using(@lock.EnterScope())
            {
                // Logs how many attempts are still pending before deciding whether enumeration is
                // complete.
                Tracer.WriteInfo($"{asyncOpenResults.Count} pending async connections.");

                if (asyncOpenResults.Count == 0)
                    OnEnumerationComplete(null, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Same flow as OnConnection3000, for the PS4000A family.
    /// </summary>
    static void OnConnection4000A(object? sender, EventArgs e)
    {
        if (Device != null && Device.IsConnected)
            return;

        IAsyncOpenResult asyncOpenResult = new PS4000A().BeginOpen();
        asyncOpenResult.ProgressChanged += OnProgressChanged4000A;

        using (@lock.EnterScope())
        {
            asyncOpenResults.Add(asyncOpenResult);
        }

        OnProgressChanged4000A(asyncOpenResult, EventArgs.Empty);
    }

    /// <summary>
    /// Same flow as OnProgressChanged3000, for PS4000A results.
    /// </summary>
    static void OnProgressChanged4000A(object? sender, EventArgs e)
    {
        if (sender is not AsyncOpenResult<PS4000A> asyncOpenResult)
            throw new InvalidOperationException("AsyncOpenResult not PS4000A.");

        bool exists;

        using (@lock.EnterScope())
        {
            exists = asyncOpenResults.Contains(asyncOpenResult);
        }

        if (!exists)
        {
            Tracer.WriteWarning("Unexpected; this event no longer being tracked.");
            return;
        }

        Tracer.WriteInfo($"Progress: {asyncOpenResult.Progress}%{(asyncOpenResult.IsCompleted ? " (complete)" : string.Empty)}");

        if (Device is null)
            OnProgressChanged(null, EventArgs.Empty);

        if (asyncOpenResult.IsCompleted)
        {
            Tracer.WriteInfo("Connected");
            PS4000A scope = asyncOpenResult.Device;

            Tracer.WriteInfo("Calling scope.EndOpen.");
            scope.EndOpen(asyncOpenResult);
            Tracer.WriteInfo("scope.EndOpen returned.");

            using (@lock.EnterScope())
            {
                Tracer.WriteInfo("Removing openResult from list.");
                asyncOpenResults.Remove(asyncOpenResult);
            }

            if (scope.State is DeviceStates.Open or DeviceStates.Running)
            {
                DeviceInfo info = Manager.GetDeviceInfo(scope.Variant);
                Tracer.WriteInfo($"{info.Series} {info.Model} {info.Variant} {scope.Information.Serial} Confirmed.");
                Device = scope;
            }
            else
            {
                Tracer.WriteInfo($"{nameof(PS4000A)} is not running.");
            }

            using (@lock.EnterScope())
            {
                Tracer.WriteInfo($"{asyncOpenResults.Count} async connections pending.");

                if (asyncOpenResults.Count == 0)
                    OnEnumerationComplete(null, EventArgs.Empty);
            }
        }
    }

    #endregion

    static void OnDeviceDisconnected(object? sender, EventArgs e)
    {
        Tracer.WriteInfo($"{nameof(OnDeviceDisconnected)} {e}");
        // A disconnect clears Device, so DeviceChanged fires with a null Device and later
        // connection events may open a new device.
        CloseDevice();
    }

    static void OnDeviceChanged(object? sender, EventArgs e)
    {
        Tracer.WriteInfo($"{nameof(OnDeviceChanged)} {(Device is null ? "Null Device" : Device.ToString())}");
        // Sender is always null; subscribers read the static Device property instead.
        DeviceChanged?.Invoke(null, e);
    }

    static void OnProgressChanged(object? sender, EventArgs e)
    {
        ProgressChanged?.Invoke(null, e);
    }

    static void OnEnumerationComplete(object? sender, EventArgs e)
    {
        Tracer.WriteInfo($"{nameof(OnEnumerationComplete)}");
        EnumerationComplete?.Invoke(null, e);
    }

    static void OnStateRunning(object? sender, EventArgs e)
    {
        // Unlike the other forwarded events, the original sender, the device, is passed on.
        StateRunning?.Invoke(sender, e);
    }

    static void OnIntelligentProbeStateChanged()
    {
        // The statuses are fetched only to confirm that a device exists and returns them. They are
        // not passed on, so subscribers must query the device themselves.
        IDeviceProbeStatus[]? states = Device?.GetChannelProbeStatuses();

        // Reaching the Device access means the null-conditional call returned statuses, so Device
        // was non-null at that moment. The event is suppressed when the device reports it is not
        // connected.
        if (states is null || Device!.IsConnected == false)
            return;

        IntelligentProbeStateChanged?.Invoke();
    }
}
