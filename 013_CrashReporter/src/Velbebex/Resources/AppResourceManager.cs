using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Velbebex.Resources.Exceptions;
using Velbebex.Resources.Interfaces;

namespace Velbebex.Resources;

/// <summary>
/// Looks resources up in the OEM assembly first (when it is present and signed with the given public key),
/// then in the provider assembly that holds the defaults.
/// </summary>
public class AppResourceManager : IAppResourceManager
{
    private readonly List<ResourceManager> m_resourceManagers = [];

    /// <summary>
    /// Creates a new instance of <see cref="AppResourceManager"/>.
    /// </summary>
    /// <param name="providerAssembly">The assembly with the default resources.</param>
    /// <param name="oemPath">The OEM assembly (relative to the program's folder, or a full path).</param>
    /// <param name="publicKey">The public key the OEM assembly must carry.</param>
    public AppResourceManager(Assembly providerAssembly, string oemPath, byte[] publicKey)
    {
        var oemFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, oemPath);
        if (File.Exists(oemFile))
        {
            var oemAssembly = Assembly.LoadFrom(oemFile);
            if ((oemAssembly.GetName().GetPublicKey() ?? []).SequenceEqual(publicKey ?? []))
            {
                AddResourceManagers(oemAssembly);
            }
        }

        AddResourceManagers(providerAssembly);
    }

    /// <inheritdoc />
    public object GetResource(string resId, CultureInfo culture)
    {
        foreach (var resourceManager in m_resourceManagers)
        {
            var resource = resourceManager.GetObject(resId, culture);
            if (resource != null)
            {
                return resource;
            }
        }

        throw new ResourceNotFoundException(resId);
    }

    private void AddResourceManagers(Assembly assembly)
    {
        foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".resources")))
        {
            m_resourceManagers.Add(new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly));
        }
    }
}
