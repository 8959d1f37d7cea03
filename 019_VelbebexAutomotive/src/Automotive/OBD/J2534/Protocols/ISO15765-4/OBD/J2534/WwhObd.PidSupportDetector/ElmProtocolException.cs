using System;

/// <summary>
///     Exception raised for Elm 327 protocol errors.
/// </summary>
internal sealed class ElmProtocolException : Exception
{
    /// <summary>
    /// Standard constructor set, so the exception can be built with or without a message and a
    /// cause.
    /// </summary>
    public ElmProtocolException()
    {
    }

    public ElmProtocolException(string message)
        : base(message)
    {
    }

    public ElmProtocolException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
