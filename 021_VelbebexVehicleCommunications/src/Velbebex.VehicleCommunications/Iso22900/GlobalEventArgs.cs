/*
 * The event arguments carry a drain function rather than items. GetEventItems calls the supplied
 * getter until it returns null and collects the items in order. Each GlobalEventItem is tagged
 * with a type, and only Error items carry ErrorData.
 */
namespace Velbebex.VehicleCommunications.Iso22900;

public class GlobalEventArgs : EventArgs
{
    internal GlobalEventArgs(Func<GlobalEventItem?> itemGetter) => GetEventItems = () => {
        List<GlobalEventItem> items = [];
        // Every call drains again, so a second call returns only items that arrived after the
        // first.
        while (true)
        {
            GlobalEventItem? item = itemGetter();
            if (item != null)
                items.Add(item);
            else break;
        }
        return items;
    };
    public Func<IEnumerable<GlobalEventItem>> GetEventItems { get; }
}

public class GlobalEventItem
{
    internal GlobalEventItem(GlobalEventType x)
        => EventType = x;
    /// <summary>
    /// The parameterless form yields a DTCChange item with no payload.
    /// </summary>
    internal GlobalEventItem() : this(GlobalEventType.DTCChange)
    {   
    }
    internal GlobalEventItem(ErrorData x) : this(GlobalEventType.Error)
        => ErrorData = x;
    public GlobalEventType EventType { get; }
    public ErrorData? ErrorData { get; } = null;
}
