/*
 * The constructor chosen sets the event type: the parameterless form gives DTCChange, ModuleState
 * gives ActualStateChange, and ErrorData gives Error. Any payload not supplied stays null.
 */
namespace Velbebex.VehicleCommunications.Iso22900;

public class ModuleEventItem
{
    internal ModuleEventItem(ModuleEventType x)
        => EventType = x;
    internal ModuleEventItem() : this(ModuleEventType.DTCChange)
    {
    }
    internal ModuleEventItem(ModuleState x) : this(ModuleEventType.ActualStateChange)
        => ModuleState = x;
    internal ModuleEventItem(ErrorData x) : this(ModuleEventType.Error)
        => ErrorData = x;
    public ModuleEventType EventType { get; }
    public ModuleState? ModuleState { get; } = null;
    public ErrorData? ErrorData { get; } = null;
}
