using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Services.Layouts;

namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    ///     One option of the options panel (channels, triggers, timebase …): its title and icon, the side the
    ///     panels stand on, and the beta feature it belongs to (empty when none).
    /// </summary>
    public abstract class OptionsPanelViewModelBase : ViewModelBase
    {
        protected OptionsPanelViewModelBase(string titleResourceId, string iconResourceId)
        {
            TitleResourceId = titleResourceId;
            IconResourceId = iconResourceId;
        }

        public string TitleResourceId { get; }

        public string IconResourceId { get; }

        /// <summary>
        /// An empty string means the option belongs to no beta feature.
        /// </summary>
        public string BetaFeature { get; protected set; } = string.Empty;

        /// <summary>
        /// This is read from the shared preferences on every get. The class raises no change
        /// notification for it.
        /// </summary>
        public PanelPosition PanelsPosition => LayoutPreferences.Instance.PanelsPosition;
    }
}

namespace Velbebex.Services.Layouts
{
    /// <summary>The user's layout preferences: the side the panels stand on and their opacity over the graph.</summary>
    public sealed class LayoutPreferences
    {
        private PanelPosition panelsPosition = PanelPosition.Left;

        /// <summary>
        /// There is one shared instance for the whole application.
        /// </summary>
        public static LayoutPreferences Instance { get; } = new LayoutPreferences();

        public PanelPosition PanelsPosition
        {
            get => panelsPosition;
            set
            {
                // The event fires only on a real change and passes the new position. Handlers run
                // synchronously inside the setter.
                if (panelsPosition == value)
                    return;
                panelsPosition = value;
                PanelsPositionChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// This is a plain property with no change event, so readers see a new value only when they
        /// read it again.
        /// </summary>
        public double PanelsOpacity { get; set; } = 0.95;

        public event Action<PanelPosition> PanelsPositionChanged;
    }
}

namespace Velbebex.ViewModels.OptionsPanel
{
    using Velbebex.Services.OptionsPanel;

    /// <summary>
    ///     The options panel beside (or over) the graph: shows one option at a time, opened from its toolbar
    ///     or tool, and closed again by <see cref="Close" /> or by showing the same option once more.
    /// </summary>
    public sealed class OptionsPanelViewModel : ViewModelBase
    {
        private ViewModelBase currentOption;
        /// <summary>
        /// This is a separate copy from LayoutPreferences.PanelsPosition. Setting one does not
        /// change the other in this class.
        /// </summary>
        private PanelPosition panelsPosition = PanelPosition.Left;
        private PanelBehaviour openOverGraph = PanelBehaviour.Docked;

        public OptionsPanelViewModel()
        {
            Close = new RelayCommand(() => CurrentOption = null);
        }

        /// <summary>The option shown, or null when the panel is closed.</summary>
        public ViewModelBase CurrentOption
        {
            get => currentOption;
            set
            {
                // IsOpen is derived from currentOption, so it is raised only when SetProperty
                // reports an actual change.
                if (SetProperty(ref currentOption, value))
                    RaisePropertyChanged(nameof(IsOpen));
            }
        }

        public bool IsOpen => currentOption != null;

        public PanelPosition PanelsPosition
        {
            get => panelsPosition;
            set => SetProperty(ref panelsPosition, value);
        }

        public PanelBehaviour OpenOverGraph
        {
            get => openOverGraph;
            set => SetProperty(ref openOverGraph, value);
        }

        public ICommand Close { get; }

        /// <summary>Shows <paramref name="option" />, or closes the panel when it is the one shown.</summary>
        public void Toggle(ViewModelBase option)
        {
            // The check is by reference. Another instance of the same option type replaces the one
            // shown rather than closing it. Passing null always leaves the panel closed.
            CurrentOption = ReferenceEquals(currentOption, option) ? null : option;
        }
    }

    /// <summary>The channels option: the channel groups, selected on its tab.</summary>
    public sealed class ChannelOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private bool isManageProbesWithinScrollablePanelCutOff;
        private bool isSelected;
        private string channelName;
        private Color channelColor;

        public ChannelOptionsPanelViewModel(string channelName, Color channelColor)
            : base("OptionsPanel.Channels.Title", "Icon.Channels")
        {
            this.channelName = channelName;
            this.channelColor = channelColor;
            // IsSelected has a private setter, so these two commands are the only way it changes
            // from outside.
            Selected = new RelayCommand(() => IsSelected = true);
            Unselected = new RelayCommand(() => IsSelected = false);
            // The probe identifiers are created in the order x1, x10, x20, x100.
            Probe = new Velbebex.ViewModels.ChannelOptions.Probes.ChannelProbeOptionViewModel(new[] { "x1", "x10", "x20", "x100" }.Select(p => new Velbebex.ViewModels.ChannelOptions.Probes.ProbeIdentifier(p)));
        }

