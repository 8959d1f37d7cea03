// Stand-in for the GarraRio back end (the obfuscated "PPS" application model and scope machine), which is
// not part of this source. It holds one demo scope machine, loads a data file that it saved (one zip entry
// per captured buffer) and saves the buffers again through the save process, so that the start, file-open and
// command-line conversion paths of GarraRio.Wpf run. It does not capture or interpret waveforms.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

using Velbebex.Common.BinaryData;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Reactive.SaveProcess;
using Velbebex.Helpers.Files;

namespace PPS
{
    /// <summary>Root of the application model: settings, device setup, the current machine.</summary>
    public sealed class Application
    {
        public Application()
        {
            CurrentMachine = new ScopeMachine("Demo", new byte[0][]);
            FileLoader = new FileLoader(this);
            UserSettings = new UserSettings(FileLoader, new SessionSaveAndUploadProcess(this));
            DeviceSetup = new DeviceSetup(FileLoader);
        }

        public UserSettings UserSettings { get; }

        public DeviceSetup DeviceSetup { get; }

        internal FileLoader FileLoader { get; }

        private object currentMachine;

        /// <summary>The scope machine whose buffers are shown and saved.</summary>
        public object CurrentMachine
        {
            get => currentMachine;
            internal set
            {
                currentMachine = value;
                MachineChanged?.Invoke();
            }
        }

        /// <summary>Tells that another machine (a loaded file) is now the current one.</summary>
        public event Action MachineChanged;
    }

    public sealed class UserSettings
    {
        internal UserSettings(FileLoader loader, SessionSaveAndUploadProcess saveProcess)
        {
            Auto_UserSettings = loader;
            SessionSaveAndUploadProcess = saveProcess;
        }

        /// <summary>The file loader (the same one as <see cref="DeviceSetup.FileLoader" />).</summary>
        public FileLoader Auto_UserSettings { get; }

        public Setting<bool> SaveAsReadOnly { get; } = new Setting<bool>(false);

        public SessionSaveAndUploadProcess SessionSaveAndUploadProcess { get; }
    }

    public sealed class DeviceSetup
    {
        internal DeviceSetup(FileLoader loader)
        {
            FileLoader = loader;
        }

        public FileLoader FileLoader { get; }

        // The capture settings the toolbars and the options panels set (the stand-in captures nothing with them)
        public Setting<double> TimePerDivision { get; } = new Setting<double>(1e-3);

        public Setting<Velbebex.Interfaces.Triggers.TriggerMode> TriggerMode { get; } = new Setting<Velbebex.Interfaces.Triggers.TriggerMode>(Velbebex.Interfaces.Triggers.TriggerMode.Auto);

        public Setting<Velbebex.Common.DalDefinitions.Definitions.Resolution> Resolution { get; } = new Setting<Velbebex.Common.DalDefinitions.Definitions.Resolution>(Velbebex.Common.DalDefinitions.Definitions.Resolution.Bits8);

        /// <summary>Scope, persistence or spectrum (0, 1, 2).</summary>
        public Setting<int> CaptureMode { get; } = new Setting<int>(0);

        public Setting<bool> IsRunning { get; } = new Setting<bool>(false);
    }

    public sealed class Setting<T>
    {
        public Setting(T value)
        {
            CurrentValue = value;
        }

        public T CurrentValue { get; set; }
    }

    /// <summary>A scope machine: its configuration and one buffer per source.</summary>
    public sealed class ScopeMachine
    {
        internal ScopeMachine(string name, byte[][] buffers)
        {
            Name = name;
            Buffers = buffers;
            GarrarioMeasurementSystemConfiguration = new MeasurementSystemConfiguration(buffers.Length);
        }

        public string Name { get; }

        internal byte[][] Buffers { get; }

        public MeasurementSystemConfiguration GarrarioMeasurementSystemConfiguration { get; }
    }

    public sealed class MeasurementSystemConfiguration
    {
        internal MeasurementSystemConfiguration(int sourceCount)
        {
            SourceCount = sourceCount;
        }

        public int SourceCount { get; }
    }

    /// <summary>The buffers of a machine that a save writes.</summary>
    public sealed class BufferIdRange
    {
        public BufferIdRange(IEnumerable<int> bufferIds, MeasurementSystemConfiguration configuration)
        {
            BufferIds = bufferIds.Where(id => id >= 0 && id < configuration.SourceCount).ToArray();
        }

        public IReadOnlyList<int> BufferIds { get; }
    }

    /// <summary>Loads data files into a new scope machine.</summary>
    public sealed class FileLoader
    {
        private readonly Application application;

        internal FileLoader(Application application)
        {
            this.application = application;
        }

