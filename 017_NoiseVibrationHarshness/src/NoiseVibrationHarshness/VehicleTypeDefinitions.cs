using System;
using System.IO;
using System.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using NoiseVibrationHarshness.Properties;
using Velbebex.Automotive;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Common;
using Velbebex.Common.Preferences;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Prepares, converts and loads the vehicle type definitions of NVH Data View.
    /// </summary>
    public partial class VehicleTypeDefinitions
    {
        private const string VehicleTypeDefinitionsFileName = "Vehicle type definitions.xml";
        private const string FirstEntryCode = "N5041";
        private const string SecondEntryCode = "N5042";

        private static bool defaultFileWritten;
        /// <summary>
        /// This state is static and shared by all instances, while VehicleTypesDefinitions belongs
        /// to each instance. InvalidateVehicleTypeDefinitions resets it so that the next instance
        /// reloads.
        /// </summary>
        private static VehicleTypeDefinitionsLoadedState vehicleTypeDefinitionsLoadedState;
        private Velbebex.Automotive.VehicleTypeDefinitions.VehicleTypes vehicleTypesDefinitions;

        /// <summary>
        /// Finds all vehicle types that apply to the vehicle under test.
        /// </summary>
        public VehicleTypeDefinitions()
        {
            // The order matters. The directories must exist before the default file can be saved
            // into them. The default file is written before loading so that it can be found.
            // Convert creates the unused directory itself.
            CreateVehicleTypeDefinitionDirectoriesIfNeededFromV1p15p0();

            WriteDefaultVehicleTypeDefinitionsFileIfNecessary();

            Convert();

            LoadVehicleTypeDefinitions();
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the vehicle type definitions have been loaded
        /// successfully from a vehicle type definitions file.
        /// </summary>
        public static VehicleTypeDefinitionsLoadedState VehicleTypeDefinitionsLoadedState
        {
            get => vehicleTypeDefinitionsLoadedState;
            private set => vehicleTypeDefinitionsLoadedState = value;
        }

        /// <summary>
        /// Gets the file path to the default vehicle type definition directory.
        /// </summary>
        public static string DefaultVehicleTypeDefinitionDirectory => VehicleTypeDefinitionDirectory(Resources.DefaultVehicleTypeDefinitionDirectory);

        /// <summary>
        /// Gets the file path to the custom vehicle type definition directory.
        /// </summary>
        public static string CustomVehicleTypeDefinitionDirectory => VehicleTypeDefinitionDirectory(Resources.CustomVehicleTypeDefinitionDirectory);

        /// <summary>
        /// Gets the file path to the unused vehicle type definition directory.
        /// </summary>
        public static string UnusedVehicleTypeDefinitionDirectory => VehicleTypeDefinitionDirectory(Resources.UnusedVehicleTypeDefinitionDirectory);

        /// <summary>
        /// Gets the file path to the default vehicle type definition file.
        /// </summary>
        public static string DefaultVehicleTypeDefinitionFileWithPath => Path.Combine(DefaultVehicleTypeDefinitionDirectory, StringLookup.itb(26127));

        /// <summary>
        /// Gets the file path to the custom vehicle type definition file.
        /// </summary>
        public static string CustomVehicleTypeDefinitionFileWithPath => Path.Combine(CustomVehicleTypeDefinitionDirectory, StringLookup.itb(25046));

        /// <summary>
        /// Gets the file path to a possibly corrupted vehicle type definition file in the root of the NVH Data View user directory.
        /// </summary>
        public static string OldUserDataRootVehicleTypeDefinitionFileWithPath => Path.Combine(ApplicationPaths.LocalUserData, StringLookup.itb(24963));

        /// <summary>
        /// Gets the file path to the possibly corrupted vehicle type definition file.
        /// </summary>
        public static string UnusedVehicleTypeDefinitionFileWithPath => Path.Combine(UnusedVehicleTypeDefinitionDirectory, StringLookup.itb(24895));

        /// <summary>
        /// Gets the loaded vehicle type definitions.
        /// </summary>
        public Velbebex.Automotive.VehicleTypeDefinitions.VehicleTypes VehicleTypesDefinitions
        {
            get => vehicleTypesDefinitions;
            private set => vehicleTypesDefinitions = value;
        }

        /// <summary>
        /// Invalidate the vehicle type definitions.
        /// </summary>
        /// <remarks>
        /// Any vehicle types loaded will no longer be valid. Use this if you have made changes to the vehicle types.
        /// </remarks>
        public static void InvalidateVehicleTypeDefinitions()
        {
            VehicleTypeDefinitionsLoadedState = VehicleTypeDefinitionsLoadedState.NotLoaded;
        }

        /// <summary>
        /// Writes the default vehicle type definitions file if necessary NVH Data View user data file directory.
        /// </summary>
        public static void WriteDefaultVehicleTypeDefinitionsFileIfNecessary()
        {
            // The flag is static and set only after a successful save. The default file is
            // therefore written at most once per process, and a failed write is retried on the
            // next call.
            if (!defaultFileWritten)
                defaultFileWritten = OverwriteDefaultVehicleTypeDefinitionFile(DefaultVehicleTypeDefinitionFileWithPath);
        }

        private static string VehicleTypeDefinitionDirectory(string directoryName)
        {
            return Path.Combine(ApplicationPaths.LocalUserData, directoryName);
        }

        private static void CreateVehicleTypeDefinitionDirectoriesIfNeededFromV1p15p0()
        {
            CreateVehicleTypeDefinitionDirectoryAndReportErrors(DefaultVehicleTypeDefinitionDirectory);
            CreateVehicleTypeDefinitionDirectoryAndReportErrors(CustomVehicleTypeDefinitionDirectory);
        }

        /// <summary>
        /// Failures are only logged. A later write into a missing directory then fails and is
        /// caught by its own handler.
        /// </summary>
        private static void CreateVehicleTypeDefinitionDirectoryAndReportErrors(string vehicleTypeDefinitionDirectory)
        {
            try
            {
                Directory.CreateDirectory(vehicleTypeDefinitionDirectory);
            }
            catch (Exception)
            {
                Tracer.WriteWarning(Resources.UnableToCreateVehicleTypeDefinitionDirectory +
                    vehicleTypeDefinitionDirectory);
            }
        }

        private static void Convert()
        {
            // This acts only while the old root file exists. If the move fails, for example
            // because the destination already exists, the file stays and the conversion runs again
            // on the next construction.
            if (File.Exists(OldUserDataRootVehicleTypeDefinitionFileWithPath))
            {
                CreateVehicleTypeDefinitionDirectoryAndReportErrors(UnusedVehicleTypeDefinitionDirectory);

                // The program version is part of the name, so each version writes its own read-me
                // beside any earlier ones.
                const string UnusedDefinitionsReadMeFile =
                    "AOfVTD1.15.0 to AOfVTD1.17.0 - Conversion of Vehicle Type Definitions from NVH Data View " +
                    NoiseVibrationHarshnessProgram.Version +
                    ".txt";
                string unusedDefinitionsReadMeFileWithPath = Path.Combine(UnusedVehicleTypeDefinitionDirectory,
                    UnusedDefinitionsReadMeFile);

                // The read-me and the move are guarded separately, so a failed read-me does not
                // stop the file from being moved.
                try
                {
                    File.WriteAllText(unusedDefinitionsReadMeFileWithPath,
                        Resources.UnusedDefinitionsReadMeFileContents);
                }
                catch (Exception)
                {
                    Tracer.WriteWarning(Resources.UnableToWriteUnusedDefinitionsReadMeFile +
                        unusedDefinitionsReadMeFileWithPath);
                }

                try
                {
                    File.Move(OldUserDataRootVehicleTypeDefinitionFileWithPath, UnusedVehicleTypeDefinitionFileWithPath);
                }
                catch (Exception)
                {
                    Tracer.WriteWarning(Resources.UnableToMoveUnusedDefinitionFile +
                        OldUserDataRootVehicleTypeDefinitionFileWithPath);
                }
            }
        }

        private static XmlDocument LoadResourceVehicleTypeDefinitionsAsXmlDocument()
        {
            // Returns null when the resource is missing or cannot be parsed. Callers rely on that
            // null instead of an exception.
            XmlDocument document = null;
            try
            {
                using Stream stream = ResourceData();
                if (stream != null)
                {
                    XmlDocument resourceXmlDocument = new XmlDocument();
                    resourceXmlDocument.Load(stream);
                    document = resourceXmlDocument;
                }
            }
            catch
            {
                // Don't worry about this since we check for null below
            }
            return document;
        }

        /// <summary>
        /// Any failure gives false, which keeps defaultFileWritten unset so that the write is
        /// retried later.
        /// </summary>
        private static bool OverwriteDefaultVehicleTypeDefinitionFile(string vehicleTypesFile)
        {
            bool success = false;

            try
            {
                XmlDocument document = LoadResourceVehicleTypeDefinitionsAsXmlDocument();
                if (document != null)
                {
                    VehicleTypesXmlReader.ReplacePrivateSectionsWithImportSectionDirectives(document);
                    document.Save(vehicleTypesFile);
                    success = true;
                }
            }
            catch
            {
            }

            return success;
        }

        private void LoadVehicleTypeDefinitions()
        {
            // Loading runs when nothing is loaded, or when another instance loaded the definitions
            // and this one still holds null. FailedToLoad and Corrupted skip loading, which leaves
            // VehicleTypesDefinitions null until InvalidateVehicleTypeDefinitions is called.
            if (VehicleTypeDefinitionsLoadedState == VehicleTypeDefinitionsLoadedState.NotLoaded ||
                (VehicleTypeDefinitionsLoadedState == VehicleTypeDefinitionsLoadedState.Loaded && VehicleTypesDefinitions == null))
            {
                string vehicleTypesFile = DefaultVehicleTypeDefinitionFileWithPath;

                // A custom definitions file takes precedence over the default one.
                if (File.Exists(CustomVehicleTypeDefinitionFileWithPath))
                {
                    vehicleTypesFile = CustomVehicleTypeDefinitionFileWithPath;
                }

                if (File.Exists(vehicleTypesFile))
                {
                    using FileStream stream = new FileStream(vehicleTypesFile, FileMode.Open, FileAccess.Read);
                    using Stream architectureStream = ResourceData();
                    LoadVehicleTypeDefinitions(stream, vehicleTypesFile, architectureStream);
                }
                else
                {
                    // If neither file exists, the definitions built into the resources are loaded
                    // directly.
                    LoadDefaultDefaultVehicleTypeDefinitions();
                }
            }
        }

        private void LoadDefaultDefaultVehicleTypeDefinitions()
        {
            bool loaded = false;

            try
            {
                using Stream stream = ResourceData();
                if (stream != null)
                {
                    loaded = LoadVehicleTypeDefinitions(stream);
                }
            }
            catch
            {
            }

            // A failed load inside LoadVehicleTypeDefinitions first sets Corrupted. This then
            // overrides it, so a failure of the built-in data always ends in FailedToLoad.
            if (!loaded)
            {
                VehicleTypeDefinitionsLoadedState = VehicleTypeDefinitionsLoadedState.FailedToLoad;
            }
        }

        private bool LoadVehicleTypeDefinitions(Stream stream, string definitionFilePath = null,
            Stream architecturesStream = null)
        {
            bool success = false;

            try
            {
                // The current UI culture is read on the calling thread, so the loaded definitions
                // follow that thread's language.
                string uiCultureCode = Thread.CurrentThread.CurrentUICulture.Name;

                VehicleTypesDefinitions = Velbebex.Automotive.VehicleTypeDefinitions.VehicleTypes.Load(stream, architecturesStream,
                    uiCultureCode);

                success = true;

                // Loaded is set only after Load returns. If Load throws, VehicleTypesDefinitions
                // keeps its earlier value and the state becomes Corrupted.
                VehicleTypeDefinitionsLoadedState = VehicleTypeDefinitionsLoadedState.Loaded;

                if (definitionFilePath != null)
                {
                    Tracer.WriteInfo(Resources.VehicleTypeDefinitionsSuccessfullyLoaded + definitionFilePath + Resources.FullStop);
                }
                else
                {
                    Tracer.WriteInfo(Resources.DefaultDefaultVehicleTypeDefinitionsSuccessfullyLoaded);
                }
            }
            catch (Exception e)
            {
                VehicleTypeDefinitionsLoadedState = VehicleTypeDefinitionsLoadedState.Corrupted;

                if (definitionFilePath != null)
                {
                    Tracer.WriteError(Resources.UnableToLoadVehicleTypeDefinitionsFile + definitionFilePath + Resources.FullStop);
                    Tracer.WriteException(e);
                }
                else
                {
                    Tracer.WriteError(Resources.UnableToLoadDefaultVehicleTypeDefinitionsFile);
                    Tracer.WriteException(e);
                }
            }

            return success;
        }
    }
}