        /// <summary>The probe chosen for the channel, on the probes tab.</summary>
        public Velbebex.ViewModels.ChannelOptions.Probes.ChannelProbeOptionViewModel Probe { get; }

        public string ChannelName
        {
            get => channelName;
            set => SetProperty(ref channelName, value);
        }

        public Color ChannelColor
        {
            get => channelColor;
            set => SetProperty(ref channelColor, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            private set => SetProperty(ref isSelected, value);
        }

        /// <summary>Whether "manage probes" no longer fits and is moved into the scrolling part of the panel.</summary>
        public bool IsManageProbesWithinScrollablePanelCutOff
        {
            get => isManageProbesWithinScrollablePanelCutOff;
            set => SetProperty(ref isManageProbesWithinScrollablePanelCutOff, value);
        }

        public ICommand Selected { get; }

        public ICommand Unselected { get; }
    }

    /// <summary>The timebase option: the collection time, with the spectrum and persistence tabs in those modes.</summary>
    public sealed class TimebaseOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private bool showSpectrumTabs;
        private bool showPersistenceTabs;

        public TimebaseOptionsPanelViewModel(Velbebex.ViewModels.Timebase.TimebaseCollectionConfigViewModel collectionTime)
            : base("OptionsPanel.Timebase.Title", "Icon.Timebase")
        {
            CollectionTime = collectionTime;
        }

        public Velbebex.ViewModels.Timebase.TimebaseCollectionConfigViewModel CollectionTime { get; }

        public bool ShowSpectrumTabs
        {
            get => showSpectrumTabs;
            set => SetProperty(ref showSpectrumTabs, value);
        }

        public bool ShowPersistenceTabs
        {
            get => showPersistenceTabs;
            set => SetProperty(ref showPersistenceTabs, value);
        }
    }

    /// <summary>The masks option of a channel.</summary>
    public sealed class MaskOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private string channelName;

        public MaskOptionsPanelViewModel(string channelName)
            : base("OptionsPanel.Masks.Title", "Icon.Masks")
        {
            this.channelName = channelName;
        }

        public string ChannelName
        {
            get => channelName;
            set => SetProperty(ref channelName, value);
        }
    }
}

namespace Velbebex.ViewModels.Toolbars
{
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Services.Engineering;

    /// <summary>
    ///     A toolbar that shows a setting: its label and value, up/down commands that step it, and
    ///     <see cref="ShowPanel" />, which opens the setting's options.
    /// </summary>
    public abstract class SettingToolbarViewModelBase : ViewModelBase
    {
        private Action showPanel;

        protected SettingToolbarViewModelBase(string labelResourceId)
        {
            LabelResourceId = labelResourceId;
            // Until SetShowPanel is called, the command executes but does nothing.
            ShowPanel = new RelayCommand(() => showPanel?.Invoke());
            UpCommand = new RelayCommand(() => Step(1), () => CanStep(1));
            DownCommand = new RelayCommand(() => Step(-1), () => CanStep(-1));
        }

        public string LabelResourceId { get; }

        public abstract string ValueText { get; }

        public ICommand ShowPanel { get; }

        public ICommand UpCommand { get; }

        public ICommand DownCommand { get; }

        /// <summary>
        /// This replaces any earlier action, and passing null makes ShowPanel do nothing again.
        /// </summary>
        public void SetShowPanel(Action action) => showPanel = action;

        protected abstract bool CanStep(int direction);

        protected abstract void DoStep(int direction);

        private void Step(int direction)
        {
            // The limit is checked again here, so a step never leaves the range even when the
            // command runs while its CanExecute is stale.
            if (!CanStep(direction))
                return;
            DoStep(direction);
            // Refresh runs after every step, so reaching an end disables the matching button. For
            // example, stepping to the last choice makes Up unable to execute.
            Refresh();
        }

        /// <summary>Shows the value again and whether it can be stepped.</summary>
        protected void Refresh()
        {
            RaisePropertyChanged(nameof(ValueText));
            ((RelayCommand)UpCommand).RaiseCanExecuteChanged();
            ((RelayCommand)DownCommand).RaiseCanExecuteChanged();
        }
    }

