/*
 * Maps a standard PID request to the request actually transmitted, which also carries its own
 * broadcast address. Both members are required, so the empty constructor needs an initializer that
 * sets them. DeepClone copies through the copy constructors, so the clone shares neither request
 * nor the broadcast address with the original.
 */
using System.Diagnostics.CodeAnalysis;

namespace Velbebex.Automotive.Configuration.Iso15765;

public class PidRequestRedirection
{
    public PidRequestRedirection()
    {
    }

    [SetsRequiredMembers]
    public PidRequestRedirection(JsonSerializable.PidRequestRedirection source)
    {
        StandardPidRequest = new PidRequest(source.StandardPidRequest);
        ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress(source.ActualTransmittedPidRequest);
    }

    private PidRequest standardPidRequest;

    public required PidRequest StandardPidRequest
    {
        get
        {
            return standardPidRequest;
        }
        set
        {
            standardPidRequest = value;
        }
    }

    private PidRequestWithBroadcastAddress actualTransmittedPidRequest;

    public required PidRequestWithBroadcastAddress ActualTransmittedPidRequest
    {
        get
        {
            return actualTransmittedPidRequest;
        }
        set
        {
            actualTransmittedPidRequest = value;
        }
    }

    /// <summary>
    /// The transmitted request's copy constructor deep-clones its broadcast address, so this clone
    /// is fully independent.
    /// </summary>
    public PidRequestRedirection DeepClone()
    {
        PidRequestRedirection destination = new PidRequestRedirection
        {
            StandardPidRequest = new PidRequest(StandardPidRequest),
            ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress(ActualTransmittedPidRequest)
        };

        return destination;
    }
}
