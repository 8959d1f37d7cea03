using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;

namespace Velbebex.VehicleCommunications.FunctionLibraries
{
    /// <summary>Manages unmanaged windows library function delegates.</summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class WindowsVciFunctionLibrary : IVciFunctionLibrary
    {
        private bool _isDisposed;
        private IntPtr _hModule;
        private FileInfo _assemblyFile;
        /// <summary>
        /// Cached delegates point into the loaded module. The cache is therefore cleared whenever
        /// that module is freed, so no cached delegate outlives it.
        /// </summary>
        private readonly Dictionary<Type, Delegate> _cache = new Dictionary<Type, Delegate>();

        /// <summary>Initializes a new instance of the <see cref="WindowsVciFunctionLibrary" /> class.</summary>
        public WindowsVciFunctionLibrary()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="WindowsVciFunctionLibrary" /> class.</summary>
        /// <param name="assemblyFile">API library file to load.</param>
        public WindowsVciFunctionLibrary(FileInfo assemblyFile) => AssemblyFile = assemblyFile;

        /// <summary>Destructor.</summary>
        ~WindowsVciFunctionLibrary() => Dispose(false);

        /// <summary>Gets or sets API library file.</summary>
        public FileInfo AssemblyFile
        {
            get => _assemblyFile;
            set
            {
                // FileInfo does not overload equality, so this compares references. A new FileInfo
                // for the same path still frees the module and loads it again.
                if (_assemblyFile != value)
                {
                    // The old module is freed before the new one is loaded. If the new load fails,
                    // no module is loaded at all and GetDelegate throws ModuleNotFoundException.
                    if (_hModule != IntPtr.Zero)
                    {
                        Kernel32Imports.FreeLibrary(_hModule);
                        _hModule = IntPtr.Zero;
                        _cache.Clear();
                    }
                    // This is assigned before loading, so after a failed load AssemblyFile names
                    // the file that failed.
                    _assemblyFile = value;
                    _hModule = Kernel32Imports.LoadLibrary(_assemblyFile.FullName, IntPtr.Zero, 8);
                    if (_hModule == IntPtr.Zero)
                    {
                        throw new FileLoadException("Failed to load specified API library.", _assemblyFile.FullName);
                    }
                }
            }
        }

        /// <summary>Loads the API library.</summary>
        /// <param name="assemblyFile">API library file to load.</param>
        public void Open(FileInfo assemblyFile) => AssemblyFile = assemblyFile;

        /// <summary>Frees the API library and forgets its file.</summary>
        public void Close()
        {
            // Close does not set _isDisposed, so Open can load a library again afterwards.
            Dispose(true);
            _assemblyFile = null;
        }

        /// <summary>Frees resources.</summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            // The flag is set before freeing, so a second Dispose returns at once even if the
            // first one threw.
            _isDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Gets an unmanaged function delegate.</summary>
        /// <typeparam name="T">Delegate function return type.</typeparam>
        /// <param name="useCachedDelegates">Whether a delegate bound before may be returned.</param>
        /// <returns>Unmanaged function delegate or <c>null</c>.</returns>
        /// <remarks>
        /// Warning: Do not cache, i.e., store into a class field, the delegate returned!
        /// </remarks>
        [System.Diagnostics.DebuggerStepThrough]
        public T GetDelegate<T>(bool useCachedDelegates = true) where T : Delegate
        {
            ModuleNotFoundException.ThrowIfNullPointer(_hModule);
            var type = typeof(T);
            // Passing false always binds again and replaces the cached entry for this type.
            if (!useCachedDelegates || !_cache.TryGetValue(type, out var @delegate))
            {
                var attribute = (ProcedureNameAttribute)Attribute.GetCustomAttribute(type,  typeof(ProcedureNameAttribute));
                // Without a ProcedureName attribute, the export is looked up by the delegate
                // type's own name.
                var procedureName = attribute == null ? type.Name : attribute.EntryPoint;
                var procedureAddress = Kernel32Imports.GetProcAddress(_hModule, procedureName);
                ProcedureAddressNotFoundException.ThrowIfZeroPointer(procedureAddress, procedureName, _hModule);
                @delegate = Marshal.GetDelegateForFunctionPointer(procedureAddress, type);
                _cache[type] = @delegate;
            }
            // The cache is keyed by typeof(T), so this cast always succeeds for a non-null entry.
            return @delegate as T;
        }

        private void Dispose(bool disposing)
        {
            // Managed state is touched only on the disposing path. The module handle is freed on
            // both the disposing and finalizer paths.
            if (disposing)
            {
                _cache.Clear();
            }
            if (_hModule != IntPtr.Zero)
            {
                // If FreeLibrary fails, _hModule keeps its value and the Win32 error text becomes
                // both the message and the inner exception.
                if (!Kernel32Imports.FreeLibrary(_hModule))
                {
                    var exception = new Win32Exception(Marshal.GetLastWin32Error());
                    var message = exception.Message;
                    throw new ClosingLibraryFailedException("Closing library failed: " + message, exception);
                }
                _hModule = IntPtr.Zero;
            }
        }
    }
}
