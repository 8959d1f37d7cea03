using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Base
{
    /// <summary>A choice of a multi-state control: its name, whether it is chosen, and the command that chooses it.</summary>
    public abstract class SynchronizedChoiceItemViewModelBase : ViewModelBase
    {
        private bool isSelected;
        private bool isEnabled = true;

        protected SynchronizedChoiceItemViewModelBase(string name)
        {
            Name = name;
            // Select only raises Selected. Whether IsSelected changes is up to the subscribers,
            // and nothing happens while IsEnabled is false.
            Select = new RelayCommand(() => Selected?.Invoke(this), () => IsEnabled);
        }

        public string Name { get; }

        /// <summary>Tells the items apart when the choices are rebuilt.</summary>
        public Guid Guid { get; } = Guid.NewGuid();

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public ICommand Select { get; }

        /// <summary>Tells the owner of the choices that this one was chosen.</summary>
        public event Action<SynchronizedChoiceItemViewModelBase> Selected;
    }

    /// <summary>A plain named choice.</summary>
    public sealed class ChoiceItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        public ChoiceItemViewModel(string name)
            : base(name)
        {
        }
    }

    /// <summary>
    ///     The properties of one item of the properties sheet (a channel, maths channel, reference waveform …):
    ///     its name and colour, and <see cref="ShowPanel" />, which opens its options.
    /// </summary>
    public abstract class GroupViewModelBase : ViewModelBase
    {
        private string name;
        private Color colour;
        private bool isEnabled = true;
        private Action showPanel;

        protected GroupViewModelBase(string name, Color colour)
        {
            this.name = name;
            this.colour = colour;
            // This does nothing until SetShowPanel gives it an action.
            ShowPanel = new RelayCommand(() => showPanel?.Invoke());
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public Color Colour
        {
            get => colour;
            set => SetProperty(ref colour, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public ICommand ShowPanel { get; }

        /// <summary>
        /// Replaces any earlier action. Null makes ShowPanel do nothing.
        /// </summary>
        public void SetShowPanel(Action action) => showPanel = action;
    }
}

namespace Velbebex.ViewModels.ChannelOptions
{
    using Velbebex.ViewModels.Base;

    /// <summary>An input channel of the scope on the properties sheet.</summary>
    public sealed class ChannelGroupViewModel : GroupViewModelBase
    {
        public ChannelGroupViewModel(string name, Color colour)
            : base(name, colour)
        {
        }
    }

    /// <summary>The channel labels shown beside the graph.</summary>
    public sealed class ChannelLabelsViewportMemberViewModel : ViewModelBase
    {
        private double ratio = 1.0;

        public ChannelLabelsViewportMemberViewModel(IEnumerable<ChannelGroupViewModel> channels)
        {
            // The channels are copied into a new collection, so later changes to the source are
            // not seen.
            ChannelsCollection = new ObservableCollection<ChannelGroupViewModel>(channels);
            RatioChangeRequest = new RelayCommand<double>(r => Ratio = r);
        }

        public ObservableCollection<ChannelGroupViewModel> ChannelsCollection { get; }

        /// <summary>The share of the viewport's height that the member asks for.</summary>
        public double Ratio
        {
            get => ratio;
            set => SetProperty(ref ratio, value);
        }

        public ICommand RatioChangeRequest { get; }
    }
}

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>Names a probe.</summary>
    public interface IProbeIdentifier
    {
        string Name { get; }
    }

    public sealed class ProbeIdentifier : IProbeIdentifier
    {
        public ProbeIdentifier(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>The probe chosen for a channel.</summary>
    public sealed class ChannelProbeOptionViewModel : ViewModelBase
    {
        private IProbeIdentifier probe;

        public ChannelProbeOptionViewModel(IEnumerable<IProbeIdentifier> probes)
        {
            Probes = new ObservableCollection<IProbeIdentifier>(probes);
            // The first probe is chosen by default, or null when there are none.
            probe = Probes.FirstOrDefault();
            // A null argument keeps the current probe.
            SelectProbe = new RelayCommand<IProbeIdentifier>(p => Probe = p ?? Probe);
        }

        public ObservableCollection<IProbeIdentifier> Probes { get; }

        public IProbeIdentifier Probe
        {
            get => probe;
            set => SetProperty(ref probe, value);
        }

        public ICommand SelectProbe { get; }
    }
}

namespace Velbebex.ViewModels.DeepMeasure
{
    using Velbebex.ViewModels.Base;

    public sealed class DeepMeasureGroupViewModel : GroupViewModelBase
    {
        public DeepMeasureGroupViewModel(string name, Color colour)
            : base(name, colour)
        {
        }
    }
}

namespace Velbebex.ViewModels.DigitalChannels
{
    using Velbebex.ViewModels.Base;

    /// <summary>One digital input of the device (D0, D1 …): its label and whether it is shown.</summary>
    public sealed class DigitalPinViewModel : ViewModelBase
    {
        private string label;
        private bool isEnabled;

        public DigitalPinViewModel(int index)
        {
            Index = index;
            // The default label follows the index: pin 3 is labelled "D3".
            label = $"D{index}";
        }

        public int Index { get; }

        public string Label
        {
            get => label;
            set => SetProperty(ref label, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }
    }

    /// <summary>The digital inputs on the options panel: each pin, and adding a group of pins.</summary>
    public sealed class DigitalPinsViewModel : ViewModelBase
    {
        public DigitalPinsViewModel(int pinCount, Action addGroup)
        {
            // Pins are numbered 0 to pinCount - 1. Zero gives no pins, and a negative count makes
            // Enumerable.Range throw.
            Pins = new ObservableCollection<DigitalPinViewModel>(Enumerable.Range(0, pinCount).Select(i => new DigitalPinViewModel(i)));
            AddGroup = new RelayCommand(() => addGroup?.Invoke());
        }

        public ObservableCollection<DigitalPinViewModel> Pins { get; }

        public ICommand AddGroup { get; }
    }

    /// <summary>The digital inputs of the device on the properties sheet; <see cref="GroupViewModelBase.ShowPanel" /> opens their options.</summary>
    public sealed class DigitalChannelsGroupViewModel : GroupViewModelBase
    {
        public DigitalChannelsGroupViewModel(string name, Color colour, DigitalPinsViewModel pins)
            : base(name, colour)
        {
            Pins = pins;
        }

        public DigitalPinsViewModel Pins { get; }
    }

    /// <summary>A pin of the device, in a digital group or not.</summary>
    public sealed class DigitalGroupPinViewModel : ViewModelBase
    {
        private bool isInGroup;

        public DigitalGroupPinViewModel(DigitalPinViewModel pin)
        {
            Pin = pin;
        }

        public DigitalPinViewModel Pin { get; }

        public bool IsInGroup
        {
            get => isInGroup;
            set => SetProperty(ref isInGroup, value);
        }
    }

    /// <summary>Digital inputs read together as one value: the pins in it, how it is drawn and its number format.</summary>
    public sealed class DigitalGroupViewModel : GroupViewModelBase
    {
        /// <summary>
        /// The defaults are the first entries of DrawStyles and NumericFormats. The setters do not
        /// check values against those lists.
        /// </summary>
        private string drawStyle = "Bus";
        private string numericFormat = "Hexadecimal";
        private bool showChannels;

        public DigitalGroupViewModel(string name, Color colour, IEnumerable<DigitalPinViewModel> pins)
            : base(name, colour)
        {
            // The pins are wrapped once here and start outside the group. The list is fixed after
            // construction.
            Pins = pins.Select(p => new DigitalGroupPinViewModel(p)).ToList();
        }

        public IReadOnlyList<DigitalGroupPinViewModel> Pins { get; }

        public string[] DrawStyles { get; } = { "Bus", "Individual channels" };

        public string DrawStyle
        {
            get => drawStyle;
            set => SetProperty(ref drawStyle, value);
        }

        public string[] NumericFormats { get; } = { "Hexadecimal", "Binary", "Decimal", "Signed decimal" };

        public string NumericFormat
        {
            get => numericFormat;
            set => SetProperty(ref numericFormat, value);
        }

        /// <summary>Whether the pins of the group are drawn too, under the group.</summary>
        public bool ShowChannels
        {
            get => showChannels;
            set => SetProperty(ref showChannels, value);
        }
    }
}

namespace Velbebex.ViewModels.DemoSignals
{
    using Velbebex.ViewModels.Base;

    public sealed class DemoSignalsGroupViewModel : GroupViewModelBase
    {
        public DemoSignalsGroupViewModel(string name, Color colour)
            : base(name, colour)
        {
        }
    }
}

namespace Velbebex.ViewModels.Masks
{
    using Velbebex.ViewModels.Base;

    public sealed class MaskGroupViewModel : GroupViewModelBase
    {
        public MaskGroupViewModel(string name, Color colour)
            : base(name, colour)
        {
        }
    }
}

namespace Velbebex.ViewModels.MathsChannels
{
    using Velbebex.ViewModels.Base;

    public sealed class MathsChannelGroupViewModel : GroupViewModelBase
    {
        public MathsChannelGroupViewModel(string name, Color colour)
            : base(name, colour)
        {
        }
    }

    /// <summary>A maths channel of the library: shown or not, and edited in the formula editor.</summary>
    public sealed class MathLibraryChannelViewModel : ViewModelBase
    {
        private bool active;

        public MathLibraryChannelViewModel(string name, string formula, Action<MathLibraryChannelViewModel> edit)
        {
            Name = name;
            Formula = formula;
            // The callback receives this channel, so one editor action can serve every library
            // entry.
            EditCommand = new RelayCommand(() => edit?.Invoke(this));
        }

        public string Name { get; }

        public string Formula { get; set; }

        public bool Active
        {
            get => active;
            set => SetProperty(ref active, value);
        }

        public ICommand EditCommand { get; }
    }
}

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor
{
    /// <summary>The formula being edited and the selection in it.</summary>
    public sealed class MathsFormulaEntryViewModel : ViewModelBase
    {
        private string formula = string.Empty;
        private int selectionStart;
        private int selectionLength;

        public string Formula
        {
            get => formula;
            set
            {
                SetProperty(ref formula, value ?? string.Empty);
                // Setting the selection again clamps it to the new formula's length. Start goes
                // first because the length's bound uses selectionStart.
                SelectionStart = selectionStart;
                SelectionLength = selectionLength;
            }
        }

        public int SelectionStart
        {
            get => selectionStart;
            set => SetProperty(ref selectionStart, Math.Max(0, Math.Min(value, formula.Length)));
        }

        public int SelectionLength
        {
            get => selectionLength;
            // The length is bounded by the characters after the start. Example: with 5 characters
            // and start 3, a length of 10 becomes 2.
            set => SetProperty(ref selectionLength, Math.Max(0, Math.Min(value, formula.Length - selectionStart)));
        }

        /// <summary>Puts <paramref name="text" /> in place of the selection and places the caret after it.</summary>
        public void Insert(string text)
        {
            var start = selectionStart;
            // This relies on the clamped selection, so Remove stays within the formula. Passing
            // null text makes Insert throw.
            Formula = formula.Remove(start, selectionLength).Insert(start, text);
            // The length is zeroed before the caret moves, so the start's clamp never has to cut a
            // selection. Example: in "a+b" with "b" selected (start 2, length 1), inserting "sin("
            // gives "a+sin(" with the caret at 6.
            SelectionLength = 0;
            // This never exceeds the new length: the new length is the old one minus the selection
            // plus the text, and start was at most the old one minus the selection.
            SelectionStart = start + text.Length;
        }
    }
}

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>A function, operator or channel that the formula editor inserts.</summary>
    public sealed class InsertableItemViewModel : ViewModelBase
    {
        public InsertableItemViewModel(string displayedTextResourceId, string insertedText, Action<string> insert)
        {
            DisplayedTextResourceId = displayedTextResourceId;
            InsertedText = insertedText;
            // The callback receives InsertedText, not the displayed resource id.
            InsertCommand = new RelayCommand(() => insert?.Invoke(InsertedText));
        }

        public string DisplayedTextResourceId { get; }

        public string InsertedText { get; }

        public ICommand InsertCommand { get; }
    }
}

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections
{
    using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

    /// <summary>A section of insertable items (functions, operators, channels).</summary>
    public sealed class InsertSectionViewModel : ViewModelBase
    {
        public InsertSectionViewModel(string titleResourceId, IEnumerable<InsertableItemViewModel> items)
        {
            TitleResourceId = titleResourceId;
            Items = new ObservableCollection<InsertableItemViewModel>(items);
        }

        public string TitleResourceId { get; }

        public ObservableCollection<InsertableItemViewModel> Items { get; }
    }
}

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    using Velbebex.ViewModels.Base;

    public sealed class ReferenceWaveformGroupViewModel : GroupViewModelBase
    {
        public ReferenceWaveformGroupViewModel(string name, Color colour)
            : base(name, colour)
        {
        }
    }

    /// <summary>Adds a reference waveform from a channel or from a file.</summary>
    public sealed class ReferenceWaveformAddSectionViewModel : ViewModelBase
    {
        public ReferenceWaveformAddSectionViewModel(IEnumerable<string> sources, Action<string> add)
        {
            Sources = new ObservableCollection<string>(sources);
            // The chosen source is passed through as it is, including null.
            AddCommand = new RelayCommand<string>(source => add?.Invoke(source));
        }

        public ObservableCollection<string> Sources { get; }

        public ICommand AddCommand { get; }
    }
}

namespace Velbebex.ViewModels.SerialDecoding
{
    using Velbebex.ViewModels.Base;

    public sealed class SerialDecoderGroupViewModel : GroupViewModelBase
    {
        private Action showEditor;

        public SerialDecoderGroupViewModel(string name, Color colour)
            : base(name, colour)
        {
            // This is kept apart from ShowPanel, so the editor and the options panel can be opened
            // by different actions.
            ShowSerialDecoderEditor = new RelayCommand(() => showEditor?.Invoke());
        }

        public ICommand ShowSerialDecoderEditor { get; }

        /// <summary>
        /// Replaces any earlier action. Null makes the command do nothing.
        /// </summary>
        public void SetShowEditor(Action action) => showEditor = action;
    }
}

namespace Velbebex.ViewModels.SignalGenerator
{
    using Velbebex.ViewModels.Base;

    public sealed class SignalGeneratorGroupViewModel : GroupViewModelBase
    {
        public SignalGeneratorGroupViewModel(string name, Color colour)
            : base(name, colour)
        {
        }
    }
}

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>The basic settings of the signal generator: wave type, frequency, amplitude, offset.</summary>
    public sealed class SignalGeneratorBasicTabViewModel : ViewModelBase
    {
        private string waveType = "Sine";
        private double frequency = 1000;
        private double amplitude = 1;
        private double offset;
        private bool enabled;

        /// <summary>The help link shown for the arbitrary waveform generator.</summary>
        public string AwgHyperlinkId { get; } = "SignalGenerator.Awg.Hyperlink";

        public string[] WaveTypes { get; } = { "Sine", "Square", "Triangle", "DC", "RampUp", "RampDown", "Arbitrary" };

        public string WaveType
        {
            get => waveType;
            set => SetProperty(ref waveType, value);
        }

        public double Frequency
        {
            get => frequency;
            // Negative frequencies are stored as 0, for example -5 becomes 0.
            set => SetProperty(ref frequency, Math.Max(0, value));
        }

        public double Amplitude
        {
            get => amplitude;
            // Negative amplitudes are stored as 0. Offset has no such bound and may be negative.
            set => SetProperty(ref amplitude, Math.Max(0, value));
        }

        public double Offset
        {
            get => offset;
            set => SetProperty(ref offset, value);
        }

        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        private bool filterEnabled;

        /// <summary>Whether the output goes through the generator's filter.</summary>
        public bool FilterEnabled
        {
            get => filterEnabled;
            set => SetProperty(ref filterEnabled, value);
        }
    }
}

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>The type of trigger, and whether its options are shown.</summary>
    public sealed class TriggerTypeOptionViewModel : ViewModelBase
    {
        /// <summary>
        /// The default is the first entry of TriggerTypes. The setter does not check values against
        /// the list.
        /// </summary>
        private string triggerType = "Simple edge";
        private bool isOptionsVisible;

        public string[] TriggerTypes { get; } = { "Simple edge", "Advanced edge", "Window", "Pulse width", "Interval", "Window pulse width", "Level dropout", "Window dropout", "Runt pulse", "Logic" };

        public string TriggerType
        {
            get => triggerType;
            set => SetProperty(ref triggerType, value);
        }

        public bool IsOptionsVisible
        {
            get => isOptionsVisible;
            set => SetProperty(ref isOptionsVisible, value);
        }
    }
}

