using System;

namespace QuavoRix.EventTypes;

/// <summary>
/// An <see cref="EventArgs"/> type which serves as a data carrier for the <see cref="ValueChanging"/> event and
/// allows for cancellation of the impending value change for any event handler that has subscribed to the event.
/// </summary>
/// <typeparam name="T">The type of the enclosing event.</typeparam>
public class CancellableValueChangingEventArgs<T> : ValueChangingEventArgs<T>
{
    /// <summary>
    /// Starts false, so a change goes ahead unless some handler calls CancelChange.
    /// </summary>
    private bool changeCancelled;

    /// <summary>
    /// Allocates and constructs a <see cref="CancellableValueChangingEventArgs{T}"/> instance with a specified
    /// <paramref name="currentValue"/> and a <paramref name="newValue"/> to be assigned.
    /// </summary>
    /// <param name="currentValue">
    /// The current value of the enclosing <see cref="ValueChanging"/> event.
    /// </param>
    /// <param name="newValue">The new value to be assigned to the value within the enclosing
    /// <see cref="ValueChanging"/> event.</param>
    public CancellableValueChangingEventArgs(T currentValue, T newValue) : base(currentValue, newValue){ }

    /// <summary>
    /// Indicates whether to cancel the current value change or not.
    /// </summary>
    public bool ChangeCancelled
    {
        get => changeCancelled;
        // The setter is private and only CancelChange uses it, so the flag can go from false to
        // true but never back. Every handler that reads this same instance afterwards sees the
        // cancellation.
        private set => changeCancelled = value;
    }

    /// <summary>
    /// Cancels the current change.
    /// </summary>
    public void CancelChange()
    {
        ChangeCancelled = true;
    }
}
