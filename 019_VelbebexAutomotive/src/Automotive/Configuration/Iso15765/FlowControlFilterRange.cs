/*
 * Describes a set of flow control filters by two address texts and a CAN identifier size, and
 * yields the filters through FlowControlFilterRangeEnumerator. The address texts are stored as
 * given, even from the JsonSerializable source, where only the identifier size is converted. Each
 * GetEnumerator call builds a new enumerator, so one range can be walked many times.
 */
using System.Collections;
using System.ComponentModel;

namespace Velbebex.Automotive.Configuration.Iso15765;

[ImmutableObject(true)]
public class FlowControlFilterRange : IEnumerable<AcceptedMessagesFilter>
{
    private readonly CanIdSize _canIdSize;
    private readonly string _acceptedResponseAddress;
    private readonly string _flowControlAddress;

    public FlowControlFilterRange(string acceptedResponseAddress, string flowControlAddress, CanIdSize canIdSize)
    {
        _canIdSize = canIdSize;
        _acceptedResponseAddress = acceptedResponseAddress;
        _flowControlAddress = flowControlAddress;
    }

    public FlowControlFilterRange(JsonSerializable.FlowControlFilterRange source)
    {
        _canIdSize = ConfigurationValueConversion.ParseCanIdSize(source.CanIdSize);
        _acceptedResponseAddress = source.AcceptedResponseAddresses;
        _flowControlAddress = source.FlowControlAddresses;
    }

    public CanIdSize CanIdSize
    {
        get { return _canIdSize; }
    }

    public string AcceptedResponseAddresses
    {
        get { return _acceptedResponseAddress; }
    }

    public string FlowControlAddresses
    {
        get { return _flowControlAddress; }
    }

    public IEnumerator<AcceptedMessagesFilter> GetEnumerator()
    {
        return new FlowControlFilterRangeEnumerator(AcceptedResponseAddresses, FlowControlAddresses, CanIdSize);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