namespace Velbebex.ViewModels.Triggers.Properties.DigitalTrigger
{
    /// <summary>One digital input of the digital trigger and the level it waits for.</summary>
    public sealed class DigitalTriggerEntryItemViewModel : ViewModelBase
    {
        /// <summary>
        /// A new entry starts as "X".
        /// </summary>
        private string condition = "X";

        public DigitalTriggerEntryItemViewModel(int index)
        {
            Index = index;
        }

        public int Index { get; }

        /// <summary>"0", "1", "X" (do not care), rising or falling.</summary>
        public string Condition
        {
            get => condition;
            set => SetProperty(ref condition, value);
        }
    }
}

namespace Velbebex.ViewModels.Timebase
{
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Services.Engineering;

    /// <summary>The collection time (time per division) chosen from the 1-2-5 steps the device offers.</summary>
    public sealed class TimebaseCollectionConfigViewModel : ViewModelBase
    {
        private List<EngineeringNumber> choices;
        private EngineeringNumber current;
        private bool isAvailable = true;

        public TimebaseCollectionConfigViewModel(double smallest = 1e-9, double largest = 5000, double current = 1e-3)
        {
            // Both ends are rounded to whole indices of the 1-2-5 sequence. The range is
            // inclusive, hence the + 1.
            var from = (int)Math.Round(OneTwoFiveScaler.ScaleValueToIndex(smallest));
            var to = (int)Math.Round(OneTwoFiveScaler.ScaleValueToIndex(largest));
            // If largest maps to a lower index than smallest, the count is negative and
            // Enumerable.Range throws.
            choices = Enumerable.Range(from, to - from + 1).Select(i => new EngineeringNumber(OneTwoFiveScaler.ScaleIndexToValue(i), EngineeringUnit.Seconds)).ToList();
            // The requested time snaps to the nearest step. On a tie the earlier, smaller step
            // wins because OrderBy is stable. With no steps, First throws.
            this.current = choices.OrderBy(c => Math.Abs(c.Value - current)).First();
            // A null choice keeps the current time. Choosing is allowed only while IsAvailable.
            Select = new RelayCommand<EngineeringNumber>(n => Current = n ?? Current, _ => IsAvailable);
        }

