/*
 * Builds an array of powertrains from two OLE DB databases: a master database embedded as a
 * resource and a per-user database at the user data path. Each database is located on disk,
 * queried with the same resource query into a DataSet, and each row is turned into a Powertrain
 * made of a Model, an Engine, a Transmission and two Tire objects. Only rows whose gear ratios
 * validate are kept. The static constructor runs first and seeds the user database from an
 * embedded blank copy when none exists. ComputeHash gives an int fingerprint of the embedded
 * master database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Velbebex.Common;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.VehicleDetails
{
    public partial class PowertrainCollectionLoader
    {
        /// <summary>
        /// Returns master-database powertrains first, then user-database ones. A source that cannot
        /// be read yields a null DataSet and contributes nothing, so the result can be empty but is
        /// never null.
        /// </summary>
        public static IPowertrain[] Load(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            DataSet vehiclesDataSetSelect = null;
            DataSet vehiclesDataSetCustom = null;
            var powertrains = new List<IPowertrain>();

            try
            {
                // Writes the embedded master database to a fresh temp file. This is null when the
                // resource is absent, and then only the user database is read.
                var tempDBselect = GetTempDbName();
    
                if (tempDBselect != null)
                {
                    vehiclesDataSetSelect = GetVehiclesDataSet(Resources.DatabaseQuery, tempDBselect);
                }

                // This call is not guarded: GetVehiclesDataSet itself returns null when the user
                // file does not exist.
                vehiclesDataSetCustom = GetVehiclesDataSet(Resources.DatabaseQuery, UserPath.GetUserDataPath());

                if (vehiclesDataSetSelect != null)
                {
                    powertrains.AddRange(PopulateVehiclesList(vehiclesDataSetSelect, false, tireCorrectionFactorsLookup));
                }

                if (vehiclesDataSetCustom != null)
                {
                    powertrains.AddRange(PopulateVehiclesList(vehiclesDataSetCustom, true, tireCorrectionFactorsLookup));
                }
            }
            finally
            {
                // The DataSets are disposed even when populating throws, after the rows have been
                // copied into Powertrain objects.
                if (vehiclesDataSetSelect != null)
                {
                    vehiclesDataSetSelect.Dispose();
                }

                if (vehiclesDataSetCustom != null)
                {
                    vehiclesDataSetCustom.Dispose();
                }
            }

            return powertrains.ToArray();
        }

        /// <summary>
        /// Fingerprints the embedded master database by writing it to a new temp file, hashing it
        /// with MD5 and reading the first four bytes of the 16-byte digest as an int in machine
        /// byte order.
        /// </summary>
        public static int ComputeHash()
        {
            string tempDBselect = GetTempDbName();

            if (File.Exists(tempDBselect))
            {
                using (var source = File.OpenRead(tempDBselect))
                using (var md5 = MD5.Create())
                {
                    return BitConverter.ToInt32(md5.ComputeHash(source), 0);
                }
            }

            // Returned when the resource is absent: GetTempDbName then returns null, and
            // File.Exists(null) is false.
            return -1;
        }

        //the user db is a master_blank enhanced with any car info the user has vibrated
        static PowertrainCollectionLoader()
        {
            // Runs once, before Load or ComputeHash first executes, so the user database exists
            // before anything queries it.
            InstallBlankUserDBIfNeeded();
        }

        private static void InstallBlankUserDBIfNeeded()
        {
            try
            {
                var fileInfo = new FileInfo(UserPath.GetUserDataPath());
                if (!fileInfo.Exists)
                {
                    if (fileInfo.Directory is not null && !fileInfo.Directory.Exists)
                    {
                        fileInfo.Directory.Create();
                    }

                    // Copies from a temp file holding the blank resource. Overwrite is false, so a
                    // file that appeared in the meantime raises an IOException, which is caught
                    // below.
                    File.Copy(GetTempDBUserBlank(), UserPath.GetUserDataPath(), false);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. Load then finds no user file and returns only
                // master entries.
                Tracer.WriteException(ex, true);
            }
        }

        /// <summary>
        /// Path.GetTempFileName creates a new empty file with a unique name. FileMode.Create
        /// truncates it, the whole array is written, and disposing the writer flushes and closes
        /// the file before the path is returned.
        /// </summary>
        private static string WriteDataBaseAsTempFile(byte[] byteArray)
        {
            string tempPathFile = Path.GetTempFileName();

            using (var writer = new BinaryWriter(File.Open(tempPathFile, FileMode.Create)))
            {
                writer.Write(byteArray);
            }

            return tempPathFile;
        }

        private static string GetTempDbName()
        {
            byte[] byteArray = AppResources.GetResourceArray("NVHdatabase_master");

            return byteArray is not null ? WriteDataBaseAsTempFile(byteArray) : null;
        }

        private static string GetTempDBUserBlank()
        {
            return WriteDataBaseAsTempFile(Resources.NVHdatabase_master_blank);            
        }

        /// <summary>
        /// Returns the filled DataSet, or null when the file is missing, when running under Mono,
        /// or when opening or filling fails. Callers treat null as no rows.
        /// </summary>
        private static DataSet GetVehiclesDataSet(string select, string dbName)
        {
            string connectionString = string.Empty;

            Tracer.WriteInfo("Database: " + dbName);
            //in the error case add writeInfo about the issue
            if (!File.Exists(dbName))
            {
                Tracer.WriteInfo("Failed to load dataBase");

                return null;
            }

            Tracer.WriteInfo("Got Database: " + dbName);
            
#pragma warning disable
            connectionString = @"Data Source=" + dbName + ";Provider=Microsoft.ACE.OLEDB.12.0;Persist Security Info=False;";

            Tracer.WriteInfo("Connection string: " + connectionString);

            if (Type.GetType("Mono.Runtime") is not null)
            {
                // Mono's OleDb is a shell: each member throws NotImplementedException, the connection's finalizer too (which ends the process)
                Tracer.WriteInfo("No OLE DB provider under Mono");
                return null;
            }

            using (var connection = new OleDbConnection(connectionString))
            {
                try
                {
                    connection.Open();
                    // The query text from resources gets a terminating semicolon appended before
                    // it runs.
                    var command = new OleDbCommand(select + ";", connection);

                    using var dataAdapter = new OleDbDataAdapter() { SelectCommand = command };

                    var vehiclesDataSet = new DataSet();
                    // Fill may create several tables, but PopulateVehiclesList reads only
                    // Tables[0].
                    dataAdapter.Fill(vehiclesDataSet);

                    return vehiclesDataSet;
                }
                catch (Exception exception) // OleDbException, or, where no OLE DB provider exists (Mono), whatever the provider throws
                {
                    Tracer.WriteException(exception, true);
                }
                finally
                {
                    // Close runs on both success and failure, and the using block then disposes
                    // the connection.
                    connection.Close();
                }

                return null;
            }
        }

        /// <summary>
        /// Maps each row of the first table to a powertrain by fixed column positions, so the
        /// query's column order is a precondition. For example, column 12 is the engine model, 13
        /// the engine type, 46 the final ratio, and 85 and 160 the tire text.
        /// </summary>
        private static IPowertrain[] PopulateVehiclesList(DataSet vehiclesDataSet, bool custom, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            Tracer.WriteInfo("PowertrainCollectionLoader.PopulateVehiclesList()");
            if (vehiclesDataSet is null)
            {
                return Array.Empty<IPowertrain>();
            }

            var powertrains = new List<IPowertrain>();

            string make = string.Empty;
            string year = string.Empty;
            string modelName;
            string engineModel;
            string transmissionModel;
            string engineType;
            string transmissionType;

            var vehicleTable = vehiclesDataSet.Tables[0];
            // Rows 0 to 5 are skipped, so a table with six or fewer rows gives an empty result.
            for (int vehicleIndex = 6; vehicleIndex < vehicleTable.Rows.Count; vehicleIndex++)
            {
                DataRow dataRow = vehicleTable.Rows[vehicleIndex];

                var tempStr = dataRow[0] as string;

                // A row without an engine model is dropped before any other column is read.
                if (dataRow[12] == DBNull.Value)
                {
                    continue;
                }

                make = (tempStr is not null ? tempStr : string.Empty);

                tempStr = dataRow[1] as string;
                year = (tempStr is not null ? tempStr : string.Empty);

                tempStr = dataRow[5] as string;
                // Missing text columns fall back to the Unknown resource string, while make and
                // year fall back to empty strings.
                modelName = (tempStr is not null ? tempStr : Resources.NVHDatabaseLoader_Populate_Unknown);

                tempStr = dataRow[61] as string;
                transmissionModel = (tempStr is not null ? tempStr : Resources.NVHDatabaseLoader_Populate_Unknown);

                tempStr = dataRow[47] as string;
                transmissionType = (tempStr is not null ? tempStr : Resources.NVHDatabaseLoader_Populate_Unknown);

                tempStr = dataRow[12] as string;
                engineModel = (tempStr is not null ? tempStr : Resources.NVHDatabaseLoader_Populate_Unknown);

                tempStr = dataRow[53] as string;
                ReadOnlySpan<char> tireSizeSpan = (tempStr is not null ? tempStr : Resources.NVHDatabaseLoader_Populate_Unknown).AsSpan();

                // Only a six-character value is parsed. half becomes 5 and characters 1 to 4 are
                // read, so "A1234B" gives 1234. For any other length the slice is empty or the
                // length check fails, and rimSize becomes 1, as it also does when those four
                // characters are not an integer.
                int half = tireSizeSpan.Length == 6 ? 5 : 1;
                int rimSize;
                if (tireSizeSpan == string.Empty || tireSizeSpan.Length < 5 || !int.TryParse(tireSizeSpan[1..half], out rimSize))
                {
                    rimSize = 1;
                }

                // An empty value gives Inline. Otherwise a first character of V or v gives
                // VConfiguration, and anything else gives Inline.
                EngineConfiguration engineConfiguration = 
                    tireSizeSpan == string.Empty ? 
                    EngineConfiguration.Inline : 
                    tireSizeSpan[..1].Equals("V".AsSpan(), StringComparison.OrdinalIgnoreCase) ? 
                    EngineConfiguration.VConfiguration : 
                    EngineConfiguration.Inline;

                var transmissionDataList = new List<double>();

                for (int index = 45; index < 46; index++)
                {
                    var transmissionData = dataRow[index];

                    if (transmissionData is double)
                    {
                        var value = (double) transmissionData;
                        transmissionDataList.Add(value);
                    }
                }

                var transmissionArray = transmissionDataList.ToArray();
                double finalRatio;

                // A ratio column that does not hold a double, whether DBNull or another numeric
                // type such as decimal, defaults to 1. The same applies to the analog, forward and
                // reverse ratios below.
                var finalRatioObject = dataRow[46];
                if (finalRatioObject is double)
                {
                    finalRatio = (double) finalRatioObject;
                }
                else
                {
                    
                    finalRatio = 1;
                }

                 double analogRatio;
                var analogRatioObject = dataRow[27];
                if (analogRatioObject is double)
                {
                    analogRatio = (double) analogRatioObject;
                }
                else
                {
                    analogRatio = 1;
                }

                double fwdRatio;

                var fwdRatioObject = dataRow[158];
                if (fwdRatioObject is double)
                {
                    fwdRatio = (double) fwdRatioObject;
                }
                else
                {
                    fwdRatio = 1;
                }

                double rvsRatio;

                var rvsRatioObject = dataRow[32];
                if (rvsRatioObject is double)
                {
                    rvsRatio = (double) rvsRatioObject;
                }
                else
                {
                    rvsRatio = 1;
                }

                var endGearRatios = new EndGearRatios(finalRatio, analogRatio, fwdRatio, rvsRatio);

                engineType = dataRow[13] as string;
                // This Enum.TryParse overload is case-sensitive, and a null or unrecognised name
                // becomes Petrol.
                if (engineType is null || !Enum.TryParse(engineType, out EngineType engineType1))
                {
                    engineType1 = EngineType.Petrol;
                }

                // transmissionType is never null here because of the Unknown fallback above, so
                // the regex checks always receive a string.
                var transmissionType1 = GetTransmissionTypeFromString(transmissionType);

                tempStr = dataRow[160] as string;
                // Each tire column is parsed with Tire.Create when it holds text. Otherwise a
                // default Tire bound to the same lookup is used.
                var tire1 = tempStr is not null ? Tire.Create(tempStr, tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup);

                var tire2 = (tempStr = dataRow[85] as string) is not null ? Tire.Create(tempStr, tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup);

                var powertrain = new Powertrain(
                    new Model(make, year, modelName),
                    new Engine(engineModel, engineType1, rimSize, engineConfiguration),
                    new Transmission(transmissionArray, endGearRatios, transmissionModel, transmissionType1),
                    tire1,
                    tire2);

                // Rows whose gear ratios fail validation are logged and left out. For the user
                // database a message box is also shown, once per failing row, and loading
                // continues.
                if (ValidateCollection(powertrain))
                {
                    powertrains.Add(powertrain);
                }
                else
                {
                    Tracer.WriteInfo($"PowertrainCollectionLoader.PopulateVehiclesList() - powertrain parsing failed {powertrain}");

                    if (custom)
                    {
                        System.Windows.Forms.MessageBox.Show(Resources.NVHDatabaseLoader_Populate_Error_loading_user_database__check_the_gear_ratio_s, Resources.NVHDatabaseLoader_Populate_Error_Loading_User_DataBase, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }
            }

            return powertrains.ToArray();
        }

        /// <summary>
        /// The checks run CVT, then Hybrid, then A/T or Auto, case-insensitively anywhere in the
        /// text, so "CVT Auto" gives CVT. Text matching none of them gives Manual.
        /// </summary>
        private static TransmissionGearType GetTransmissionTypeFromString(string transmissionTypeData)
        {
            if (TransmissionTypeCVT().IsMatch(transmissionTypeData))
            {
                return TransmissionGearType.CVT;
            }

            if (TransmissionTypeHybrid().IsMatch(transmissionTypeData))
            {
                return TransmissionGearType.Hybrid;
            }

            if (TransmissionTypeAutomatic().IsMatch(transmissionTypeData))
            {
                return TransmissionGearType.Automatic;
            }

            return TransmissionGearType.Manual;
        }                

        private static bool ValidateCollection(IPowertrain powertrain)
        {
            if (powertrain == null)
            {
                return false;
            }

            // ValidateGearRatios reports problems as text, and an empty string means the ratios
            // are valid.
            return powertrain.Transmission.ValidateGearRatios() == string.Empty;
        }

        /// <summary>
        /// A new Regex is built on each call, and the patterns are unanchored substring matches.
        /// </summary>
        private static System.Text.RegularExpressions.Regex TransmissionTypeCVT() => new System.Text.RegularExpressions.Regex("(CVT)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);

        private static System.Text.RegularExpressions.Regex TransmissionTypeHybrid() => new System.Text.RegularExpressions.Regex("(Hybrid)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);

        private static System.Text.RegularExpressions.Regex TransmissionTypeAutomatic() => new System.Text.RegularExpressions.Regex("(A/T)|(Auto)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);
    }
}
