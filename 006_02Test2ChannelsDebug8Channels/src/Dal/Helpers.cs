using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Velbebex.Common
{
    /// <summary>
    /// An array pinned in memory while a driver writes into it.
    /// </summary>
    internal sealed class PinnedArray<T> : IDisposable where T : struct
    {
        private GCHandle handle;

        public PinnedArray(int length)
        {
            Target = new T[length];
            handle = GCHandle.Alloc(Target, GCHandleType.Pinned);
        }

        ~PinnedArray()
        {
            Free();
        }

        public T[] Target { get; }

        public void Dispose()
        {
            Free();
            GC.SuppressFinalize(this);
        }

        private void Free()
        {
            if (handle.IsAllocated)
                handle.Free();
        }
    }

    /// <summary>
    /// Driver file names and versions.
    /// </summary>
    internal static class VersionUtilities
    {
        /// <summary>Gives the file name of a native library on this platform ("ps4000.dll" on Windows, "libps4000.so" elsewhere).</summary>
        public static string FormatPathForPlatform(string fileName)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return fileName;
            string name = Path.GetFileNameWithoutExtension(fileName);
            return (name.StartsWith("lib", StringComparison.Ordinal) ? name : "lib" + name) + ".so";
        }

        /// <summary>Reads a version ("2.2.8.0", also within other text); null when there is none.</summary>
        public static Version ParseVersion(string text)
        {
            Match match = Regex.Match(text ?? string.Empty, @"\d+(\.\d+){1,3}");
            return match.Success ? new Version(match.Value) : null;
        }
    }

    /// <summary>
    /// Finds the native driver libraries.
    /// </summary>
    internal static class NativeLibraryLocator
    {
        /// <summary>Gives the full path of a native library: beside the assemblies, else on the library path; null when not found.</summary>
        public static string EnsureNativeLibrary(string name)
        {
            string file = VersionUtilities.FormatPathForPlatform(name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? name : name + ".dll");
            var folders = new List<string> { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(NativeLibraryLocator).Assembly.Location) };
            foreach (string variable in new[] { "LD_LIBRARY_PATH", "PATH" })
                folders.AddRange((Environment.GetEnvironmentVariable(variable) ?? string.Empty).Split(Path.PathSeparator));
            return folders.Where(f => !string.IsNullOrEmpty(f))
                          .Select(f => Path.Combine(f, file))
                          .FirstOrDefault(File.Exists);
        }
    }

    /// <summary>
    /// Names of enumeration values.
    /// </summary>
    internal static class VelbebexEnumParser<T> where T : struct, Enum
    {
        /// <summary>Gives the name of the value with the given number.</summary>
        public static string GetNameByIndex(int index) => Enum.GetName(typeof(T), index) ?? index.ToString();
    }

    /// <summary>
    /// A read-only list of one item.
    /// </summary>
    internal sealed class SingleElementList<T> : IReadOnlyList<T>
    {
        private readonly T item;

        public SingleElementList(T item)
        {
            this.item = item;
        }

        public int Count => 1;

        public T this[int index] => index == 0 ? item : throw new ArgumentOutOfRangeException(nameof(index));

        public IEnumerator<T> GetEnumerator()
        {
            yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Writes the entry to and the exit from a driver function into the trace.
    /// </summary>
    internal sealed class FunctionLog : IDisposable
    {
        private readonly string text;

        public FunctionLog(params object[] values)
        {
            text = string.Join(" ", values.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
            Tracer.WriteInfo("Enter " + text);
        }

        public void Dispose()
        {
            Tracer.WriteInfo("Exit " + text);
        }
    }
}
