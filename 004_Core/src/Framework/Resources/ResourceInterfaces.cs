using System;
using System.Globalization;

namespace Velbebex.Interfaces.Resources
{
    /// <summary>The groups of resources.</summary>
    public enum ResourceBundles
    {
        /// <summary>The resources of the application (the host and its shared library).</summary>
        Application,
    }

    /// <summary>Gives the application's localized strings.</summary>
    public interface IAppResourceProvider
    {
        /// <summary>Returns the string named <paramref name="key"/>, or null when no resource holds it.</summary>
        /// <param name="bundle">The group of resources to look in.</param>
        /// <param name="key">The resource name.</param>
        /// <param name="assemblyType">True: the shared resources first; false: those of the calling assembly first.</param>
        string GetString(ResourceBundles bundle, string key, bool assemblyType);
    }
}

namespace Velbebex.Resources.Interfaces
{
    /// <summary>Looks resources up in a set of assemblies.</summary>
    public interface IAppResourceManager
    {
        /// <summary>Returns the resource named <paramref name="name"/> for <paramref name="culture"/>.</summary>
        /// <exception cref="Velbebex.Resources.Exceptions.ResourceNotFoundException">No resource has that name.</exception>
        object GetResource(string name, CultureInfo culture);
    }
}

namespace Velbebex.Resources.Exceptions
{
    /// <summary>Thrown when no resource has the name asked for.</summary>
    [Serializable]
    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string resourceName)
            : base("Resource not found: " + resourceName)
        {
            ResourceName = resourceName;
        }

        /// <summary>The name that was asked for.</summary>
        public string ResourceName { get; }
    }
}
