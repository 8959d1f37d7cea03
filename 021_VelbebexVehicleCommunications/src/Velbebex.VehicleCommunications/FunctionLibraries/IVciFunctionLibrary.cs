using System;
using System.IO;

namespace Velbebex.VehicleCommunications.FunctionLibraries;

/// <summary>
/// A native function library of a VCI.
/// </summary>
public interface IVciFunctionLibrary : IDisposable
{
    /// <summary>
    /// Gets the assembly file of the library.
    /// </summary>
    FileInfo AssemblyFile { get; }

    /// <summary>
    /// Opens the library.
    /// </summary>
    /// <param name="assemblyFile">The assembly file.</param>
    void Open(FileInfo assemblyFile);

    /// <summary>
    /// Closes the library.
    /// </summary>
    void Close();

    /// <summary>
    /// Gets a delegate for a library function.
    /// </summary>
    /// <typeparam name="T">The delegate type.</typeparam>
    /// <param name="useCachedDelegates">Whether cached delegates may be used.</param>
    /// <returns>The delegate.</returns>
    T GetDelegate<T>(bool useCachedDelegates = true) where T : Delegate;
}
