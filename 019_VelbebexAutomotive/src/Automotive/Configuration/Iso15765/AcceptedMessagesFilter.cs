/*
 * Holds one fixed pairing of an accepted response CAN address with a flow control address and a
 * CAN identifier size. It is built either from numbers or from a JsonSerializable counterpart
 * whose text fields are converted by ConfigurationValueConversion. The values never change after
 * construction, so instances can be compared with IsEquivalentTo and formatted with ToString.
 */
using System.ComponentModel;
using System.Text;

namespace Velbebex.Automotive.Configuration.Iso15765;

[ImmutableObject(true)]
public class AcceptedMessagesFilter
{
    private readonly CanIdSize _idSize;
    private readonly int _acceptedResponseAddress;
    private readonly int _flowControlAddress;

    public AcceptedMessagesFilter(int acceptedResponseAddress, int flowControlAddress, CanIdSize idSize)
    {
        _idSize = idSize;
        _acceptedResponseAddress = acceptedResponseAddress;
        _flowControlAddress = flowControlAddress;
    }

    public AcceptedMessagesFilter(JsonSerializable.AcceptedMessagesFilter source)
    {
        _idSize = ConfigurationValueConversion.ParseCanIdSize(source.IdSize);
        _acceptedResponseAddress = ConfigurationValueConversion.ParseHexOrDecimal(source.AcceptedResponseAddress);
        _flowControlAddress = ConfigurationValueConversion.ParseHexOrDecimal(source.FlowControlAddress);
    }

    public CanIdSize IdSize
    {
        get { return _idSize; }
    }

    public int AcceptedResponseAddress
    {
        get { return _acceptedResponseAddress; }
    }

    public int FlowControlAddress
    {
        get { return _flowControlAddress; }
    }

    /// <summary>
    /// Valid only when no bit of CanIdSize.Unknown is set in IdSize; the test is a bitwise AND, so
    /// a combined flag value that includes any Unknown bit counts as invalid.
    /// </summary>
    public Boolean IdSizeValid
    {
        get { return 0 == (IdSize & CanIdSize.Unknown); }
    }

    public override string ToString()
    {
        StringBuilder builder = new(255);
        builder.Append($"{nameof(AcceptedMessagesFilter)}");
        builder.Append("{");
        builder.Append($"{nameof(this.IdSize)} = {IdSize}, ");
        builder.Append($"{nameof(this.IdSizeValid)} = {IdSizeValid}, ");
        // Addresses print in uppercase hex without padding, so 2024 becomes 0x7E8.
        builder.Append($"{nameof(this.AcceptedResponseAddress)} = 0x{AcceptedResponseAddress:X}, ");
        builder.Append($"{nameof(this.FlowControlAddress)} = 0x{FlowControlAddress:X}");
        builder.Append("}");
        return builder.ToString();
    }

    /// <summary>
    /// Compares by value rather than by reference: equivalent only when all three values match,
    /// checking IdSize first and stopping at the first difference.
    /// </summary>
    public Boolean IsEquivalentTo(AcceptedMessagesFilter other)
    {
        if (IdSize != other.IdSize)
        {
            return false;
        }

        if (AcceptedResponseAddress != other.AcceptedResponseAddress)
        {
            return false;
        }

        return FlowControlAddress == other.FlowControlAddress;
    }
}