        public List<EngineeringNumber> Choices
        {
            get => choices;
            private set => SetProperty(ref choices, value);
        }

        public EngineeringNumber Current
        {
            get => current;
            set => SetProperty(ref current, value);
        }

        public bool IsAvailable
        {
            get => isAvailable;
            set => SetProperty(ref isAvailable, value);
        }

        public ICommand Select { get; }

        /// <summary>Tells the view the choices and the current one again.</summary>
        public void Invalidate()
        {
            // Notifies both properties even when neither changed, so the view re-reads them.
            RaisePropertyChanged(nameof(Choices));
            RaisePropertyChanged(nameof(Current));
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    using Velbebex.ViewModels.Base;

    /// <summary>A data source (channel) that a viewport shows or hides.</summary>
    public sealed class DataSourceToggleItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        public DataSourceToggleItemViewModel(string name, Color colour)
            : base(name)
        {
            Colour = colour;
            // Each Select toggles the state. This handler is added in the constructor, so it runs
            // before any later subscriber, and those subscribers see the new value.
            Selected += _ => IsSelected = !IsSelected;
        }

        public Color Colour { get; }
    }
}

namespace Velbebex.ViewModels.ConnectDetect
{
    /// <summary>Whether a probe is connected to each channel, shown beside the graph.</summary>
    public sealed class ConnectDetectViewModel : ViewModelBase
    {
        private double ratio = 1.0;

