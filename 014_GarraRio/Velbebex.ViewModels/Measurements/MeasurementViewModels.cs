using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;

using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.Measurements.Helpers
{
    /// <summary>How large the measurement lozenges are drawn.</summary>
    public enum ValueLozengeStyle
    {
        Small,
        Medium,
        Large
    }
}

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>One measurement shown as a lozenge: its name, source and value (worked out by the back end).</summary>
    public sealed class MeasurementLozengeViewModel : ViewModelBase
    {
        private readonly Func<string> measure;
        private string valueText;
        private bool isIndicated;

        public MeasurementLozengeViewModel(string name, string source, Func<string> measure, bool shouldAutoPop = false)
        {
            Name = name;
            Source = source;
            this.measure = measure;
            ShouldAutoPop = shouldAutoPop;
            IndicateCommand = new RelayCommand(() => IsIndicated = !IsIndicated);
            Update();
        }

        public string Name { get; }

        public string Source { get; }

        public string ValueText
        {
            get => valueText;
            private set => SetProperty(ref valueText, value);
        }

        /// <summary>Whether the lozenge's details pop up when it is added.</summary>
        public bool ShouldAutoPop { get; }

        /// <summary>Whether the measured part of the waveform is marked on the graph.</summary>
        public bool IsIndicated
        {
            get => isIndicated;
            set => SetProperty(ref isIndicated, value);
        }

        public ICommand IndicateCommand { get; }

        public void Update() => ValueText = measure?.Invoke() ?? "---";
    }

    /// <summary>A measurement that can be added, and the command that adds it.</summary>
    public sealed class MeasurementAddViewModel : ViewModelBase
    {
        public MeasurementAddViewModel(string name, Action<MeasurementAddViewModel> add)
        {
            Name = name;
            AddMeasurementCommand = new RelayCommand(() => add?.Invoke(this));
        }

        public string Name { get; }

        public ICommand AddMeasurementCommand { get; }
    }

    /// <summary>
    ///     The measurements grid below the graph: a lozenge per measurement, their size, and the measurements
    ///     that can be added. The values are worked out by the back end from the current machine's buffers.
    /// </summary>
    public sealed class MeasurementMainGridViewModel : ViewModelBase
    {
        private readonly PPS.Application application;
        private ValueLozengeStyle valueLozengeStyle = ValueLozengeStyle.Medium;
        private double sizeRatio = 1.0;

        public MeasurementMainGridViewModel(PPS.Application application)
        {
            this.application = application;
            AllLozenges = new ObservableCollection<MeasurementLozengeViewModel>();
            AvailableMeasurements = new EventSourceCollection<MeasurementAddViewModel>(
                PPS.Measurements.Names.Select(name => new MeasurementAddViewModel(name, Add)));
            SizeRatioChangeRequest = new RelayCommand<double>(r => SizeRatio = r);
            if (application != null)
            {
                application.MachineChanged += UpdateAll;
                ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => application.MachineChanged -= UpdateAll));
            }
        }

        public ObservableCollection<MeasurementLozengeViewModel> AllLozenges { get; }

        public EventSourceCollection<MeasurementAddViewModel> AvailableMeasurements { get; }

        public ValueLozengeStyle ValueLozengeStyle
        {
            get => valueLozengeStyle;
            set
            {
                if (!SetProperty(ref valueLozengeStyle, value))
                    return;
                RaisePropertyChanged(nameof(IsCompact));
                RaisePropertyChanged(nameof(IsDetailed));
                RaisePropertyChanged(nameof(IsLarge));
            }
        }

        public bool IsCompact => valueLozengeStyle == ValueLozengeStyle.Small;

        public bool IsDetailed => valueLozengeStyle == ValueLozengeStyle.Medium;

        public bool IsLarge => valueLozengeStyle == ValueLozengeStyle.Large;

        /// <summary>The share of the viewport's height that the grid asks for.</summary>
        public double SizeRatio
        {
            get => sizeRatio;
            set => SetProperty(ref sizeRatio, value);
        }

        public ICommand SizeRatioChangeRequest { get; }

        private void Add(MeasurementAddViewModel measurement)
        {
            var name = measurement.Name;
            AllLozenges.Add(new MeasurementLozengeViewModel(name, "A", () => PPS.Measurements.Measure(application, 0, name)));
        }

        private void UpdateAll()
        {
            foreach (var lozenge in AllLozenges)
                lozenge.Update();
        }
    }

    /// <summary>The settings of a measurement being edited: its source, the part of the capture, the limits.</summary>
    public sealed class MeasurementEditSettingsViewModel : ViewModelBase
    {
        private string source;
        private string section = "Whole trace";

        public MeasurementEditSettingsViewModel(string name, IEnumerable<string> sources)
        {
            Name = name;
            Sources = new ObservableCollection<string>(sources);
            source = Sources.FirstOrDefault();
            Ok = new RelayCommand(Dispose);
            Cancel = new RelayCommand(Dispose);
        }

        public string Name { get; }

        public ObservableCollection<string> Sources { get; }

        public string Source
        {
            get => source;
            set => SetProperty(ref source, value);
        }

        public string[] Sections { get; } = { "Whole trace", "Between rulers", "Single cycle" };

        public string Section
        {
            get => section;
            set => SetProperty(ref section, value);
        }

        public ICommand Ok { get; }

        public ICommand Cancel { get; }
    }
}

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    using Velbebex.Interfaces.Table;

    /// <summary>
    ///     The serial decoding table: its rows and columns go to the table backend of the view's control
    ///     (found by <see cref="MemberId" />), and its height share is asked for by the view.
    /// </summary>
    public sealed class SerialDecodingTableViewModel : Velbebex.ViewModels.Viewports.UtilityViewports.UtilityViewportViewModelBase
    {
        public SerialDecodingTableViewModel(ITableBackendStore tables)
        {
            Backend = tables?.GetOrCreateTableBackend(MemberId);
            Backend?.UpdateColumns(new ITableColumn[] { new TableColumn("Packet"), new TableColumn("Start time"), new TableColumn("End time"), new TableColumn("Data") });
            Backend?.UpdateRows(Array.Empty<ITableRow>(), Array.Empty<int>());
        }

        public Guid MemberId { get; } = Guid.NewGuid();

        public ITableBackend Backend { get; }

        private string displayType = "Hex";

        /// <summary>How the cells show their values (Hex, Binary, Decimal, ASCII); the view binds its columns to it.</summary>
        public string DisplayType
        {
            get => displayType;
            set => SetProperty(ref displayType, value);
        }

        /// <summary>Shows the decoded packets.</summary>
        public void SetPackets(IEnumerable<string[]> packets)
        {
            Backend?.UpdateRows(packets.Select(p => (ITableRow)new TableRow(p)).ToArray(), Array.Empty<int>());
        }
    }
}

