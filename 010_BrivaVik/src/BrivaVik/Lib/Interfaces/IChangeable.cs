using System;

namespace BrivaVik;

/// <summary>
/// Basic functionallity for changeable objects.
/// </summary>
public interface IChangeable
{
    /// <summary>
    /// Fired when the object has changed.
    /// </summary>
    event EventHandler? Changed;
}
