/*
 * Keeps the application's list of vehicle powertrains (make, model, engine, transmission) and
 * stores it in a per-user XML database file. On construction it loads that file. If the file is
 * missing or unreadable, it builds the list from the predefined vehicle list instead, applies the
 * user's saved pulley data, appends a default powertrain and saves. When the file's stored FileId
 * differs from the current predefined list's hash, the predefined entries are merged in and the
 * file is rewritten with the new id. The static writers and UpdateDatabase patch single
 * Configuration nodes in the saved file, matching them by the hash in their Configuration
 * attribute. The query methods feed a make, model, engine and transmission selection cascade.
 */
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using Velbebex.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
// ReSharper disable ReplaceWithSingleCallToLastOrDefault

namespace NoiseVibrationHarshness.VehicleDetails
{
    /// <summary>
    /// Observable list of powertrains, so adding or removing one raises CollectionChanged for bound
    /// views.
    /// </summary>
    public class PowertrainCollection : ObservableCollection<IPowertrain>
    {
        /// <summary>
        /// Loads the collection right away, using the tire correction factor lookup from the
        /// vibration settings.
        /// </summary>
        public PowertrainCollection(Settings.VibrationSettings vibrationSettings)
        {
            var previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Uses the invariant culture while loading so numbers are parsed and written the same
            // way on every machine, then restores the caller's culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Velbebex.Common.Tracer.WriteInfo(@"Loading powertrain collection from databases ...");
            Load(vibrationSettings.TireCorrectionFactorLookup);
            Velbebex.Common.Tracer.WriteInfo(@"  ... done !");
            System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;
        }

        /// <summary>
        /// Adds items one at a time, since ObservableCollection has no bulk add; each Add raises
        /// its own change notification.
        /// </summary>
        private void AddRange(IEnumerable<IPowertrain> powertrains)
        {
            foreach (var powertrain in powertrains)
            {
                Add(powertrain);
            }
        }

        /// <summary>
        /// Rewrites the front tire size into every Configuration node of the saved database whose
        /// attribute equals the powertrain's PowertrainEqualityComparer hash.
        /// </summary>
        public static void WriteFrontTireSize(IPowertrain powertrain)
        {
            var doc = new XmlDocument();
            doc.Load(UserPath.ShardUserDatabaseFilename);
            try
            {
                var powertrainHashCodes = LoadPowerTrainHashes(doc);
                // Returns when the file has no database element; the finally block below still
                // saves the document.
                if (powertrainHashCodes == null) return;
                var powertrainCollectionLoad = new PowertrainEqualityComparer();

                // find correct powertrain
                foreach (XmlNode node in powertrainHashCodes)
                {
                    if (node.Attributes == null) continue;
                    var nodeatt = node.Attributes.GetNamedItem("Configuration");
                    if (nodeatt == null) continue;
                    if (Convert.ToInt32(nodeatt.InnerText, System.Globalization.CultureInfo.InvariantCulture) !=
                        powertrainCollectionLoad.GetHashCode(powertrain)) continue;
                    // A powertrain without a front tire leaves the node unchanged.
                    powertrain.FrontTire?.WriteSingleTireXml(node, TirePosition.Front);
                }
            }
            catch (Exception)
            {
                // Failures are only logged, and the finally block still writes the document back
                // to disk.
                Velbebex.Common.Tracer.WriteInfo(@"Unable so save front tire size. Will be reset to default next time you run ...");
            }
            finally
            {
                doc.Save(UserPath.ShardUserDatabaseFilename);
            }
        }


