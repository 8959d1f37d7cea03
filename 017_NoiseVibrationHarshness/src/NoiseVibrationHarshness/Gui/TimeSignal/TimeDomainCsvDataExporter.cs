using System.IO;
using System.Text;

namespace NoiseVibrationHarshness.Gui.TimeSignal;

/// <summary>
/// Provides a <see cref="CreateFile"/> implementation for exporting to a CSV file.
/// </summary>
public partial class TimeDomainCsvDataExporter : TimeDomainDataExporterBase
{
    private static readonly CompositeFormat ContextMenu_CultureExportWarning_Format =
        CompositeFormat.Parse(Properties.Resources.TimeSignalContextMenu_CultureExportWarning);

    /// <summary>
    /// Initialises a new instance of the <see cref="TimeDomainCsvDataExporter"/> class.
    /// </summary>
    /// <param name="interfaceManager">The <see cref="InterfaceManager"/> that recorded the data being exported.</param>
    /// <param name="vibrationSettings">The <see cref="Settings.VibrationSettings"/> that are currently active.</param>
    public TimeDomainCsvDataExporter(InterfaceManager interfaceManager, Settings.VibrationSettings vibrationSettings)
        : base(interfaceManager, vibrationSettings)
    {
    }

    /// <inheritdoc />
    public override string FileExtension => ".csv";

    /// <inheritdoc />
    public override void CreateFile(string filename, Action<string> writeSubMessage, CancellationToken cancellationToken)
    {
        // append: false truncates any existing file of the same name. Encoding.UTF8 makes
        // StreamWriter write a byte-order mark at the start.
        using var streamWriter = new StreamWriter(filename, append: false, Encoding.UTF8);
        CreateCsvFile(streamWriter, writeSubMessage, cancellationToken);
    }

    /// <summary>
    /// Creates a CSV file and writes it to a stream.
    /// </summary>
    /// <param name="streamWriter">The stream that the CSV file is written to.</param>
    /// <param name="writeSubMessage">The delegate that is used to report progress updates.</param>
    /// <param name="cancelToken">Used to cancel the operation.</param>
    public void CreateCsvFile(StreamWriter streamWriter, Action<string> writeSubMessage, CancellationToken cancelToken)
    {
        // The headings define the column order: time, then one column per vibration channel, then
        // RPM, gear and road speed.
        var csvHeadings = GetCsvHeadings();
        AppendHeadings(streamWriter, csvHeadings, writeSubMessage, cancelToken);
    }

    private static void AppendHeadings(StringBuilder sb, string[] headings, string separator)
    {
        for (var i = 0; i < headings.Length; i++)
        {
            // Each heading is wrapped in double quotes, so a separator inside a channel name stays
            // in its column.
            sb.Append($"\"{headings[i]}\"");

            // The separator goes only between headings. Three headings give "a","b","c" with
            // nothing after the last one.
            if (i != headings.Length - 1)
            {
                sb.Append(separator);
            }
        }
    }

    private string[] GetCsvHeadings()
    {
        var channelHeadings = new List<string>();

        channelHeadings.Add($"{BrivaVik.Units.StaticUnits.Time.Quantity} [{BrivaVik.Units.StaticUnits.Time.Symbol}]");

        // One column is added for each channel returned here, in the order returned.
        var channelTags = VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetValidVibrationChannels(Settings.AlwaysValidChannelValidator.Instance);

        for (var index = 0; index < channelTags.Count; ++index)
        {
            // The channel value is cast to int and converted back to a tag to look up its
            // configuration index.
            var channelTag = MelnoZa.Common.ChannelTag.FromInt32((int)channelTags[index]);
            var channelIndex = VibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(channelTag);

            const bool shortName = false;
            var channelName = VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelDisplayNameForResults(channelIndex, shortName);
            var units = VibrationSettings.GetConversionUnits(channelIndex, true);

            channelHeadings.Add($"{channelName} [{units.Symbol}]");
        }

        // The RPM and gear columns use only a unit label, with no quantity name before it.
        channelHeadings.Add($"{InterfaceManager.SignalHistory.RpmSignal.UnitY.Symbol}");
        channelHeadings.Add($"{Velbebex.Automotive.AutomotiveUnits.UnitGear.DisplayUnit}");
        channelHeadings.Add($"{Properties.Resources.TimeSignalUserControl_AttachInterfaceManager_Road_Speed} [{InterfaceManager.SignalHistory.RoadSpeedSignal.UnitY.Symbol}]");

        return [.. channelHeadings];
    }
}
