using System.Runtime.CompilerServices;
using Velbebex.Automotive.Configuration.Iso15765;

namespace Velbebex.Automotive.OBD.J2534.WwhObd;

public class DetectedEcu: IEquatable<DetectedEcu>
{

    readonly AcceptedMessagesFilter _filter;
    public DetectedEcu(AcceptedMessagesFilter filter)
    {
        _filter = filter;
    }
    public int CanIdForOutgoingMessages => Filter.FlowControlAddress;

    public int CanIdForIncomingMessages => Filter.AcceptedResponseAddress;

    public CanIdSize IdSize => Filter.IdSize;

    public AcceptedMessagesFilter Filter => _filter;

    public override string ToString()
    {
        // X4 pads to at least four hex digits, so 0x7E0 prints as 07E0 and wider IDs print in
        // full.
        string builder = $"{CanIdForOutgoingMessages:X4} <-> {CanIdForIncomingMessages:X4} ({IdSize})";
        return builder;
    }
    public override bool Equals(object? obj)
    {
        if (obj is DetectedEcu o)
            return Equals(o);
        else return false;
    }

    public override int GetHashCode() =>
        // As of right now, there's no reason I can think of for incoming and outgoing CAN IDs having a different size in the same module, so we'll use size in the hash
        HashCode.Combine(CanIdForOutgoingMessages, CanIdForIncomingMessages, IdSize);

    /// <summary>
    /// Two instances are equal when both CAN IDs and the ID size match, even if they wrap different
    /// filter objects; no other part of the filter is compared.
    /// </summary>
    public bool Equals(DetectedEcu? other) =>
        other is not null && CanIdForIncomingMessages == other.CanIdForIncomingMessages
                   && CanIdForOutgoingMessages == other.CanIdForOutgoingMessages && IdSize == other.IdSize;

}