        public ConnectDetectViewModel(IEnumerable<string> channels)
        {
            // Each channel starts as not connected.
            ChannelStatuses = new ObservableCollection<ChannelConnectionStatus>(channels.Select(c => new ChannelConnectionStatus(c)));
            RatioChangeRequest = new RelayCommand<double>(r => Ratio = r);
        }

        public ObservableCollection<ChannelConnectionStatus> ChannelStatuses { get; }

        public double Ratio
        {
            get => ratio;
            set => SetProperty(ref ratio, value);
        }

        public ICommand RatioChangeRequest { get; }
    }

    public sealed class ChannelConnectionStatus : ViewModelBase
    {
        private bool isConnected;

        public ChannelConnectionStatus(string channel)
        {
            Channel = channel;
        }

        public string Channel { get; }

        public bool IsConnected
        {
            get => isConnected;
            set => SetProperty(ref isConnected, value);
        }
    }
}

namespace Velbebex.ViewModels.Notes
{
    /// <summary>The user's notes kept with the capture.</summary>
    public sealed class NotesViewModel : Velbebex.ViewModels.Viewports.UtilityViewports.UtilityViewportViewModelBase
    {
        private string text = string.Empty;

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value ?? string.Empty);
        }
    }
}

namespace Velbebex.ViewModels.Settings
{
    /// <summary>The language of the user interface, chosen from those the application has texts for.</summary>
    public sealed class SettingsLanguageViewModel : ViewModelBase
    {
        private string selectedLanguage;

