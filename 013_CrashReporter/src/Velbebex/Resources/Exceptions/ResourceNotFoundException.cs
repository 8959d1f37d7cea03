using System;

namespace Velbebex.Resources.Exceptions;

/// <summary>
/// Thrown when no resource has the requested id.
/// </summary>
public class ResourceNotFoundException : Exception
{
    public ResourceNotFoundException(string resId)
        : base($"Resource '{resId}' not found.")
    {
    }
}