namespace Velbebex.ViewModels.SaveFileProcess
{
    using Velbebex.GarraRio.Reactive.SaveProcess;

    /// <summary>A picture of what is saved, shown in the save dialog.</summary>
    public sealed class TestAndMeasurementDialogComponentViewModel : ViewModelBase
    {
        public TestAndMeasurementDialogComponentViewModel(IImage image)
        {
            Image = image;
        }

        public IImage Image { get; }
    }

    /// <summary>
    ///     The save-file process: the file to save to and how (read-only, compression), then the save through
    ///     the back end's save process; the result is told by <see cref="Saved" />.
    /// </summary>
    public sealed class SaveFileProcessViewModel : ViewModelBase
    {
        private readonly PPS.Application application;
        private string filePath;
        private bool readOnly;
        private bool isSaving;
        private bool? saved;

        public SaveFileProcessViewModel(PPS.Application application, string filePath, bool isAutomotive = false)
        {
            this.application = application;
            this.filePath = filePath;
            IsAutomotive = isAutomotive;
            Component = new TestAndMeasurementDialogComponentViewModel(PPS.Renderer.RenderMachine(application, 320, 200));
            Save = new RelayCommand(StartSave, () => !IsSaving && !string.IsNullOrEmpty(FilePath));
            Cancel = new RelayCommand(Dispose, () => !IsSaving);
        }

        /// <summary>Whether vehicle details are saved with the file.</summary>
        public bool IsAutomotive { get; }

        public TestAndMeasurementDialogComponentViewModel Component { get; }

        public string FilePath
        {
            get => filePath;
            set => SetProperty(ref filePath, value);
        }

        public bool ReadOnly
        {
            get => readOnly;
            set => SetProperty(ref readOnly, value);
        }

        public bool IsSaving
        {
            get => isSaving;
            private set => SetProperty(ref isSaving, value);
        }

        /// <summary>Null until the save has finished, then whether it succeeded.</summary>
        public bool? Saved
        {
            get => saved;
            private set => SetProperty(ref saved, value);
        }

        public ICommand Save { get; }

        public ICommand Cancel { get; }

        private void StartSave()
        {
            if (application?.CurrentMachine is not PPS.ScopeMachine machine)
                return;

            IsSaving = true;
            application.UserSettings.SessionSaveAndUploadProcess.Save(filePath, new FileSaveOptions
            {
                ReadOnly = readOnly || application.UserSettings.SaveAsReadOnly.CurrentValue,
                RequestedBuffers = new PPS.BufferIdRange(Enumerable.Range(0, machine.GarrarioMeasurementSystemConfiguration.SourceCount), machine.GarrarioMeasurementSystemConfiguration),
                SetLastFilePath = true,
                PushToRecentFiles = true,
                CompressionType = Velbebex.Common.BinaryData.CompressionSettings.SaveCompressionAlgorithm,
                CompressionLevel = Velbebex.Common.BinaryData.CompressionSettings.SaveCompressionLevel,
                SavedCallback = ok =>
                {
                    IsSaving = false;
                    Saved = ok;
                }
            });
        }
    }
}

