// Stand-in for the GarraRio back end (device, binding and MCP controllers, firmware manager, file types,
// load and save settings, analytics), which is not part of this source. Each piece does only what the
// presentation layer asks of it: the demo machine of PPS.Application, files loaded and saved through it.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio.Bindings;
using Velbebex.Helpers.Files;

namespace Velbebex.Common.BinaryData
{
    public enum CompressionAlgorithm
    {
        None,
        Deflate
    }

    /// <summary>Compression of saved data files.</summary>
    public static class CompressionSettings
    {
        public static CompressionAlgorithm AlgorithmForMaximumCompression => CompressionAlgorithm.Deflate;

        public static int LevelForMaximumCompression => 9;

        public static CompressionAlgorithm SaveCompressionAlgorithm => CompressionAlgorithm.Deflate;

        public static int SaveCompressionLevel => 1;

        public static CompressionLevel ToLevel(int level) => level >= 9 ? CompressionLevel.SmallestSize : CompressionLevel.Fastest;
    }
}

namespace Velbebex.GarraRio.Reactive.SaveLoad
{
    /// <summary>What to load and how.</summary>
    public sealed class LoadFileSettings
    {
        private LoadFileSettings(string filePath, bool showProgress, bool useUserPaths)
        {
            FilePath = filePath;
            ShowProgress = showProgress;
            UseUserPaths = useUserPaths;
        }

        public string FilePath { get; }

        public bool ShowProgress { get; }

        public bool UseUserPaths { get; }

        public static LoadFileSettings CreateFromProgress(string filePath, bool showProgress) => new LoadFileSettings(filePath, showProgress, true);

        public static LoadFileSettings CreateFromProgressAndUserPaths(string filePath, bool showProgress, bool useUserPaths) => new LoadFileSettings(filePath, showProgress, useUserPaths);
    }
}

namespace Velbebex.GarraRio.Reactive.SaveProcess
{
    using Velbebex.Common.BinaryData;

    /// <summary>What to save and how.</summary>
    public sealed class FileSaveOptions
    {
        public Guid FileGuid { get; set; }

        public bool ReadOnly { get; set; }

        public bool SetLastFilePath { get; set; }

        public bool PushToRecentFiles { get; set; }

        public PPS.BufferIdRange RequestedBuffers { get; set; }

        public Action<bool> SavedCallback { get; set; }

        public bool ReportProgress { get; set; }

        public CompressionAlgorithm CompressionType { get; set; }

        public int CompressionLevel { get; set; }
    }
}

namespace Velbebex.GarraRio
{
    /// <summary>Stops files being loaded too quickly one after another.</summary>
    public abstract class RapidLoadingAnticrashHackBase
    {
        public abstract bool LoadingEnabled { get; }

        public abstract void DisallowLoadingUntilNextIdlePeriod();
    }

    /// <summary>Creates the back end's controllers.</summary>
    public static class Bootstrap
    {
        private static BindingManager bindingManager;

        public static void CreateDeviceController()
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, "Device controller: demo device only");

            // after the system resumes the controller looks for its devices again: the demo device stays
            var sleepNotifier = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.Interfaces.ISleepNotifier>(nameof(CreateDeviceController));
            if (sleepNotifier != null)
                sleepNotifier.Wake += _ => ReactiveTracer.WriteLine(TraceLevel.Info, "Device controller: system resumed, demo device kept");
        }

        public static void CreateMcpController()
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, "MCP controller: not available");
        }

        public static BindingManager CreateBindingManager()
        {
            return bindingManager ??= new BindingManager(new PPS.Application());
        }
    }
}

namespace Velbebex.GarraRio.Bindings
{
    /// <summary>Joins the application model to the devices.</summary>
    public sealed class BindingManager
    {
        internal BindingManager(PPS.Application setupDevices)
        {
            SetupDevices = setupDevices;
        }

        public PPS.Application SetupDevices { get; }
    }
}

namespace Velbebex.GarraRio.Statics
{
    public static class StartupGate
    {
        public static RapidLoadingAnticrashHackBase Current { get; set; }
    }

    /// <summary>Files of other programs that the application hands to the system to open.</summary>
    public static class ExternalFiles
    {
        private static readonly string[] Extensions = { ".pdf", ".htm", ".html" };

        public static bool IsExternalFile(string path)
        {
            return Extensions.Contains(Path.GetExtension(path ?? string.Empty).ToLowerInvariant());
        }

        public static void OpenExternalFile(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
}

namespace Velbebex.GarraRio.Firmware
{
    /// <summary>Offers a firmware update when a connected device needs one; the demo device never does.</summary>
    public static class FirmwareManager
    {
        public static void OpenFirmwareDialog(string[] args, object setupDialogs, PPS.DeviceSetup deviceSetup)
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, "Firmware: no connected device needs an update");
        }
    }
}

namespace Velbebex.Mcp.GarraRio.ViewModelAutomation
{
    /// <summary>The MCP automation server is not part of this source: nothing is registered or served.</summary>
    public static class McpViewModelBootstrap
    {
        public static object MainWindowViewModel { get; private set; }

        public static void RegisterTypes()
        {
        }

        public static void SetMainWindowViewModel(object mainWindowViewModel)
        {
            MainWindowViewModel = mainWindowViewModel;
        }
    }
}

namespace Velbebex.Services.Analytics
{
    /// <summary>Analytics are not sent anywhere: events go to the log.</summary>
    public static class AnalyticsReporter
    {
        public static void PostEvent(string name, string description, System.Collections.Generic.IDictionary<string, object> parameters, bool immediate)
        {
            var values = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}"));
            ReactiveTracer.WriteLine(TraceLevel.Verbose, $"Analytics: {name} {description} {values}");
        }

        public static void PostTimedEvent(string name, TimeSpan duration, string description)
        {
            ReactiveTracer.WriteLine(TraceLevel.Verbose, $"Analytics: {name} {duration.TotalMilliseconds:F0} ms ({description})");
        }
    }
}

namespace Velbebex.GarraRio.Reactive.Enums
{
    /// <summary>The states a device instance of the back end passes through.</summary>
    public enum DeviceInstanceState
    {
        Unknown,
        AutoDetect,
        Busy,
        Closed,
        Disabled,
        Downloaded,
        InDownload,
        InError,
        InInitialize,
        InReady,
        InRecord,
        InRecordFinal,
        InStop,
        Initialized,
        Invalid,
        Isolated,
        Missing,
        Normal,
        Open,
        Opened,
        Opening,
        Ready,
        Recording,
        SignalGenerator,
        Streaming,
        Warning
    }

    /// <summary>The stages of bringing back a device that was lost.</summary>
    public enum DeviceRecoveryStage
    {
        Disconnected,
        Detecting,
        Detected,
        FindingRecoveryInstance,
        WaitingForFirmwareLoad,
        Recovering,
        Success
    }
}

namespace Velbebex.Interfaces.DalDefinitions
{
    /// <summary>How an input channel is coupled: AC or DC, into 1 MΩ or 50 Ω.</summary>
    public enum Coupling
    {
        DcWithDcPath1MΩ,
        AcWithCapacitance1MΩ,
        DcTerminated,
        AcTerminated,
        DcWithAcPath1MΩ
    }
}
