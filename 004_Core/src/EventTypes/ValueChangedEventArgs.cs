using System;

namespace QuavoRix.EventTypes;

/// <summary>
/// Represents an <see cref="EventArgs"/> type which represents data that is passed around within the
/// <see cref="ValueChanged"/> events of many singleton classes.
/// </summary>
/// <typeparam name="T">The type of the parameter the enclosing event holds.</typeparam>
public class ValueChangedEventArgs<T> : EventArgs
{
    /// <summary>
    /// Both fields are readonly and set only in the constructor, so the pair cannot change while
    /// handlers run.
    /// </summary>
    private readonly T previousValue;
    private readonly T newValue;

    /// <summary>
    /// Allocates and constructs a value changed event args instance, populated with the values specified in
    /// <paramref name="previousValue"/> and <paramref name="newValue"/>.
    /// </summary>
    /// <param name="previousValue">The value the parameter held before the <see cref="ValueChanged"/> event.</param>
    /// <param name="newValue">The new value.</param>
    public ValueChangedEventArgs(T previousValue, T newValue)
    {
        // Argument order is previous then new. Both are T, so swapped arguments compile and invert
        // the change.
        this.previousValue = previousValue;
        this.newValue = newValue;
    }

    /// <summary>
    /// Holds the value the enclosing event param held before the occurrence of the <see cref="ValueChanged"/> event.
    /// </summary>
    public T PreviousValue => previousValue;

    /// <summary>
    /// Hold's the value the enclosing event param holds now.
    /// </summary>
    public T NewValue => newValue;
}