        public SettingsLanguageViewModel(IEnumerable<string> languages, string current)
        {
            Languages = new ObservableCollection<string>(languages);
            // The current language is taken as given and not checked against the list.
            selectedLanguage = current;
            // A null argument keeps the selected language.
            SelectLanguage = new RelayCommand<string>(l => SelectedLanguage = l ?? SelectedLanguage);
        }

        public ObservableCollection<string> Languages { get; }

        /// <summary>The languages as the settings view lists them.</summary>
        public System.Collections.Generic.List<string> LanguageList => Languages.ToList();

        /// <summary>The language chosen in the settings view (the same as <see cref="SelectedLanguage" />).</summary>
        public string CurrentLanguage
        {
            get => SelectedLanguage;
            // Writes go through SelectedLanguage, so both names change together.
            set => SelectedLanguage = value;
        }

        public string SelectedLanguage
        {
            get => selectedLanguage;
            set => SetProperty(ref selectedLanguage, value);
        }

        public ICommand SelectLanguage { get; }
    }
}

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>An advanced option of a decoder typed as characters (a delimiter, a sync byte).</summary>
    public sealed class CharactersAdvancedOptionViewModel : ViewModelBase
    {
        private string characterInput = string.Empty;
        private int selectionStart;
        private int selectionLength;

        public string CharacterInput
        {
            get => characterInput;
            set => SetProperty(ref characterInput, value ?? string.Empty);
        }

        public int SelectionStart
        {
            get => selectionStart;
            // Only negative values are raised to 0. These are not bounded by the text length,
            // unlike the formula entry.
            set => SetProperty(ref selectionStart, Math.Max(0, value));
        }

        public int SelectionLength
        {
            get => selectionLength;
            set => SetProperty(ref selectionLength, Math.Max(0, value));
        }
    }
}
