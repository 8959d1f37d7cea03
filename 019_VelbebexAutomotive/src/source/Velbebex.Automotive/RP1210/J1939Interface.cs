/*
 * Wraps an RP1210 J1939 connection as a vehicle communication interface. The constructor picks a
 * library by process bitness, opens the connection and sets receive filters; later calls read
 * messages, report link status and request the VIN. VIN requests share state across calls.
 * AcquireVin sends the first request and, if sending fails, arms a retry budget.
 * RetrySendingRequestForVinIfNeeded spends that budget one attempt at a time, no sooner than 70
 * seconds after the previous send, and a successful send stops further retries.
 */
using System;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Rp1210;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;
using Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;

namespace Velbebex.Automotive.RP1210;

public sealed partial class J1939Interface : IVehicleCommunicationInterface
{
    private readonly J1939Connection m_connection;

    /// <summary>
    /// Set when the last VIN request failed to send; while it is true and the budget below is
    /// positive, retries are made.
    /// </summary>
    private bool m_isAwaitingVinResponse;

    private DateTimeOffset? m_timeWeLastSentVinRequest;

    /// <summary>
    /// Retries left after a failed send: AcquireVin sets it to 5 and each failed retry subtracts
    /// one, so if every send fails the first attempt is followed by at most five retries.
    /// </summary>
    private int m_numberOfVinAndPinRequestsSentInARow;

    private bool? m_supportsTheOptionOfReceivingAPin;

    /// <summary>
    /// Minimum gap between VIN sends while retrying.
    /// </summary>
    private readonly TimeSpan m_retryVinPositiveResponseTimeout = TimeSpan.FromSeconds(70);

    private readonly string m_rp1210DeviceDescription;

    private readonly string m_pathToRp1210DriverDll;

    private readonly DeviceInformation m_deviceInformation;

    /// <summary>
    /// Handed only to the 32-bit library, and released in Dispose.
    /// </summary>
    private WindowsVciFunctionLibrary m_disposableRp1210Library = new WindowsVciFunctionLibrary();

    public string Name => m_rp1210DeviceDescription;

    /// <inheritdoc />
    public string VehicleIdentificationNumber => string.Empty;

    /// <summary>
    /// Creates a new link with the passed RP1210 device.
    /// </summary>
    /// <param name="pathToRp1210DriverDll">The path to the RP1210 Driver DLL to load connect with.</param>
    /// <param name="deviceInformation">The device to connect with.</param>
    public J1939Interface(string pathToRp1210DriverDll, DeviceInformation deviceInformation)
    {
        m_pathToRp1210DriverDll = pathToRp1210DriverDll;
        m_deviceInformation = deviceInformation;
        // With no device information or no DeviceId, device id 1 and the description "Default" are
        // used.
        var rp1210DeviceId = deviceInformation?.DeviceId.HasValue == true ? deviceInformation.DeviceId.Value : 1;
        m_rp1210DeviceDescription = deviceInformation?.DeviceId.HasValue == true ? deviceInformation.DeviceDescription : "Default";
        // A 64-bit process uses the COM-based library; a 32-bit one loads the driver through the
        // disposable function library.
        IRp1210Library rp1210Library = Environment.Is64BitProcess ? new Rp1210LibraryCom() : new Rp1210Library(m_disposableRp1210Library);
        m_connection = J1939Connection.CreateConnection(rp1210Library, DriverPath, rp1210DeviceId, deviceInformation);
        m_connection.SetFiltersToAllowRpmVehicleSpeedAndVinMessagesToBeReceived();
    }

    public string DriverPath => m_pathToRp1210DriverDll;

    public DeviceInformation DeviceInformation => m_deviceInformation;

    /// <inheritdoc />
    public TimeSpan TimeSinceDeviceConnectionEstablished => m_connection.TimeSinceDeviceConnectionEstablished;

