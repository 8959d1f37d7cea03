/*
 * Writes the vibration channels of a signal history to a BinaryWriter as a count followed by one
 * record per channel, in vibration-channel order. Channels still holding the history's default
 * value are replaced by one shared empty clone. Each SignalS is trimmed and gzip-compressed into
 * its own temporary file in parallel; other signal types get no file and go through Signal.Save. A
 * sequential pass then writes the records, copying each compressed file into the output and
 * deleting it.
 */
using QuavoRix;
using MelnoZa.Common;
using ICSharpCode.SharpZipLib.GZip;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using BrivaVik.Signals;
using TorleLia.BrivaVik.Core.Signals; // CloneWithGarbageCollection extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

static class SignalHistorySerializer
{
    /// <summary>
    /// Resolved once in the static constructor and used by InvokeSignalWrite to call Signal's
    /// protected BinaryWriter method.
    /// </summary>
    private static MethodInfo savingExtensionMethod;

    static SignalHistorySerializer()
    {
        SignalHistorySerializer.InitializeSavingExtensionMethod();

        // Save reinterprets samples as raw bytes, so the output follows host byte order; only
        // little-endian hosts are accepted.
        var endianness = BitConverter.IsLittleEndian;

        if (!endianness)
            throw new NotImplementedException("Big endian would require code changes i.e. actual endianness awareness.");
    }

    private static void InitializeSavingExtensionMethod()
    {
        // Exactly one protected instance method of Signal taking a single BinaryWriter must match;
        // zero or several matches make type initialization fail.
        MethodInfo[] extensionMethods = typeof(Signal)
            .GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .Where(x => x.IsFamily && (x.GetParameters().Length == 1) && (x.GetParameters()[0].ParameterType == typeof(BinaryWriter)))
            .ToArray();

        if (extensionMethods.Length != 1)
            throw new InternalImplementationException();

        SignalHistorySerializer.savingExtensionMethod = extensionMethods[0];
    }

    public static void SaveHistory(ISignalHistorySavable signalHistory, BinaryWriter writer, ChannelsConfiguration<NvhChannelsConfigurationBehaviour> channelsConfiguration)
    {
        var vibrationChannels = channelsConfiguration.ConfigurationBehaviour.GetValidVibrationChannels(AlwaysValidChannelValidator.Instance);
        var savedSignals = GetSavedSignals(signalHistory, channelsConfiguration, vibrationChannels);
        // Entries are null for signals that are not SignalS; those are written through Signal.Save
        // below.
        SavedSignalFile?[] savedEntries = SaveEntriesInParallel(savedSignals);
        int savedSignalsCount = savedSignals.Length;

        // Zero when the history has no sparse value, since GetSavedSignals then returns an empty
        // array.
        writer.Write(savedSignalsCount);

        for (int i = 0 ; i < savedSignalsCount ; ++i)
        {
            SavedSignalFile? savedEntry = savedEntries[i];

            if (savedEntry == null)
            {
                var signal = savedSignals[i];

                Signal.Save(writer, signal);
            }
            else
            {
                SignalHistorySerializer.WriteBinaryStreamFromEntry(writer, savedEntry.Value);

                string tempFileName = savedEntry.Value.FilePath;

                // Removed only after its bytes were copied into the writer.
                File.Delete(tempFileName);
            }

        }
    }

    internal static void InvokeSignalWrite(this Signal signal, BinaryWriter writer)
    {
        savingExtensionMethod.Invoke(signal, [writer]);
    }

    private static Signal[] GetSavedSignals(ISignalHistorySavable signalHistory, ChannelsConfiguration<NvhChannelsConfigurationBehaviour> channelsConfiguration, List<ChannelTagNumber> vibrationChannels)
    {
        List<Signal> savedSignals = new List<Signal>(vibrationChannels.Count);
        Signal? defaultSignal = signalHistory.Signals.FirstSparseValueOrDefault();

        if (defaultSignal != null)
        {
            // One empty clone is shared by every channel whose signal is, by reference, the
            // history's default value.
            Signal emptyDefaultSignal = defaultSignal.CloneEmpty(0);

            foreach (ChannelTagNumber channelNumber in vibrationChannels)
            {
                ScopeChannelIndex channel = channelsConfiguration.GetChannelIndexFromChannelNumber(channelNumber);
                var examinedSignal = signalHistory.Signals[(int)channel];

                Signal finalSignal = ReferenceEquals(examinedSignal, signalHistory.Signals.DefaultValue) ? emptyDefaultSignal : examinedSignal;
                savedSignals.Add(finalSignal);
            }
        }

        return savedSignals.ToArray();
    }

