/*
 * Writes the selected time range of the signal history as CSV text: a header row, then one row per
 * sample with the time, a value per valid vibration channel and, when the header asks for them,
 * the engine speed, gear and road speed. CreateFile needs a current selection and formats each row
 * with AppendRow. ValueAt reads each stepped history signal at a row's time.
 */
using System.Globalization;
using System.IO;
using System.Text;
using BrivaVik.Signals;
using NoiseVibrationHarshness.Settings;
using MelnoZa.Common;

namespace NoiseVibrationHarshness.DataRangeExporter;

/// <summary>The rows of the CSV export: one per sample of the selected time range, columns in the order of the header row.</summary>
public partial class CsvDataRangeExporter
{
    /// <summary>
    /// Cancellation is checked and progress reported once per this many rows; at row 10000 of 40000
    /// the message is 25%.
    /// </summary>
    private const int ProgressStep = 5000;

    private void CreateFile(StreamWriter streamWriter, string[] headerRow, Action<string> writeSubMessage, CancellationToken cancelToken)
    {
        var selection = InterfaceManager.CurrentSelection
            ?? throw new InvalidOperationException("No time range is selected to export.");
        var history = InterfaceManager.SignalHistory;

        if (!ReferenceEquals(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".")
            && CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".")
        {
            writeSubMessage(string.Format(CultureInfo.CurrentCulture, TimeSignalContextMenu_CultureExportWarning, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
        }

        var sections = history.SubSignalSectionAtTime(selection.Time, selection.Duration, false, out _, out _);
        var channels = VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetValidVibrationChannels(AlwaysValidChannelValidator.Instance);
        var channelSignals = new List<SignalF?>();
        for (int i = 0; i < channels.Count; i++)
        {
            var channelIndex = VibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(ChannelTag.FromInt32((int)channels[i]));
            int index = (int)channelIndex;
            // Sections are looked up by channel index, so a channel whose index falls outside them
            // gets a null signal and an empty column.
            channelSignals.Add(index >= 0 && index < sections.Length ? sections[index] : null);
        }

        var first = channelSignals.FirstOrDefault(s => s is not null);
        var builder = new StringBuilder();
        AppendRow(builder, headerRow, Environment.NewLine);
        streamWriter.Write(builder.ToString());
        // With no channel data, only the header row is written.
        if (first is null)
        {
            return;
        }

        // Rows stop at the shortest present signal, so each present channel has a value in every
        // row.
        int length = channelSignals.Where(s => s is not null).Min(s => s!.Length);
        // The header has one time column and one per channel; any more means the three history
        // columns follow.
        bool withHistoryColumns = headerRow.Length > channelSignals.Count + 1;
        var values = new string[headerRow.Length];
        for (int sample = 0; sample < length; sample++)
        {
            if (sample % ProgressStep == 0)
            {
                cancelToken.ThrowIfCancellationRequested();
                writeSubMessage($"{sample * 100 / length}%");
            }

            // Times come from the first present signal's sample axis and are written round-trip
            // ("R"). Values use seven significant digits, and both use invariant culture.
            double time = first.ConvertX(sample);
            int column = 0;
            values[column++] = time.ToString("R", CultureInfo.InvariantCulture);
            foreach (var signal in channelSignals)
            {
                values[column++] = signal is null ? string.Empty : signal.GetValue(sample).ToString("G7", CultureInfo.InvariantCulture);
            }

            if (withHistoryColumns)
            {
                values[column++] = ValueAt(history.RpmSignal, time).ToString("G7", CultureInfo.InvariantCulture);
                values[column++] = ValueAt(history.GearSignal, time).ToString("G7", CultureInfo.InvariantCulture);
                values[column] = ValueAt(history.RoadSpeedSignal, time).ToString("G7", CultureInfo.InvariantCulture);
            }

            builder.Clear();
            AppendRow(builder, values, Environment.NewLine);
            streamWriter.Write(builder.ToString());
        }

        writeSubMessage("100%");
    }

    /// <summary>The last value at or before <paramref name="time"/> (the history signals hold steps).</summary>
    internal static double ValueAt(XYSignalD? signal, double time)
    {
        if (signal?.Data is not { Length: > 0 } data)
        {
            return double.NaN;
        }

        // Only points up to DataLength count, and a time before the first point gets the first
        // value. With points (0, 800) and (1, 1200), time 0.5 gives 800 and time 2 gives 1200.
        int count = Math.Min(signal.DataLength, data.Length);
        double value = data[0].Y;
        for (int i = 0; i < count && data[i].X <= time; i++)
        {
            value = data[i].Y;
        }

        return value;
    }
}
