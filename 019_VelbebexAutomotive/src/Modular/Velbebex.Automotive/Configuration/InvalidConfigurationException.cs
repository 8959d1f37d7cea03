/*
 * Exception for configuration errors with the usual constructors, each passing its message and
 * inner exception straight to Exception.
 */
using System;

namespace Velbebex.Automotive.Configuration;

[Serializable]
public class InvalidConfigurationException : Exception
{
    public InvalidConfigurationException()
    {
    }

    public InvalidConfigurationException(string? message)
        : base(message)
    {
    }

    public InvalidConfigurationException(string? message, Exception? inner)
        : base(message, inner)
    {
    }
}
