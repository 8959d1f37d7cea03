using System;

namespace QuavoRix.Exceptions;

/// <summary>
/// Exception. Is thrown when an invalid enum value is attempted to be cast to an enum instance.
/// </summary>
public class CastToInvalidEnumValueException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CastToInvalidEnumValueException"/> class.
    /// </summary>
    public CastToInvalidEnumValueException()
        : base()
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="CastToInvalidEnumValueException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    public CastToInvalidEnumValueException(string message)
        : base(message)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="CastToInvalidEnumValueException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="inner">
    /// The exception that is the cause of the current exception. If <paramref name="inner"/> is not
    /// <see langword="null"/>, the current exception is raised in a catch block that handles the inner exception.
    /// </param>
    public CastToInvalidEnumValueException(string message, Exception inner)
        : base(message, inner)
    { }
}
