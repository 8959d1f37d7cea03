/*
 * Turns vibration analyser results into display data: per-unit result groups, per-type tables of
 * sensor values, and a DataTable with one row per vibration and one column per channel list title.
 * BuildResultGroups splits non-null analyser results into acceleration and sound-pressure groups,
 * keeping the highest-amplitude known result per vibration. BuildTables then regroups those
 * results by vibration type and id into rows. BuildAggregate works separately on the FFT results
 * for the current display mode, formatting frequency and amplitude in each analyser's units before
 * CreateDataTableFromAggregation lays them out.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MelnoZa.Common;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram.ViewModels;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram;

public partial class VibrationAggregation
{
    /// <summary>
    /// Returns zero, one or two contexts, with acceleration always before sound pressure; a unit
    /// kind that has no known results is left out.
    /// </summary>
    internal static IEnumerable<ResultsContext> BuildResultGroups(
        IEnumerable<IVibrationAnalyserAllChannelResults?> resultsFromAllAnalysers)
    {
        var analysers = resultsFromAllAnalysers.WhereNotNull().ToArray();
        var ret = new List<ResultsContext>();

        var accelerometerValues = FilterForChannelsHavingProcessedDataComputation(analysers, true);
        if (accelerometerValues != null)
            ret.Add(accelerometerValues);

        var soundPressureValues = FilterForChannelsHavingProcessedDataComputation(analysers, false);
        if (soundPressureValues != null)
            ret.Add(soundPressureValues);

        return ret;
    }

    internal static VibrationDataSet BuildAggregate(
        VibrationType vibrationType, VibrationAnalyserAllChannelResults filteredAnalysisResults)
    {
        var analysers = filteredAnalysisResults.FftResultsForCurrentDisplayMode.ToArray();
        var aggregation = new List<IGrouping<Vibration, VibrationSample>>();
        aggregation.AddRange(GetChannelAggregatedAnalysisResultsPerFrequencyGroupedByVibrationId(analysers, vibrationType));
        var dataTable = CreateDataTableFromAggregation(aggregation);
        // Headers follow the order of aggregation, which is also the row order of the table, so
        // header i belongs to row i.
        var channelHeaders = aggregation.Select(x => x.Key).ToArray();
        return new VibrationDataSet(dataTable, vibrationType, channelHeaders);
    }

    internal static IEnumerable<VibrationTable> BuildTables(
        IEnumerable<ResultsContext> valuesFromAllChannels)
    {
        // The result selector pairs each context with each of its results, so every entry carries
        // its context's unit; results of unsupported types become null and are dropped.
        var resultEntries = valuesFromAllChannels
            .SelectMany(x => x.GetResults(), CreateResultEntry)
            .WhereNotNull();

        var vibrationTables = new List<VibrationTable>();
        foreach (var vibrationTypeGrouped in resultEntries.GroupBy(x => x.ResultSet.Id.Type))
        {
            var rows = new List<VibrationRow>();
            
            // Within one type, each vibration id becomes one row holding one SensorValueRow per
            // context that reported it; all entries in the group share the id, so the first
            // entry's tag serves for the row.
            foreach (var control in vibrationTypeGrouped.GroupBy(x => x.ResultSet.Id))
            {
                var sensorValues = control.Select(x => new SensorValueRow(x.ResultSet.Name, x.ResultSet.ScaledAmplitude, x.Unit));
                var tag = control.First().ResultSet.Id.Tag;
                rows.Add(new VibrationRow(tag, sensorValues));
            }

            vibrationTables.Add(new VibrationTable(vibrationTypeGrouped.Key, rows));
        }

        return vibrationTables;
    }

    /// <summary>
    /// Filters results of all channels by those where the channel's unit is an acceleration unit or a <see cref="SoundPressure"/> unit.
    /// </summary>
    private static ResultsContext? FilterForChannelsHavingProcessedDataComputation(
        IEnumerable<IVibrationAnalyserAllChannelResults> resultsFromAllAnalysers, bool isAcceleration)
    {
        // The flag only picks the predicate, so channels whose unit is neither acceleration nor
        // sound pressure appear in no group.
        var analysersSpecificUnit = resultsFromAllAnalysers.Where(
            isAcceleration
                ? x => x.UnitBase.IsAcceleration()
                : x => x.UnitBase.IsSoundPressure()).ToArray();

        var valuesSpecificUnit = analysersSpecificUnit.SelectMany(x => x.ReportResults)
            .Where(x => x.Id.Known).ToArray();
        
        if (!valuesSpecificUnit.Any())
            return null;

        // The unit comes from the first matching analyser alone, and every result in the context
        // is labelled with it.
        var unit = analysersSpecificUnit.FirstOrDefault()?.UnitBase;

        if (unit is null)
            return null;

        //group the known results by vibration and take the one with max amplitude of each
        var valuesInUnit = valuesSpecificUnit.GroupBy(x => x.Id).Select(x => x.ElementAtMax(y => y.ScaledAmplitude));
        
        // Example: if two channels report the same vibration id at 0.4 and 0.9, only the 0.9
        // result is kept.
        return new ResultsContext(valuesInUnit, unit);
    }

    private static ResultEntry? CreateResultEntry(ResultsContext context, VibrationResultSet resultSet)
    {
        if (!IsSupportedType(resultSet.Id.Type))
            return null;

        return new ResultEntry(context.GetMeasurementUnit(), resultSet);
    }

    private static IEnumerable<IGrouping<Vibration, VibrationSample>>
        GetChannelAggregatedAnalysisResultsPerFrequencyGroupedByVibrationId(
            IEnumerable<IVibrationAnalyserAllChannelResults> resultsFromChannelAnalysers, VibrationType vibrationType)
    {
        // Each sample carries its channel's ListViewTitle, which later becomes the sample's column
        // name.
        var allChannels = resultsFromChannelAnalysers.WhereNotNull().SelectMany(
            analysisResult =>
                from testResultSet in analysisResult.ReportResults
                where testResultSet.Id.Type == vibrationType
                select new VibrationSample
                {
                    Vibration = testResultSet.Id,
                    FormattedFrequency = NumericFormatter.FormatValue(analysisResult.FrequencyUnit.Create(testResultSet.Frequency)),
                    ListTitle = analysisResult.ListViewTitle,
                    Value = NumericFormatter.FormatValue(analysisResult.UnitBase.Create(testResultSet.ScaledAmplitude))
                });

        return allChannels.GroupBy(x => x.Vibration);
    }
    
    /// <summary>
    /// Creates a dataTable containing the aggregated analysis results.
    /// </summary>
    private static DataTable CreateDataTableFromAggregation(ICollection<IGrouping<Vibration, VibrationSample>> aggregation)
    {
        var dataTable = new DataTable();

        // FillRow appends channel titles to this list as a side effect, so it must be complete
        // before the columns are created.
        var columnNames = new List<string>(5)
        {
            //initialize with default for grouping description and frequency
            Properties.Resources.VibrationAggregation_Vibration,
            Properties.Resources.VibrationAggregation_Frequency
        };

        // ToList forces FillRow to run for every group now; left deferred, columnNames would hold
        // only the two default names when the columns are added.
        var dataRows = aggregation.Select(group => FillRow(columnNames, group)).ToList();

        //take distinct so that each column appears only once
        dataTable.Columns.AddRange(columnNames.Distinct().Select(columnName => new DataColumn(columnName)).ToArray());

        foreach (var (group, rowValues) in aggregation.Zip(dataRows))
        {
            var row = dataTable.NewRow();
            // Only the tag and frequency from the group's first sample fill the first two columns;
            // the frequencies of the other samples in the group are not shown.
            for (var i = 0; i < 2 && i < rowValues.Count; i++)
            {
                row[i] = rowValues[i];
            }

            foreach (var sample in group)
            {
                // Example: vibration X reported by channels A at 0.5 and B at 0.7 gives the row X,
                // frequency, A=0.5, B=0.7, and other channel columns stay DBNull. A repeated title
                // in one group overwrites the earlier value.
                row[sample.ListTitle] = sample.Value;
            }

            dataTable.Rows.Add(row);
        }

        return dataTable;
    }
    
    /// <summary>returns: Vibration, Frequency,single List of Vibration sets</summary>
    private static List<string> FillRow(List<string> columnNames, IEnumerable<VibrationSample> listViewItemRowDatas)
    {
        // The values after the first two are returned but not read by the caller, which writes the
        // sample values by column name instead.
        var row = new List<string>();
        var isFirstItem = true;

        foreach (var lv in listViewItemRowDatas)
        {
            if (isFirstItem)
            {
                row.Add(lv.Vibration.Tag);
                row.Add(lv.FormattedFrequency);
            }

            columnNames.Add(lv.ListTitle);
            row.Add(lv.Value);
            isFirstItem = false;
        }

        return row;
    }

    private record ResultEntry(UnitBase Unit, VibrationResultSet ResultSet);
    
    private struct VibrationSample
    {
        public Vibration Vibration;

        public string ListTitle;

        public string Value;

        public string FormattedFrequency;
    }
}
