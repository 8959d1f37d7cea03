using System;

namespace QuavoRix.EventTypes;

/// <summary>
/// Represents an <see cref="EventArgs"/> type that holds data pertaining to an even type <see cref="ValueChanging"/>.
/// </summary>
/// <typeparam name="T">The type of the enclosing event.</typeparam>
public class ValueChangingEventArgs<T> : EventArgs
{
    /// <summary>
    /// Both values are readonly, so a handler can read the value about to be assigned but cannot
    /// alter it.
    /// </summary>
    private readonly T newValue;
    private readonly T currentValue;

    /// <summary>
    /// Allocates and constructs a <see cref="ValueChangingEventArgs{T}"/> instance with a specified
    /// <paramref name="currentValue"/> and a <paramref name="newValue"/> to be assigned.
    /// </summary>
    /// <param name="currentValue">
    /// The value the parameter currently holds, which is subject to change within the enclosing
    /// <see cref="ValueChanging"/> event.
    /// </param>
    /// <param name="newValue">The new value to be assigned to the currently present value within the enclosing
    /// <see cref="ValueChanging"/> event.</param>
    public ValueChangingEventArgs(T currentValue, T newValue)
    {
        // Parameter order is current then new, the reverse of the field declarations. Only the
        // parameter names decide which field each value lands in.
        this.newValue = newValue;
        this.currentValue = currentValue;
    }

    /// <summary>
    /// The value to be assigned to the enclosing <see cref="ValueChanging"/> event param once this event has finished.
    /// </summary>
    public T NewValue => newValue;

    /// <summary>
    /// The current value held by the enclosing <see cref="ValueChanging"/> event prior to this event.
    /// </summary>
    public T CurrentValue => currentValue;
}
