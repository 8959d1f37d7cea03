/*
 * Wraps a primitive handle with a tracked state that starts ACTIVE; internal code assigns State,
 * which raises StateChanged only on an actual change, and equality depends on the handle alone.
 */
namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// A COM primitive.
/// COM primitves are created via <see cref="DPDUAPI.StartComPrimitive(ComParameter[])"/>.
/// You can recieve responses to <see cref="ComPrimitive"/>s via
/// <see cref="DPDUAPI.ComLogicalLinkEvent"/>.
/// </summary>
public sealed class ComPrimitive : IEquatable<ComPrimitive?>
{
	private EventHandler? stateChanged;
	private readonly uint value;
	private ComPrimitiveState state = ComPrimitiveState.ACTIVE;

	internal ComPrimitive(uint primID)
	{
		value = primID;
	}

	public event EventHandler? StateChanged
	{
		add
		{
			EventHandler? _;
			EventHandler? original = stateChanged;
			do
			{
				_ = original;
				// Inside the accessor, value is the handler being added, not the handle field; the
				// loop retries whenever another thread replaced the delegate between the read and
				// the swap.
				original = Interlocked.CompareExchange(ref stateChanged, _ + value, _);
			} while (!ReferenceEquals(original, _));
		}
		remove
		{
			EventHandler? _;
			EventHandler? original = stateChanged;
			do
			{
				_ = original;
				original = Interlocked.CompareExchange(ref stateChanged, _ - value, _);
			} while (!ReferenceEquals(original, _));
		}
	}

	/// <summary>
	/// The current state of the primitive.
	/// </summary>
	public ComPrimitiveState State
	{
		get => state;
		internal set
		{
            if (state != value)
			{
                state = value;
                // Handlers run synchronously on the setting thread after the new state is stored,
                // so they read the new State.
                stateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
	}

	internal uint GetHandle() => value;

	#region IEquatable

	public bool Equals(ComPrimitive? other)
	{
		return other is not null
			&& GetHandle() == other.GetHandle();
	}

    public override bool Equals(object? other) => Equals(other as ComPrimitive);

    public override int GetHashCode() => HashCode.Combine(GetHandle());

    #endregion
}