    /// <summary>The time per division: steps the collection time of the timebase options through its 1-2-5 choices.</summary>
    public sealed class TimebaseToolbarViewModel : SettingToolbarViewModelBase
    {
        private readonly Velbebex.ViewModels.Timebase.TimebaseCollectionConfigViewModel timebase;

        public TimebaseToolbarViewModel(Velbebex.ViewModels.Timebase.TimebaseCollectionConfigViewModel timebase)
            : base("Toolbars.Timebase.Label")
        {
            this.timebase = timebase;
            // The callback re-raises TimePerDivision and refreshes. A new Current set elsewhere
            // then updates the text and the up/down limits just as a step from this toolbar does.
            ShouldDispose(timebase.AttachMethodUp(() => timebase.Current, _ =>
            {
                RaisePropertyChanged(nameof(TimePerDivision));
                Refresh();
            }));
        }

        public EngineeringNumber TimePerDivision => timebase.Current;

        public override string ValueText => TimePerDivision.ToString(0, true, false) + " /div";

        /// <summary>
        /// Index is -1 when Current is not among Choices. CanStep(1) is then true whenever Choices
        /// is non-empty, and stepping up lands on Choices[0]. CanStep(-1) is false.
        /// </summary>
        private int Index => timebase.Choices.IndexOf(timebase.Current);

        /// <summary>
        /// Both ends are exclusive of stepping past. An index of 0 cannot step down, and Count - 1
        /// cannot step up.
        /// </summary>
        protected override bool CanStep(int direction) => Index + direction >= 0 && Index + direction < timebase.Choices.Count;

        /// <summary>
        /// With Choices [1 ms, 2 ms, 5 ms] and Current 2 ms, stepping up sets 5 ms. After that,
        /// CanStep(1) is false.
        /// </summary>
        protected override void DoStep(int direction) => timebase.Current = timebase.Choices[Index + direction];
    }

    /// <summary>A setting that steps through a list of named choices.</summary>
    public abstract class ChoiceToolbarViewModelBase : SettingToolbarViewModelBase
    {
        private readonly string[] choices;
        private int selectedIndex;

        protected ChoiceToolbarViewModelBase(string labelResourceId, string[] choices, int selectedIndex = 0)
            : base(labelResourceId)
        {
            this.choices = choices;
            // The starting index is stored without clamping, and ValueText indexes choices with it
            // directly. It must lie within choices.
            this.selectedIndex = selectedIndex;
        }