        /// <summary>
        ///     Loads the file of <paramref name="settings" />. Returns false when the file was loaded at once
        ///     (the loaded machine becomes the current one), true when it was not: the file is missing, or is not
        ///     a data file that this stand-in saved (the only files it can read), and the current machine stays.
        /// </summary>
        public bool LoadFile(LoadFileSettings settings, ref GarraRioFileType fileType, bool showErrors)
        {
            fileType = FileTypes.FromPath(settings.FilePath);
            var buffers = fileType == GarraRioFileType.PsData && File.Exists(settings.FilePath) ? ReadBuffers(settings.FilePath) : null;
            if (buffers == null)
                return true;

            application.CurrentMachine = new ScopeMachine(Path.GetFileNameWithoutExtension(settings.FilePath), buffers);
            return false;
        }

        /// <summary>The buffers of a data file that the save process wrote; null for any other file.</summary>
        private static byte[][] ReadBuffers(string path)
        {
            try
            {
                using var archive = ZipFile.OpenRead(path);
                if (archive.Entries.Any(e => !System.Text.RegularExpressions.Regex.IsMatch(e.FullName, @"^buffer\d{3}\z")))   // the names the save below writes
                    return null;
                return archive.Entries.OrderBy(e => e.FullName).Select(e =>
                {
                    using var stream = e.Open();
                    using var memory = new MemoryStream();
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }).ToArray();
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }
    }

    /// <summary>Saves the buffers of the current machine to a data file (a zip archive, one entry per buffer).</summary>
    public sealed class SessionSaveAndUploadProcess
    {
        private readonly Application application;

        internal SessionSaveAndUploadProcess(Application application)
        {
            this.application = application;
        }

        public void Save(string filePath, FileSaveOptions options)
        {
            Task.Run(() =>
            {
                bool saved;
                try
                {
                    var machine = (ScopeMachine)application.CurrentMachine;
                    if (File.Exists(filePath))
                        File.SetAttributes(filePath, FileAttributes.Normal);

                    using (var archive = new ZipArchive(File.Create(filePath), ZipArchiveMode.Create))
                        foreach (var id in options.RequestedBuffers.BufferIds)
                        {
                            var level = options.CompressionType == CompressionAlgorithm.None ? CompressionLevel.NoCompression : CompressionSettings.ToLevel(options.CompressionLevel);
                            using var stream = archive.CreateEntry($"buffer{id:D3}", level).Open();
                            stream.Write(machine.Buffers[id], 0, machine.Buffers[id].Length);
                        }

                    if (options.ReadOnly)
                        File.SetAttributes(filePath, File.GetAttributes(filePath) | FileAttributes.ReadOnly);
                    saved = true;
                }
                catch (IOException)
                {
                    saved = false;
                }
                catch (UnauthorizedAccessException)
                {
                    saved = false;
                }

                options.SavedCallback?.Invoke(saved);
            });
        }
    }

    /// <summary>The "cmdline" mode: converts the files named on the command line.</summary>
    public sealed class CommandLineFileConversionTool
    {
        public void Parse(string[] args, Application model)
        {
            var files = args.Skip(1).Where(a => !a.StartsWith("/", StringComparison.Ordinal)).ToList();
            if (files.Count == 0)
            {
                Console.WriteLine("Usage: GarraRio cmdline <file> [<file> …] [/b] [/t]");
                return;
            }

            foreach (var file in files)
                Console.WriteLine($"{file}: {(Convert(file, model, args.Contains("/b"), args.Contains("/t")) ? "converted" : "not converted")}");
        }

        /// <summary>Loads the file into the model and saves it again in the current format.</summary>
        private static bool Convert(string file, Application model, bool readOnly, bool maximumCompression)
        {
            GarraRioFileType fileType = default;
            if (model.FileLoader.LoadFile(LoadFileSettings.CreateFromProgressAndUserPaths(file, false, false), ref fileType, false))
                return false;

            var machine = (ScopeMachine)model.CurrentMachine;
            var saved = new TaskCompletionSource<bool>();
            model.UserSettings.SessionSaveAndUploadProcess.Save(file, new FileSaveOptions
            {
                ReadOnly = readOnly || model.UserSettings.SaveAsReadOnly.CurrentValue,
                RequestedBuffers = new BufferIdRange(Enumerable.Range(0, machine.GarrarioMeasurementSystemConfiguration.SourceCount), machine.GarrarioMeasurementSystemConfiguration),
                SavedCallback = saved.SetResult,
                CompressionType = maximumCompression ? CompressionSettings.AlgorithmForMaximumCompression : CompressionSettings.SaveCompressionAlgorithm,
                CompressionLevel = maximumCompression ? CompressionSettings.LevelForMaximumCompression : CompressionSettings.SaveCompressionLevel
            });
            return saved.Task.Result;
        }
    }

    /// <summary>Tests on start-up arguments.</summary>
    public static class aly
    {
        /// <summary>Whether <paramref name="argument" /> names a data file that a running instance can open.</summary>
        public static bool a(string argument)
        {
            return FileTypes.FromPath(argument) != GarraRioFileType.Unknown && File.Exists(argument);
        }
    }
}
