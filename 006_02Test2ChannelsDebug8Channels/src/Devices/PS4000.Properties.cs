/*
 * Drives one series of oscilloscope units through a native driver, and each instance is one unit.
 * The static constructor runs once per process. It reads range tables from ConstantProvider,
 * prepares the native library, records the installed driver version and subscribes to connect and
 * removal notices for the series. Each instance constructor rejects a missing or too-old driver. A
 * unit is opened with BeginOpen followed by EndOpen, which calls Initialize only on success.
 * Driver calls such as NvhEnabled, Ping and CloseUnit run under the process-wide
 * BaseDevice.DriverLock, so driver access from several threads is serialized.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Triggers;
using DeviceSeries = Velbebex.Interfaces.DalDefinitions.DeviceSeries;
using BrivaVik.Ranges;

namespace Velbebex.Devices;

/// <summary>
/// This class controls ps4000 devices.
/// </summary>
public sealed partial class PS4000 : BaseDevice, IDeviceSeriesSupportsIEPE
{
    private const Velbebex.Common.DalDefinitions.ChannelRange LowRangeSetting = Velbebex.Common.DalDefinitions.ChannelRange.Range_50mV;
    private const Velbebex.Common.DalDefinitions.ChannelRange HighRangeSetting = Velbebex.Common.DalDefinitions.ChannelRange.Range_100V;
    private const string DriverBaseName = "ps4000";

    /// <summary>
    /// Bounds for sample counts, with the lower and upper values read from ConstantProvider when
    /// the type is initialized.
    /// </summary>
    private static readonly RangeI SampleCountRange;
    /// <summary>
    /// Thirteen voltage ranges, each built from a lower and upper value read from ConstantProvider,
    /// kept in the order listed in the static constructor.
    /// </summary>
    private static readonly RangeD[] voltageRanges;
    private static readonly Version minDriverVersion;
    /// <summary>
    /// Stays null when reading Version throws in the static constructor, and the instance
    /// constructor then refuses to build a device.
    /// </summary>
    private static readonly Version? installedDriverVersion;
    /// <summary>
    /// Shared by every instance; it is null when creating or subscribing to it failed.
    /// </summary>
    private static VelbebexEvent? deviceSeriesEvent;
    /// <summary>
    /// Backing delegates for the static OnConnection and OnRemoval events, shared by all instances
    /// and replaced atomically by the accessors below.
    /// </summary>
    private static EventHandler? onConnectionHandler;
    private static EventHandler? onRemovalHandler;

    #region Class initializer

    /// <summary>
    /// Runs once, before the first use of the type. The steps are ordered so that the native
    /// library is prepared before the driver version is read and before the series event is
    /// created.
    /// </summary>
    static PS4000()
    {
        SampleCountRange = new RangeI(ConstantProvider.GetInt32(1083),
                                      ConstantProvider.GetInt32(1084)
                                     );

        NativeLibraryLocator.EnsureNativeLibrary(LocalizedStrings.GetString(37521));

        voltageRanges = new RangeD[]
                        {
                            new(ConstantProvider.GetDouble(31),
                                ConstantProvider.GetDouble(32)
                               ),
                            new(ConstantProvider.GetDouble(8),
                                ConstantProvider.GetDouble(9)
                               ),
                            new(ConstantProvider.GetDouble(10),
                                ConstantProvider.GetDouble(11)
                               ),
                            new(ConstantProvider.GetDouble(12),
                                ConstantProvider.GetDouble(13)
                               ),
                            new(ConstantProvider.GetDouble(14),
                                ConstantProvider.GetDouble(15)
                               ),
                            new(ConstantProvider.GetDouble(16),
                                ConstantProvider.GetDouble(17)
                               ),
                            new(ConstantProvider.GetDouble(18),
                                ConstantProvider.GetDouble(3)
                               ),
                            new(ConstantProvider.GetDouble(19),
                                ConstantProvider.GetDouble(20)
                               ),
                            new(ConstantProvider.GetDouble(21),
                                ConstantProvider.GetDouble(22)
                               ),
                            new(ConstantProvider.GetDouble(23),
                                ConstantProvider.GetDouble(24)
                               ),
                            new(ConstantProvider.GetDouble(25),
                                ConstantProvider.GetDouble(26)
                               ),
                            new(ConstantProvider.GetDouble(27),
                                ConstantProvider.GetDouble(28)
                               ),
                            new(ConstantProvider.GetDouble(7),
                                ConstantProvider.GetDouble(0)
                               )
                        };

        minDriverVersion = new(1,
                               0,
                               0,
                               0
                              );

        // Hooks process exit so the shared series event is released by DisposeSharedEvent when the
        // process ends.
        AppDomain.CurrentDomain.ProcessExit += DisposeSharedEvent;

        // Any failure is swallowed here so the type initializer itself does not throw;
        // installedDriverVersion stays null and each later constructor call throws
        // ConverterDriverErrorException instead.
        try
        {
            installedDriverVersion = Version;
        }
        catch (Exception)
        {
        }

        // Both catch branches leave deviceSeriesEvent null, so the class still loads without
        // connect or removal notices when the event cannot be created.
        try
        {
            deviceSeriesEvent = new(new SingleElementList<DeviceSeries>(DeviceSeries.PS4000));
            deviceSeriesEvent.Connect += OnStatusChanged;
            deviceSeriesEvent.Remove += OnDeviceRemoved;
        }
        catch (COMException)
        {
            deviceSeriesEvent = null;
        }
        catch (Exception)
        {
            deviceSeriesEvent = null;
        }
    }

    #endregion

    /// <inheritdoc />
    public static event EventHandler? OnConnection
    {
        // Lock-free add. It reads the current delegate, combines the handler with it and stores
        // the result only if the field still holds what was read. If another thread changed the
        // field in between, CompareExchange returns that newer value and the loop retries with it.
        // No subscription is lost under concurrent adds.
        add
        {
            var current = onConnectionHandler;
            EventHandler? observed;

            do
            {
                observed = current;
                var combined = (EventHandler?)Delegate.Combine(observed,
                                                               value
                                                              );
                current = Interlocked.CompareExchange(ref onConnectionHandler,
                                                      combined,
                                                      observed
                                                     );
            } while (current != observed);
        }

        // Lock-free remove using the same retry loop as add; Delegate.Remove yields null once the
        // last handler is removed, which leaves the event empty.
        remove
        {
            var current = onConnectionHandler;
            EventHandler? observed;

            do
            {
                observed = current;
                var reduced = (EventHandler?)Delegate.Remove(observed,
                                                             value
                                                            );
                current = Interlocked.CompareExchange(ref onConnectionHandler,
                                                      reduced,
                                                      observed
                                                     );
            } while (current != observed);
        }
    }

    /// <inheritdoc />
    public static event EventHandler? OnRemoval
    {
        // Same compare-and-swap retry pattern as OnConnection, applied to onRemovalHandler.
        add
        {
            var current = onRemovalHandler;
            EventHandler? observed;

            do
            {
                observed = current;
                var combined = (EventHandler?)Delegate.Combine(observed,
                                                               value
                                                              );
                current = Interlocked.CompareExchange(ref onRemovalHandler,
                                                      combined,
                                                      observed
                                                     );
            } while (current != observed);
        }

        remove
        {
            var current = onRemovalHandler;
            EventHandler? observed;

            do
            {
                observed = current;
                var reduced = (EventHandler?)Delegate.Remove(observed,
                                                             value
                                                            );
                current = Interlocked.CompareExchange(ref onRemovalHandler,
                                                      reduced,
                                                      observed
                                                     );
            } while (current != observed);
        }
    }

    /// <inheritdoc />
    public event EventHandler? CaptureModeChanged
    {
        // Per-instance event using the same compare-and-swap retry pattern, backed by
        // captureModeHandler.
        add
        {
            var current = captureModeHandler;
            EventHandler? observed;

            do
            {
                observed = current;
                var combined = (EventHandler?)Delegate.Combine(observed,
                                                               value
                                                              );
                current = Interlocked.CompareExchange(ref captureModeHandler,
                                                      combined,
                                                      observed
                                                     );
            } while (current != observed);
        }

        remove
        {
            var current = captureModeHandler;
            EventHandler? observed;

            do
            {
                observed = current;
                var reduced = (EventHandler?)Delegate.Remove(observed,
                                                             value
                                                            );
                current = Interlocked.CompareExchange(ref captureModeHandler,
                                                      reduced,
                                                      observed
                                                     );
            } while (current != observed);
        }
    }

    /// <summary>
    /// Returns the name of the driver for this device.
    /// </summary>
    public static string DriverFilename
        => FileName;

    /// <summary>
    /// Returns the driver version used with this device.
    /// </summary>
    public override Version DriverVersion
        => Version;

    /// <summary>
    /// Starts at 1; nothing in the code shown changes it, since the field is readonly and no
    /// constructor here assigns it.
    /// </summary>
    private readonly ushort maxChannelCount = 1;
    private readonly ushort DriverParameter;
    private readonly ChannelConfig channelSettings;
    private readonly DataReadyCallback BlockCallbackHandle;
    /// <summary>
    /// The null! initializers only silence nullability warnings. These fields are not assigned by
    /// the constructor shown here, so members that read them, such as Information, Channel or
    /// IEPEChannelIndexes, would see null before they are assigned.
    /// </summary>
    private VelbebexDeviceInformation deviceInfo = null!;
    private VelbebexDeviceCapabilities DeviceCapabilities = null!;

    private PS4000Channel[]
        channels
            = null!;

    private DeviceTrigger
        TriggerSettings
            = null!;

    private PS4000TimeBase
        timeBase
            = null!;

    private CaptureMode captureMode = CaptureMode.Block;
    /// <summary>
    /// Volatile so that a write on one thread is seen by reads on other threads without stale
    /// caching.
    /// </summary>
    private volatile bool isBusy;
    private int model;
    private int HardwareVersion;
    private ChannelBuffers<PinnedArray<short>>[] pinnedBuffers = null!;
    private ChannelBuffers<short[]>[] shortBuffers = null!;
    private bool dataReady;
    private bool isDisposed;
    private EventHandler? captureModeHandler;

    /// <summary>
    /// Validates the driver before any per-device state is created, so an object never exists with
    /// a missing or too-old driver.
    /// </summary>
    public PS4000()
    {
        // A null version means the static constructor could not read it.
        if (installedDriverVersion is null)
            throw new ConverterDriverErrorException(LocalizedStrings.GetString(37844) + FileName);

        if (installedDriverVersion < minDriverVersion)
        {
            // The message is built from six parts: localized text, the driver file name, the
            // installed version and the required minimum version.
            var sb = new string[6];
            sb[0] = LocalizedStrings.GetString(37812);
            sb[1] = FileName;
            sb[2] = LocalizedStrings.GetString(37764);
            sb[3] = installedDriverVersion.ToString();
            sb[4] = LocalizedStrings.GetString(37761);
            sb[5] = minDriverVersion.ToString();
            throw new ConverterDriverVersionException(string.Concat(sb));
        }

        // The callback delegates are created once and held in readonly fields, so the same
        // delegate instances stay referenced for the lifetime of the object.
        channelSettings = new(OnBlockReady);
        BlockCallbackHandle = new(CopyCapturedBlock);

        // Subscribes this instance's OnPingTimer to the static OnRemoval event, so the shared
        // handler list keeps a reference to this instance.
        OnRemoval += OnPingTimer;
    }

    /// <summary>
    /// The finalizer calls Dispose, so cleanup also runs when a caller never disposes the device.
    /// </summary>
    ~PS4000()
    {
        Dispose();
    }

    /// <inheritdoc />
    public int[] IEPEChannelIndexes
    {
        // Returns IEPE-capable channel indexes only for five product variants, matched by exact
        // string equality. For example, a matching variant with 4 channels gives {1, 2}, and with
        // 2 channels gives {0, 1}. Any other variant gives an empty array.
        get
        {
            var v = Information.ProductVariant;

            return v == LocalizedStrings.GetString(40040)
                   || v == LocalizedStrings.GetString(40049)
                   || v == LocalizedStrings.GetString(40060)
                   || v == LocalizedStrings.GetString(40059)
                   || v == LocalizedStrings.GetString(40006)
                       ? ((channels.Length >= 3)
                              ? [
                                    1,
                                    2
                                ]
                              : [
                                    0,
                                    1
                                ]
                         )
                       : Array.Empty<int>();
        }
    }

    /// <summary>
    /// Gets information from driver about device.
    /// </summary>
    /// <value>The device information.</value>
    public override VelbebexDeviceInformation Information
        => deviceInfo;

    /// <summary>
    /// Returns reference to the list of channels.
    /// </summary>
    public override IReadOnlyList<IChannel>
        Channel
        => channels.AsReadOnly();

    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    /// <value>The state.</value>
    public override DeviceStates State

    {
        // Raises the state event only on an actual change, so assigning the same state twice fires
        // once.
        protected set
        {
            if (_state == value)
                return;

            _state = value;
            RaiseStateEvent(this,
                            EventArgs.Empty
                           );
        }

        // Each read calls UpdateState first, so a read can change _state and raise the state
        // event.
        get
        {
            UpdateState();
            return _state;
        }
    }

    /// <summary>
    /// Flags that data is available via the buffers.
    /// </summary>
    public override bool IsDataAvailable
        => CaptureMode == CaptureMode.Streaming
        && State == DeviceStates.Success;

    /// <summary>
    /// Gets the trigger settings that are supported.
    /// </summary>
    public override ITrigger
        Trigger
        => TriggerSettings;

    /// <summary>
    /// Gets the timebase settings that are supported.
    /// </summary>
    public override ITimeBase
        TimeBase
        => timeBase;

    /// <summary>
    /// Gets or sets the capture mode.
    /// </summary>
    /// <value>The capture mode.</value>
    public override CaptureMode CaptureMode
    {
        get => captureMode;

        // An unchanged value returns early. A change calls RaiseDataReady so listeners re-check
        // data availability; CaptureModeChanged is not raised here.
        set
        {
            if (captureMode == value)
                return;
            captureMode = value;
            RaiseDataReady();
        }
    }

    /// <summary>
    /// Tells if the device has a feature unlocked by license.
    /// </summary>
    public override bool NvhEnabled
    {
        // Reports true only when the driver call returns StandardDriverStatusCode.Ok; the call
        // runs under DriverLock like every other driver access.
        get
        {
            lock (BaseDevice.DriverLock)
                return DriverApi.ApplyFixEx(Handle,
                                            (uint)ConstantProvider.GetInt32(23),
                                            (ushort)ConstantProvider.GetInt32(24)
                                           ) == StandardDriverStatusCode.Ok;
        }

        // Only true has an effect. It sends the driver call and then raises OnLicenseStateChanged,
        // and the driver's return value is not checked. Assigning false does nothing.
        set
        {
            lock (BaseDevice.DriverLock)
            {
                if (value)
                    DriverApi.ApplyFixEx(Handle,
                                         (uint)ConstantProvider.GetInt32(23),
                                         (ushort)ConstantProvider.GetInt32(25)
                                        );

                if (value)
                    OnLicenseStateChanged(this,
                                          EventArgs.Empty
                                         );
            }
        }
    }

    /// <summary>
    /// Gets the device variant.
    /// </summary>
    public DeviceVariant
        Variant
        => ParseVariant(ReadInfoString());

    /// <summary>
    /// Linear count of enabled channels; it returns 0 for an empty array.
    /// </summary>
    private int
        CountEnabledChannels()
    {
        var count = 0;

        for (var index = 0; index < channels.Length; index += 1)
            if (channels[index].Enabled)
                count += 1;

        return count;
    }

    /// <summary>
    /// Static pass-through to the driver that does not take DriverLock, unlike the instance driver
    /// calls in this class.
    /// </summary>
    public static void ApplyFix(int fixNo, short value)
        => DriverApi.ApplyFix2(fixNo, value);

    /// <returns></returns>
    public AsyncOpenResult<PS4000> BeginOpen()

    {
        // Marks the device Busy before returning the pending result. The caller must pass that
        // same result to EndOpen once it has completed.
        State = DeviceStates.Busy;
        return new AsyncOpenResult(this);
    }

    public void EndOpen(AsyncOpenResult<PS4000> result)

    {
        // Rejects a result created for another device, so one device's open outcome cannot change
        // this device's state.
        if (result.Device != this)
        {
            throw new ArgumentException(LocalizedStrings.GetString(40014),
                                        LocalizedStrings.GetString(39988)
                                       );
        }

        // EndOpen does not wait, so calling it before completion throws.
        if (!result.IsCompleted)
            throw new InvalidOperationException(LocalizedStrings.GetString(39999));

        // NotFound and PowerError map to Error and Connected maps to Success. Any other state
        // leaves State unchanged, still Busy from BeginOpen unless UpdateState changed it.
        switch (result.GetState())
        {
            case AsyncOpenResult<PS4000>.States.NotFound:
            case AsyncOpenResult<PS4000>.States.PowerError:
                State = DeviceStates.Error;
                break;

            case AsyncOpenResult<PS4000>.States.Connected:
                State = DeviceStates.Success;
                break;
        }

        // The result is disposed before Initialize runs, and it is disposed even when the open
        // failed.
        result.Dispose();

        // Reading State calls UpdateState, so the check uses the refreshed state. Initialize runs
        // only for a successfully opened unit.
        if (State == DeviceStates.Success)
            Initialize();
    }

    /// <summary>
    /// Pings the device to see if it is responding.
    /// </summary>
    public override void Ping()

    {
        // Pinging is skipped unless the device is open and healthy, so it never calls the driver
        // on a failed or busy unit.
        if (State != DeviceStates.Success)
            return;

        try
        {
            // Flashes the LED with argument 0 as a liveness probe. CheckStatus turns a bad driver
            // status into an exception, and HandleDriverException handles it.
            lock (BaseDevice.DriverLock)
                CheckStatus(DriverApi.FlashLed(Handle, 0));
        }
        catch (Exception e)
        {
            HandleDriverException(e);
        }
    }

    /// <summary>
    /// Closes the scope device.
    /// </summary>
    public override void CloseUnit()
    {
        // Closes the driver handle under DriverLock; it does not check State or the returned
        // status.
        lock (BaseDevice.DriverLock)
            DriverApi.CloseUnit(Handle);
    }

    /// <summary>
    /// Disables all opened channels.
    /// </summary>
    public override void DisableAllChannels()

    {
        // The handle is validated, then a short pause read from ConstantProvider runs before the
        // state check. A device that is not in Success state throws instead of touching channels.
        EnsureHandleValid();
        Thread.Sleep(ConstantProvider.GetInt32(5));

        if (State != DeviceStates.Success)
            throw new InvalidOperationException(LocalizedStrings.GetString(39953));

        int index;

        // Each channel is disabled in index order through its own Disable call.
        for (index = 0; index < channels.Length; index += 1)
            channels[index].Disable();
    }
}