        /// <summary>
        /// Same as WriteFrontTireSize but for the rear tire, and it also logs the exception itself.
        /// </summary>
        public static void WriteRearTireSize(IPowertrain powertrain)
        {
            var doc = new XmlDocument();
            doc.Load(UserPath.ShardUserDatabaseFilename);
            try
            {
                var powertrainHashCodes = LoadPowerTrainHashes(doc);
                if (powertrainHashCodes == null)
                {
                    return;
                }

                var powertrainCollectionLoad = new PowertrainEqualityComparer();

                // find correct powertrain
                foreach (XmlNode node in powertrainHashCodes)
                {
                    if (node.Attributes == null) continue;
                    var nodeatt = node.Attributes.GetNamedItem("Configuration");
                    if (nodeatt == null) continue;
                    if (Convert.ToInt32(nodeatt.InnerText, System.Globalization.CultureInfo.InvariantCulture) !=
                        powertrainCollectionLoad.GetHashCode(powertrain)) continue;
                    powertrain.RearTire?.WriteSingleTireXml(node, TirePosition.Rear);
                }
            }
            catch (Exception e)
            {
                Velbebex.Common.Tracer.WriteInfo(@"Unable so save rear tire size. Will be reset to default next time you run ...");
                Velbebex.Common.Tracer.WriteException(e);
            }
            finally
            {
                doc.Save(UserPath.ShardUserDatabaseFilename);
            }
        }

        /// <summary>
        /// Reads the file into a DOM and builds the powertrains from it through the overload below.
        /// </summary>
        public static IPowertrain[] LoadFromXml(string filename,
            TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            var doc = new XmlDocument();
            doc.Load(filename);

            return LoadFromXml(doc, tireCorrectionFactorsLookup);
        }

        /// <summary>
        /// Builds one Powertrain from each Configuration element under database, in document order.
        /// </summary>
        public static IPowertrain[] LoadFromXml(XmlDocument xmlDocument,
            TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            var powertrainNodes = LoadPowerTrainHashes(xmlDocument);
            // A document without a database element gives an empty array, not null.
            if (powertrainNodes == null) return [];

            var powertrains = new List<IPowertrain>();
            foreach (XmlElement node in powertrainNodes)
            {
                powertrains.Add(new Powertrain(node, tireCorrectionFactorsLookup));
            }

            return powertrains.ToArray();
        }

        /// <summary>
        /// Fills the collection from the user database when it exists. A document that is not
        /// well-formed XML, like a missing file, falls back to the predefined list.
        /// </summary>
        public void Load(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            if (File.Exists(UserPath.ShardUserDatabaseFilename))
            {
                // load from xml
                try
                {
                    var xml = new XmlDocument();
                    xml.Load(UserPath.ShardUserDatabaseFilename);
                    // Powertrains are added before the FileId check, so the merge below works
                    // against the loaded entries.
                    AddRange(LoadFromXml(xml, tireCorrectionFactorsLookup));
                    var hashCodes = LoadHashCodes(xml);
                    // The database stores the hash of the predefined list it was built from. A
                    // different hash, or no FileId at all, means that list has changed since the
                    // last save.
                    if (!PowertrainComparerFileId(PowertrainCollectionLoader.ComputeHash(), hashCodes))
                    {
                        // different predefined vehicle list, merge it into the loaded powertrains
                        UpdateTransmissionTypeInCurrentPowertrains(PowertrainCollectionLoader.Load(tireCorrectionFactorsLookup));
                        // Saving stamps the current hash, so the merge is skipped on the next
                        // start.
                        SaveXml();
                    }
                }
                catch (XmlException)
                {
                    // existing database corrupt
                    UpdateFromPredefined(tireCorrectionFactorsLookup);
                }
            }
            else
            {
                // no database found
                UpdateFromPredefined(tireCorrectionFactorsLookup);
            }
        }

        /// <summary>
        /// Gets all makes from all vehicles
        /// </summary>
        public IEnumerable<string> GetMakes() => this.Cast<IPowertrain>().Select(l => l.Model.Make).Distinct().OrderBy(x => x);

        /// <summary>
        /// Second step of the cascade: distinct model names of one make, sorted.
        /// </summary>
        public IEnumerable<string> GetModels(string make) =>
            this.Cast<IPowertrain>().Where(l => l.Model.Make == make).Select(l => l.Model.Name).Distinct().OrderBy(x => x);

        /// <summary>
        /// Distinct model codes for a make and model name, sorted.
        /// </summary>
        public IEnumerable<string> GetModelCodes(string make, string model) =>
            this.Cast<IPowertrain>()
                .Where(l => l.Model.Make == make && l.Model.Name == model)
                .Select(l => l.Model.Code)
                .Distinct()
                .OrderBy(x => x);