namespace Velbebex.Automotive.VehicleDetails.Models
{
    /// <summary>The kinds of vehicle whose details are recorded with a capture.</summary>
    public enum VehicleType
    {
        Car,
        Light_Duty_Diesel,
        Heavy_Duty_Diesel,
        Motorcycle
    }
}

namespace Velbebex.ViewModels.VehicleDetails
{
    using Velbebex.Automotive.VehicleDetails.Models;

    /// <summary>The details of the vehicle under test, saved with the capture.</summary>
    public class VehicleDetailsViewModel : ViewModelBase
    {
        private string make = string.Empty;
        private string model = string.Empty;
        private string year = string.Empty;
        private string vin = string.Empty;
        private string registration = string.Empty;
        private string notes = string.Empty;
        private VehicleType vehicleType = VehicleType.Car;

        public VehicleDetailsViewModel()
        {
            Ok = new RelayCommand(Dispose);
            Clear = new RelayCommand(() =>
            {
                Make = Model = Year = Vin = Registration = Notes = string.Empty;
            });
        }

        public string Make { get => make; set => SetProperty(ref make, value ?? string.Empty); }
        public string Model { get => model; set => SetProperty(ref model, value ?? string.Empty); }
        public string Year { get => year; set => SetProperty(ref year, value ?? string.Empty); }
        public string Vin { get => vin; set => SetProperty(ref vin, value ?? string.Empty); }
        public string Registration { get => registration; set => SetProperty(ref registration, value ?? string.Empty); }
        public string Notes { get => notes; set => SetProperty(ref notes, value ?? string.Empty); }
        public VehicleType VehicleType { get => vehicleType; set => SetProperty(ref vehicleType, value); }

        public ICommand Ok { get; }

        public ICommand Clear { get; }
    }

    /// <summary>The vehicle details with the OEM report's extra fields (engine, mileage, technician).</summary>
    public sealed class ExtendedVehicleDetailsViewModel : VehicleDetailsViewModel
    {
        private string engine = string.Empty;
        private string mileage = string.Empty;
        private string technician = string.Empty;

        public string Engine { get => engine; set => SetProperty(ref engine, value ?? string.Empty); }
        public string Mileage { get => mileage; set => SetProperty(ref mileage, value ?? string.Empty); }
        public string Technician { get => technician; set => SetProperty(ref technician, value ?? string.Empty); }
    }

    /// <summary>The vehicle details as shown on the properties sheet (read only).</summary>
    public sealed class VehicleDetailsPropertiesViewModel : ViewModelBase
    {
        public VehicleDetailsPropertiesViewModel(VehicleDetailsViewModel details)
        {
            Details = details;
        }

        public VehicleDetailsViewModel Details { get; }
    }
}

namespace Velbebex.ViewModels.VelbebexAi.Messages
{
    /// <summary>A message of the AI chat: who wrote it and its text (Markdown).</summary>
}

namespace Velbebex.ViewModels.VelbebexAi.Screens
{
    using Velbebex.ViewModels.VelbebexAi.Messages;

    /// <summary>
    ///     The AI chat. The online assistant needs a Velbebex account and a connection, which this build does not
    ///     have: a message typed is answered that the assistant is not available.
    /// </summary>
    public sealed class VelbebexAiChatScreenViewModel : ViewModelBase
    {
        private string prompt = string.Empty;

        public VelbebexAiChatScreenViewModel()
        {
            Messages = new ObservableCollection<ViewModelBase>();
            Send = new RelayCommand(() =>
            {
                // the assistant is an online service that is not rebuilt: it answers that it is not available
                Messages.Add(new Velbebex.ViewModels.VelbebexAi.Messages.UserMessageViewModel(Prompt));
                Messages.Add(new Velbebex.ViewModels.VelbebexAi.Messages.AgentMessageViewModel("The assistant is not available: sign in to a Velbebex account to use it."));
                Prompt = string.Empty;
            }, () => !string.IsNullOrWhiteSpace(Prompt));
        }

        public ObservableCollection<ViewModelBase> Messages { get; }

        public string Prompt
        {
            get => prompt;
            set
            {
                if (SetProperty(ref prompt, value ?? string.Empty))
                    ((RelayCommand)Send).RaiseCanExecuteChanged();
            }
        }

        public ICommand Send { get; }
    }
}
