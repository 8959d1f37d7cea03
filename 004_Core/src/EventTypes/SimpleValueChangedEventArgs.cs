using System;

namespace QuavoRix.EventTypes;

/// <summary>
/// An <see cref="EventArgs"/> type which serves as a data carrier for the <see cref="ValueChanged"/> event, but
/// also only saves a value that represents a new value which has been assigned witin the
/// <see cref="ValueChanged"/> event.
/// </summary>
/// <typeparam name="T">The type of the enclosing <see cref="ValueChanged"/> event.</typeparam>
public class SimpleValueChangedEventArgs<T> : EventArgs
{
    /// <summary>
    /// Holds only the new value. No previous value is kept, so a handler that needs it must track
    /// it itself.
    /// </summary>
    private readonly T newValue;

    /// <summary>
    /// Allocates and constructs a <see cref="SimpleValueChangedEventArgs{T}"/> instance using the value specified in
    /// <paramref name="newValue"/> to populate the <see cref="NewValue"/> property.
    /// </summary>
    /// <param name="newValue">The value to store within the <see cref="SimpleValueChangedEventArgs{T}"/> instance.
    /// </param>
    public SimpleValueChangedEventArgs(T newValue)
    {
        // Stored as given. For a reference type T the object is shared with the raiser.
        this.newValue = newValue;
    }

    /// <summary>
    /// Holds the value the enclosing <see cref="ValueChanged"/> event holds.
    /// </summary>
    public T NewValue => newValue;
}
