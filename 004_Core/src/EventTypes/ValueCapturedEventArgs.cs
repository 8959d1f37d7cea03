using System;

namespace QuavoRix.EventTypes;

/// <summary>
/// Defines an <see cref="EventArgs"/> type pertaining to strictly value type events.
/// </summary>
/// <typeparam name="T">The value type of the parameter the enclosing event holds.</typeparam>
public class ValueCapturedEventArgs<T> : EventArgs where T : struct
{
    /// <summary>
    /// T is a struct, so Data returns a copy. Changing that copy leaves the stored value untouched.
    /// </summary>
    private readonly T data;

    /// <summary>
    /// Allocates and constructs a value captured event args instance which populates the value within the instance to
    /// the <paramref name="data"/> value.
    /// </summary>
    /// <param name="data">The value to store withih the event args.</param>
    public ValueCapturedEventArgs(T data)
    {
        this.data = data;
    }

    /// <summary>
    /// Gets the value the enclosing event carries within itself.
    /// </summary>
    public T Data => data;
}
