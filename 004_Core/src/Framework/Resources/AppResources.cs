using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using Velbebex.Resources;
using Velbebex.Resources.Exceptions;
using Velbebex.Resources.Interfaces;

namespace Velbebex.Common
{
    /// <summary>
    /// The application's resources: strings, icons, images and embedded files. A name is looked up in the
    /// resource manager registered with <see cref="SimpleIoC"/> (or given to <see cref="Initialise"/>), then in
    /// the resources of the calling assembly, then in those of every loaded assembly.
    /// </summary>
    public static class AppResources
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<Assembly, List<ResourceManager>> managersByAssembly = new Dictionary<Assembly, List<ResourceManager>>();
        private static IAppResourceManager initialisedManager;

        /// <summary>Uses the resources of the OEM assembly <paramref name="oemAssemblyFile"/> (beside the program) first.</summary>
        /// <param name="oemAssemblyFile">The OEM assembly's file name.</param>
        /// <param name="baseName">The base name of its resources.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialise(string oemAssemblyFile, string baseName)
        {
            var caller = Assembly.GetCallingAssembly();
            initialisedManager = new AppResourceManager(caller, oemAssemblyFile, caller.GetName().GetPublicKey());
        }

        /// <summary>Returns the string named <paramref name="key"/>, or null when no resource holds it.</summary>
        /// <param name="key">The resource name.</param>
        /// <param name="assemblyType">True: the shared resources first; false: those of the calling assembly first.</param>
        /// <param name="useFullName">The key is the whole resource name (kept for the callers; names are always used whole).</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetString(string key, bool assemblyType = true, bool useFullName = false)
        {
            var value = FindObject(key, Assembly.GetCallingAssembly(), !assemblyType);
            return value as string ?? (value != null ? Convert.ToString(value, CultureInfo.CurrentCulture) : null);
        }

        /// <summary>Returns the string named <paramref name="key"/> for the user's language, or null.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStringForUser(string key)
        {
            return FindObject(key, Assembly.GetCallingAssembly(), false) as string;
        }

        /// <summary>Returns the icon named <paramref name="name"/> (a resource or an embedded .ico file), or null.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Icon GetIcon(string name)
        {
            var caller = Assembly.GetCallingAssembly();
            var value = FindObject(name, caller, true) ?? FindObject(Path.GetFileNameWithoutExtension(name), caller, true);
            if (value is Icon icon)
            {
                return icon;
            }

            using (var stream = value is byte[] bytes ? new MemoryStream(bytes) : FindStream(name, caller, true) ?? FindStream(name + ".ico", caller, true))
            {
                return stream == null ? null : new Icon(stream);
            }
        }

        /// <summary>Returns the image named <paramref name="name"/> (a resource or an embedded image file), or null.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image GetImage(string name)
        {
            var caller = Assembly.GetCallingAssembly();
            var value = FindObject(name, caller, true) ?? FindObject(Path.GetFileNameWithoutExtension(name), caller, true);
            if (value is Image image)
            {
                return image;
            }

            using (var stream = value is byte[] bytes ? new MemoryStream(bytes) : FindStream(name, caller, true) ?? FindStream(name + ".png", caller, true))
            {
                return stream == null ? null : new Bitmap(Image.FromStream(stream));
            }
        }

        /// <summary>Returns the embedded file <paramref name="name"/> ('/' or '.' separated, matched at the end of the manifest name), or null.</summary>
        /// <param name="name">The file's name.</param>
        /// <param name="isShared">True: look in every loaded assembly too, not only in the calling one.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stream GetResourceStream(string name, bool isShared = false)
        {
            return FindStream(name, Assembly.GetCallingAssembly(), isShared);
        }

        /// <summary>Returns the bytes of the resource (or embedded file) <paramref name="name"/>, or null.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] GetResourceArray(string name)
        {
            var caller = Assembly.GetCallingAssembly();
            if (FindObject(name, caller, true) is byte[] bytes)
            {
                return bytes;
            }

            using (var stream = FindStream(name, caller, true))
            {
                if (stream == null)
                {
                    return null;
                }

                var copy = new MemoryStream();
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        private static object FindObject(string key, Assembly caller, bool callerFirst)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            if (callerFirst && FindIn(caller, key) is object own)
            {
                return own;
            }

            foreach (var manager in new[] { initialisedManager, SimpleIoC.Current.CanResolve<IAppResourceManager>() ? SimpleIoC.Current.Resolve<IAppResourceManager>() : null })
            {
                if (manager == null)
                {
                    continue;
                }

                try
                {
                    return manager.GetResource(key, CultureInfo.CurrentUICulture);
                }
                catch (ResourceNotFoundException)
                {
                }
            }

            foreach (var assembly in new[] { caller }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct())
            {
                if (FindIn(assembly, key) is object value)
                {
                    return value;
                }
            }

            return null;
        }

        private static object FindIn(Assembly assembly, string key)
        {
            List<ResourceManager> managers;
            lock (sync)
            {
                if (!managersByAssembly.TryGetValue(assembly, out managers))
                {
                    try
                    {
                        managers = AppResourceManager.CreateManagers(assembly, null).ToList();
                    }
                    catch (Exception exception) when (exception is FileNotFoundException or FileLoadException or TypeLoadException)
                    {
                        // an assembly whose attributes name one that cannot be loaded (under Mono, those of a
                        // WPF library) has no resources to look in
                        managers = new List<ResourceManager>();
                    }

                    managersByAssembly[assembly] = managers;
                }
            }

            foreach (var manager in managers)
            {
                try
                {
                    var value = manager.GetObject(key, CultureInfo.CurrentUICulture);
                    if (value != null)
                    {
                        return value;
                    }
                }
                catch (MissingManifestResourceException)
                {
                }
            }

            return null;
        }

        private static Stream FindStream(string name, Assembly caller, bool everyAssembly)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var dotted = name.Replace('/', '.').Replace('\\', '.');
            var assemblies = everyAssembly ? new[] { caller }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct() : new[] { caller };
            foreach (var assembly in assemblies.Where(a => !a.IsDynamic))
            {
                var match = assembly.GetManifestResourceNames().FirstOrDefault(n =>
                    string.Equals(n, dotted, StringComparison.OrdinalIgnoreCase) || n.EndsWith("." + dotted, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                {
                    return assembly.GetManifestResourceStream(match);
                }
            }

            return null;
        }
    }
}
