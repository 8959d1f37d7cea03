/*
 * Loads the vehicle PDU definitions once per process and exposes them through a lazily created
 * singleton. The constructor prefers a saved file in the local user data folder. It falls back to
 * a password-protected zip embedded in the application resources when that file is missing or
 * fails to load. Both paths end in Deserialize, which reads the stream as XML into
 * VehiclePduDefinitions.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using QuavoRix;
using ICSharpCode.SharpZipLib.Zip;
using Velbebex.Common;
using Velbebex.Common.Preferences;

namespace Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile
{
    public sealed class VehiclePduDefinitionsManager
    {
        private static readonly string LocalZip = EncodedStrings.GetString(29439);
        private static readonly string SavedLocalFileName = EncodedStrings.GetString(29457);
        private static readonly Lazy<VehiclePduDefinitionsManager> lazy = new Lazy<VehiclePduDefinitionsManager>(() => new VehiclePduDefinitionsManager());

        private readonly VehiclePduDefinitions pduDefinitions;

        /// <summary>
        /// Any exception while opening or deserializing the saved file is caught and logged, and
        /// the embedded copy is used instead, so a corrupt saved file does not stop construction.
        /// </summary>
        private VehiclePduDefinitionsManager()
        {
            string path2 = Path.Combine(ApplicationPaths.LocalUserData, VehiclePduDefinitionsManager.SavedLocalFileName);
            if (File.Exists(path2))
            {
                try
                {
                    using var fileStream = new FileStream(path2, FileMode.Open, FileAccess.Read);
                    this.pduDefinitions = VehiclePduDefinitionsManager.Deserialize(fileStream);
                }
                catch
                {
                    Tracer.WriteInfo("PDU definitions file is not valid!", "", true, false, nameof(VehiclePduDefinitionsManager), nameof(VehiclePduDefinitionsManager), 65);
                    this.pduDefinitions = VehiclePduDefinitionsManager.GetEmbedded();
                }
            }
            else
                this.pduDefinitions = VehiclePduDefinitionsManager.GetEmbedded();
        }

        /// <summary>
        /// The first read runs the private constructor, and Lazy's default thread-safe mode keeps
        /// it to a single run even with concurrent callers.
        /// </summary>
        public static VehiclePduDefinitionsManager Current => VehiclePduDefinitionsManager.lazy.Value;

        /// <summary>
        /// Returns null when the resource stream is absent, the entry is missing, or the entry is
        /// not encrypted with an AES key of at least 128 bits. The zip entry is looked up under the
        /// same name as the resource itself.
        /// </summary>
        private static VehiclePduDefinitions GetEmbedded()
        {
            VehiclePduDefinitions vehiclePduDefinitions = null;
            using (Stream resourceStream = AppResources.GetResourceStream(VehiclePduDefinitionsManager.LocalZip, true))
            {
                if (resourceStream != null)
                {
                    using (var zipFile = new ZipFile(resourceStream))
                    {
                        ZipEntry entry = zipFile.GetEntry(VehiclePduDefinitionsManager.LocalZip);
                        if (entry is not null && QuavoRix.ZipTools.IsEncrypted(entry) && entry.AESKeySize >= 128)
                        {
                            // The password must be set before GetInputStream, which decrypts the
                            // entry as it is read.
                            zipFile.Password = LookupText.GetText();
                            using (Stream inputStream = zipFile.GetInputStream(entry))
                                vehiclePduDefinitions = VehiclePduDefinitionsManager.Deserialize(inputStream);
                        }
                    }
                }
                else
                {
                    Tracer.WriteInfo(EncodedStrings.GetString(29900), "", true, false, nameof(VehiclePduDefinitionsManager), nameof(GetEmbedded), 96);
                }
            }
            return vehiclePduDefinitions;
        }

        private static VehiclePduDefinitions Deserialize(Stream stream)
        {
            using (XmlReader reader = XmlReader.Create(stream))
            {
                Tracer.WriteInfo("Loading latest Vehicle PDU definitions from disk.", "", true, false, nameof(VehiclePduDefinitionsManager), nameof(VehiclePduDefinitionsManager), 119);
                return (VehiclePduDefinitions)new XmlSerializer(typeof(VehiclePduDefinitions)).Deserialize(reader);
            }
        }

        /// <summary>
        /// May be null when the embedded fallback found nothing usable.
        /// </summary>
        public VehiclePduDefinitions PduDefinitions => this.pduDefinitions;
    }
}
