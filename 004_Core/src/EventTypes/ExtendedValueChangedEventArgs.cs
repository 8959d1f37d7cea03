using System;

namespace QuavoRix.EventTypes;

/// <summary>
/// An <see cref="EventArgs"/> type which serves as a data carrier for the <see cref="ValueChanged"/> event and
/// identifies the source of the value change that initiated this event.
/// </summary>
/// <typeparam name="T">The type of the enclosing event.</typeparam>
public class ExtendedValueChangedEventArgs<T> : ValueChangedEventArgs<T>
{
    /// <summary>
    /// Assigned only in the constructor, so the reported source cannot change once the event args
    /// exist.
    /// </summary>
    private ValueChangeSource valueChangeSource;

    /// <summary>
    /// Allocates and constructs an <see cref="ExtendedValueChangedEventArgs{T}"/> instance with a specified
    /// <paramref name="previousValue"/>, <paramref name="newValue"/> and an indication of the
    /// <paramref name="valueChangeSource"/>.
    /// </summary>
    /// <param name="previousValue">The previous value assigned to the value within the enclosing
    /// <see cref="ValueChanged"/> event.</param>
    /// <param name="newValue">The new value currently assigned to the value within the enclosing
    /// <see cref="ValueChanged"/> event.</param>
    /// <param name="valueChangeSource">The source which initiated the value change.</param>
    public ExtendedValueChangedEventArgs(T previousValue, T newValue, ValueChangeSource valueChangeSource)
        : base(previousValue, newValue)
    {
        // Previous and new value go to the base class in that order. Both are T, so swapped
        // arguments compile and silently invert the reported change.
        this.valueChangeSource = valueChangeSource;
    }

    /// <summary>
    /// Indicates the source that initiated the value change which triggered this event.
    /// </summary>
    public ValueChangeSource ValueChangeSource => valueChangeSource;
}