        public IReadOnlyList<string> Choices => choices;

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                // The value is clamped into [0, choices.Length - 1]. With four choices, 7 becomes
                // 3 and -2 becomes 0. ValueText is raised only when the clamped index differs from
                // the stored one.
                if (SetProperty(ref selectedIndex, Math.Max(0, Math.Min(choices.Length - 1, value))))
                    RaisePropertyChanged(nameof(ValueText));
            }
        }

        public override string ValueText => choices[selectedIndex];

        /// <summary>
        /// With four choices, index 3 cannot step up and index 0 cannot step down.
        /// </summary>
        protected override bool CanStep(int direction) => selectedIndex + direction >= 0 && selectedIndex + direction < choices.Length;

        /// <summary>
        /// The step goes through SelectedIndex so that the value is clamped and ValueText is
        /// raised.
        /// </summary>
        protected override void DoStep(int direction) => SelectedIndex += direction;
    }

    public sealed class TriggerOptionsToolbarViewModel : ChoiceToolbarViewModelBase
    {
        public TriggerOptionsToolbarViewModel()
            : base("Toolbars.Trigger.Label", new[] { "None", "Auto", "Repeat", "Single" }, 1)
        {
        }
    }

    /// <summary>The buffer shown of those captured.</summary>
    public sealed class WaveformBufferToolbarViewModel : SettingToolbarViewModelBase
    {
        private int buffer = 1;

        public WaveformBufferToolbarViewModel()
            : base("Toolbars.WaveformBuffer.Label")
        {
        }

        private int bufferCount = 1;

        /// <summary>The buffers captured (those of the file loaded), shown from the first; the steps follow it.</summary>
        public int BufferCount
        {
            get => bufferCount;
            set
            {
                // The count is set with no equality check, and the shown buffer always returns to
                // 1. With a count of 0, the text reads "1 of 0" and neither step can execute.
                bufferCount = value;
                buffer = 1;
                RaisePropertyChanged(nameof(Buffer));
                Refresh();
            }
        }

        public int Buffer => buffer;

        /// <summary>
        /// The text reads like "2 of 5", shown buffer first.
        /// </summary>
        public override string ValueText => $"{buffer} of {BufferCount}";

        /// <summary>
        /// Buffers are numbered from 1. At "3 of 3", Up is disabled; at "1 of 3", Down is disabled.
        /// </summary>
        protected override bool CanStep(int direction) => buffer + direction >= 1 && buffer + direction <= BufferCount;

        protected override void DoStep(int direction)
        {
            buffer += direction;
            // ValueText is not raised here because Step follows DoStep with Refresh, which raises
            // it.
            RaisePropertyChanged(nameof(Buffer));
        }
    }

    public sealed class ResolutionToolbarViewModel : ChoiceToolbarViewModelBase
    {
        public ResolutionToolbarViewModel()
            : base("Toolbars.Resolution.Label", new[] { "8 bits", "12 bits", "14 bits", "15 bits", "16 bits" })
        {
        }
    }

    public sealed class CaptureModeToolbarViewModel : ChoiceToolbarViewModelBase
    {
        public CaptureModeToolbarViewModel()
            : base("Toolbars.CaptureMode.Label", new[] { "Scope", "Persistence", "Spectrum" })
        {
        }
    }

    /// <summary>Starts and stops capturing.</summary>
    public sealed class CapturePlaybackToolbarViewModel : ViewModelBase
    {
        private bool isRunning;

        public CapturePlaybackToolbarViewModel()
        {
            // Start can execute only while stopped, and Stop only while running.
            Start = new RelayCommand(() => IsRunning = true, () => !IsRunning);
            Stop = new RelayCommand(() => IsRunning = false, () => IsRunning);
        }

        public bool IsRunning
        {
            get => isRunning;
            set
            {
                // CanExecuteChanged is raised only when the running state actually flips.
                if (!SetProperty(ref isRunning, value))
                    return;
                ((RelayCommand)Start).RaiseCanExecuteChanged();
                ((RelayCommand)Stop).RaiseCanExecuteChanged();
            }
        }

        public ICommand Start { get; }

        public ICommand Stop { get; }
    }

    /// <summary>The logo, and the notifications of the application (updates, messages).</summary>
    public sealed class NotificationLogoToolbarViewModel : ViewModelBase
    {
        public ObservableCollection<string> Notifications { get; } = new ObservableCollection<string>();
    }

    /// <summary>The favourite tools, shown on the toolbar.</summary>
    public sealed class FavouritesToolbarTrayViewModel : ViewModelBase
    {
        public FavouritesToolbarTrayViewModel(IEnumerable<MoreTools.ToolViewModelBase> tools)
        {
            // This is a snapshot of the tools that are favourites at construction. A later change
            // to IsFavourite does not add or remove entries here.
            Favourites = new ObservableCollection<MoreTools.ToolViewModelBase>(tools.Where(t => t.IsFavourite));
        }

        public ObservableCollection<MoreTools.ToolViewModelBase> Favourites { get; }
    }

    /// <summary>The toolbars along the top of the main window, in their order.</summary>
    public sealed class ToolbarTrayViewModel : ViewModelBase
    {
        public ToolbarTrayViewModel(IEnumerable<ViewModelBase> toolbars)
        {
            // The toolbars are copied in the order given. Later changes to the source sequence are
            // not reflected.
            Toolbars = new ObservableCollection<ViewModelBase>(toolbars);
        }

        public ObservableCollection<ViewModelBase> Toolbars { get; }
    }
}

namespace Velbebex.ViewModels.OptionsPanel
{
    using System.Collections.ObjectModel;

    using Velbebex.Services.OptionsPanel;

    /// <summary>An option of the options panel whose content is its own list of settings.</summary>
    public class OptionPageViewModel : OptionsPanelViewModelBase
    {
        public OptionPageViewModel(string titleResourceId, string iconResourceId, params ViewModelBase[] settings)
            : base(titleResourceId, iconResourceId)
        {
            // With no settings, the collection is empty. An explicit null array makes the
            // ObservableCollection constructor throw ArgumentNullException.
            Settings = new ObservableCollection<ViewModelBase>(settings);
        }

        /// <summary>The settings shown on the panel.</summary>
        public ObservableCollection<ViewModelBase> Settings { get; }
    }

    public sealed class TriggerOptionsPanelViewModel : OptionPageViewModel
    {
        public TriggerOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Triggers.Title", "Icon.Triggers", settings)
        {
        }
    }

    public sealed class MeasurementsOptionsPanelViewModel : OptionPageViewModel
    {
        public MeasurementsOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Measurements.Title", "Icon.Measurements", settings)
        {
        }
    }