        /// <summary>
        /// Engine codes are filtered by model code and model name only; make plays no part here.
        /// </summary>
        public IEnumerable<string> GetEngineCodes(string modelCode, string model) =>
            this.Cast<IPowertrain>()
                .Where(l => l.Model.Code == modelCode && l.Model.Name == model)
                .Select(l => l.Engine.Code)
                .Distinct()
                .OrderBy(x => x);

        /// <summary>
        /// Last step of the cascade: transmission codes for an engine code within a model code.
        /// </summary>
        public IEnumerable<string> GetTransmissionCodes(string engineCode, string modelCode) =>
            this.Cast<IPowertrain>()
                .Where(l => l.Engine.Code == engineCode && l.Model.Code == modelCode)
                .Select(l => l.Transmission.Code)
                .Distinct()
                .OrderBy(x => x);

        /// <summary>
        /// Exact match on all five identifying fields; returns the first hit in collection order,
        /// or null.
        /// </summary>
        public IPowertrain Find(string make, string model, string modelCode, string engineType, string gearBoxCode) =>
            this.Cast<IPowertrain>()
                .FirstOrDefault(l =>
                    l.Model.Make == make
                    && l.Model.Name == model
                    && l.Model.Code == modelCode
                    && l.Engine.Code == engineType
                    && l.Transmission.Code == gearBoxCode
                    );

        /// <summary>
        /// First powertrain of the given make in collection order, or null if there is none.
        /// </summary>
        public IPowertrain Find(string make) =>
            this.FirstOrDefault(l => l.Model.Make == make);

        /// <summary>
        /// Looks a powertrain up by its PowertrainComparer hash code, as stored in the user pulley
        /// data file; null when none matches.
        /// </summary>
        public IPowertrain Find(int code)
        {
            var powertrainCollectionLoad = new PowertrainComparer();
            return this.Cast<IPowertrain>().FirstOrDefault(l => powertrainCollectionLoad.GetHashCode(l) == code);
        }

        /// <summary>
        /// Adds a powertrain unless one with the same five identifying fields and the same runtime
        /// type already exists, and returns true when it was added.
        /// </summary>
        public bool AddDistinct(IPowertrain powertrain)
        {
            // remove duplicate (if present)
            var existing = Find(powertrain.Model.Make,
                                powertrain.Model.Name,
                                powertrain.Model.Code,
                                powertrain.Engine.Code,
                                powertrain.Transmission.Code);
            if (existing != null)
            {
                // remove powertrains of different type
                if (existing.GetType() != powertrain.GetType())
                {
                    Remove(existing);
                    existing = null;
                }
            }
            
            if (existing == null)
            {
                Velbebex.Common.Tracer.WriteInfo(@"Adding " + powertrain);
                Add(powertrain);
            }

            // False only when a same-type match was kept, which tells the caller it may update
            // that entry instead.
            return existing == null;
        }

        /// <summary>
        /// Writes the whole collection to the user database file. Only ArgumentNullException and
        /// InvalidOperationException are caught, and "Completed" is logged whether or not the write
        /// worked.
        /// </summary>
        public void SaveXml()
        {
            try
            {
                Velbebex.Common.Tracer.WriteInfo($"Saving powertrains to {UserPath.ShardUserDatabaseFilename}");
                SaveXml(UserPath.ShardUserDatabaseFilename);
            }
            catch (ArgumentNullException)
            {
                Velbebex.Common.Tracer.WriteInfo($"SaveXml failed ");
            }
            catch (InvalidOperationException)
            {
                Velbebex.Common.Tracer.WriteInfo($"SaveXml failed ");
            }
            finally
            {
                Velbebex.Common.Tracer.WriteInfo($"SaveXml Completed");
            }
        }

