using System;

namespace QuavoRix.EventTypes;

/// <summary>
/// An <see cref="EventArgs"/> type which serves as a data carrier for the <see cref="ValueChanging"/> event and
/// allows for cancellation of the impending value change for any event handler that has subscribed to the event. Also
/// allows for identifying the source of the value change that initiated this event.
/// </summary>
/// <typeparam name="T">The type of the enclosing event.</typeparam>
public class ExtendedCancellableValueChangingEventArgs<T> : CancellableValueChangingEventArgs<T>
{
    /// <summary>
    /// Assigned only in the constructor. No member here changes it, so the source stays what the
    /// raiser passed.
    /// </summary>
    private ValueChangeSource valueChangeSource;

    /// <summary>
    /// Allocates and constructs an <see cref="ExtendedCancellableValueChangingEventArgs{T}"/> instance with a specified
    /// <paramref name="currentValue"/>, a <paramref name="newValue"/> to be assigned and an indication of the
    /// <paramref name="valueChangeSource"/>.
    /// </summary>
    /// <param name="currentValue">
    /// The current value of the enclosing <see cref="ValueChanging"/> event.
    /// </param>
    /// <param name="newValue">The new value to be assigned to the value within the enclosing
    /// <see cref="ValueChanging"/> event.</param>
    /// <param name="valueChangeSource">The source which initiated the value change.</param>
    public ExtendedCancellableValueChangingEventArgs(T currentValue, T newValue, ValueChangeSource valueChangeSource) 
        : base(currentValue, newValue)
    {
        // Cancellation state is inherited and starts uncancelled. This constructor adds only the
        // source, after the base has stored the current and new value.
        this.valueChangeSource = valueChangeSource;
    }

    /// <summary>
    /// Indicates the source that initiated the value change which triggered this event.
    /// </summary>
    public ValueChangeSource ValueChangeSource => valueChangeSource;
}
