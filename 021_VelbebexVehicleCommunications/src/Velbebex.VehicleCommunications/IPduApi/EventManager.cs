/*
 * Subclasses feed notifications into a locked FIFO queue through QueueEventItem, and consumers
 * take them back out one at a time, all at once, or discard them. UnhandledApiNotification passes
 * GetEventItems to its handlers so they can drain whatever is pending.
 */
using System.Threading;

namespace Velbebex.VehicleCommunications.Iso22900;

public abstract class EventManager<T>
{
    private readonly Lock _queueLock = new();
    private readonly Queue<T> _receivedNotifications = [];
    public event EventHandler<DpduApiEventArgs<T>>? UnhandledApiNotification;
    public T? GetEventItem()
    {
        using var _ = _queueLock.EnterScope();
        _receivedNotifications.TryDequeue(out var result);
        return result;
    }
    public IEnumerable<T> GetEventItems()
    {
        using var _ = _queueLock.EnterScope();
        var result = new T[_receivedNotifications.Count];
        _receivedNotifications.CopyTo(result, 0);
        _receivedNotifications.Clear();
        return result;
    }
    public void ClearEventQueue()
    {
        using var _ = _queueLock.EnterScope();
        _receivedNotifications.Clear();
    }
    protected void QueueEventItem(T item)
    {
        bool raise;
        using (_queueLock.EnterScope())
        {
            // The event fires only when the queue goes from empty to non-empty, so items queued
            // before a drain raise no further events.
            raise = _receivedNotifications.Count == 0;
            _receivedNotifications.Enqueue(item);
        }
        // The event is raised after the lock is released, so handlers run without holding it.
        if (raise)
            UnhandledApiNotification?.Invoke(this, new(GetEventItems));
    }
}
