using System.Globalization;

namespace Velbebex.Resources.Interfaces;

/// <summary>
/// Gives the application's localised resources (strings and images) by id.
/// </summary>
public interface IAppResourceManager
{
    /// <summary>
    /// Gets the resource with the given id in the given culture.
    /// </summary>
    /// <exception cref="Exceptions.ResourceNotFoundException">No resource has this id.</exception>
    object GetResource(string resId, CultureInfo culture);
}