    public bool IsConnected
    {
        get
        {
            var hardwareStatus = m_connection.GetHardwareStatus();
            // Located hardware or an activated link counts as connected; failing both, only a
            // positive client count does.
            if (!hardwareStatus.HardwareDeviceHasBeenLocated && !hardwareStatus.J1939LinkHasBeenActivated)
            {
                return hardwareStatus.NoOfClientsConnectedToJ1939Link > 0;
            }
            return true;
        }
    }

    public void Dispose()
    {
        m_connection?.Dispose();
        m_disposableRp1210Library?.Dispose();
        // Nulling the field makes a repeat Dispose skip the library.
        m_disposableRp1210Library = null;
    }

    public void AcquireVin(VinAcquisitionMethods enabledVinAcquisitionMethods, bool alsoRequestPinIfSupported)
    {
        if (enabledVinAcquisitionMethods.HasFlag(VinAcquisitionMethods.J1939))
        {
            var timeOfRequest = DateTimeOffset.UtcNow;
            if (SendVinAndOptionallyPinRequest(alsoRequestPinIfSupported))
            {
                m_isAwaitingVinResponse = false;
            }
            else
            {
                m_isAwaitingVinResponse = true;
                // A failed first send arms five retries, which RetrySendingRequestForVinIfNeeded
                // spends.
                m_numberOfVinAndPinRequestsSentInARow = 5;
            }
            m_timeWeLastSentVinRequest = timeOfRequest;
        }
    }

    public bool TestVehicleConnection()
    {
        var hardwareStatus = m_connection.GetHardwareStatus();

        // Under this workaround, link activation and recent traffic are not checked; located
        // hardware plus at least one client is enough.
        if (RequiresNexIqUsbLink3BugWorkaround)
        {
            return hardwareStatus.HardwareDeviceHasBeenLocated && hardwareStatus.NoOfClientsConnectedToJ1939Link > 0;
        }
        if (hardwareStatus.HardwareDeviceHasBeenLocated && hardwareStatus.J1939LinkHasBeenActivated && hardwareStatus.NoOfClientsConnectedToJ1939Link > 0)
        {
            // Even with a fully set-up link, the result depends on traffic seen in the last
            // second.
            return hardwareStatus.TrafficHasBeenDetectedOnThisLinkInTheLastSecond;
        }
        return false;
    }

    /// <summary>
    /// Retrieves the next received J1939 message.
    /// This method will return null if there are no J1939 messages to process.
    /// </summary>
    /// <returns>A value of type <see cref="ReceivedJ1939Message"/> if there is a J1939 message ready to process, otherwise null.</returns>
    /// <exception cref="J1939DeviceDisconnectedException">Thrown if we are not connected to a VCS device.</exception>
    public ReceivedJ1939Message ReadJ1939Message()
    {
        var message = m_connection.ReadMessage();
        // An empty queue is an error only when the link is no longer communicating; otherwise null
        // just means nothing to process.
        if (message == null && !IsCommunicating)
        {
            throw new J1939DeviceDisconnectedException();
        }
        if (message == null)
        {
            return null;
        }
        MessageTracing.TraceJ1939Message(message);
        return message;
    }

    public void RetrySendingRequestForVinIfNeeded(bool alsoRequestPin)
    {
        if (m_isAwaitingVinResponse && m_numberOfVinAndPinRequestsSentInARow > 0)
        {
            var now = DateTimeOffset.UtcNow;
            // Example: after a failed send at t=0 s, a call at t=65 s does nothing, while a call
            // at t=70 s or later retries.
            var weWaitedLongEnoughForAResponse = m_timeWeLastSentVinRequest.HasValue && now - m_timeWeLastSentVinRequest.Value >= m_retryVinPositiveResponseTimeout;
            if (weWaitedLongEnoughForAResponse)
            {
                var requestSentSuccessfully = SendVinAndOptionallyPinRequest(alsoRequestPin);
                // The wait restarts from this attempt whether or not it succeeds.
                m_timeWeLastSentVinRequest = now;
                if (requestSentSuccessfully)
                {
                    m_isAwaitingVinResponse = false;
                }
                else
                {
                    m_isAwaitingVinResponse = true;
                    m_numberOfVinAndPinRequestsSentInARow--;
                }
            }
        }
    }
}