    private static SavedSignalFile?[] SaveEntriesInParallel(Signal[] savedSignals)
    {
        var executedSignals = savedSignals;
        int savedSignalsCount = savedSignals.Length;

        var temporarySignalFilenames = TemporaryFileManager.GetRandomTemporaryFilenames(savedSignalsCount, true, "");
        var entries = new SavedSignalFile?[savedSignalsCount];

        // Caps concurrent clones and open temporary files at five.
        var parallelOptions = new ParallelOptions() { MaxDegreeOfParallelism = 5 };

        // Each iteration touches only index i of the signals, filenames and entries arrays.
        Parallel.For(0, savedSignalsCount, parallelOptions, SaveEntry);

        return entries;

        void SaveEntry(int i)
        {
            if (executedSignals[i] is SignalS signalS)
            {
                // Only the clone is trimmed; e.g. Data.Length 1000 with Length 600 cuts 400
                // trailing samples from it.
                var modified = signalS.CloneWithGarbageCollection();

                modified.UnwrapC();

                // We are not going to save the entire array, only the snippet up to the end of the samples.
                if (signalS.Data.Length > signalS.Length) // TruncateRight refuses to cut nothing from an empty channel
                    modified.TruncateRight(signalS.Data.Length - signalS.Length);

                var filename = temporarySignalFilenames[i];
                entries[i] = SaveSignalToFile(modified, filename);
            }
        }
    }

    private static void WriteBinaryStreamFromEntry(BinaryWriter writer, SavedSignalFile savedEntry)
    {
        writer.Write("TorleLia0"); // the tag SignalS reads its compressed form under (Signal.LoadOne)
        writer.Write((byte)1);
        writer.Write((byte)3);

        InvokeSignalWrite(savedEntry.Signal, writer);

        // HasByteCount is true exactly when ByteCount is null, so the branch below runs only for a
        // positive sample count from Save.
        int? dataLength = savedEntry.ByteCount;

        if (!savedEntry.HasByteCount && dataLength > 0)
        {
            using (var stream = new FileStream(savedEntry.FilePath, FileMode.Open, FileAccess.Read))
            {
                // Writes the sample count, a flag, then the compressed length; e.g. 600 samples
                // write 600, while fileLength is the gzip size of their 1200 bytes.
                writer.Write(dataLength.Value);
                writer.Write(true);

                int fileLength = (int)stream.Length;
                writer.Write(fileLength);
                // Flushing before copying into BaseStream keeps the buffered header bytes ahead of
                // the compressed data.
                writer.Flush();

                stream.CopyTo(writer.BaseStream);
                writer.Flush();
                return;
            }
        }

        // A zero length marks a record without sample data, as when Data was null or empty.
        writer.Write(0);
    }

    private static SavedSignalFile SaveSignalToFile(SignalS signal, string filename)
    {
        SavedSignalFile result;

        // CreateNew throws if the file already exists, so each temporary name must be unused.
        using (var stream = new FileStream(filename, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096))
        {
            var dataLength = SignalHistorySerializer.Save(signal, stream);
            stream.Flush(flushToDisk: true);

            result = new SavedSignalFile(filename, dataLength, signal);
        }

        return result;
    }

    /// <summary>
    /// Returns the number of short samples, not bytes, or null when there is no data array.
    /// </summary>
    private static int? Save(SignalS signal, System.IO.Stream outputStream)
    {
        var data = signal.Data;

        if (data == null)
            return null;

        // Reinterprets the samples as their in-memory bytes without copying, in host byte order.
        var dataBytes = MemoryMarshal.Cast<short, byte>(data.AsSpan());

        using (GZipOutputStream compressionStream = new GZipOutputStream(outputStream))
        {
            // Keeps the file stream open after the gzip stream is disposed, so SaveSignalToFile
            // can still flush it to disk.
            compressionStream.IsStreamOwner = false;
            compressionStream.SetLevel(2);

            compressionStream.Write(dataBytes);
            // Finish writes the gzip trailer before disposal.
            compressionStream.Finish();
            compressionStream.Flush();

            return data.Length;
        }
    }

    private record struct SavedSignalFile(string FilePath, int? ByteCount, SignalS Signal)
    {
        public readonly bool HasByteCount => !ByteCount.HasValue;
    }
}
