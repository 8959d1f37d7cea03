/*
 * Wraps a J2534 pass-through device as an OBD-II vehicle communication interface. TryCreate loads
 * the driver library, either in process or through an out-of-process COM wrapper, and opens the
 * device. It builds an instance only when the open succeeds, and records load and open faults in a
 * shared static list. The vehicle connection is made lazily: SendPidRequest and
 * TestVehicleConnection call ThrowIfNeeded, which runs TryToConnectToVehicle while no protocol is
 * held. That method resolves one protocol binding, opens it, and confirms the vehicle answers with
 * a check that depends on the connection type. The confirmed protocol is stored in
 * _connectedProtocol, which VIN reading, WWH-OBD ECU and DID detection, and DID reads all consult;
 * a failed PID send drops it so the next call reconnects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using QuavoRix;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.Properties;
using Velbebex.Automotive.Vin;
using Velbebex.Common;
using Velbebex.VehicleCommunications;

/// <summary>
/// Holds together the pieces needed for a J2534-based VCI implementation.
/// </summary>
#pragma warning disable CA1068
internal sealed partial class PassThruVehicleInterface : ObdiiVehicleCommunicationInterface, ISupportsShouldSkipVehicleBatteryCheck, IConfigurableScanInterval
#pragma warning restore CA1068
{
    /// <summary>
    /// Faults recorded while loading or opening J2534 libraries.
    /// </summary>
    private static readonly List<DiagnosticFault> BadApisForJ2534OverDoip = [];

    /// <summary>
    /// Driver API for the loaded library. Dispose closes the device through it and then disposes
    /// it.
    /// </summary>
    private readonly IPassThruApi _passThruApi;
    /// <summary>
    /// Device id returned by a successful PassThruOpen. It is passed to every device call and
    /// closed in Dispose.
    /// </summary>
    private readonly uint _deviceId;
    private readonly bool _isInMultiThreadedContext;
    private readonly AdvancedConfiguration _advancedConfigurationForJ2534;
    /// <summary>
    /// One throttle handed to every protocol connection this instance opens, so message spacing and
    /// ScanInterval carry over across reconnects.
    /// </summary>
    private readonly J2534MessageSendingThrottle _messageSendingThrottle;
    private readonly VciAndProtocol _vciAndProtocol;
    private readonly Connection _connection;

    /// <summary>
    /// Set at the start of Dispose. Once set, queries return null or 0 and TryToConnectToVehicle
    /// returns without connecting.
    /// </summary>
    private bool _hasBeenDisposed;
    /// <summary>
    /// Null until a vehicle check succeeds. It is set by PerformUdsChecks or
    /// DoConnectionCheckForObdiiPidRequestWithConnection, and cleared when a PID send throws.
    /// </summary>
    private J2534Protocol? _connectedProtocol;

    /// <summary>
    /// Runs only after TryCreate has opened the device. It reads the device's version strings once,
    /// for logging.
    /// </summary>
    private PassThruVehicleInterface(
        string name,
        IPassThruApi api,
        uint deviceId,
        bool isInMultiThreadedContext,
        AdvancedConfiguration? advancedConfigurationForJ2534,
        VciAndProtocol vciAndProtocol,
        Connection connectionInfo,
        TimeSpan minimumTimeBetweenMessages)
    {
        Name = name;
        _passThruApi = api;
        _deviceId = deviceId;
        _isInMultiThreadedContext = isInMultiThreadedContext;
        _advancedConfigurationForJ2534 = advancedConfigurationForJ2534;
        _messageSendingThrottle = new J2534MessageSendingThrottle(minimumTimeBetweenMessages);

        // A null vciAndProtocol is rejected here, because TryToConnectToVehicle later needs it to
        // resolve a protocol binding.
        _vciAndProtocol = vciAndProtocol ?? throw new ArgumentNullException(nameof(vciAndProtocol));

        _connection = connectionInfo;

        // Fixed 255-character buffers that GetVersion fills. The error result of GetVersion is not
        // checked, so a failed call logs whatever the buffers hold.
        StringBuilder nameBuilder = new(255);
        StringBuilder versionBuilder = new(255);
        StringBuilder dateBuilder = new(255);
        _passThruApi.GetVersion(_deviceId, nameBuilder, versionBuilder, dateBuilder);
        string actualName = nameBuilder.ToString(); // the name could have promoted from a 32-bit DLL to a 64-bit DLL, so query it again...
        string version = versionBuilder.ToString();
        string date = dateBuilder.ToString();

        $"VCI {Name}: {actualName}, v{version}, {date}".WriteInfo();
        "J2534 interface is ready.".WriteInfo();
    }

    /// <summary>
    /// Returns an error message describing the last error of the J2534 API, or null once this instance has been disposed.
    /// </summary>
    /// <returns></returns>
    public string? GetLastApiError()
    {
        // After disposal the API has been disposed as well, so null is returned instead of calling
        // into it.
        return !_hasBeenDisposed ? _passThruApi.GetLastError() : null;
    }

    /// <inheritdoc />
    public bool ShouldSkipVehicleBatteryCheck => Name == "ELM327";

    /// <inheritdoc />
    public override ObdiiProtocol ObdiiProtocol
    {
        get
        {
            // Copies the field into a local so the null test and the property read use the same
            // reference.
            J2534Protocol? connectedJ2534Protocol = _connectedProtocol;
            return connectedJ2534Protocol?.ObdiiProtocol ?? ObdiiProtocol.Unknown;
        }
    }

    /// <summary>
    /// Indicates whether the connected protocol is UDS/ISO 15765.
    /// </summary>
    /// <returns></returns>
    public bool UsesUdsProtocol()
    {
        // True only for the UDS protocol type. Callers use it to route to GetAnyDidResponses
        // instead of raw PID requests.
        return _connectedProtocol is UdsIso15765;
    }

    /// <summary>
    /// Returns the ECU discovery of the connected WWH-OBD session, or null when not connected via WWH-OBD.
    /// </summary>
    /// <returns></returns>
    public EcuDiscovery? GetPidDetector()
    {
        // The as-cast gives null for every non-WWH protocol and when not connected, so the result
        // is null in those cases.
        WwhObdSession? wwhObdSession = _connectedProtocol as WwhObdSession;
        return wwhObdSession?.GetDetector();
    }

    /// <summary>
    /// Returns the DIDs supported by the connected WWH-OBD session, or null when not connected via WWH-OBD.
    /// </summary>
    /// <returns></returns>
    public WwhObdSupportedDids? GetWwhObdSupportedDids()
    {
        // Returns null in the same cases as GetPidDetector.
        WwhObdSession? wwhObdSession = _connectedProtocol as WwhObdSession;
        return wwhObdSession?.GetSupportedDids();
    }

    /// <summary>
    /// Indicates whether the connected protocol is a WWH-OBD session.
    /// </summary>
    /// <returns></returns>
    public bool UsesWwhObd()
    {
        // SendPidRequest and AcquireVin use this test to keep raw OBD-II PID traffic off WWH-OBD
        // sessions.
        return _connectedProtocol is WwhObdSession;
    }

    /// <inheritdoc />
    public TimeSpan ScanInterval
    {
        // Forwards to the shared throttle, so a change affects every protocol connection that uses
        // it.
        get => _messageSendingThrottle.ScanInterval;
        set => _messageSendingThrottle.ScanInterval = value;
    }

    /// <inheritdoc />
    protected override float BatteryVoltage
    {
        get
        {
            // After disposal no device call is made and 0 is reported.
            if (_hasBeenDisposed)
            {
                return 0;
            }

            // Reads battery voltage through the ReadVBatt ioctl. The raw value is divided by 1000,
            // so 12600 becomes 12.6.
            var ret = _passThruApi.IoctlUint(_deviceId, IoCtlId.ReadVBatt, IntPtr.Zero,
                out uint pt);
            // Only ERR_DEVICE_NOT_CONNECTED throws. Any other error code still returns the
            // converted value of pt.
            return ret == PassThruError.ERR_DEVICE_NOT_CONNECTED ? throw new PassThruException(ret) : (float)pt / 1000;
        }
    }

    /// <summary>
    /// A null protocol means no vehicle check has succeeded since creation or since the last failed
    /// send.
    /// </summary>
    private bool IsNotConnectedToVehicle()
    {
        return _connectedProtocol is null;
    }

    /// <summary>
    /// Creates a <see cref="PassThruVehicleInterface"/> if the VCI could be loaded and opened, or
    /// <see langword="null"/> if the VCI could not be found or could not be opened.
    /// </summary>
    /// <returns></returns>
    public static PassThruVehicleInterface? TryCreate(VciAndProtocol vciAndProtocol,
        bool isInMultiThreadedContext,
        AdvancedConfiguration? advancedConfigurationForJ2534, Connection connectionInfo,
        TimeSpan minimumTimeBetweenMessages)
    {
        // Descriptors for other interface kinds give null without loading any library.
        if (vciAndProtocol.VehicleCommunicationInterfaceDescriptor is not J2534InterfaceDescriptor j2534Descriptor)
        {
            return null;
        }

        string dllPath = j2534Descriptor.DriverDllFilename;
        string name = j2534Descriptor.Name;
        string vendor = j2534Descriptor.Vendor;

        // Both wrappers implement IPassThruApi. The descriptor's RequiresOutOfProcessCom flag
        // decides which one is used, and the rest of the class is the same for both.
        var apiImpl = j2534Descriptor.RequiresOutOfProcessCom ?
            new PassThruApiCom32(name) :
            (IPassThruApi)new PassThruApi(name);
# pragma warning disable IDE0270 // Use coalesce expression
        // On a failed load, the fault is recorded or logged and creation stops with null.
        if (!apiImpl.Load(dllPath)) // will return false if the load failed
        {
            DisplayErrorAboutNativeMethodsFailingToLoad(vendor, name, dllPath);
            return null;
        }
# pragma warning restore IDE0270

        PassThruError openResult;
        uint deviceId;

        // OpenVci disposes the API and rethrows when Open throws. Any such exception becomes a
        // null result here.
        try
        {
            openResult = OpenVci(apiImpl, vendor, name, dllPath, out deviceId);
        }
        catch (Exception)
        {
            return null;
        }

        // Only STATUS_NOERROR builds an instance, and it takes ownership of apiImpl and deviceId.
        if (openResult == PassThruError.STATUS_NOERROR)
        {
            $"PassThruOpen succeeded, device id {deviceId}".WriteInfo();
            PassThruVehicleInterface retVal = new(name, apiImpl, deviceId,
                isInMultiThreadedContext, advancedConfigurationForJ2534, vciAndProtocol, connectionInfo,
                minimumTimeBetweenMessages);
            return retVal;
        }
        else
        {
            // This helper disposes apiImpl, so a failed open releases the library before returning
            // null.
            DisplayMessageAboutPassThruOpenFailing(apiImpl, deviceId, vendor, name, dllPath, openResult);
            return null;
        }
    }

    /// <inheritdoc />
    /// <exception cref="ObdiiVehicleNotConnectedException"></exception>
    /// <exception cref="PassThruException"></exception>
    public sealed override byte[]? SendPidRequest(IObdiiPidLowerRequest request)
    {
        // A disposed instance answers every request with null, without touching the device.
        if (_hasBeenDisposed)
        {
            return null;
        }

        byte[]? retVal = null;

        // May connect first. It throws ObdiiVehicleNotConnectedException or PassThruException when
        // no protocol can be confirmed.
        ThrowIfNeeded();

        // UDS and WWH-OBD sessions get null here. Their values are read through GetAnyDidResponses
        // and GetWwhDidResponses instead.
        if (UsesWwhObd() || UsesUdsProtocol())
        {
            return null;
        }

        base.SendPidRequest(request);

        try
        {
            if (_connectedProtocol != null)
            {
                // A PID 2 command is given the current OBD-II protocol as its parameter before it
                // is sent.
                if (request is IObdCommand command && request.Pid == 2)
                {
                    command.SetParameters(new object[] { ObdiiProtocol });
                }

                // The request's own timeout may be raised or overridden, depending on the PID, the
                // protocol and the interface name.
                uint expectedResponseTimeoutInMs = GetExpectedResponseTimeoutInMs(request, _connectedProtocol, Name);

                // The third argument is true here, while the connection handshakes pass false.
                retVal = _connectedProtocol.SendPidRequest(request, expectedResponseTimeoutInMs, true);
            }
        }
        catch (Exception)
        {
            // Any failure disposes and clears the protocol so the next request reconnects through
            // ThrowIfNeeded. The exception is still rethrown to the caller.
            if (_connectedProtocol != null)
            {
                "SendPidRequest something went wrong, will dump old J2534 connection".WriteInfo();
                _connectedProtocol?.Dispose();
                _connectedProtocol = null;
            }

            throw;
        }

        return retVal;
    }

    /// <inheritdoc />
    public override void AcquireVin(VinAcquisitionMethods method, bool vinWasAlreadyConnected)
    {
        // Once one method has set VehicleId, each later method only logs that it is skipping.
        bool connectedToVehicle = false;

        // The OBD-II VIN request runs only on plain OBD protocols. Exceptions from it, including
        // connection failures, are logged and do not stop the later methods.
        if (method.HasFlag(VinAcquisitionMethods.Obdii))
        {
            if (!UsesUdsProtocol() && !UsesWwhObd())
            {
                try
                {
                    var obdiiPidLowerRequest = new ObdiiVin();

                    // Goes through SendPidRequest, so this call may be the one that first connects
                    // to the vehicle.
                    byte[]? udsResponse = SendPidRequest(obdiiPidLowerRequest);

                    if (udsResponse != null)
                    {
                        obdiiPidLowerRequest.InterpretRawResponseData(udsResponse);

                        VehicleId = obdiiPidLowerRequest.Result;
                        // Validation only logs problems. A VIN with a bad length or bad characters
                        // is still kept in VehicleId.
                        ValidateVinV2(VehicleId);
                        connectedToVehicle = true;
                        $"SendServicePidRequest reports VIN: {obdiiPidLowerRequest.Result}".WriteInfo();
                    }
                    else
                    {
                        $"VIN request via {Name} returned no response data".WriteInfo();
                    }
                }
                catch (Exception exception)
                {
                    $"VIN request via {Name} failed as follows: {exception.Message}, {exception.StackTrace}".WriteInfo();
                }
            }
        }

        // The WwhObd flag counts only with a WWH session. The UdsOnCan flag, or a connected UDS
        // protocol, enters this branch on its own.
        if ((method.HasFlag(VinAcquisitionMethods.WwhObd) && UsesWwhObd()) || method.HasFlag(VinAcquisitionMethods.UdsOnCan) || UsesUdsProtocol())
        {
            // Only the log wording depends on the protocol. Both cases call the protocol's
            // AcquireVin.
            string methodName = UsesWwhObd() ? "UDS WWH-OBD/FF00" : "TP2";

            if (!connectedToVehicle)
            {
                // Gives null when no protocol is connected. This path never starts a connection
                // itself.
                string? vin = _connectedProtocol?.AcquireVin();

                if (vin != null)
                {
                    VehicleId = vin;
                    ValidateVinV2(VehicleId);
                    connectedToVehicle = true; // we are connected and successful
                    $"VIN has been read from vehicle using method '{methodName}'".WriteInfo();
                }
            }
            else
            {
                $"{methodName}: will not attempt to read VIN from vehicle".WriteInfo();
            }
        }

        // The CNHI PIN is read through UDS only on plain protocols, and only when no earlier
        // method succeeded.
        if (method.HasFlag(VinAcquisitionMethods.UdsPinOnCan) && !UsesUdsProtocol() && !UsesWwhObd())
        {
            if (!connectedToVehicle)
            {
                string? pin = _connectedProtocol?.AcquireCnhiPinViaUds();
                if (pin != null)
                {
                    VehicleId = pin;
                    ValidateVinV2(VehicleId);
                    connectedToVehicle = true;
                    "CNHI PIN has been read from vehicle via UDS,WWH-OBD/FF00".WriteInfo();
                }
            }
            else
            {
                "will not attempt to read CNHI PIN from vehicle using UDS,WWH-OBD/FF00".WriteInfo();
            }
        }

        // Same rule as the UDS PIN above, using the KWP 2000 request on the connected protocol.
        if (method.HasFlag(VinAcquisitionMethods.Kwp2000PinOnIso15765) && !UsesUdsProtocol() && !UsesWwhObd())
        {
            if (!connectedToVehicle)
            {
                string? pin = _connectedProtocol?.AcquireCnhiPinViaKwp2000();
                if (pin != null)
                {
                    VehicleId = pin;
                    ValidateVinV2(VehicleId);
                    connectedToVehicle = true;
                    "CNHI PIN has been read from vehicle via KWP 2000 Service A3v1".WriteInfo();
                }
            }
            else
            {
                "will not attempt to read CNHI PIN from vehicle using command D0/A3v1/TP20/10 81ms".WriteInfo();
            }
        }

        // Failing every method is not an error here. The outcome is only logged.
        if (!connectedToVehicle)
        {
            "still not connected to vehicle, will probe for it later.".WriteInfo();
        }
    }

    /// <summary>
    /// Tells whether a VCI is connected to a vehicle's communication bus, connecting first if needed.
    /// </summary>
    /// <returns></returns>
    /// <exception cref="ObdiiVehicleNotConnectedException"></exception>
    /// <exception cref="PassThruException"></exception>
    public override bool TestVehicleConnection()
    {
        // Throws when connecting fails. After disposal TryToConnectToVehicle returns without
        // connecting, so the result is false then.
        ThrowIfNeeded();
        return IsNotConnectedToVehicle() == false;
    }

    /// <summary>
    /// Scans for ECUs of the WWH-OBD session when the scan is not yet complete.
    /// </summary>
    /// <returns><see langword="true"/> while the scan is still incomplete.</returns>
    internal bool TryDetectPids()
    {
        // Meant to be called repeatedly. Each call runs one ScanForEcus pass until the scan
        // reports complete.
        EcuDiscovery? ecuDiscovery = GetPidDetector();

        if (ecuDiscovery != null)
        {
            if (!ecuDiscovery.IsScanComplete())
            {
                ecuDiscovery.ScanForEcus();

                // The detected ECUs are logged on the call that completes the scan. Later calls
                // skip the scan because it is already complete.
                if (ecuDiscovery.IsScanComplete())
                {
                    ecuDiscovery.LogDetectedEcus();
                }
            }

            // False both when the scan is done and when there is no WWH session, so a caller's
            // loop ends either way.
            return !ecuDiscovery.IsScanComplete();
        }

        return false;
    }

    /// <summary>
    /// Detects further supported PIDs for the ECUs found by the WWH-OBD session.
    /// </summary>
    /// <returns><see langword="true"/> while detection is still incomplete.</returns>
    internal bool DetectSupportedDids()
    {
        // Stays false without a WWH session, so a caller's polling loop stops.
        bool retVal = false;

        WwhObdSupportedDids? supportedDids = GetWwhObdSupportedDids();
        EcuDiscovery? ecuDiscovery = GetPidDetector();

        if (supportedDids != null && ecuDiscovery != null)
        {
            // Each call extends detection using the ECUs found so far by TryDetectPids, so
            // scanning should come first.
            supportedDids.PidSupportDetector.DetectMoreSupportedPids(ecuDiscovery.GetDetectedEcus());
            bool detectionComplete = supportedDids.PidSupportDetector.PidDetectionComplete;
            retVal = !detectionComplete;

            if (detectionComplete)
            {
                // Support state is logged on every call that finds detection complete.
                supportedDids.LogSupportState();
            }
        }

        return retVal;
    }

    /// <summary>
    /// Returns the responses to the configured DID requests when connected via UDS.
    /// </summary>
    /// <returns></returns>
    internal IEnumerable<ObdiiBase<double>>? GetAnyDidResponses(out string? errorMessage)
    {
        // Callers must check UsesUdsProtocol first. Any other state throws, including no
        // connection at all.
        if (_connectedProtocol is not UdsIso15765 uds)
        {
            throw new InternalImplementationException("Connected protocol is not UDS");
        }

        return uds.SendAnyDidRequests(out errorMessage);
    }

    /// <summary>
    /// Returns the OBD values read through the WWH-OBD session.
    /// </summary>
    /// <returns></returns>
    internal IEnumerable<ObdiiBase<double>>? GetWwhDidResponses(out string? errorMessage)
    {
        // Callers must check UsesWwhObd first. Any other state, including no connection, throws.
        if (_connectedProtocol is not WwhObdSession protocol)
        {
            throw new InternalImplementationException("Connected protocol is not WWH-OBD");
        }

        return protocol.ReadObdiiValues(out errorMessage);
    }

    /// <summary>
    /// The close message is logged before the guard, so repeated Dispose calls still log it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        "OBDII interface is being closed.".WriteInfo();

        if (_hasBeenDisposed)
        {
            return;
        }

        // Set before cleanup so that calls made later return early and the getters stop using the
        // API.
        _hasBeenDisposed = true;

        // Device and protocol resources are released only on the disposing path.
        if (disposing)
        {
            if (_connectedProtocol is not null)
            {
                _connectedProtocol?.Dispose();
                $"connectedProtocol.Dispose() {_connectedProtocol.Name}".WriteInfo();
            }

            "PassThruApiCloseDevice".WriteInfo();
            _passThruApi.Close(_deviceId); // close all instances of the VCI

            $"Closed {Name}, device id {_deviceId}".WriteInfo();

            "eeSettings.Save()".WriteInfo();
            // Disposed only after Close has used the device id. The settings save then persists
            // any LastProtocol recorded during this session.
            _passThruApi.Dispose();
            Settings.Default().Save();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Checks VIN format for logging only and never rejects a value. A null value skips both
    /// checks, and each failed check logs its own message.
    /// </summary>
    private static void ValidateVinV2(string? selectedStringVin)
    {
        if (selectedStringVin != null)
        {
            VinValidator vinValidator = new(selectedStringVin);

            if (vinValidator.HasIncorrectLength)
            {
                "Vehicle reported bad length VIN value".WriteInfo();
            }

            if (vinValidator.ContainsDisallowedCharacters)
            {
                "Vehicle reported VIN with disallowed characters".WriteInfo();
            }
        }
    }

    /// <summary>
    /// Chooses the response timeout. PID 0 or 2 on ISO 9141 gives 500, and on other protocols the
    /// request's own value, with no ELM327 minimum. For other PIDs, ELM327 raises a value such as
    /// 50 to 128. ISO 9141 then sets 200 whatever the earlier result, so a request of 1000 also
    /// becomes 200.
    /// </summary>
    private static uint GetExpectedResponseTimeoutInMs(IObdiiPidLowerRequest request, J2534Protocol connectedJ2534Protocol, string name)
    {
        uint expectedResponseTimeoutInMs = request.TimeoutInMilliseconds;

        Iso9141Protocol? iso9141Protocol = connectedJ2534Protocol as Iso9141Protocol;

        byte pid = request.Pid;

        if (pid == 0 || pid == 2)
        {
            if (iso9141Protocol != null)
            {
                expectedResponseTimeoutInMs = 500;
            }

            return expectedResponseTimeoutInMs;
        }

        // This minimum is applied before the ISO 9141 check below, so ISO 9141's fixed 200 wins
        // whenever both apply.
        if (name == "ELM327" && expectedResponseTimeoutInMs < 128)
        {
            expectedResponseTimeoutInMs = 128;
        }

        if (iso9141Protocol != null)
        {
            expectedResponseTimeoutInMs = 200;
        }

        return expectedResponseTimeoutInMs;
    }

    /// <summary>
    /// Gets the DIDs used to confirm a UDS connection from the advanced configuration. A missing
    /// connection or configuration gives an empty array.
    /// </summary>
    private static DidDefinition[] GetDidDataForUds15765(UdsIso15765Connection? udsConnection)
    {
        ReadOnlyCollection<DidDefinition>? configDidList = udsConnection?.GetAdvancedConfiguration()?.UdsProtocol
            .DidDefinitions;

        DidDefinition[]? defaultDidList = configDidList?
            .Where(p => p.WhenToSendDidRequest.HasFlag(WhenToSendDidRequest.ProberDidRequest))
            .ToArray();

        // The connection-establishment DIDs are used only when configuration exists but no DID is
        // marked for the prober request.
        if (defaultDidList?.Length == 0)
        {
            defaultDidList = configDidList?
                .Where(p => p.WhenToSendDidRequest.HasFlag(WhenToSendDidRequest.ProberUdsConnectionEstablishment))
                .ToArray();
        }

        return defaultDidList ?? Array.Empty<DidDefinition>();
    }

    /// <summary>
    /// Builds the ISO 15765 confirmation requests. The service 01 PID-support request comes first
    /// when enabled, then the custom PIDs in configured order. The capacity leaves room for that
    /// one extra request.
    /// </summary>
    private static List<IObdiiPidLowerRequest> GetListOfConnectionConfirmationRequests(Iso15765ProtocolConnection iso15765Protocol)
    {
        Iso15765AdvancedConfiguration iso15765AdvancedConfiguration = iso15765Protocol.Iso15765AdvancedConfigurationUsedToEstablishConnection;
        List<CustomConnectionConfirmationPidRequest> otherRequestsToConfirmVehicleConnection = iso15765AdvancedConfiguration.OtherRequestsToConfirmVehicleConnection;

        List<IObdiiPidLowerRequest> retVal = new(otherRequestsToConfirmVehicleConnection.Count + 1);

        if (iso15765AdvancedConfiguration.ConfirmVehicleConnectionByCheckingService01PidSupport)
        {
            retVal.Add(new ObdiiPidsSupportedRequest());
        }

        foreach (CustomConnectionConfirmationPidRequest otherRequest in otherRequestsToConfirmVehicleConnection)
        {
            retVal.Add(new RawPidRequest((byte)otherRequest.Pid, otherRequest.BroadcastAddress));
        }

        return retVal;
    }

    /// <summary>
    /// A load failure is recorded with the default error value. The OS load error is queried and
    /// logged only when AddIfAbsent returns false.
    /// </summary>
    private static void DisplayErrorAboutNativeMethodsFailingToLoad(string vendor, string name, string dllPath)
    {
        if (!new DiagnosticFault(vendor, name, dllPath, default).AddIfAbsent(BadApisForJ2534OverDoip))
        {
            uint loadError = PassThruApi.GetLibraryLoadError();

            $"{name} failed to load, last error = {loadError}, path '{dllPath}'".WriteInfo();
        }
    }

    /// <summary>
    /// Logs a failed open. GetVersion is tried with the device id even though the open failed, so
    /// its buffers may be empty.
    /// </summary>
    private static void DisplayMessageAboutPassThruOpenFailing(IPassThruApi passThruApi, uint deviceId, string vendor, string name, string dllPath, PassThruError openResult)
    {
        StringBuilder versionNameBuilder = new(255);
        StringBuilder versionVersionBuilder = new(255);
        StringBuilder versionDateBuilder = new(255);

        PassThruError versionResult = passThruApi.GetVersion(deviceId, versionNameBuilder, versionVersionBuilder, versionDateBuilder);

        // The GetVersion result is part of the recorded fault, alongside vendor, name and path.
        if (!new DiagnosticFault(vendor, name, dllPath, versionResult).AddIfAbsent(BadApisForJ2534OverDoip))
        {
            $"J2534 {name}: {versionNameBuilder}, v{versionVersionBuilder}, {versionDateBuilder}".WriteInfo();
            $"PassThruOpen Error: {openResult}, device id {deviceId}, PassThruReadVersion: {versionResult}".WriteInfo();
            passThruApi.GetLastError().WriteInfo();
        }

        // The API is disposed whether or not anything was logged, so callers must not use it
        // afterwards.
        passThruApi.Dispose();
    }

    /// <summary>
    /// Opens the device with a null device name. When Open throws, the fault is recorded as
    /// ERR_FAILED, the API is disposed and the exception is rethrown for TryCreate to catch.
    /// </summary>
    private static PassThruError OpenVci(IPassThruApi passThruApi, string vendor, string name, string path, out uint deviceId)
    {
        PassThruError openResult;
        try
        {
            openResult = passThruApi.Open(null, out deviceId);
        }
        catch (Exception ex)
        {
            if (!new DiagnosticFault(vendor, name, path, PassThruError.ERR_FAILED)
                    .AddIfAbsent(BadApisForJ2534OverDoip))
            {
                Tracer.WriteError(
                    $"Failed to open PassThruApi, exception: {ex.Message}, will dispose and rethrow...\r\n{ex.StackTrace}", "");
            }

            passThruApi.Dispose();

            throw;
        }

        // Any non-success result logs the driver's last error text before returning.
        if (openResult != PassThruError.STATUS_NOERROR)
        {
            passThruApi.GetLastError().WriteInfo();
        }

        // For ERR_DEVICE_NOT_CONNECTED the returned id is closed here, before TryCreate reports
        // the failure.
        if (openResult == PassThruError.ERR_DEVICE_NOT_CONNECTED)
        {
            passThruApi.Close(deviceId);
        }

        return openResult;
    }

    /// <summary>
    /// Any non-null response counts as a connection, whatever its content. A connection without a
    /// UDS protocol gives false.
    /// </summary>
    private static bool IsConnectedViaDidRequest(UdsIso15765Connection udsConnection, DidDefinition didData)
    {
        UdsIso15765? uds = udsConnection.GetUdsProtocol();

        byte[]? response = uds?.SendDidRequest(didData);

        return response is not null;
    }

    /// <summary>
    /// Picks the vehicle check by connection type. The tests run in the order WWH-OBD, UDS, then
    /// ISO 15765, and any other connection gets a single PID 0 handshake.
    /// </summary>
    private bool IsConnectToVehicle(J2534VciProtocolConnection connection, string protocolName)
    {
        if (connection is WwhAdvancedIso15765Connection wwhConnection)
        {
            return PerformUwwhObdChecks(wwhConnection);
        }

        if (connection is UdsIso15765Connection udsConnection)
        {
            return PerformUdsChecks(udsConnection);
        }

        if (connection is Iso15765ProtocolConnection iso15765Protocol)
        {
            return PerformIso15765Checks(iso15765Protocol, connection, protocolName);
        }

        return DoConnectionCheckForObdiiPidRequestWithConnection(new ObdiiPidsSupportedRequest(),
            connection, protocolName);
    }

    /// <summary>
    /// Tries each confirmation request in order and stops at the first one that gets a response. An
    /// empty list gives false.
    /// </summary>
    private bool PerformIso15765Checks(Iso15765ProtocolConnection iso15765Protocol,
        J2534VciProtocolConnection connection, string protocolName)
    {
        List<IObdiiPidLowerRequest> listOfConnectionConfirmationRequests =
            GetListOfConnectionConfirmationRequests(iso15765Protocol);

        foreach (var request in listOfConnectionConfirmationRequests)
        {
            if (DoConnectionCheckForObdiiPidRequestWithConnection(request, connection, protocolName))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The first DID that gets any response marks the UDS protocol as connected. Unlike the PID
    /// handshake, this path does not store LastProtocol.
    /// </summary>
    private bool PerformUdsChecks(UdsIso15765Connection udsConnection)
    {
        DidDefinition[] includedDids = GetDidDataForUds15765(udsConnection);

        for (int n = 0; n < includedDids.Length; n++)
        {
            DidDefinition didData = includedDids[n];

            if (IsConnectedViaDidRequest(udsConnection, didData))
            {
                _connectedProtocol = udsConnection.Protocol;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs one PID handshake. Exceptions are logged as warnings and give false, so a throwing
    /// protocol counts as not connected instead of aborting the attempt.
    /// </summary>
    private bool DoConnectionCheckForObdiiPidRequestWithConnection(IObdiiPidLowerRequest request,
        J2534VciProtocolConnection connection, string protocolName)
    {
        bool retVal = false;

        // Used only to choose the log wording for the PID 0 case.
        var requestIsOnlyPid0 = request is ObdiiPidsSupportedRequest;

        try
        {
            uint expectedResponseTimeoutInMs = GetExpectedResponseTimeoutInMs(request, connection.Protocol, Name);

            byte[]? response = connection.Protocol?.SendPidRequest(request, expectedResponseTimeoutInMs, false);

            if (response is not null)
            {
                // Only a non-null response stores the protocol and saves its name for later
                // sessions.
                _connectedProtocol = connection.Protocol;

                SaveSuccessfulProtocolForNextTime();

                (requestIsOnlyPid0
                    ? $"pid handshake with Pid 0 succeeded using {protocolName}"
                    : $"pid handshake succeeded using {protocolName}").WriteInfo();
                retVal = true;
            }
            else
            {
                (requestIsOnlyPid0
                    ? $"pid handshake with Pid 0 failed using {protocolName}"
                    : $"pid handshake failed using {protocolName}").WriteInfo();
            }
        }
        catch (Exception exception)
        {
            (requestIsOnlyPid0
                ? $"pid handshake with Pid 0 failed using {protocolName} with exception"
                : $"pid handshake failed using {protocolName} with exception").WriteWarning();
            Tracer.WriteExceptionAsWarning(exception, true);
        }

        return retVal;
    }

    /// <summary>
    /// Connects only when no protocol is held. Any exception comes from TryToConnectToVehicle.
    /// </summary>
    private void ThrowIfNeeded()
    {
        if (IsNotConnectedToVehicle())
        {
            TryToConnectToVehicle();
        }
    }

    /// <summary>
    /// Makes one connection attempt through the single binding resolved for this VCI and
    /// connection. It either returns connected or throws.
    /// </summary>
    private void TryToConnectToVehicle()
    {
        // Any previous protocol is disposed first, even when the instance is already disposed.
        _connectedProtocol?.Dispose();

        if (_hasBeenDisposed)
        {
            return;
        }

        ProtocolBinding? protocolBinding = ProtocolRegistry.ResolveVciConnection(_vciAndProtocol, _connection);

        if (protocolBinding != null)
        {
            string protocolName = protocolBinding.GetName();
            ProtocolDescriptor? protocolDescriptor = protocolBinding.GetProtocol();

            if (protocolDescriptor != null)
            {
                $"attempting protocol {protocolName}".WriteInfo();

                J2534VciProtocolConnection? connection = protocolDescriptor.Invoke(_passThruApi, _deviceId, _isInMultiThreadedContext,
                    _advancedConfigurationForJ2534, _messageSendingThrottle, _vciAndProtocol, _connection);

                // A device that is not connected aborts at once with PassThruException, before any
                // vehicle check.
                if (connection != null && connection.Error == PassThruError.ERR_DEVICE_NOT_CONNECTED)
                {
                    throw new PassThruException(PassThruError.ERR_DEVICE_NOT_CONNECTED);
                }

                if (connection?.Protocol != null)
                {
                    if (connection.Error == PassThruError.STATUS_NOERROR)
                    {
                        if (IsConnectToVehicle(connection, protocolName))
                        {
                            "connected to vehicle!".WriteInfo();
                            return;
                        }

                        "vehicle connection failed".WriteInfo();
                        // The failed protocol is disposed. For ISO 15765 the configuration is also
                        // marked as failed through the static LastConfigurationFailed.
                        connection.Protocol.Dispose();
                        if (connection.Protocol is Iso15765Base)
                        {
                            Iso15765Base.LastConfigurationFailed();
                        }
                    }
                    else
                    {
                        connection.Protocol.Dispose();
                        if (connection.Protocol is Iso15765Base)
                        {
                            Iso15765Base.LastConfigurationFailed(); // only dealt with in iso15765 subclass
                        }

                        // The protocol error is passed to CheckError. If that returns, control
                        // falls through to the not-connected exception below.
                        PassThruApi.CheckError(connection.Error);
                    }
                }
                else
                {
                    // Stays N/A when the binding produced no connection object at all.
                    string protocolErrorAsString = "N/A";
                    string optLastPassThruError = _passThruApi.GetLastError();

                    if (connection != null)
                    {
                        PassThruError error = connection.Error;
                        protocolErrorAsString = error.ToString();

                        // Only this protocol name marks the ISO 15765 configuration as failed when
                        // no protocol object was produced.
                        if (protocolName == "KWP-SK-OPTEMRA_ALFA")
                        {
                            Iso15765Base.LastConfigurationFailed(); // only dealt with in iso15765 subclass
                        }
                    }

                    var displayMessagePerPassThruResult = $"Protocol {protocolName} attempt failed, last protocol error {protocolErrorAsString}, last passthru error {optLastPassThruError}";

                    displayMessagePerPassThruResult.WriteInfo();
                }
            }
        }

        // Reached on every path that did not return, including a missing binding or protocol
        // descriptor.
        throw new ObdiiVehicleNotConnectedException("No matching protocol");
    }

    private void SaveSuccessfulProtocolForNextTime()
    {
        // Null or empty names are not stored. The stored name is written out when Dispose saves
        // the settings.
        if (_connectedProtocol != null && !string.IsNullOrEmpty(_connectedProtocol.Name))
        {
            Settings.Default().LastProtocol = _connectedProtocol.Name;
        }
    }
}