    public sealed class MathLibraryOptionsPanelViewModel : OptionPageViewModel
    {
        public MathLibraryOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.MathChannels.Title", "Icon.MathChannels", settings)
        {
        }
    }

    public sealed class ReferenceWaveformOptionsPanelViewModel : OptionPageViewModel
    {
        public ReferenceWaveformOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.ReferenceWaveforms.Title", "Icon.ReferenceWaveforms", settings)
        {
        }
    }

    public sealed class RulersOptionsPanelViewModel : OptionPageViewModel
    {
        public RulersOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Rulers.Title", "Icon.Rulers", settings)
        {
        }
    }

    public sealed class ActionOptionsPanelViewModel : OptionPageViewModel
    {
        public ActionOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Actions.Title", "Icon.Actions", settings)
        {
        }
    }

    public sealed class DeepMeasureOptionsPanelViewModel : OptionPageViewModel
    {
        public DeepMeasureOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.DeepMeasure.Title", "Icon.DeepMeasure", settings)
        {
        }
    }

    public sealed class DigitalChannelsOptionsPanelViewModel : OptionPageViewModel
    {
        public DigitalChannelsOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.DigitalChannels.Title", "Icon.DigitalChannels", settings)
        {
        }
    }

    public sealed class DigitalGroupOptionsPanelViewModel : OptionPageViewModel
    {
        public DigitalGroupOptionsPanelViewModel(DigitalChannels.DigitalGroupViewModel group, params ViewModelBase[] settings)
            : base("OptionsPanel.DigitalGroup.Title", "Icon.DigitalChannels", settings)
        {
            Group = group;
        }

        /// <summary>The group whose name, pins, drawing and number format the panel sets.</summary>
        public DigitalChannels.DigitalGroupViewModel Group { get; }
    }

    public sealed class PersistenceOptionsPanelViewModel : OptionPageViewModel
    {
        public PersistenceOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Persistence.Title", "Icon.Persistence", settings)
        {
        }
    }

    public sealed class SignalGeneratorOptionsPanelViewModel : OptionPageViewModel
    {
        public SignalGeneratorOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.TB.SignalGenerator", "Icon.SignalGenerator", settings)
        {
        }
    }

    public sealed class AwgOptionsPanelViewModel : OptionPageViewModel
    {
        public AwgOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Awg.Title", "Icon.Awg", settings)
        {
        }
    }

    public sealed class InstrumentsOptionsPanelViewModel : OptionPageViewModel
    {
        public InstrumentsOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Instruments.Title", "Icon.Instruments", settings)
        {
        }
    }

    public sealed class SettingsOptionsPanelViewModel : OptionPageViewModel
    {
        public SettingsOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Settings.Title", "Icon.Settings", settings)
        {
        }
    }

    public sealed class ViewportsOptionsPanelViewModel : OptionPageViewModel
    {
        public ViewportsOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.Viewports.Title", "Icon.Viewports", settings)
        {
        }
    }

    public sealed class WaveformNavigatorOptionsPanelViewModel : OptionPageViewModel
    {
        public WaveformNavigatorOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.WaveformNavigator.Title", "Icon.WaveformNavigator", settings)
        {
        }
    }

    /// <summary>The serial-decoding option: the decoders set up and their configuration.</summary>
    public sealed class SerialDecodingOptionsPanelViewModel : OptionPageViewModel
    {
        public SerialDecodingOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.SerialDecoding.Title", "Icon.SerialDecoding", settings)
        {
        }
    }

    public sealed class DemoSignalsOptionsPanelViewModel : OptionPageViewModel
    {
        public DemoSignalsOptionsPanelViewModel(params ViewModelBase[] settings)
            : base("OptionsPanel.DemoSignals.Title", "Icon.DemoSignals", settings)
        {
        }
    }

    /// <summary>The "more tools" option: the tools in their groups.</summary>
    public sealed class MoreToolsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MoreToolsOptionsPanelViewModel(System.Collections.Generic.IEnumerable<MoreTools.OptionsPanel.MoreToolsGroupViewModel> groups)
            : base("OptionsPanel.MoreTools.Title", "Icon.MoreTools")
        {
            // The groups are copied once, in the order given.
            Groups = new ObservableCollection<MoreTools.OptionsPanel.MoreToolsGroupViewModel>(groups);
        }

        public ObservableCollection<MoreTools.OptionsPanel.MoreToolsGroupViewModel> Groups { get; }
    }
}
