/*
 * Builds and wires the main window around the back end's application object. The constructor
 * creates channels, viewport members, options panels, toolbars and tools, and links them by
 * callbacks that toggle or set the shared OptionsPanel. Tools are stored by type in CreateTools,
 * and everything that looks them up (ToolsPanel, MoreToolsOptions, Favourites, RegisterShortcuts)
 * runs after it. Toolbar changes reach application.DeviceSetup through AttachMethodUp handlers.
 * Files open through its FileLoader and save through SaveFileProcessViewModel, and MachineChanged
 * flows back to set the buffer count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

using Velbebex.Common.Interfaces;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.Services.Layouts;
using Velbebex.Services.Viewports;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds;
using Velbebex.ViewModels.Actions.ActionEvents.Options.Masks;
using Velbebex.ViewModels.Actions.ActionEvents.Options.MeasurementLimit;
using Velbebex.ViewModels.Actions.ActionEvents.Options.SerialDecoding;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.DemoSignals;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using Velbebex.ViewModels.ConnectDetect;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Feedback;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.SetupWizard;
using Velbebex.ViewModels.Settings.Shortcuts;
using Velbebex.ViewModels.Timebase;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.VelbebexAi.Screens;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.GraphMember;
using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;
using Velbebex.ViewModels.Viewports.UtilityViewports.VelbebexAi;
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    ///     The main window: the toolbars, the options panel, the viewport grid with the graph, the properties
    ///     sheet (channels and the other items of the capture, the tools panel), and the tools. Its data is the
    ///     back end's application model (the current machine), which files are loaded into and saved from.
    /// </summary>
    public sealed class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The four input channels in display order. The first entry (A) is the default source that
        /// masks, decoders, DeepMeasure, serial decoding and reference waveforms take through
        /// Channels[0].
        /// </summary>
        private static readonly (string Name, Color Colour)[] ChannelColours =
        {
            ("A", Color.FromArgb(255, 31, 119, 180)),
            ("B", Color.FromArgb(255, 214, 39, 40)),
            ("C", Color.FromArgb(255, 44, 160, 44)),
            ("D", Color.FromArgb(255, 227, 155, 0))
        };

        /// <summary>
        /// A field initializer, so the object exists before the constructor body runs and every
        /// view-model built there can be handed it.
        /// </summary>
        private readonly PPS.Application application = Velbebex.GarraRio.Bootstrap.CreateBindingManager().SetupDevices;
        /// <summary>
        /// One tool per type. Add stores each tool under typeof(T) and replaces an earlier tool of
        /// the same type. Tool&lt;T&gt; throws KeyNotFoundException for a type never added, so
        /// every lookup must come after CreateTools.
        /// </summary>
        private readonly Dictionary<Type, ToolViewModelBase> tools = new Dictionary<Type, ToolViewModelBase>();
        /// <summary>
        /// Kept in a field because AddDigitalGroup builds each new group over these same pins.
        /// </summary>
        private readonly DigitalPinsViewModel digitalPins;
        private bool toolboxCurrentlyBusy;
        /// <summary>
        /// Set by OpenFile and by a successful save; CopyAsText uses its file name when there are
        /// no measurements.
        /// </summary>
        private string lastFilePath;

        public MainWindowViewModel()
        {
            // The command hands its parameter straight to OpenFile.
            OpenFileCommand = new RelayCommand<string>(OpenFile);

            // Properties sheet: one group per input channel, its options opened from it
            Channels = new ObservableCollection<ChannelGroupViewModel>(ChannelColours.Select(c => new ChannelGroupViewModel(c.Name, c.Colour)));
            // One options panel per channel group, keyed by the group instance itself, so each
            // group's button finds its own panel.
            ChannelOptions = Channels.ToDictionary(c => c, c => new ChannelOptionsPanelViewModel(c.Name, c.Colour));
            // The foreach variable is new on each pass, so each lambda toggles the panel of its
            // own channel. OptionsPanel is already set by its property initializer.
            foreach (var channel in Channels)
                channel.SetShowPanel(() => OptionsPanel.Toggle(ChannelOptions[channel]));

            // Graph and the other viewport members
            Graph = ShouldDispose(new GraphViewModel(application));
            Measurements = ShouldDispose(new MeasurementMainGridViewModel(application));
            Navigator = ShouldDispose(new ThumbnailViewerViewModel(application));
            Notes = new NotesViewModel();
            ConnectDetect = new ConnectDetectViewModel(Channels.Select(c => c.Name));
            Assistant = new VelbebexAiChatScreenViewModel();
            // The viewport grid is built from the graph's header; ShowMember adds the other
            // members to it later.
            MainViewportGrid = ShouldDispose(new MainViewportGridViewModel(new GraphMemberHeaderViewModel(Graph)));

            // Options
            Timebase = new TimebaseCollectionConfigViewModel();
            TimebaseOptions = new TimebaseOptionsPanelViewModel(Timebase);
            TriggerOptions = new TriggerOptionsPanelViewModel(new Velbebex.ViewModels.Triggers.TriggerTypeOptionViewModel());
            MeasurementsOptions = new MeasurementsOptionsPanelViewModel(Measurements);
            WaveformNavigatorOptions = new WaveformNavigatorOptionsPanelViewModel(Navigator);
            SettingsOptions = new SettingsOptionsPanelViewModel();

            // The pages of the analysis tools, made once with their settings; the library's maths channels
            // and the reference waveforms added join the properties sheet
            var zero = new Velbebex.Common.Types.Engineering.EngineeringNumber(0, Velbebex.Common.Types.Engineering.EngineeringUnit.Seconds);
            // The ruler spans from 0 s to ten times the current timebase value: a
            // Timebase.Current.Value of 0.001 gives a range of 0 to 0.01 s.
            Graph.RulerMeasurement = new SingleRulerMeasurementViewModel(zero, Timebase.Current, new Velbebex.Common.Types.Ranges.Range<Velbebex.Common.Types.Engineering.EngineeringNumber>(zero, new Velbebex.Common.Types.Engineering.EngineeringNumber(10 * Timebase.Current.Value, Velbebex.Common.Types.Engineering.EngineeringUnit.Seconds)));
            RulersOptions = new RulersOptionsPanelViewModel(new Velbebex.ViewModels.Rulers.PhaseRulersViewModel());
            // Four library formulas, each used as both name and formula. ShowMathsChannel later
            // matches sheet groups to them by that name.
            var library = new[] { "A+B", "A-B", "A*B", "-A" }.Select(f => new Velbebex.ViewModels.MathsChannels.MathLibraryChannelViewModel(f, f, null)).ToArray();
            // Each library channel's Active is watched and passed to ShowMathsChannel, which adds
            // or removes the matching group on the properties sheet.
            foreach (var channel in library)
                ShouldDispose(channel.AttachMethodUp(() => channel.Active, active => ShowMathsChannel(channel, active)));
            MathsOptions = new MathLibraryOptionsPanelViewModel(library);
            // The add section gets the channel names to offer, and AddReferenceWaveform as the
            // callback that puts a new waveform on the sheet.
            ReferenceOptions = new ReferenceWaveformOptionsPanelViewModel(new Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformAddSectionViewModel(Channels.Select(c => c.Name), AddReferenceWaveform));
            DeepMeasureOptions = new DeepMeasureOptionsPanelViewModel();
            // Every input channel starts selected as a data source of the viewports.
            ViewportsOptions = new ViewportsOptionsPanelViewModel(Channels.Select(c => new Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel.DataSourceToggleItemViewModel(c.Name, c.Colour) { IsSelected = true }).ToArray());
            InstrumentsOptions = new InstrumentsOptionsPanelViewModel();
            MaskOptions = new MaskOptionsPanelViewModel(Channels[0].Name);
            // Starting settings for serial decoding: UART on the first channel at 9600 baud. The
            // protocol offers five choices; the baud rate is given with no list of choices.
            SerialDecodingOptions = new SerialDecodingOptionsPanelViewModel(
                new Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.AdvancedOptionItemViewModel("Protocol", "UART", new[] { "UART", "SPI", "I2C", "CAN", "LIN" }),
                new Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.AdvancedOptionItemViewModel("Source", Channels[0].Name, Channels.Select(c => c.Name)),
                new Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.AdvancedOptionItemViewModel("Baud rate", "9600"));
            // SerialDecoders and Masks are still empty at this point. Select is deferred, though,
            // so each source list shows whatever those collections hold when the receiving
            // view-model enumerates it.
            ActionOptions = new ActionOptionsPanelViewModel(
                new SaveCallbackLocationViewModel(Bootstrap.DataFolder), new SaveCallbackSavePreferenceViewModel(),
                new RunExternalCallbackLocationViewModel(null), new RunExternalCallbackArgumentsViewModel(),
                new SoundCallbackSoundPreferenceViewModel(), new SoundCustomFilePreferenceViewModel(null),
                new ExportDecoderCallbackLocationViewModel(null), new ExportDecoderCallbackSourcesViewModel(SerialDecoders.Select(d => d.Name)),
                new MaskEventSourcesViewModel(Masks.Select(m => m.Name)), new SerialDecoderEventSourcesViewModel(SerialDecoders.Select(d => d.Name)),
                new MeasurementLimitEventSourcesViewModel(Measurements.AllLozenges.Select(l => l.Name)));

            // The demo device's generators on the properties sheet; the arbitrary wave type opens the AWG
            var signalGenerator = new SignalGeneratorBasicTabViewModel();
            var demoSignalsGroup = new DemoSignalsGroupViewModel("Demo signals", Color.FromArgb(255, 148, 103, 189));
            demoSignalsGroup.SetShowPanel(() => OptionsPanel.Toggle(DemoSignalsOptions));
            var signalGeneratorGroup = new SignalGeneratorGroupViewModel("Signal generator", Color.FromArgb(255, 140, 86, 75));
            // The lambda reads SignalGeneratorOptions only when the button is pressed, so it can
            // be set up before that property is assigned on the next line.
            signalGeneratorGroup.SetShowPanel(() => OptionsPanel.Toggle(SignalGeneratorOptions));
            SignalGeneratorOptions = new SignalGeneratorOptionsPanelViewModel(signalGenerator);
            Generators = new ObservableCollection<Velbebex.ViewModels.Base.GroupViewModelBase> { demoSignalsGroup, signalGeneratorGroup };
            // Choosing the Arbitrary wave type shows the AWG member and sets the options panel
            // straight to AwgOptions rather than toggling it, so the AWG options open even while
            // another panel is showing. Other wave types do nothing here.
            ShouldDispose(signalGenerator.AttachMethodUp(() => signalGenerator.WaveType, w => { if (w == "Arbitrary") { ShowMember(ViewportMemberKind.Awg, null); OptionsPanel.CurrentOption = AwgOptions; } }));

            // The digital inputs of the demo device (D0–D15) on the properties sheet; groups of them are added from their options
            digitalPins = new DigitalPinsViewModel(16, AddDigitalGroup);
            var digitalChannels = new DigitalChannelsGroupViewModel("Digital channels", Color.FromArgb(255, 23, 190, 207), digitalPins);
            DigitalChannelsOptions = new DigitalChannelsOptionsPanelViewModel(digitalPins);
            digitalChannels.SetShowPanel(() => OptionsPanel.Toggle(DigitalChannelsOptions));
            // DigitalChannels holds this one group; groups made from the pins go to DigitalGroups.
            DigitalChannels.Add(digitalChannels);

            // Tools
            CreateTools();
            // Must follow CreateTools. The first argument is the More Tools panel tool; the rest
            // are all other stored tools except the two More Tools buttons.
            ToolsPanel = new ToolsPanelViewModel(Tool<MoreToolsToolsPanelViewModel>(), tools.Values.Where(t => !(t is MoreToolsToolsPanelViewModel || t is MoreToolsToolbarViewModel)));
            // Arranges the tools into five groups named by resource keys. Every Tool<T> here must
            // have been added, or the lookup throws.
            MoreToolsOptions = new MoreToolsOptionsPanelViewModel(new[]
            {
                new MoreToolsGroupViewModel("MoreTools.Group.File", Tool<OpenDialogToolbarViewModel>(), Tool<SaveDialogToolbarViewModel>(), Tool<PrintToolbarViewModel>(), Tool<CopyAsImageToolbarViewModel>(), Tool<CopyAsTextToolbarViewModel>()),
                new MoreToolsGroupViewModel("MoreTools.Group.Analysis", Tool<MeasurementsToolbarViewModel>(), Tool<RulersToolbarViewModel>(), Tool<MathChannelsToolbarViewModel>(), Tool<ReferenceWaveformToolbarViewModel>(), Tool<MasksToolbarViewModel>(), Tool<SerialDecodingToolbarViewModel>(), Tool<DeepMeasureToolbarViewModel>(), Tool<ActionsToolbarViewModel>()),
                new MoreToolsGroupViewModel("MoreTools.Group.View", Tool<ViewportsToolbarViewModel>(), Tool<NotesToolbarViewModel>(), Tool<AnnotationsToolsPanelViewModel>(), Tool<ConnectDetectToolbarViewModel>(), Tool<ChannelLabelsToolbarViewModel>(), Tool<FullscreenModeToolbarViewModel>(), Tool<WaveformManagerToolbarViewModel>(), Tool<WaveformLibraryToolbarViewModel>(), Tool<VelbebexAiToolbarViewModel>()),
                new MoreToolsGroupViewModel("MoreTools.Group.Setup", Tool<ConnectDeviceToolbarViewModel>(), Tool<AutoSetupToolbarViewModel>(), Tool<DefaultSetupToolbarViewModel>(), Tool<ResetConfigurationToolbarViewModel>(), Tool<SetupWizardToolbarViewModel>(), Tool<VehicleDetailsToolbarViewModel>(), Tool<InstrumentsToolbarViewModel>(), Tool<GuidedTestsToolbarViewModel>()),
                new MoreToolsGroupViewModel("MoreTools.Group.Help", Tool<SettingsToolbarViewModel>(), Tool<HelpToolbarViewModel>(), Tool<SendFeedbackToolbarViewModel>(), Tool<AboutToolbarViewModel>())
            });
            // Both More Tools buttons were added with a null action. Here they get one that
            // toggles MoreToolsOptions, so both open the same panel.
            Tool<MoreToolsToolsPanelViewModel>().SetAction(() => OptionsPanel.Toggle(MoreToolsOptions));
            Tool<MoreToolsToolbarViewModel>().SetAction(() => OptionsPanel.Toggle(MoreToolsOptions));
            SettingsOptions.Settings.Add(new Velbebex.ViewModels.Settings.SettingsLanguageViewModel(new[] { "English" }, "English"));
            // RegisterShortcuts looks tools up by type, so it too has to run after CreateTools.
            SettingsOptions.Settings.Add(RegisterShortcuts());

            // Toolbars along the top
            var timebaseToolbar = new TimebaseToolbarViewModel(Timebase);
            timebaseToolbar.SetShowPanel(() => OptionsPanel.Toggle(TimebaseOptions));
            var triggerToolbar = new TriggerOptionsToolbarViewModel();
            triggerToolbar.SetShowPanel(() => OptionsPanel.Toggle(TriggerOptions));
            var bufferToolbar = new WaveformBufferToolbarViewModel();
            bufferToolbar.SetShowPanel(() => OptionsPanel.Toggle(WaveformNavigatorOptions));
            // Favourites receives every tool. Add flagged Open, Save, Print and the Measurements
            // toolbar as favourites.
            Favourites = new FavouritesToolbarTrayViewModel(tools.Values);
            var captureMode = new CaptureModeToolbarViewModel();
            // The selected capture mode index goes to ShowCaptureMode, which hands it to the
            // device and adjusts the timebase panel.
            ShouldDispose(captureMode.AttachMethodUp(() => captureMode.SelectedIndex, ShowCaptureMode));

            // The toolbars and the options panels set the device's settings in the back end's model
            var device = application.DeviceSetup;
            // The device's time per division follows the chosen timebase value.
            ShouldDispose(Timebase.AttachMethodUp(() => Timebase.Current, t => device.TimePerDivision.CurrentValue = t.Value));
            // The toolbar's selected index is cast straight to TriggerMode, so the toolbar's
            // choices must be listed in the enum's order.
            ShouldDispose(triggerToolbar.AttachMethodUp(() => triggerToolbar.SelectedIndex, i => device.TriggerMode.CurrentValue = (Velbebex.Interfaces.Triggers.TriggerMode)i));
            var resolution = new ResolutionToolbarViewModel();
            // The resolution is read from the first word of the choice's text: a choice such as
            // "12 bits" gives 12, which is cast to Resolution. int.Parse throws FormatException if
            // that word is not a number.
            ShouldDispose(resolution.AttachMethodUp(() => resolution.SelectedIndex, i => device.Resolution.CurrentValue = (Velbebex.Common.DalDefinitions.Definitions.Resolution)int.Parse(resolution.Choices[i].Split(' ')[0])));
            var playback = new CapturePlaybackToolbarViewModel();
            // One value drives both settings: running is stored in Navigator.IsRunning, and the
            // result of that assignment goes to the device's IsRunning.
            ShouldDispose(playback.AttachMethodUp(() => playback.IsRunning, running => device.IsRunning.CurrentValue = Navigator.IsRunning = running));
            // The buffer toolbar counts from 1 and the navigator from 0, so buffer 3 selects index
            // 2.
            ShouldDispose(bufferToolbar.AttachMethodUp(() => bufferToolbar.Buffer, b => Navigator.SelectedBufferIndex = b - 1));
            // The toolbars appear in this order, with Favourites last.
            ToolbarTray = new ToolbarTrayViewModel(new ViewModelBase[]
            {
                timebaseToolbar,
                triggerToolbar,
                bufferToolbar,
                resolution,
                captureMode,
                playback,
                new NotificationLogoToolbarViewModel(),
                Favourites
            });
            // The handler is attached to the back end's event. A disposable that detaches it is
            // handed to ShouldDispose alongside this view-model's other subscriptions.
            application.MachineChanged += OnMachineChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => application.MachineChanged -= OnMachineChanged));
            BufferToolbar = bufferToolbar;
        }

        public PPS.Application Application => application;

        public ToolbarTrayViewModel ToolbarTray { get; }

        public FavouritesToolbarTrayViewModel Favourites { get; }

        public WaveformBufferToolbarViewModel BufferToolbar { get; }

        public OptionsPanelViewModel OptionsPanel { get; } = new OptionsPanelViewModel();

        public MainViewportGridViewModel MainViewportGrid { get; }

        public ToolsPanelViewModel ToolsPanel { get; }

        public GraphViewModel Graph { get; }

        public MeasurementMainGridViewModel Measurements { get; }

        public ThumbnailViewerViewModel Navigator { get; }

        public NotesViewModel Notes { get; }

        public ConnectDetectViewModel ConnectDetect { get; }

        public VelbebexAiChatScreenViewModel Assistant { get; }

        public TimebaseCollectionConfigViewModel Timebase { get; }

        public ObservableCollection<ChannelGroupViewModel> Channels { get; }

        public IReadOnlyDictionary<ChannelGroupViewModel, ChannelOptionsPanelViewModel> ChannelOptions { get; }

        // The other groups of the properties sheet: filled as the user adds maths channels, reference
        // waveforms, decoders, DeepMeasure, digital groups, masks and actions
        public ObservableCollection<Velbebex.ViewModels.Base.GroupViewModelBase> DigitalChannels { get; } = new ObservableCollection<Velbebex.ViewModels.Base.GroupViewModelBase>();

        public ObservableCollection<Velbebex.ViewModels.MathsChannels.MathsChannelGroupViewModel> MathsChannels { get; } = new ObservableCollection<Velbebex.ViewModels.MathsChannels.MathsChannelGroupViewModel>();

        public ObservableCollection<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformGroupViewModel> ReferenceWaveforms { get; } = new ObservableCollection<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformGroupViewModel>();

        public ObservableCollection<Velbebex.ViewModels.SerialDecoding.SerialDecoderGroupViewModel> SerialDecoders { get; } = new ObservableCollection<Velbebex.ViewModels.SerialDecoding.SerialDecoderGroupViewModel>();

        public ObservableCollection<Velbebex.ViewModels.DeepMeasure.DeepMeasureGroupViewModel> DeepMeasures { get; } = new ObservableCollection<Velbebex.ViewModels.DeepMeasure.DeepMeasureGroupViewModel>();

        public ObservableCollection<Velbebex.ViewModels.Base.GroupViewModelBase> DigitalGroups { get; } = new ObservableCollection<Velbebex.ViewModels.Base.GroupViewModelBase>();

        public ObservableCollection<Velbebex.ViewModels.Masks.MaskGroupViewModel> Masks { get; } = new ObservableCollection<Velbebex.ViewModels.Masks.MaskGroupViewModel>();

        public ObservableCollection<Velbebex.ViewModels.Base.GroupViewModelBase> Actions { get; } = new ObservableCollection<Velbebex.ViewModels.Base.GroupViewModelBase>();

        public TimebaseOptionsPanelViewModel TimebaseOptions { get; }

        public TriggerOptionsPanelViewModel TriggerOptions { get; }

        public MeasurementsOptionsPanelViewModel MeasurementsOptions { get; }

        public WaveformNavigatorOptionsPanelViewModel WaveformNavigatorOptions { get; }

        public SettingsOptionsPanelViewModel SettingsOptions { get; }

        public MoreToolsOptionsPanelViewModel MoreToolsOptions { get; }

        public ActionOptionsPanelViewModel ActionOptions { get; }

        public RulersOptionsPanelViewModel RulersOptions { get; }

        public MathLibraryOptionsPanelViewModel MathsOptions { get; }

        public ReferenceWaveformOptionsPanelViewModel ReferenceOptions { get; }

        public DeepMeasureOptionsPanelViewModel DeepMeasureOptions { get; }

        public ViewportsOptionsPanelViewModel ViewportsOptions { get; }

        public InstrumentsOptionsPanelViewModel InstrumentsOptions { get; }

        public MaskOptionsPanelViewModel MaskOptions { get; }

        public SerialDecodingOptionsPanelViewModel SerialDecodingOptions { get; }

        public PersistenceOptionsPanelViewModel PersistenceOptions { get; } = new PersistenceOptionsPanelViewModel();

        public DemoSignalsOptionsPanelViewModel DemoSignalsOptions { get; } = new DemoSignalsOptionsPanelViewModel();

        public SignalGeneratorOptionsPanelViewModel SignalGeneratorOptions { get; }

        public AwgOptionsPanelViewModel AwgOptions { get; } = new AwgOptionsPanelViewModel();

        public DigitalChannelsOptionsPanelViewModel DigitalChannelsOptions { get; }

        /// <summary>The demo signals and the signal generator of the device, on the properties sheet.</summary>
        public ObservableCollection<Velbebex.ViewModels.Base.GroupViewModelBase> Generators { get; }

        /// <summary>
        /// The Vehicle details tool replaces this once the dialog has disposed it, which is why the
        /// setter is private.
        /// </summary>
        public VehicleDetailsViewModel VehicleDetails { get; private set; } = new ExtendedVehicleDetailsViewModel();

        /// <summary>
        /// The position is stored in the LayoutPreferences singleton and copied to OptionsPanel. An
        /// unchanged value returns early, without a notification.
        /// </summary>
        public PanelPosition PanelsPosition
        {
            get => LayoutPreferences.Instance.PanelsPosition;
            set
            {
                if (LayoutPreferences.Instance.PanelsPosition == value)
                    return;
                LayoutPreferences.Instance.PanelsPosition = value;
                OptionsPanel.PanelsPosition = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Kept only on OptionsPanel; this property forwards it and notifies only on a real change.
        /// </summary>
        public PanelBehaviour OptionsPanelOverGraph
        {
            get => OptionsPanel.OpenOverGraph;
            set
            {
                if (OptionsPanel.OpenOverGraph == value)
                    return;
                OptionsPanel.OpenOverGraph = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>Whether a tool is saving or loading, so that closing needs a confirmation.</summary>
        public bool ToolboxCurrentlyBusy
        {
            // True for the length of a file load, and from the start of a save until its result
            // arrives.
            get => toolboxCurrentlyBusy;
            set => SetProperty(ref toolboxCurrentlyBusy, value);
        }

        /// <summary>Opens the data file whose path is the parameter.</summary>
        public ICommand OpenFileCommand { get; }

        /// <summary>The dialog service that shows the device-setup and firmware dialogs.</summary>
        public IDialogService SetupDialogs => Dialogs;

        /// <summary>
        /// Resolved from the container on each use. Every caller goes through ?., so nothing is
        /// shown if the resolve gives null.
        /// </summary>
        private static IDialogService Dialogs => VelbebexIoC.Default.Resolve<IDialogService>(nameof(MainWindowViewModel));

        /// <summary>
        /// Casts the stored tool back to T; throws KeyNotFoundException when no tool of type T was
        /// added.
        /// </summary>
        public T Tool<T>() where T : ToolViewModelBase => (T)tools[typeof(T)];

        /// <summary>
        /// Sets the tool's button action and favourite flag, then stores it under its static type
        /// T.
        /// </summary>
        private void Add<T>(T tool, Action action, bool favourite = false) where T : ToolViewModelBase
        {
            tool.SetAction(action);
            tool.IsFavourite = favourite;
            tools[typeof(T)] = tool;
        }

        /// <summary>
        /// Stores every tool with its action; several tools share one. Default and Reset
        /// configuration both run DefaultSetup, Open and Waveform library both run ShowOpenDialog,
        /// and Instruments, the guided-tests toolbar and the guided-tests panel all toggle
        /// InstrumentsOptions.
        /// </summary>
        private void CreateTools()
        {
            Add(new MoreToolsToolsPanelViewModel(), null);
            Add(new MoreToolsToolbarViewModel(), null);
            Add(new OpenDialogToolbarViewModel(), ShowOpenDialog, true);
            Add(new SaveDialogToolbarViewModel(), ShowSaveDialog, true);
            // Print opens a modal dialog fed with the back end's application object.
            Add(new PrintToolbarViewModel(), () => Dialogs?.ShowModal(new PrintCallerViewModel(application)), true);
            Add(new CopyAsImageToolbarViewModel(), CopyAsImage);
            Add(new CopyAsTextToolbarViewModel(), CopyAsText);
            Add(new MeasurementsToolbarViewModel(), () => ShowMember(ViewportMemberKind.Measurements, MeasurementsOptions), true);
            Add(new MeasurementsToolsPanelViewModel(), () => ShowMember(ViewportMemberKind.Measurements, MeasurementsOptions));
            Add(new RulersToolbarViewModel(), () => OptionsPanel.Toggle(RulersOptions));
            Add(new MathChannelsToolbarViewModel(), () => OptionsPanel.Toggle(MathsOptions));
            Add(new ReferenceWaveformToolbarViewModel(), () => OptionsPanel.Toggle(ReferenceOptions));
            // The first press adds one mask group on the first channel. Later presses only show
            // the masks member and its options, because AddFirst adds nothing once a group exists.
            Add(new MasksToolbarViewModel(), () =>
            {
                AddFirst(Masks, () => new Velbebex.ViewModels.Masks.MaskGroupViewModel($"Mask on {Channels[0].Name}", Channels[0].Colour), MaskOptions);
                ShowMember(ViewportMemberKind.Masks, MaskOptions);
            });
            Add(new SerialDecodingToolbarViewModel(), () =>
            {
                // AddFirst returns null when a decoder already exists, so the ?. wires the editor
                // only for a newly added one.
                AddFirst(SerialDecoders, () => new Velbebex.ViewModels.SerialDecoding.SerialDecoderGroupViewModel($"Decoder on {Channels[0].Name}", Channels[0].Colour), SerialDecodingOptions)
                    ?.SetShowEditor(() => OptionsPanel.Toggle(SerialDecodingOptions));
                ShowMember(ViewportMemberKind.SerialDecodingTable, SerialDecodingOptions);
            });
            Add(new DeepMeasureToolbarViewModel(), () =>
            {
                AddFirst(DeepMeasures, () => new Velbebex.ViewModels.DeepMeasure.DeepMeasureGroupViewModel($"DeepMeasure on {Channels[0].Name}", Channels[0].Colour), DeepMeasureOptions);
                OptionsPanel.Toggle(DeepMeasureOptions);
            });
            Add(new ActionsToolbarViewModel(), () => OptionsPanel.Toggle(ActionOptions));
            Add(new ViewportsToolbarViewModel(), () => OptionsPanel.Toggle(ViewportsOptions));
            Add(new NotesToolbarViewModel(), () => ShowMember(ViewportMemberKind.Notes, null));
            // Each press adds a new text annotation at the centre of the graph (proportional 0.5,
            // 0.5).
            Add(new AnnotationsToolsPanelViewModel(), () => Graph.Annotations.Add(new Velbebex.ViewModels.Annotations.TextAnnotationViewModel { ProportionalX = 0.5, ProportionalY = 0.5 }));
            Add(new ConnectDetectToolbarViewModel(), () => ShowMember(ViewportMemberKind.ConnectDetect, null));
            Add(new ChannelLabelsToolbarViewModel(), () => ShowMember(ViewportMemberKind.ChannelLabels, null));
            Add(new FullscreenModeToolbarViewModel(), ToggleFullscreen);
            Add(new WaveformManagerToolbarViewModel(), () => ShowMember(ViewportMemberKind.Navigator, WaveformNavigatorOptions));
            Add(new WaveformLibraryToolbarViewModel(), ShowOpenDialog);
            Add(new VelbebexAiToolbarViewModel(), () => ShowMember(ViewportMemberKind.Assistant, null));
            Add(new ConnectDeviceToolbarViewModel(), ShowDeviceSelection);
            // Auto setup only asks the graph to redraw.
            Add(new AutoSetupToolbarViewModel(), () => Graph.Redraw());
            Add(new DefaultSetupToolbarViewModel(), DefaultSetup);
            Add(new ResetConfigurationToolbarViewModel(), DefaultSetup);
            Add(new SetupWizardToolbarViewModel(), ShowSetupWizard);
            Add(new VehicleDetailsToolbarViewModel(), () =>
            {
                if (VehicleDetails.IsDisposed && VehicleDetails is ExtendedVehicleDetailsViewModel last)   // the dialog that closed disposed it: the next one shows what was entered
                {
                    VehicleDetails = new ExtendedVehicleDetailsViewModel { Make = last.Make, Model = last.Model, Year = last.Year, Vin = last.Vin, Registration = last.Registration,
                        Notes = last.Notes, VehicleType = last.VehicleType, Engine = last.Engine, Mileage = last.Mileage, Technician = last.Technician };
                }
                // Shows either the kept view-model or the one rebuilt above, which copies all ten
                // fields entered before.
                Dialogs?.ShowModal(VehicleDetails);
            });
            Add(new InstrumentsToolbarViewModel(), () => OptionsPanel.Toggle(InstrumentsOptions));
            Add(new GuidedTestsToolbarViewModel(), () => OptionsPanel.Toggle(InstrumentsOptions));
            Add(new GuidedTestsToolsPanelViewModel(), () => OptionsPanel.Toggle(InstrumentsOptions));
            Add(new SettingsToolbarViewModel(), () => OptionsPanel.Toggle(SettingsOptions));
            Add(new HelpToolbarViewModel(), () => Dialogs?.ShowModal(new MessageViewModel(Velbebex.Common.Types.Messaging.MessageType.Information, "Help.Text")));
            // Sending posts an analytics event named Feedback, with the description as its text
            // and the title and sender's address as properties.
            Add(new SendFeedbackToolbarViewModel(), () => Dialogs?.ShowModal(new FeedbackDialogViewModel(feedback => Velbebex.Services.Analytics.AnalyticsReporter.PostEvent("Feedback", feedback.Feedback_Description,
                new Dictionary<string, object> { ["Title"] = feedback.Feedback_Title, ["From"] = feedback.Feedback_FromAddress }, true))));
            // The About box is given the demo model, marked as not connected.
            Add(new AboutToolbarViewModel(), () => Dialogs?.ShowModal(new AboutBoxViewModel { DeviceModel = "Demo", Connected = false }));
            // Both guided-tests entries, toolbar and tools panel, are enabled only while the
            // Guided feature flag is on.
            Tool<GuidedTestsToolbarViewModel>().IsEnabled = Tool<GuidedTestsToolsPanelViewModel>().IsEnabled =
                Velbebex.Services.FeatureFlagging.FeatureFlag.IsEnabled(Velbebex.Services.FeatureFlagging.FeatureName.Guided);
        }

        /// <summary>Gives tools their keys (the main window hands its keys to the keyboard service); the settings list them.</summary>
        private ShortcutsCategoryViewModel RegisterShortcuts()
        {
            // If the resolve gives null, no keys are registered, but the settings still list the
            // shortcuts.
            var keyboard = VelbebexIoC.Default.Resolve<IKeyboardService>(nameof(MainWindowViewModel));
            var shortcuts = new (KeyCombination Keys, string Description, ToolViewModelBase Tool)[]
            {
                (new KeyCombination(Key.O, ModifierKeys.Control), "Open a file", Tool<OpenDialogToolbarViewModel>()),
                (new KeyCombination(Key.S, ModifierKeys.Control), "Save", Tool<SaveDialogToolbarViewModel>()),
                (new KeyCombination(Key.P, ModifierKeys.Control), "Print", Tool<PrintToolbarViewModel>()),
                (new KeyCombination(Key.F11, ModifierKeys.None), "Full screen", Tool<FullscreenModeToolbarViewModel>()),
                (new KeyCombination(Key.F1, ModifierKeys.None), "Help", Tool<HelpToolbarViewModel>())
            };
            // Each key combination presses its tool's button, so a shortcut does exactly what
            // clicking the tool does.
            foreach (var shortcut in shortcuts)
                keyboard?.Register(shortcut.Keys, () => shortcut.Tool.PressButton.Execute(null));
            // The settings list shows each description next to the key text from
            // KeyCombination.ToString.
            return new ShortcutsCategoryViewModel("Shortcuts", shortcuts.Select(s => new ShortcutsItemViewModel(s.Description, s.Keys.ToString())));
        }

        /// <summary>
        /// The viewport members ShowMember can add; Assistant is handled by the switch's default
        /// arm.
        /// </summary>
        private enum ViewportMemberKind
        {
            Measurements,
            Notes,
            ConnectDetect,
            Navigator,
            Assistant,
            Masks,
            Awg,
            ChannelLabels,
            SerialDecodingTable
        }

        /// <summary>Shows a member (measurements, notes …) in the main viewport, once, and its options when it has some.</summary>
        private void ShowMember(ViewportMemberKind kind, ViewModelBase options)
        {
            // Searches all members of the grid for a header of the requested type and reuses the
            // first one found; otherwise it builds a new header around the matching view-model.
            // Because reuse goes by type, this method never adds a second header of the same kind.
            var existing = MainViewportGrid.AllMembers;
            MemberHeaderViewModel member = kind switch
            {
                ViewportMemberKind.Measurements => existing.OfType<MeasurementsMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new MeasurementsMemberHeaderViewModel(Measurements),
                ViewportMemberKind.Notes => existing.OfType<NotesMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new NotesMemberHeaderViewModel(Notes),
                ViewportMemberKind.ConnectDetect => existing.OfType<ConnectDetectMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new ConnectDetectMemberHeaderViewModel(ConnectDetect),
                ViewportMemberKind.Navigator => existing.OfType<ThumbnailViewerMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new ThumbnailViewerMemberHeaderViewModel(Navigator),
                ViewportMemberKind.Masks => existing.OfType<MasksMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new MasksMemberHeaderViewModel(new Velbebex.ViewModels.Masks.MasksGraphViewModel(application)),
                ViewportMemberKind.Awg => existing.OfType<AwgMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new AwgMemberHeaderViewModel(new Velbebex.ViewModels.Awg.AwgGraphViewModel()),
                ViewportMemberKind.ChannelLabels => existing.OfType<ChannelLabelsMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new ChannelLabelsMemberHeaderViewModel(new ChannelLabelsViewportMemberViewModel(Channels)),
                ViewportMemberKind.SerialDecodingTable => existing.OfType<SerialDecodingTableMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new SerialDecodingTableMemberHeaderViewModel(new Velbebex.ViewModels.SerialDecoding.Table.SerialDecodingTableViewModel(VelbebexIoC.Default.Resolve<ITableBackendStore>(nameof(MainWindowViewModel)))),
                _ => existing.OfType<VelbebexAiMemberHeaderViewModel>().FirstOrDefault() ?? (MemberHeaderViewModel)new VelbebexAiMemberHeaderViewModel(Assistant)
            };
            // Only a newly built header is given the grid as owner and added to the first viewport
            // of the first grid; a reused one stays where it is. Pressing Notes twice adds its
            // header once, and the second press only selects it.
            if (!existing.Contains(member))
            {
                member.Owner = MainViewportGrid;
                MainViewportGrid.ViewportGrids[0].Viewports[0].MemberHeaders.Add(member);
            }

            // The header is selected either way; options, when given, go through
            // OptionsPanel.Toggle like the other buttons.
            member.IsByTypeSelected = true;
            if (options != null)
                OptionsPanel.Toggle(options);
        }

        private void OpenFile(string path)
        {
            // A null or empty path does nothing and leaves the busy flag untouched.
            if (string.IsNullOrEmpty(path))
                return;

            // The busy flag is raised for the whole load and cleared in finally, so it drops even
            // if LoadFile throws.
            ToolboxCurrentlyBusy = true;
            try
            {
                GarraRioFileType fileType = default;
                if (!application.DeviceSetup.FileLoader.LoadFile(LoadFileSettings.CreateFromProgress(path, true), ref fileType, true))
                    lastFilePath = path;
            }
            finally
            {
                ToolboxCurrentlyBusy = false;
            }
        }

        private void ShowOpenDialog()
        {
            // The dialog's callback opens the chosen path and returns true.
            Dialogs?.ShowModal(new OpenDialogViewModel(dialog =>
            {
                OpenFile(dialog.FilePath);
                return true;
            }));
        }

        /// <summary>Chooses the file to save to, then saves through the save-file process.</summary>
        private void ShowSaveDialog()
        {
            // ToolboxCurrentlyBusy is raised before the save and lowered only when Saved becomes
            // non-null; a null Saved is ignored. The path recorded is the process's FilePath, and
            // only when Saved is true.
            Dialogs?.ShowModal(new SaveDialogViewModel(dialog =>
            {
                var process = new SaveFileProcessViewModel(application, dialog.FilePath);
                ToolboxCurrentlyBusy = true;
                process.AttachMethodUp(() => process.Saved, saved =>
                {
                    if (saved == null)
                        return;
                    ToolboxCurrentlyBusy = false;
                    if (saved == true)
                        lastFilePath = process.FilePath;
                });
                // The handler is attached before Save runs, so a result set during Save.Execute is
                // not missed.
                process.Save.Execute(null);
                return true;
            }, false));
        }

        private void CopyAsImage()
        {
            // An empty graph size falls back to 800 by 600, so the render is still given a size.
            var size = Graph.Size.IsEmpty ? new Size(800, 600) : Graph.Size;
            VelbebexIoC.Default.Resolve<IClipboard>(nameof(MainWindowViewModel))?.SetImage(PPS.Renderer.RenderMachine(application, size.Width, size.Height));
        }

        /// <summary>Copies the measurements (or, without any, the current file's name) as text.</summary>
        private void CopyAsText()
        {
            // Each lozenge becomes one line: its name with its source in brackets, a tab, then the
            // value text.
            var lines = Measurements.AllLozenges.Select(l => $"{l.Name} ({l.Source})\t{l.ValueText}").ToList();
            // With no measurements the text is a single line. It holds the last file's name (a
            // path ending in run1.dat gives run1.dat); without one, the current machine's Name
            // when it is a ScopeMachine; otherwise an empty string.
            if (lines.Count == 0)
                lines.Add(lastFilePath == null ? (application.CurrentMachine as PPS.ScopeMachine)?.Name ?? string.Empty : Path.GetFileName(lastFilePath));
            VelbebexIoC.Default.Resolve<IClipboard>(nameof(MainWindowViewModel))?.SetText(string.Join(Environment.NewLine, lines));
        }

        private void ToggleFullscreen()
        {
            // Without a fullscreen service nothing happens; with one, the state flips.
            var fullscreen = VelbebexIoC.Default.Resolve<IFullscreenModeService>(nameof(MainWindowViewModel));
            if (fullscreen == null)
                return;
            if (fullscreen.IsFullscreen)
                fullscreen.ExitFullscreen();
            else
                fullscreen.EnterFullscreen();
        }

        /// <summary>Offers the devices to open; this build has the demo device only.</summary>
        private void ShowDeviceSelection()
        {
            // selection is declared first so the demo item's callback can refer to it. The
            // callback reads the variable only when it runs, and ?. covers a call made before the
            // assignment below.
            DeviceSelectionViewModel selection = null;
            var demo = new DeviceItemViewModel("Demo", true, true, DeviceInstanceState.Ready, item => selection?.Open(item));
            selection = new DeviceSelectionViewModel(new[] { demo });
            Dialogs?.ShowModal(selection);
        }

        /// <summary>
        ///     Adds the first item of a tool (mask, decoder, DeepMeasure) to its group of the properties sheet, the
        ///     item opening the tool's options; returns it, or null when the group has one already.
        /// </summary>
        private T AddFirst<T>(ObservableCollection<T> groups, Func<T> create, ViewModelBase options) where T : Velbebex.ViewModels.Base.GroupViewModelBase
        {
            // Adds a group only while the collection is empty; once one exists it returns null and
            // changes nothing.
            if (groups.Count > 0)
                return null;
            var group = create();
            group.SetShowPanel(() => OptionsPanel.Toggle(options));
            groups.Add(group);
            return group;
        }

        /// <summary>A maths channel of the library made active joins the properties sheet; made inactive, it leaves it.</summary>
        private void ShowMathsChannel(Velbebex.ViewModels.MathsChannels.MathLibraryChannelViewModel channel, bool active)
        {
            // Groups are matched to library channels by name. Activating a channel already listed,
            // or deactivating one not listed, leaves the sheet as it is.
            var existing = MathsChannels.FirstOrDefault(m => m.Name == channel.Name);
            if (!active)
            {
                if (existing != null)
                    MathsChannels.Remove(existing);
                return;
            }

            if (existing != null)
                return;
            // Every maths channel group gets the same colour and opens the maths library panel.
            var group = new Velbebex.ViewModels.MathsChannels.MathsChannelGroupViewModel(channel.Name, Color.FromArgb(255, 227, 119, 194));
            group.SetShowPanel(() => OptionsPanel.Toggle(MathsOptions));
            MathsChannels.Add(group);
        }

        /// <summary>Adds a reference waveform of the channel <paramref name="source" /> (the add button names none: the first) to the properties sheet.</summary>
        private void AddReferenceWaveform(string source)
        {
            // An unknown or null source falls back to the first channel. Names number from the
            // current count: with two reference waveforms present, a new one from channel B is
            // named "Reference 3 (B)".
            var channel = Channels.FirstOrDefault(c => c.Name == source) ?? Channels[0];
            var group = new Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformGroupViewModel($"Reference {ReferenceWaveforms.Count + 1} ({channel.Name})", channel.Colour);
            group.SetShowPanel(() => OptionsPanel.Toggle(ReferenceOptions));
            ReferenceWaveforms.Add(group);
        }

        /// <summary>Adds a group of the digital inputs to the properties sheet and opens its options.</summary>
        private void AddDigitalGroup()
        {
            // Groups are numbered from the current count, so the first is "Group 1". Each group is
            // built over digitalPins.Pins and gets its own options panel.
            var group = new DigitalGroupViewModel($"Group {DigitalGroups.Count + 1}", Color.FromArgb(255, 23, 190, 207), digitalPins.Pins);
            var options = new DigitalGroupOptionsPanelViewModel(group);
            group.SetShowPanel(() => OptionsPanel.Toggle(options));
            DigitalGroups.Add(group);
            // CurrentOption is set rather than toggled, so the new group's options open at once.
            OptionsPanel.CurrentOption = options;
        }

        private void ShowSetupWizard()
        {
            // Three pages (device, channels, timebase), with titles and texts given as resource
            // keys.
            Dialogs?.ShowModal(new SetupWizardViewModel(new[]
            {
                new SetupWizardItemViewModel("SetupWizard.Device.Title", "SetupWizard.Device.Text"),
                new SetupWizardItemViewModel("SetupWizard.Channels.Title", "SetupWizard.Channels.Text"),
                new SetupWizardItemViewModel("SetupWizard.Timebase.Title", "SetupWizard.Timebase.Text")
            }));
        }

        /// <summary>Back to the settings the application starts with: timebase, options closed, the graph alone.</summary>
        private void DefaultSetup()
        {
            // Closes the options panel first, then picks the timebase choice closest to 1 ms:
            // among 0.5 ms, 1 ms and 2 ms it takes 1 ms. On a tie OrderBy keeps list order, so the
            // earlier choice wins; First throws when there are no choices.
            OptionsPanel.Close.Execute(null);
            Timebase.Current = Timebase.Choices.OrderBy(c => Math.Abs(c.Value - 1e-3)).First();
            // Only the first viewport of the first grid is cleared, of every member except the
            // graph. ToArray copies the list first, because removing from the collection while
            // enumerating it would throw.
            var viewport = MainViewportGrid.ViewportGrids[0].Viewports[0];
            foreach (var member in viewport.MemberHeaders.Where(m => !(m is GraphMemberHeaderViewModel)).ToArray())
                viewport.MemberHeaders.Remove(member);
        }

        /// <summary>Scope, persistence or spectrum: the timebase panel shows the tabs of the mode; persistence opens its options.</summary>
        private void ShowCaptureMode(int mode)
        {
            // Index 0 is scope, 1 persistence and 2 spectrum. The device gets the index as it is,
            // the timebase panel shows the tabs for 1 or 2, and persistence also opens its
            // options.
            application.DeviceSetup.CaptureMode.CurrentValue = mode;
            TimebaseOptions.ShowPersistenceTabs = mode == 1;
            TimebaseOptions.ShowSpectrumTabs = mode == 2;
            if (mode == 1)
                OptionsPanel.CurrentOption = PersistenceOptions;
        }

        private void OnMachineChanged()
        {
            // The buffer count is the new machine's source count, or 0 when it is not a
            // ScopeMachine, raised to at least 1: 0 gives 1 buffer and 32 gives 32.
            var count = (application.CurrentMachine as PPS.ScopeMachine)?.GarrarioMeasurementSystemConfiguration.SourceCount ?? 0;
            BufferToolbar.BufferCount = Math.Max(1, count);
            // Raised so that bindings going through BufferToolbar read the new count.
            RaisePropertyChanged(nameof(BufferToolbar));
        }
    }
}
