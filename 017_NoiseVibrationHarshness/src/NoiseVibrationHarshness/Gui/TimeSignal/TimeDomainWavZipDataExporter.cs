/*
 * Exports every enabled non-strobe channel of the active channel configuration as its own WAV
 * entry inside one zip archive. Each channel is first written by TimeDomainWavDataExporter to a
 * temporary file in the target's folder and then queued in a pending zip update. The update is
 * committed only after all channels are written. The temporary files are deleted in the finally
 * block, after the archive closes, whether the export succeeds, fails or is cancelled.
 */
using MelnoZa.Common;

using ICSharpCode.SharpZipLib.Zip;

using NoiseVibrationHarshness.Settings;

namespace NoiseVibrationHarshness.Gui.TimeSignal;

public class TimeDomainWavZipDataExporter : TimeDomainDataExporterBase {

    private const string WavExtension = "wav";

    public TimeDomainWavZipDataExporter(InterfaceManager interfaceManager, VibrationSettings vibrationSettings)
        : base(interfaceManager, vibrationSettings) {
    }

    public override string FileExtension => "zipwav";

    public override void CreateFile(string filename, Action<string> writeSubMessage, CancellationToken cancellationToken) {
        string root = Path.GetDirectoryName(filename)!;
        ZipFile? zipFile = null;
        List<string> topDelete = [];

        try {
            zipFile = ZipFile.Create(filename);
            zipFile.IsStreamOwner = true;
            zipFile.BeginUpdate();

            string title = Path.GetFileNameWithoutExtension(filename);

            foreach (ChannelTag channel in channelTags().SparseValuesWhere(s => s.IsEnabled && s.IsNonStrobe)) {
                string entry = channelName(channel);

                // For example, a file named run1.zipwav and a channel named Ch1 give the entry
                // run1.Ch1.wav.
                string entryName = $"{title}.{entry}.{WavExtension}";

                string tempFile = Path.Combine(root, Guid.NewGuid().ToString());

                TimeDomainWavDataExporter timeDomainWavDataExporter = new TimeDomainWavDataExporter(InterfaceManager, VibrationSettings, channel);
                timeDomainWavDataExporter.CreateFile(tempFile, s => { }, cancellationToken);

                topDelete.Add(tempFile);
                zipFile.Add(tempFile, entryName);

                // Cancellation is checked after each channel. Throwing here skips CommitUpdate.
                cancellationToken.ThrowIfCancellationRequested();
            }
            zipFile.CommitUpdate();
        } finally {
            // The archive is closed before the deletes, because the queued files are read when the
            // update is committed.
            zipFile?.Close();

            foreach (var file in topDelete) {
                File.Delete(file);
            }
        }
    }

    private string channelName(ChannelTag channel) => VibrationSettings.ChannelsConfiguration.GetChannelNameForDisplay(channel);

    private ChannelTags channelTags() => VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelsConfigurationThatIsActive();

}
