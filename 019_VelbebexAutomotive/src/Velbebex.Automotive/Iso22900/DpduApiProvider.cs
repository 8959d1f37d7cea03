/*
 * Reads the path of the D-PDU API root description file from a registry value under
 * HKEY_LOCAL_MACHINE, deserializes that XML into a RootDescriptionFile, and turns each listed API
 * entry into a DpduApiDescriptor. An entry is skipped, with a traced warning, when its library or
 * module description file is missing, when any of its URIs fails to parse, or when any URI is not
 * a file URI; the cable description file is optional. A missing registry value, a missing file, a
 * document with no API list, or an InvalidOperationException from deserialization gives an empty
 * collection instead of an exception. Other exceptions are not caught here. The unsupported module
 * type ids are passed unchanged to every descriptor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using Velbebex.Automotive.VehicleCommunicationInterfaceApi;
using Velbebex.Common;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.Iso22900.Files.RootDescriptionFile;

namespace Velbebex.Automotive.Iso22900
{
    /// <summary>
    /// Implements an API provider based on data stored in the Windows registry by D-PDU API vendors.
    /// </summary>
    public class DpduApiProvider
    {
        const string DpduApiRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\D-PDU API";
        const string DpduApiRegistryValueName = "Root File";
        /// <summary>
        /// Discovers all D-PDU API implementations registered on the control system.
        /// </summary>
        /// <returns>A collection of D-PDU API descriptors.</returns>
        public static IEnumerable<IVehicleCommunicationInterfaceApiDescriptor> DiscoverApis(IEnumerable<uint> unsupportedIso22900ModuleTypeIds)
        {
            // Registry.GetValue returns null when the key or value is absent, and the as-cast
            // turns a non-string value into null, so all of these cases end in the empty result
            // below.
            string discoveryFile = Registry.GetValue(DpduApiRegistryKey, DpduApiRegistryValueName, null) as string;

            if ((discoveryFile == null) || !File.Exists(discoveryFile))
                return Array.Empty<IVehicleCommunicationInterfaceApiDescriptor>();

            // XmlSerializer reports malformed XML by wrapping the error in an
            // InvalidOperationException, which is why the outer catch handles only that type.
            XmlSerializer xmlDeserializer = new XmlSerializer(typeof(RootDescriptionFile));

            try
            {
                RootDescriptionFile rdf;

                using (XmlReader reader = XmlReader.Create(discoveryFile))
                {
                    rdf = (RootDescriptionFile)xmlDeserializer.Deserialize(reader);
                }

                if ((rdf == null) || (rdf.Api == null))
                    return Array.Empty<IVehicleCommunicationInterfaceApiDescriptor>();

                var apiList = new List<DpduApiDescriptor>();

                MvciPduApi[] apis = rdf.Api;

                for (int i = 0; i < apis.Length; i++)
                {
                    MvciPduApi api = apis[i];

                    // A descriptor needs both a library file and a module description file, so an
                    // entry without either one is skipped.
                    if ((api.LibraryFile == null) || (api.ModuleDescriptionFile == null))
                    {
                        Tracer.WriteWarning($"Skipping API '{api.ShortName}'", $"API description file is missing or contains invalid data.", true, false, "InterfaceApi", "StartDiscovery");
                        continue;
                    }

                    Uri libraryFileUri, devDescFileUri, cableDescFileUri;

                    try
                    {
                        // The Uri constructor throws UriFormatException on text it cannot parse
                        // and ArgumentNullException when the Uri property is null; either one
                        // skips only this entry.
                        libraryFileUri = new Uri(api.LibraryFile.Uri);
                        devDescFileUri = new Uri(api.ModuleDescriptionFile.Uri);
                        // An absent cable file leaves cableDescFileUri null, and the IsFile check
                        // below accepts that.
                        cableDescFileUri = ((api.CableDescriptionFile == null) ? null : new Uri(api.CableDescriptionFile.Uri));
                    }
                    catch (UriFormatException uriFormatEx)
                    {
                        Tracer.WriteWarning($"Skipping API '{api.ShortName}'", $"A D-PDU API description file is incorrectly formatted.", true, false, "InterfaceApi", "StartDiscovery");
                        Tracer.WriteExceptionAsWarning(uriFormatEx);
                        continue;
                    }
                    catch (ArgumentNullException anEx)
                    {
                        Tracer.WriteWarning($"Skipping API '{api.ShortName}'", $"A D-PDU API description file is incorrectly formatted.", true, false, "InterfaceApi", "StartDiscovery");
                        Tracer.WriteExceptionAsWarning(anEx);
                        continue;
                    }

                    if ((!libraryFileUri.IsFile) ||
                        (!devDescFileUri.IsFile) ||
                        ((cableDescFileUri != null) && !cableDescFileUri.IsFile))
                    {
                        Tracer.WriteWarning(@"Not all specified file URIs point to files on the local disk drives (http:// and ftp:// URIs are not supported, for example).", @"Device discovery might fail.", true, false, "InterfaceApi", "StartDiscovery");
                        continue;
                       
                    }

                    apiList.Add(new DpduApiDescriptor(api.ShortName, libraryFileUri, devDescFileUri, cableDescFileUri, unsupportedIso22900ModuleTypeIds));
                }

                // The list of DpduApiDescriptor is returned as the interface sequence through
                // IEnumerable covariance, and it is empty if every entry was skipped.
                return apiList;
            }
            catch (InvalidOperationException e)
            {
                // Any InvalidOperationException thrown inside the try throws away the whole file,
                // so no descriptor is returned.
                Tracer.WriteWarning($"Failed to parse root description file '{discoveryFile}'", @"Please check the root description file for error, or re-install the D-PDU API driver software.", true, false, "InterfaceApi", "StartDiscovery");
                Tracer.WriteExceptionAsWarning(e);
                return Array.Empty<IVehicleCommunicationInterfaceApiDescriptor>();
            }
        }
    }
}
