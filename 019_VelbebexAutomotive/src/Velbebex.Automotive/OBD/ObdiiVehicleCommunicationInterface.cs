/*
 * Base for OBD-II vehicle interfaces. Subclasses supply the protocol, battery voltage and VIN
 * acquisition, and can override SendPidRequest. PidRequest wraps SendPidRequest and keeps two
 * failure counts: consecutive messaging exceptions on the interface, and null responses on each
 * request. It throws once either count passes its limit. PID support discovery is delegated to a
 * single PidSupport instance, which sends its requests back through this object's SendPidRequest.
 */
using System;
using System.Diagnostics;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.VehicleCommunications;

namespace Velbebex.Automotive.OBD;

public abstract class ObdiiVehicleCommunicationInterface : IVehicleCommunicationInterface, IDisposable
{
    private readonly PidSupport _pidSupport = new();
    /// <summary>
    /// Counts consecutive VehicleMessagingExceptions caught in PidRequest. Any non-null response
    /// sets it back to zero.
    /// </summary>
    private int _connectionFailedResponseCount;
    /// <summary>
    /// Records whether the last PidRequest got a non-null response. A null response is counted
    /// against a request only when the one before it also got none.
    /// </summary>
    private bool _previousRequestReceivedAResponse;
    private string _name;
    private string _vehicleId;

    #region Properties

    public abstract ObdiiProtocol ObdiiProtocol { get; }
    public bool AllPidSupportChecksAreComplete => PidSupport.AllPidSupportChecksAreComplete;
    public PidSupport PidSupport => _pidSupport;

    protected abstract float BatteryVoltage { get; }

    public string Name { get => _name; protected set => _name = value; }
    public string VehicleIdentificationNumber => VehicleId;
    protected string VehicleId { get => _vehicleId; set => _vehicleId = value; }

    #endregion

    #region Methods

    /// <summary>
    /// Performs a test using a PID request to determine if the vehicle is connected.
    /// </summary>
    public virtual bool TestVehicleConnection() => TestVehicleConnectionUsingAPidRequest();

    public virtual byte[] SendPidRequest(IObdiiPidLowerRequest request)
    {
        CheckVehicleBattery();

        return null;
    }

    public byte[] PidRequest(IObdiiPidLowerRequest request, bool catchTimeoutException)
    {
        byte[]? responseBytes = null;

        try
        {
            responseBytes = SendPidRequest(request);

            // Only a non-null response clears the exception count. A null response leaves it as it
            // was.
            if (responseBytes is not null)
            {
                _connectionFailedResponseCount = 0;
            }
        }
        catch (VehicleMessagingException x)
        {
            Trace.WriteLine(message: x.Message);

            // With catchTimeoutException set, exceptions are swallowed until the consecutive count
            // reaches IntTable.bai(2), and then rethrown. Without it, every such exception
            // propagates at once.
            if (catchTimeoutException)
            {
                var connectionFailedCount = ++_connectionFailedResponseCount;

                if (connectionFailedCount >= IntTable.bai(2))
                {
                    throw;
                }
            }
            else
            {
                throw;
            }
        }

        // A null response after a request that did get a response is not counted. The exception
        // path throws on reaching its limit, while this count throws only after exceeding
        // IntTable.bai(2).
        if (catchTimeoutException && responseBytes is null && !_previousRequestReceivedAResponse)
        {
            var responseCount = ++request.FailedResponseCount;

            if (responseCount > IntTable.bai(2))
            {
                throw new ObdiiVehicleNotConnectedException();
            }
        }

        // Updated after the check above so that the check sees the outcome of the previous
        // request, not the current one.
        _previousRequestReceivedAResponse = responseBytes is not null;
        
        return responseBytes;
    }

    public void CheckVehicleBattery()
    {
        // Interfaces implementing ISupportsShouldSkipVehicleBatteryCheck can skip the voltage
        // check.
        if (this is ISupportsShouldSkipVehicleBatteryCheck voltageCheck 
            && voltageCheck.ShouldSkipVehicleBatteryCheck)
        {
            return;
        }
        
        // A voltage below IntTable.bak(1) is reported as the vehicle not being connected.
        if (BatteryVoltage < IntTable.bak(1))
        {
            string reason = $"Vehicle battery voltage is other than {BatteryVoltage} volts.";
            throw new ObdiiVehicleNotConnectedException(reason);
        }
    }

    public void ResetPidSupport()
    {
        _pidSupport.Reset();
    }

    public void CheckSupportForMorePids()
    {
        // Passes this instance so that PidSupport can send its support-checking requests through
        // SendPidRequest.
        _pidSupport.CheckSupportForMorePids(vci: this);
    }

    protected bool TestVehicleConnectionUsingAPidRequest()
    {
        return _pidSupport.TestVehicleConnectionViaPidSupportRequest(vci: this);
    }

    public abstract void AcquireVin(VinAcquisitionMethods enabledVinAcquisitionMethods, bool alsoRequestPinIfSupported);

    #endregion

    #region Interface Implementations

    /// <summary>
    /// Standard dispose pattern. The base Dispose(bool) does nothing, and subclasses override it to
    /// release their resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    #endregion
}
