/*
 * Holds a name and three file URIs, and turns them into an Iso22900Api by opening the given
 * function library from the first URI, then passing the other two URIs and the name on.
 */
using Velbebex.VehicleCommunications.FunctionLibraries;
using System;
using System.IO;

namespace Velbebex.VehicleCommunications.Iso22900
{
    /// <summary>
    /// This class describes an ISO 22900 API
    /// </summary>
    public class Iso22900ApiDescriptor
    {
        private Uri _LibraryAssembly;
        private Uri _MDFFile;
        private Uri _CDFFile;
        private readonly string _Name;

        public Iso22900ApiDescriptor(string name, Uri library, Uri mdfFile, Uri cdfFile)
        {
            _LibraryAssembly = library;
            _MDFFile = mdfFile;
            _CDFFile = cdfFile;
            _Name = name;
        }

        public string Name { get { return _Name; } }

        public Iso22900Api GetApi(IVciFunctionLibrary functionLibrary)
        {
            // The library is opened here, before the Iso22900Api is constructed around it.
            functionLibrary.Open(new FileInfo(_LibraryAssembly.LocalPath));
            return new Iso22900Api(functionLibrary, _MDFFile, _CDFFile, Name);
        }
    }
}
