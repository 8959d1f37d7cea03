/*
 * Carries one logical-link event: each constructor first chains to the type-only constructor to
 * set the event type, then fills just the one payload field that type uses, leaving the others
 * null or zero.
 */
namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// COM logical link event.
/// </summary>
public class ComLogicalLinkEventItem
{
    private readonly ComLogicalLinkEventType _eventType;
    private readonly ComPrimitiveState? value1;
    private readonly ComLogicalLinkState? value2;
    private readonly ResultData? value3;

    private readonly ErrorData? value4;
    private readonly uint value0;

    internal ComLogicalLinkEventItem(ComLogicalLinkEventType x)
    {
        _eventType = x;
    }
    internal ComLogicalLinkEventItem(ComLogicalLinkState? x)
        : this(ComLogicalLinkEventType.STATUS_CHANGED)
    {
        value2 = x;
    }
    /// <summary>
    /// Only this constructor sets value0, so GetComPrimitiveHandle returns zero for status, result
    /// and error events.
    /// </summary>
    internal ComLogicalLinkEventItem(ComPrimitiveState? x, uint y)
        : this(ComLogicalLinkEventType.COMPRIM_STATUS_CHANGED)
    {
        value1 = x;
        value0 = y;
    }
    internal unsafe ComLogicalLinkEventItem(PduFrameInfo* x)
        : this(ComLogicalLinkEventType.RESULT)
    {
        // The frame info pointer is handed to ResultData during construction; the event stores the
        // resulting object rather than the pointer.
        value3 = new ResultData(x);
    }
    internal ComLogicalLinkEventItem(ErrorData? x) : this(ComLogicalLinkEventType.ERROR)
    {
        value4 = x;
    }

    /// <summary>
    /// Event type.
    /// </summary>
    public ComLogicalLinkEventType EventType => _eventType;
    public ComPrimitiveState? ComPrimitiveState => value1;
    public ComLogicalLinkState? ComLogicalLinkState => value2;
    public ResultData? ResultData => value3;
    public ErrorData? ErrorData => value4;

    internal uint GetComPrimitiveHandle() => value0;

    public override string ToString()
    {
        // Unset nullable payloads print as nothing, so a status event shows ResultData: and
        // ErrorData: with empty values.
        return $"<EventType:{EventType}, ComPrimitiveState:{ComPrimitiveState}, ComLogicalLinkState:{ComLogicalLinkState}, ResultData:{ResultData}, ErrorData:{ErrorData}>";
    }
}
