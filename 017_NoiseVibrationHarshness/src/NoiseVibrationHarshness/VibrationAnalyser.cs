/*
 * Sets up a dependency-injection host for the analyser and reacts to vehicle and view changes by
 * adjusting which vibrations are enabled, filling in a missing drive type and rebuilding the
 * road-speed calculator. The VibrationController resolved from that host is the shared hub:
 * enabling rules, vehicle-selection state and the road-speed calculator all read or write it.
 * Nested context classes carry state into callbacks for file loading, saving signal history,
 * raising status events and applying captured channel signals. File loading runs on the UI thread,
 * and a progress indicator is closed afterwards.
 */
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace NoiseVibrationHarshness;

public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
{
    private void BuildHost()
    {
        // The host's ConfigureServices delegate gets its owner, features and OEM settings from
        // this context, and the OEM settings are built from the same FeaturesLookup instance.
        ConfigurationContext context = new ConfigurationContext();
        context.Owner = this;
        context.Features = new FeaturesLookup();
        context.OemSettings = new NoiseVibrationHarshness.Settings.OemFeatures(context.Features);

        SetHost(Host.CreateDefaultBuilder().ConfigureServices(context.ConfigureServices).Build());
        // Start runs right after Build, so hosted services are running before any service is
        // resolved through GetServiceProvider.
        GetHost().Start();
    }

    private VibrationController GetVibrationController()
    {
        // GetRequiredService throws rather than returning null when VibrationController is not
        // registered.
        return GetServiceProvider().GetRequiredService<VibrationController>();
    }

    private void UpdateVibrationEnabledStates()
    {
        foreach (Vibration vibration in GetVibrationController().AllVibrations())
        {
            vibration.Enabled = false;
        }

        // The enabling rule depends only on the engine's cylinder count and each vibration's type
        // and order.
        int cylinderCount = _powertrain.Engine.CylinderCount;
        float firingOrder = 0f;

        foreach (Vibration vibration in GetVibrationController().AllVibrations())
        {
            // The firing order is half the cylinder count: 4 cylinders give 2.0 and 6 give 3.0.
            firingOrder = cylinderCount / 2f;
            // A tolerance is used because orders are floats and may not equal the computed firing
            // order exactly.
            bool onFiringOrder = Math.Abs(vibration.Order - firingOrder) < 0.001f;

            // Engine-order vibrations are enabled at the firing order or when the order truncates
            // to 1. With 6 cylinders, orders 1.0, 1.5 and 3.0 pass, but 2.0 does not.
            bool engineOrderEnabled = vibration is EngineOrderVibration && (onFiringOrder || (int)vibration.Order == 1);
            // Wheel vibrations are enabled for any order up to and including 2.
            bool wheelEnabled = vibration is WheelVibration && vibration.Order <= 2f;
            vibration.Enabled = wheelEnabled || engineOrderEnabled;
        }
    }

    private void OnVehicleCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        ApplyVehicleSelection();
    }

    private void ApplyVehicleSelection()
    {
        lock (syncLock)
        {
            // This is true unless the powertrain editor is an IWizardStages reporting a selected
            // vehicle, so a null editor or one of another type also counts as no selection.
            GetVibrationController().NoVehicleSelected = GetPowertrainEditor() is not IWizardStages { IsVehicleSelected: true };

            if (_powertrain.Transmission.DriveType is TransmissionDriveType.UnDefined)
            {
                // When the drive type is undefined, a modal dialog asks for it. The value the
                // dialog reports is stored as it comes back.
                SelectDriveTypeForm selectDriveTypeForm = new SelectDriveTypeForm(TransmissionDriveType.UnDefined);

                selectDriveTypeForm.ShowDialog(this);

                _powertrain.Transmission.DriveType = selectDriveTypeForm.PowerTrainType;
            }

            // A fresh calculator replaces the previous one on every call, so it always wraps the
            // current controller.
            GetTachController().RoadSpeedCalculator = new RoadSpeedCalculator(GetVibrationController());
        }
    }

    private void RefreshMaximumSignalHistory()
    {
        // The vehicle selection is reapplied before the history limit is copied, so this also runs
        // the drive-type prompt and rebuilds the calculator.
        ApplyVehicleSelection();

        channelOptions.MaximumSignalHistory = interfaceManager.SignalHistory.MaximumSignalTimeInSeconds;
    }

    private IDeviceProbeStatus[]? GetChannelProbeStatuses()
    {
        return ChannelProbeStatuses;
    }

    private void OnViewActivated(object? sender, EventArgs e)
    {
        DisposeGenerator();
    }

    private void OnViewDeactivated(object? sender, EventArgs e)
    {
        // Pending flags are reset before the device setup is reapplied.
        ResetPendingFlags();
        ApplyDeviceSetup();
    }

    [Serializable]
    private sealed class ExportFormatCache
    {
        /// <summary>
        /// Holds a single instance whose methods match the delegate types of the static fields
        /// below.
        /// </summary>
        public static readonly ExportFormatCache Instance = new();

        public static Func<FileExportFormat, bool> FileFormatFilter;

        public static Func<IDeviceProbeStatus, bool> ProbeStatusFilter;

        public static Func<IDeviceProbeStatus, bool> ProbeConnectedFilter;

        public static Func<NvhBoxConfiguration, bool> BoxConfigurationFilter;

        public static Func<NvhBoxConfiguration, bool> SensorIepeFilter;

        public static Func<Tuple<int, double>, Twin<int, double>> PairCreator;

        public static Func<Twin<int, double>, int> PairOrderSelector;

        public static Func<Twin<int, double>, double> PairValueSelector;

        public static Func<IGrouping<int, Twin<int, double>>, Twin<int, double>> GroupMaxSelector;

        public static Func<string> LocalizedTextProvider;

        internal bool IsMatchingFileExtension(FileExportFormat f)
        {
            // Matches the resource extension in a case-insensitive comparison.
            return string.Equals(f.FileFormatExtension, Properties.Resources.AtfxExtensionWithFileSeparator, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true only for a non-null, connected status whose ProbeName is null. A null or
        /// disconnected status gives false.
        /// </summary>
        internal bool IsConnectedAndIdentified(IDeviceProbeStatus? status)
        {
            int tmp1;
            if (status is not null)
            {
                tmp1 = 0;
            }
            else
            {
                tmp1 = 1;
            }
            
            if (tmp1 == 0)
            {
                int tmp2;
                if (status.IsConnected)
                {
                    tmp2 = 0;
                }
                else
                {
                    tmp2 = 1;
                }
                
                if (tmp2 == 0)
                {
                    return status.ProbeName is null;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only for a non-null, connected status whose ProbeName is one of the two
        /// listed probe values.
        /// </summary>
        internal bool IsSupportedProbe(IDeviceProbeStatus? status)
        {
            int tmp1;
            if (status is not null)
            {
                tmp1 = 0;
            }
            else
            {
                tmp1 = 1;
            }
            
            if (tmp1 == 0)
            {
                int tmp2;
                if (status.IsConnected)
                {
                    tmp2 = 0;
                }
                else
                {
                    tmp2 = 1;
                }
                
                if (tmp2 == 0)
                {
                    return status.ProbeName.In<VelbebexConnectProbe?>((VelbebexConnectProbe)0x28, (VelbebexConnectProbe)0x61);
                }
            }

            return false;
        }

        internal bool HasValidConfiguration(NvhBoxConfiguration box)
        {
            return box.IsAxesCompatible();
        }

        /// <summary>
        /// A box with no sensor counts as not IEPE.
        /// </summary>
        internal bool HasIepeSensor(NvhBoxConfiguration box)
        {
            int tmp1;
            if (box.Sensor is not null)
            {
                tmp1 = 0;
            }
            else
            {
                tmp1 = 1;
            }
            
            if (tmp1 == 0)
            {
                return box.Sensor.IsIepe;
            }

            return false;
        }

        internal Twin<int, double> CreatePair(Tuple<int, double> x)
        {
            return new Twin<int, double>(x.Item1, x.Item2);
        }

        internal int GetOrder(Twin<int, double> z)
        {
            return z.GetFirst();
        }

        /// <summary>
        /// Picks the pair with the largest second value in the group. OrderByDescending is stable,
        /// so on ties the earliest pair in the group wins.
        /// </summary>
        internal Twin<int, double> SelectMaxValuePair(IGrouping<int, Twin<int, double>> z)
        {
            return z.OrderByDescending((x) =>
            {
                return x.GetSecond();
            }).First();
        }

        internal double GetValue2(Twin<int, double> z)
        {
            return z.GetSecond();
        }

        internal string GetLocalizedText()
        {
            // Returns the localized format string. The caller fills its {0} placeholder.
            return AppResources.GetString("Error: Exception thrown parsing {0}, add debug breakpoint to track problems with signal parsing code.", true, false);
        }
    }

    private sealed class FileLoadContext
    {
        public VibrationAnalyser Analyser;

        public BinaryReader Reader;

        public Version FileVersion;

        public AppendedFileDataReader FileDataReader;

        /// <summary>
        /// Re-enables the analyser control when the attached form closes.
        /// </summary>
        internal void OnFormClosing(object? sender, FormClosingEventArgs e)
        {
            ((Control)Analyser).Enabled = true;
        }
    }

    private sealed class LoadOperation
    {
        public Exception LoadException;

        public IndicatorForm ProgressIndicator;

        public bool LoadCancelled;

        public CancellationTokenSource cancellationSource;

        public FileLoadContext LoadContext;

        public MethodInvoker UiInvoker;

        /// <summary>
        /// Runs the load on the analyser's UI thread and keeps the invoker in UiInvoker so it is
        /// created once. An exception from Invoke is recorded rather than rethrown. The finally
        /// block closes the progress indicator on the UI thread whether or not the load succeeded.
        /// </summary>
        internal void ExecuteLoad()
        {
            try
            {
                LoadContext.Analyser.Invoke(UiInvoker ??= new MethodInvoker(LoadFileContent));
                return;
            }
            catch (Exception ex)
            {
                this.LoadException = ex;
                return;
            }
            finally
            {
                LoadContext.Analyser.Invoke(new MethodInvoker(ProgressIndicator.Close));
            }
        }

        internal void LoadFileContent()
        {
            // Pending flags are cleared before any file data is read.
            LoadContext.Analyser.ResetPendingFlags();

            try
            {
                try
                {
                    // A virtual scope with NVH enabled is installed before reading, so the loaded
                    // data is applied to it rather than to a connected device.
                    LoadContext.Analyser.VirtualScope = new Mock4000A(4, OemType.Unknown) { NvhEnabled = true };

                    LoadContext.Analyser.LoadFromBinaryReaderRespondingToInFileVersionNumbers(LoadContext.Reader, LoadContext.FileVersion, LoadContext.FileDataReader);

                    // The ranges are updated only after a successful load. If loading throws, this
                    // step is skipped.
                    LoadContext.Analyser.UpdateRanges();
                }
                finally
                {
                    // CurrentlyLoading is cleared on both success and failure. The outer catch
                    // then records the exception in LoadException instead of letting it escape
                    // Invoke.
                    LoadContext.Analyser.CurrentlyLoading = false;
                }
            }
            catch (Exception ex)
            {
                LoadException = ex;
            }
        }

        internal void OnCancelRequested(object? sender, EventArgs e)
        {
            LoadCancelled = true;
            // Sets the flag first, then cancels the token source and tells any loading-state
            // listener that loading stopped by passing false.
            cancellationSource.Cancel();
            LoadContext.Analyser.loadingStateCallback?.Invoke(false);
        }
    }

    private sealed class SaveContext
    {
        public BinaryWriter writer;

        public VibrationAnalyser Analyser;

        public IPowertrain Powertrain;

        public int CylinderCount;

        public string Title;

        public Dictionary<string, byte[]> AttachedFiles;

        internal void SaveSignalHistory(CancellationToken a)
        {
            SignalHistoryWriter md = new SignalHistoryWriter(writer, Analyser.Descriptor.Name);

            // A history factory, when set, takes priority and receives the cancellation token.
            // Otherwise the interface manager's signal history is written.
            ISignalHistorySavable history = Analyser.savableHistoryFactory is null
                ? Analyser.interfaceManager.SignalHistory
                : Analyser.savableHistoryFactory(a);

            // The history is written together with the display, powertrain, cylinder count, title,
            // attached files and channel configuration captured in this context.
            md.WriteHistory(history, Analyser.analyserDisplay, Powertrain, CylinderCount, Title, AttachedFiles, Analyser.vibrationSettings.ChannelsConfiguration);
            return;
        }
    }

    private sealed class CommunicationStatusContext
    {
        public VibrationAnalyser Analyser;

        public object Sender;

        public string StatusText;

        public Color StatusColor;

        public string DetailText;

        public Color DetailColor;

        internal void RaiseStatusChanged()
        {
            // Raises the event with the captured status and detail values. Nothing happens when no
            // handler is subscribed.
            Analyser.statusChangedHandlers?.Invoke(Sender, new VehicleCommunicationInterfaceStatusEventArgs(StatusText, StatusColor, DetailText, DetailColor));
        }
    }

    private sealed class ChannelCapture
    {
        public VibrationAnalyser Owner;

        public Velbebex.Collections.Generic.SparseArrayTools.SparseArray<Signal> Signals;

        internal void ApplySignals()
        {
            // Passes the captured sparse signal array to the owner's vibration-quality update.
            Owner.UpdateVibrationQualities(Signals);
        }
    }

    private sealed partial class ConfigurationContext
    {
        /// <summary>
        /// Set by BuildHost together with OemSettings and Owner before the host is built.
        /// </summary>
        public FeaturesLookup Features;

        public NoiseVibrationHarshness.Settings.OemFeatures OemSettings;

        public VibrationAnalyser Owner;
    }
}
