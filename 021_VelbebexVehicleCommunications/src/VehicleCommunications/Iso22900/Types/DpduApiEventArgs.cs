namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Event arguments for event logs
/// </summary>
public class DpduApiEventArgs<T> : EventArgs
{
	/// <summary>
	/// Items are produced only when a handler calls the delegate, and each call runs it again.
	/// </summary>
	private readonly Func<IEnumerable<T>> get_events;

	internal DpduApiEventArgs(Func<IEnumerable<T>> GetEventItems)
	{
		get_events = GetEventItems;
	}

	public Func<IEnumerable<T>> GetEventItems { get => get_events; }
}
