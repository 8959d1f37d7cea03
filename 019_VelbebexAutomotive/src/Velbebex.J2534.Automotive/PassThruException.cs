using System;
using Velbebex.Automotive.OBD.J2534;

/// <summary>
/// An exception raised when a pass-thru operation fails.
/// </summary>
internal sealed class PassThruException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PassThruException"/> class.
    /// </summary>
    public PassThruException()
        : base("The pass-thru operation failed.")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PassThruException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    public PassThruException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PassThruException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public PassThruException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// The enum converts to its member name, or to its number when the value has no named member.
    /// </summary>
    public PassThruException(PassThruError error)
        : base("The pass-thru operation failed: " + error)
    {
    }
}
