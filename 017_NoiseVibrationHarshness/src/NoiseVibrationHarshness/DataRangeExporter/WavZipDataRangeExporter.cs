/*
 * Packs one audio export per enabled, non-strobe channel of the active channel configuration into
 * a single archive at the requested path. For each channel, a WavDataRangeExporter writes the data
 * to a temporary file, named by a fresh GUID, in the destination directory, and that file is
 * queued as an archive entry. All entries are written in one CommitUpdate. The finally block
 * closes the archive and deletes every temporary file created so far, whether the loop finished,
 * failed or was cancelled.
 */
using MelnoZa.Common;
using ICSharpCode.SharpZipLib.Zip;

namespace NoiseVibrationHarshness.DataRangeExporter
{
    public class WavZipDataRangeExporter : DataRangeExporterBase
    {
        private const string WavExtension = "wav";

        public WavZipDataRangeExporter(InterfaceManager interfaceManager, NoiseVibrationHarshness.Settings.VibrationSettings vibrationSettings) : base(interfaceManager, vibrationSettings)
        {
        }

        public override string FileExtension
        {
            get { return StringLookup.itb(79620); }
        }

        public override void CreateFile(string filename, Action<string> writeSubMessage, CancellationToken cancellationToken)
        {
            string? directoryName = Path.GetDirectoryName(filename);
            // Path.GetDirectoryName returns null for a root path, so no directory exists to hold
            // the temporary files.
            if (directoryName == null)
                throw new ArgumentException(StringLookup.itb(79630));

            string exportDirectory = directoryName;
            ZipFile? zipFile = null;
            var tempFiles = new List<string>();

            try
            {
                zipFile = ZipFile.Create(filename);
                zipFile.BeginUpdate();
                // With IsStreamOwner set, Close also closes the underlying file stream.
                zipFile.IsStreamOwner = true;
                string filenameWithoutExtension = Path.GetFileNameWithoutExtension(filename);

                foreach (ChannelTag channelTag in GetActiveChannels().SparseValuesWhere(x => x.IsEnabled && x.IsNonStrobe))
                {
                    string channelName = GetChannelName(channelTag);
                    // The entry name starts with the archive's own base name, so for
                    // "D:\out\run1.ext" every entry begins with "run1", followed by the channel's
                    // display name and fixed lookup parts.
                    string entryName = $"{filenameWithoutExtension}{StringLookup.itb(79553)}{channelName}{StringLookup.itb(79555)}{StringLookup.itb(79559)}";
                    string tempFile = Path.Combine(exportDirectory, Guid.NewGuid().ToString());

                    WavDataRangeExporter wavExporter = new WavDataRangeExporter(InterfaceManager, VibrationSettings, channelTag);
                    // The no-op callback keeps per-channel progress messages from reaching the
                    // caller's writeSubMessage.
                    wavExporter.CreateFile(tempFile, x => { }, cancellationToken);
                    tempFiles.Add(tempFile);
                    // Inside BeginUpdate, Add only queues the file and it is read at CommitUpdate,
                    // so temporary files are deleted only after Close.
                    zipFile.Add(tempFile, entryName);

                    // Cancelling throws here, between channels, which skips CommitUpdate while the
                    // finally block still cleans up.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                zipFile.CommitUpdate();
            }
            finally
            {
                if (zipFile != null)
                    zipFile.Close();

                foreach (string file in tempFiles)
                    File.Delete(file);
            }
        }

        private string GetChannelName(ChannelTag channel)
        {
            return VibrationSettings.ChannelsConfiguration.GetChannelNameForDisplay(channel);
        }

        private ChannelTags GetActiveChannels()
        {
            return VibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelsConfigurationThatIsActive();
        }
    }
}
