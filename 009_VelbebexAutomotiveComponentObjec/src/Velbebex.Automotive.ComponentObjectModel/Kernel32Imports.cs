using System;
using System.Runtime.InteropServices;

namespace Velbebex.VehicleCommunications.FunctionLibraries
{
    /// <summary>The Windows loader calls that bind an API library.</summary>
    internal static class Kernel32Imports
    {
        /// <summary>LoadLibraryEx: loads a library; flag 8 (LOAD_WITH_ALTERED_SEARCH_PATH) finds its dependencies beside it.</summary>
        [DllImport("kernel32", EntryPoint = "LoadLibraryExW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string fileName, IntPtr file, uint flags);

        /// <summary>Gets the address of an exported function.</summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, BestFitMapping = false, SetLastError = true)]
        internal static extern IntPtr GetProcAddress(IntPtr module, string procedureName);

        /// <summary>Frees a library loaded by <see cref="LoadLibrary"/>.</summary>
        [DllImport("kernel32", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool FreeLibrary(IntPtr module);
    }
}
