/*
 * Writes a selected data range to a UTF-8 CSV file. A header row is built from the time column,
 * one column per valid vibration channel and, when a signal history is attached, engine speed,
 * transmission and road speed columns. The header and the writer then go to a shared CreateFile
 * overload that takes a StreamWriter, and AppendRow joins a row's values.
 */
using System.Globalization;
using System.IO;
using System.Text;
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive;
using Velbebex.Collections.Generic;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.DataRangeExporter;

public partial class CsvDataRangeExporter : DataRangeExporterBase
{
    /// <summary>
    /// Parsed once when the type initializes, so each formatting call reuses the parsed template
    /// instead of parsing the resource string again.
    /// </summary>
    private static readonly CompositeFormat TimeSignalContextMenu_CultureExportWarning = CompositeFormat.Parse(Properties.Resources.TimeSignalContextMenu_CultureExportWarning);

    public CsvDataRangeExporter(InterfaceManager interfaceManager, VibrationSettings vibrationSettings)
        : base(interfaceManager, vibrationSettings)
    {
    }

    public override string FileExtension => ".csv";

    public override void CreateFile(
        string filename,
        Action<string> writeSubMessage,
        CancellationToken cancellationToken)
    {
        // Passing false for append overwrites any existing file. The using declaration disposes
        // the writer, flushing it, when the method exits, even if writing throws.
        using var streamWriter = new StreamWriter(filename, false, Encoding.UTF8);
        CreateCsvFile(streamWriter, writeSubMessage, cancellationToken);
    }

    public void CreateCsvFile(
        StreamWriter streamWriter,
        Action<string> writeSubMessage,
        CancellationToken cancelToken)
    {
        var headerRow = CreateHeaderRow();
        CreateFile(
            streamWriter,
            headerRow,
            writeSubMessage,
            cancelToken);
    }


    /// <summary>
    /// Joins values with ", " and adds endline only after the last value, so ["a", "b"] with "\n"
    /// gives "a, b\n". An empty array appends nothing, not even the line ending.
    /// </summary>
    private static void AppendRow(StringBuilder builder, string[] values, string endline)
    {
        for (int i = 0; i < values.Length; i++)
        {
            if (i != values.Length - 1)
            {
                builder.Append(values[i]).Append(", ");
            }
            else
            {
                builder.Append(values[i]);
                builder.Append(endline);
            }
        }
    }

    /// <summary>
    /// Column order is time, then vibration channels in the order GetValidVibrationChannels returns
    /// them, then the three drive signals. Each header is a name followed by a unit symbol between
    /// the opener and closer resources.
    /// </summary>
    private string[] CreateHeaderRow()
    {
        var sensors = new List<string>();

        string timeName = string.Concat(StaticUnits.Time.Quantity, Properties.Resources.Const_HeaderUnit_Opener,
            StaticUnits.Time.Symbol, Properties.Resources.Const_HeaderUnit_Closer);
        sensors.Add(timeName);

        // The always-valid validator lets the configuration behaviour alone decide which channels
        // are listed.
        var validVibrationChannels =
            VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetValidVibrationChannels(
                AlwaysValidChannelValidator.Instance);
        for (int index = 0; index < validVibrationChannels.Count; index++)
        {
            // Each channel value is cast to int to build a tag, and the tag is resolved to the
            // index that the unit and display-name lookups expect.
            var channelTag = ChannelTag.FromInt32((int)validVibrationChannels[index]);
            var channelIndex =
                VibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(
                    channelTag);
            var conversionUnit = VibrationSettings.GetConversionUnits(channelIndex, true);
            string channelName = VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour
                .GetChannelDisplayNameForResults(channelIndex, false);
            sensors.Add(
                string.Concat(channelName, Properties.Resources.Const_HeaderUnit_Opener, conversionUnit.Symbol,
                    Properties.Resources.Const_HeaderUnit_Closer));
        }

        // Without a signal history the three drive-signal columns are left out entirely, so the
        // header width depends on whether it is attached.
        if (InterfaceManager.SignalHistory is not null)
        {
            string unit = InterfaceManager.SignalHistory.RpmSignal.UnitY.Symbol;
            sensors.Add(string.Concat(Properties.Resources.TimeSignalUserControl_AttachInterfaceManager_Engine_Speed,
                Properties.Resources.Const_HeaderUnit_Opener, unit, Properties.Resources.Const_HeaderUnit_Closer));

            // A gear signal without a Y unit still gets a column, with nothing between the unit
            // opener and closer.
            string gear = InterfaceManager.SignalHistory.GearSignal.UnitY?.Symbol ?? string.Empty;
            sensors.Add(string.Concat(Properties.Resources.TimeSignalUserControl_AttachInterfaceManager_Transmission,
                Properties.Resources.Const_HeaderUnit_Opener, gear, Properties.Resources.Const_HeaderUnit_Closer));

            var roadSpeedSignal = InterfaceManager.SignalHistory.RoadSpeedSignal;
            string roadSpeed = Properties.Resources.TimeSignalUserControl_AttachInterfaceManager_Road_Speed +
                               Properties.Resources.Const_HeaderUnit_Opener + roadSpeedSignal.UnitY.Symbol +
                               Properties.Resources.Const_HeaderUnit_Closer;
            sensors.Add(roadSpeed);
        }

        return sensors.ToArray();
    }
}
