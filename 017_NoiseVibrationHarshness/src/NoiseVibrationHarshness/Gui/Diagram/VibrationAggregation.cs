/*
 * Turns per-channel vibration analyser results into display tables. GetFftVibrations splits the
 * channels into acceleration and sound-pressure groups. For each group it keeps, per vibration id,
 * the result with the highest scaled amplitude. GetVibrationTable then drops irrelevant vibration
 * types and regroups the remaining picks by type and id into rows of sensor values.
 * GetVibrationResults builds a DataTable for one vibration type, with one row per vibration id
 * holding the id tag, a frequency and the formatted amplitude from each channel; the helpers are
 * static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NoiseVibrationHarshness.Gui.Diagram.ViewModels;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using BrivaVik;
using BrivaVik.Units;
using NoiseVibrationHarshness.AnalyserUnit;

namespace NoiseVibrationHarshness.Gui.Diagram
{
    public class VibrationAggregation
    {
        #region private struct 

        /// <summary>
        /// Holds one channel's reading of one vibration: the channel's list view title, plus its
        /// amplitude and frequency as formatted display strings.
        /// </summary>
        struct VibrationStruct
        {
            public Vibration Id;
            public string Vibration;
            public string Value;
            public string Frequenz;
        }
        #endregion

        #region internal static methods

        /// <summary>
        /// Null entries are dropped first. The acceleration table is added before the
        /// sound-pressure table, and either is skipped when Aggregate returns null, so the result
        /// holds zero, one or two tables.
        /// </summary>
        internal static IEnumerable<NvhVibrationTable> GetFftVibrations (IEnumerable<IVibrationAnalyserAllChannelResults> analyzedSignals)
        {
            IVibrationAnalyserAllChannelResults[] calibrateResults = analyzedSignals.WhereNotNull ().ToArray ();
            List<NvhVibrationTable> results = new List<NvhVibrationTable> ();
            NvhVibrationTable vibrationAcceleration = Aggregate (calibrateResults, true);
            if (vibrationAcceleration != null)
                results.Add (vibrationAcceleration);
            NvhVibrationTable table = Aggregate (calibrateResults, false);
            if (table != null)
                results.Add (table);
            return results;
        }

        /// <summary>
        /// Rows come from the FFT results of the current display mode. foundVibrations lists the
        /// group keys in the same order as the table rows.
        /// </summary>
        internal static VibrationResults GetVibrationResults(VibrationType vibrationType, VibrationAnalyserAllChannelResults vibrationResults)
        {
            var byDisplayMode = vibrationResults.FftResultsForCurrentDisplayMode.ToArray ();
            var bestTableVibrations = new List<IGrouping<Vibration, VibrationStruct>>();
            bestTableVibrations.AddRange(GetHighestVibrations(byDisplayMode, vibrationType));
            var dataTable = GetTable(bestTableVibrations);
            var foundVibrations = bestTableVibrations.Select(x => x.Key).ToArray();
            return new VibrationResults(dataTable, vibrationType, foundVibrations);
        }

        internal static IEnumerable<VibrationTable> GetVibrationTable(IEnumerable<NvhVibrationTable> vibrations)
        {            
            // GetSensorVibration returns null for irrelevant types, so the where clause removes
            // those before grouping by type.
            var sensorVibrations = from v in vibrations
                                   from r in v.GetVibrationResultSets ()
                                   select GetSensorVibration (v, r) into vib
                                   where vib != null
                                   select vib;
            var types = from v in sensorVibrations
                        group v by v.VibrationResultSet.Id.Type;
            var tables = new List<VibrationTable>();
            // Each type group becomes one VibrationTable. Within it, each distinct id becomes one
            // VibrationRow, tagged with its first element's id tag and holding one SensorValueRow
            // per result set with that id.
            foreach (var vibrations_ in types)
            {
                var list = new List<VibrationRow>();
                var groupBy = from v in vibrations_
                              group v by v.VibrationResultSet.Id;
                foreach (var vibs in groupBy)
                {
                    var vibSum = from v in vibs
                                 select new SensorValueRow (v.VibrationResultSet.Name, v.VibrationResultSet.ScaledAmplitude, v.Unit);
                    string tag = vibs.First ().VibrationResultSet.Id.Tag;
                    list.Add (new VibrationRow (tag, vibSum));
                }
                tables.Add(new VibrationTable(vibrations_.Key, list));
            }
            return tables;
        }

        /// <summary>
        /// Channels are chosen by unit: acceleration units when acceleration is true, sound
        /// pressure otherwise. Only result sets with a known id count. If there are none, or the
        /// first chosen channel has no unit base, null is returned; otherwise that first channel's
        /// unit base is used for the whole table.
        /// </summary>
        static NvhVibrationTable Aggregate(IEnumerable<IVibrationAnalyserAllChannelResults> analyzedSignals, bool acceleration)
        {
            // All calibrate times must be equal
            IVibrationAnalyserAllChannelResults[] calibrateResults = analyzedSignals.Where(x => acceleration ? AccelerationUnitConverter.IsAcceleration(x.UnitBase) : x.UnitBase.IsSoundPressure()).ToArray();
            var vibrationResultSets = calibrateResults.SelectMany(x => x.ReportResults).Where(x => x.Id.Known).ToArray();
            if (vibrationResultSets.Length == 0) return null;

            IVibrationAnalyserAllChannelResults unitBaseResult = calibrateResults.FirstOrDefault();
            SIUnitBase unitBase = unitBaseResult == null ? null : unitBaseResult.UnitBase;
            if (unitBase == null)
            {
                return null;
            }

            // ElementAtMax keeps, for each id, the result set with the largest scaled amplitude
            // across all chosen channels.
            var best = from a in vibrationResultSets
                       group a by a.Id into grouped
                       select grouped.ElementAtMax (x => x.ScaledAmplitude);

            return new NvhVibrationTable (best, unitBase);
        }

        static SensorVibration GetSensorVibration(NvhVibrationTable tableName, VibrationResultSet row)
        {
            if (!IsRelevantVibrationType(row.Id.Type))
            {
                return null;
            }


            return new SensorVibration(tableName.GetUnitBase(), row);
        }

        /// <summary>
        /// A type whose name ends in an underscore followed by an integer greater than 1, such as
        /// "_2", is rejected. An underscore at position 0 is not treated as a suffix. Any other
        /// type passes only if it is one of the six listed.
        /// </summary>
        static bool IsRelevantVibrationType(VibrationType type)
        {
            var tag = type.ToString ();
            var index = tag.LastIndexOf ("_");
            if (index > 0)
            {
                var ord = tag.Substring (index+1);
                int o;
                if (int.TryParse (ord, out o) && o > 1)
                    return false;
            }
            return (VibrationType.Bearing == type 
                || VibrationType.SensitiveCrankshaft == type 
                || VibrationType.AirPath == type 
                || VibrationType.AlternatorPulley == type 
                || VibrationType.FuelRail == type 
                || VibrationType.InjectionSystem == type);
        }

        /// <summary>
        /// Each result of the requested type becomes a VibrationStruct, with the amplitude
        /// formatted in the channel's unit and the frequency in its frequency unit. Grouping by Id
        /// gathers the readings of the same vibration from all channels.
        /// </summary>
        static IEnumerable<IGrouping<Vibration, VibrationStruct>> GetHighestVibrations(IEnumerable<IVibrationAnalyserAllChannelResults> vibrationAnalyserAllChannelResults, VibrationType vibrationType)
        {            
            var unionAll = vibrationAnalyserAllChannelResults.WhereNotNull ().SelectMany (x => {
                return x.ReportResults.Where(y => y.Id.Type == vibrationType).Select (
                    result => new VibrationStruct {
                        Id = result.Id,
                        Value = MelnoZa.Common.NumericFormatter.FormatValue (x.UnitBase.Create (result.ScaledAmplitude)),
                        Frequenz = MelnoZa.Common.NumericFormatter.FormatValue (x.FrequencyUnit.Create (result.Frequency)),
                        Vibration = x.ListViewTitle }
                );
            });
            return unionAll.GroupBy (x => x.Id);
        }

        static DataTable GetTable(ICollection<IGrouping<Vibration, VibrationStruct>> collection)
        {
            
            // allCols starts with the vibration and frequency headers. GetColNames appends each
            // channel title to it while the rows are built, so this list must be filled before the
            // columns are created.
            var allCols = new List<string> { Properties.Resources.VibrationAggregation_Vibration, Properties.Resources.VibrationAggregation_Frequency};
            var colNames = collection.Select (x => GetColNames (allCols, x)).ToList ();

            var table = new DataTable();

            // Distinct merges channel titles that repeat across groups into one column. Row cells
            // are filled by position, so the i-th value lands in the i-th column.
            foreach (var allCol in allCols.Distinct ().ToArray ())
            {
                table.Columns.Add(allCol);
            }

            foreach (var colName in colNames)
            {
                var row = table.NewRow();
                for (int i = 0; i < colName.Count; i++)
                {
                    row[i] = colName[i];
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// For the first element only, the id tag and that element's frequency are added as the
        /// first two cells. Every element then adds its formatted amplitude and records its channel
        /// title in names. Example: a group read on channels A and B yields [tag, freqA, valueA,
        /// valueB] and appends A and B to names.
        /// </summary>
        static List<string> GetColNames(List<string> names, IEnumerable<VibrationStruct> r)
        {
            List<string> colNames = new List<string>();
            bool first = true;
            foreach (VibrationStruct r1 in r)
            {
                if (first)
                {
                    colNames.Add (r1.Id.Tag);
                    colNames.Add (r1.Frequenz);
                }
                names.Add (r1.Vibration);
                colNames.Add (r1.Value);
                first = false;
            }
            return colNames;
        }
        #endregion

    }

}
