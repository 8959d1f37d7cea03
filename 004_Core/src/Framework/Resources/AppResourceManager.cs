/*
 * Collects ResourceManagers from one or two assemblies and answers GetResource by asking them in
 * the order they were added, returning the first non-null object. Each assembly contributes one
 * manager per .resources manifest entry, narrowed to the named base when the assembly has one. The
 * OEM constructor loads its assembly from a path and adds it ahead of the provider assembly, so
 * the OEM resources take precedence. AppResourceProvider passes string lookups on to AppResources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Velbebex.Interfaces.Resources;
using Velbebex.Resources.Exceptions;
using Velbebex.Resources.Interfaces;

namespace Velbebex.Resources
{
    /// <summary>
    /// Looks resources up in a base assembly and a secondary one (or an OEM assembly loaded from a file).
    /// A secondary or OEM assembly is used only when it carries the public key given (both unsigned counts as equal).
    /// </summary>
    public class AppResourceManager : IAppResourceManager
    {
        /// <summary>
        /// The order of this list is the lookup order.
        /// </summary>
        private readonly List<ResourceManager> managers = new List<ResourceManager>();

        public AppResourceManager(Assembly baseAssembly, Assembly secondaryAssembly, string baseName, byte[] publicKey)
        {
            Add(baseAssembly, baseName);
            // Skipping the base assembly itself avoids adding its managers twice.
            if (secondaryAssembly != null && secondaryAssembly != baseAssembly && HasKey(secondaryAssembly, publicKey))
            {
                Add(secondaryAssembly, baseName);
            }
        }

        public AppResourceManager(Assembly providerAssembly, string oemPath, byte[] publicKey)
        {
            var oemAssembly = LoadOemAssembly(oemPath);
            if (oemAssembly != null && HasKey(oemAssembly, publicKey))
            {
                // A null base name keeps every resource set of the OEM assembly.
                Add(oemAssembly, null);
            }

            Add(providerAssembly, null);
        }

        public object GetResource(string name, CultureInfo culture)
        {
            foreach (var manager in managers)
            {
                // A manager that lacks a resource set for the culture throws, so catching it lets
                // the search go on to the next manager.
                try
                {
                    var value = manager.GetObject(name, culture);
                    if (value != null)
                    {
                        return value;
                    }
                }
                catch (MissingManifestResourceException)
                {
                }
            }

            // This is also thrown when no managers were added at all.
            throw new ResourceNotFoundException(name);
        }

        internal static IEnumerable<ResourceManager> CreateManagers(Assembly assembly, string baseName)
        {
            // Dynamic assemblies are treated as having no manifest resources.
            var names = assembly.IsDynamic ? Array.Empty<string>() : assembly.GetManifestResourceNames();
            // Strips the suffix that ResourceManager does not expect, so "App.Strings.resources"
            // becomes "App.Strings".
            var resources = names.Where(n => n.EndsWith(".resources", StringComparison.Ordinal)).Select(n => n.Substring(0, n.Length - ".resources".Length)).ToList();
            // When the base name is absent, every resource set found is kept.
            if (baseName != null && resources.Contains(baseName))
            {
                resources = new List<string> { baseName };
            }

            return resources.Select(n => new ResourceManager(n, assembly));
        }

        private void Add(Assembly assembly, string baseName)
        {
            if (assembly != null)
            {
                managers.AddRange(CreateManagers(assembly, baseName));
            }
        }

        private static bool HasKey(Assembly assembly, byte[] publicKey)
        {
            // SequenceEqual compares length and every byte, so the keys must match exactly.
            var key = assembly.GetName().GetPublicKey() ?? Array.Empty<byte>();
            return key.SequenceEqual(publicKey ?? Array.Empty<byte>());
        }

        private static Assembly LoadOemAssembly(string oemPath)
        {
            if (string.IsNullOrEmpty(oemPath))
            {
                return null;
            }

            // A relative path is resolved against the application's base directory, not the
            // current directory.
            var path = Path.IsPathRooted(oemPath) ? oemPath : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, oemPath);
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                return Assembly.LoadFrom(path);
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Gives the application's strings through <see cref="Velbebex.Common.AppResources"/>.
    /// </summary>
    public class AppResourceProvider : IAppResourceProvider
    {
        public string GetString(ResourceBundles bundle, string key, bool assemblyType)
        {
            // AppResources.GetString takes its calling assembly to be this one, not the assembly
            // that called this method.
            return Velbebex.Common.AppResources.GetString(key, assemblyType);
        }
    }
}