        /// <summary>
        /// Writes pulley settings back into the saved database for each powertrain whose pulley
        /// values are flagged as changed.
        /// </summary>
        public void UpdateDatabase()
        {
            var doc = new XmlDocument();
            doc.Load(UserPath.ShardUserDatabaseFilename);
            try
            {
                var xPowertrains = LoadPowerTrainHashes(doc);
                var plLoad = new PowertrainEqualityComparer();
                foreach (var p in this.Cast<IPowertrain>())
                {
                    // Unchanged powertrains are skipped, so their nodes stay as they are on disk.
                    if (!p.Engine.PulleyValues.Changed) continue;
                    // save pulley settings to XML
                    if (xPowertrains == null) continue;
                    foreach (XmlNode node in xPowertrains)
                    {
                        if (node.Attributes == null) continue;
                        var nodeatt = node.Attributes.GetNamedItem("Configuration");
                        if (nodeatt == null) continue;
                        if (Convert.ToInt32(nodeatt.InnerText, System.Globalization.CultureInfo.InvariantCulture) !=
                            plLoad.GetHashCode(p)) continue;
                        p.Engine.PulleyValues.UpdateParametersXml(node);
                        // Only the first Configuration node with a matching hash is updated for
                        // each powertrain.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Velbebex.Common.Tracer.WriteInfo("Cannot update database: " + e);
            }
            finally
            {
                // The document is saved even when the loop failed part way, so changes made before
                // the error are kept.
                doc.Save(UserPath.ShardUserDatabaseFilename);
            }
        }


        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds. It lists hashes of the given
        /// array and reports entries of this collection whose hash is not among them.
        /// </summary>
        [Conditional("DEBUG")]
        public void Validate(IPowertrain[] powertrains)
        {
            var hash = new Dictionary<int, IPowertrain>();
            var plc = new PowertrainEqualityComparer();
            var i = 0;
            foreach (var pt in powertrains)
            {
                try
                {
                    var key = plc.GetHashCode(pt);
                    Console.WriteLine("no " + key);
                    // Dictionary.Add throws on a repeated key, so a hash collision inside the
                    // given array shows up as an "Error with" line.
                    hash.Add(key, pt);
                }
                catch (Exception)
                {
                    Console.WriteLine($"{i++} Error with {pt}");
                }
            }

            i = 0;
            // Second pass: entries of this collection with no counterpart in the given array are
            // reported.
            foreach (var pt in this.Cast<IPowertrain>())
            {
                if (!hash.ContainsKey(plc.GetHashCode(pt)))
                {
                    Console.WriteLine($"{i++} Error with {pt}");
                }
            }
        }

        // return null if <database> doesn't exist
        private static XmlNodeList? LoadPowerTrainHashes(XmlNode doc)
        {
            var xPowertrains = doc.SelectSingleNode("database");
            // Selects the direct children of the top-level database element, matching the layout
            // written by SaveXml(XmlWriter).
            return xPowertrains?.SelectNodes("Configuration"); // the element Powertrain.WriteXml writes, its hash in the attribute of the same name
        }

        /// <summary>
        /// Reads every FileId under database/PowertrainCollectionFileCodes as an integer; gives an
        /// empty array when that element is absent.
        /// </summary>
        private static int[] LoadHashCodes(XmlDocument doc)
        {
            var xPowertrains = doc.SelectSingleNode("database/PowertrainCollectionFileCodes");
            var powertrainHashCodes = xPowertrains?.SelectNodes("FileId");

            var hashCodes = new List<int>();
            if (powertrainHashCodes != null)
                foreach (XmlNode node in powertrainHashCodes)
                {
                    hashCodes.Add(Convert.ToInt32(node.InnerText, System.Globalization.CultureInfo.InvariantCulture));
                }

            return hashCodes.ToArray();
        }

        /// <summary>
        /// True when hash1 occurs in the sequence. For example, 5 against {3, 5} gives true, while
        /// any value against an empty sequence gives false, which triggers the merge in Load.
        /// </summary>
        private static bool PowertrainComparerFileId(int hash1, IEnumerable<int> itemsToCompare)
        {
            var result = false;

            foreach (var hash2 in itemsToCompare)
            {
                if (hash1 == hash2)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }


        private void SaveXml(string filename)
        {
            // XmlWriter.Create replaces any existing file at this path.
            var writer = System.Xml.XmlWriter.Create(filename!);
            try
            {
                SaveXml(writer);
            }
            finally
            {
                // Disposing the writer flushes the buffered XML to the file.
                writer?.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the collection from scratch under the invariant culture and saves it as a new
        /// user database.
        /// </summary>
        private void UpdateFromPredefined(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            var previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            AddRange(PowertrainCollectionLoader.Load(tireCorrectionFactorsLookup));
            // User pulley data is applied after the predefined powertrains are added, because
            // Find(int) searches this collection.
            UserInputDataLoad();
            // The default powertrain goes last, so it is not a target of the pulley data lookup.
            AddDefaultPowertrain(tireCorrectionFactorsLookup);

            SaveXml();

            System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;
        }

        /// <summary>
        /// Merges a new predefined list: unknown powertrains are added, and for known ones only the
        /// transmission gear type is taken from the predefined entry; everything else the user has
        /// keeps its value.
        /// </summary>
        private void UpdateTransmissionTypeInCurrentPowertrains(IPowertrain[] powertrains)
        {
            foreach (var pt in powertrains)
            {
                if (!AddDistinct(pt))
                {
                    var existing = Find(pt.Model.Make,
                        pt.Model.Name,
                        pt.Model.Code,
                        pt.Engine.Code,
                        pt.Transmission.Code);
                    if (existing != null)
                        existing.Transmission.GearType = pt.Transmission.GearType;
                }
            }
        }

        private void AddDefaultPowertrain(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            Add(new Powertrain(tireCorrectionFactorsLookup));
        }

        /// <summary>
        /// Layout: database holds a PowertrainCollectionFileCodes element with one FileId (the
        /// current predefined list hash), then each powertrain's own XML, in collection order.
        /// </summary>
        private void SaveXml(System.Xml.XmlWriter writer)
        {
            Velbebex.Common.Tracer.WriteInfo(@"Generating xml from powertrain database ...");

            writer.WriteStartDocument();
            writer.WriteStartElement("database");
            writer.WriteStartElement("PowertrainCollectionFileCodes");
            writer.WriteElementString("FileId",
                PowertrainCollectionLoader.ComputeHash().ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            foreach (var powertrain in this)
            {
                powertrain.WriteXml(writer);
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        /// <summary>
        /// Binary file layout as read here: an Int32 record count, then that many records each read
        /// by PulleyValues.Load. The Value of each result is a powertrain code for Find(int), and
        /// its Key holds the pulley values copied onto that powertrain.
        /// </summary>
        private void UserInputDataLoad()
        {
            // load the user custom pulley data
            // might not exist if never changed

            var pulleyDirectoryPath = UserPath.UserPulleyDataPath;
            if (File.Exists(pulleyDirectoryPath))
            {
                var fsPulley = File.Open(pulleyDirectoryPath, FileMode.Open);
                try
                {
                    var brPulley = new BinaryReader(fsPulley);
                    try
                    {
                        var numberOfUniquePulleyValues = brPulley.ReadInt32();
                        // A count of zero or less reads no records.
                        if (numberOfUniquePulleyValues > 0)
                        {
                            for (var i = 0; i < numberOfUniquePulleyValues; i++)
                            {
                                try
                                {
                                    // Each record is read even when its powertrain is unknown;
                                    // skipping the read would leave the stream at the wrong
                                    // position for the next record.
                                    var uniquePulleyValue =
                                        PulleyValues.Load(
                                            brPulley); // load method has to executed to advance the read pointer
                                    var powertrainToBeModified = Find(uniquePulleyValue.Value);
                                    if (powertrainToBeModified == null)
                                        continue; // powertrain from userpulleydata not in current list of powertrains, just ignore it
                                    powertrainToBeModified.Engine.PulleyValues.CopyFrom(uniquePulleyValue.Key);
                                }
                                catch (Exception)
                                {
                                    // An error in one record is logged and the loop goes on to the
                                    // next one.
                                    Velbebex.Common.Tracer.WriteInfo(@"Pulley values error..");
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An error before the loop, such as an empty file, is logged and leaves
                        // all powertrains with their predefined pulley values.
                        Velbebex.Common.Tracer.WriteInfo(@"Error loading brPulley: " + e);
                    }
                    finally
                    {
                        ((IDisposable)brPulley!)?.Dispose();
                    }
                }
                finally
                {
                    ((IDisposable)fsPulley!)?.Dispose();
                }
            }
        }
    }
}
