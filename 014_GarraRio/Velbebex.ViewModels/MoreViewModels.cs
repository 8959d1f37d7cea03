using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports.UtilityViewports
{
    /// <summary>
    ///     A viewport member that is no graph (notes, decoding table …): the view asks for the share of the
    ///     viewport's height it needs through <see cref="RatioChangeRequest" />.
    /// </summary>
    public abstract class UtilityViewportViewModelBase : ViewModelBase
    {
        private double ratio = 1.0;

        protected UtilityViewportViewModelBase()
        {
            // Any value the view sends is stored as it is, with no clamping. The start value is
            // 1.0.
            RatioChangeRequest = new RelayCommand<double>(r => Ratio = r);
        }

        public double Ratio
        {
            get => ratio;
            set => SetProperty(ref ratio, value);
        }

        public ICommand RatioChangeRequest { get; }
    }
}

namespace Velbebex.ViewModels.Graph
{
    /// <summary>The two positions of one pair of rulers, edited in the ruler measurement box.</summary>
    public sealed class SingleRulerMeasurementViewModel : ViewModelBase
    {
        private EngineeringNumber first;
        private EngineeringNumber second;

        public SingleRulerMeasurementViewModel(EngineeringNumber first, EngineeringNumber second, IRange<EngineeringNumber> range)
        {
            this.first = first;
            this.second = second;
            Range = range;
        }

        public EngineeringNumber First
        {
            get => first;
            set
            {
                // Delta depends on both ends, so a change to either must also notify Delta.
                if (SetProperty(ref first, value))
                    RaisePropertyChanged(nameof(Delta));
            }
        }

        public EngineeringNumber Second
        {
            get => second;
            set
            {
                if (SetProperty(ref second, value))
                    RaisePropertyChanged(nameof(Delta));
            }
        }

        public IRange<EngineeringNumber> Range { get; }

        /// <summary>
        /// Delta takes First's unit. Example: First 0.002 and Second 0.005 give 0.003 in First's
        /// unit. It goes negative when Second is below First.
        /// </summary>
        public EngineeringNumber Delta => new EngineeringNumber(second.Value - first.Value, first.Unit);
    }
}

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>A probe button of the probe library that opens the probes under it.</summary>
    public abstract class ProbeParentButtonViewModelBase : ViewModelBase
    {
        protected ProbeParentButtonViewModelBase(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Children may hold any view model, probe entries or nested parent buttons alike.
        /// </summary>
        public ObservableCollection<ViewModelBase> Children { get; } = new ObservableCollection<ViewModelBase>();
    }

    /// <summary>The probes built into the scope or recognised by it.</summary>
    public sealed class BuiltInOrIntelligentProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public BuiltInOrIntelligentProbeParentButtonViewModel(string name) : base(name)
        {
        }
    }

    /// <summary>A recognised x1 probe.</summary>
    public sealed class IntelligentX1ProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public IntelligentX1ProbeParentButtonViewModel(string name) : base(name)
        {
        }
    }

    /// <summary>The plain x1 probe.</summary>
    public sealed class X1ProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public X1ProbeParentButtonViewModel(string name) : base(name)
        {
        }
    }

    /// <summary>The probes the user defined.</summary>
    public sealed class CustomProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public CustomProbeParentButtonViewModel(string name) : base(name)
        {
        }
    }
}

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>The scaling table of a custom probe (input and output value pairs).</summary>
    public sealed class ProbesScalingTableViewModel : ViewModelBase
    {
        public ProbesScalingTableViewModel()
        {
            // Replaces Rows with a new collection sorted by Input, which raises a change for Rows
            // itself. Bindings must follow the property, not the old collection. Rows with equal
            // Input keep their order because OrderBy is stable.
            RebuildTableRows = new RelayCommand(() => Rows = new ObservableCollection<ScalingRow>(Rows.OrderBy(r => r.Input)));
        }

        private ObservableCollection<ScalingRow> rows = new ObservableCollection<ScalingRow>();

        public ObservableCollection<ScalingRow> Rows
        {
            get => rows;
            private set => SetProperty(ref rows, value);
        }

        public ICommand RebuildTableRows { get; }

        public sealed class ScalingRow
        {
            public double Input { get; set; }

            public double Output { get; set; }
        }
    }
}

namespace Velbebex.ViewModels.Awg.OptionsPanel.BitStream
{
    /// <summary>A bit stream of the AWG typed as text; <see cref="Text" /> is checked as the derived class says.</summary>
    public abstract class BitStreamViewModelBase : ViewModelBase
    {
        private string text = string.Empty;

        public string Text
        {
            get => text;
            set
            {
                // Null is stored as empty. Errors are worked out again only when the text actually
                // changes.
                if (!SetProperty(ref text, value ?? string.Empty))
                    return;
                // Empty text is valid because All is true on an empty string.
                SetErrors(nameof(Text), IsValid(text) ? Array.Empty<string>() : new[] { "AWG.BitStream.Invalid" });
            }
        }

        /// <summary>Clears the errors of a property (of all when the name is empty).</summary>
        public void ResetErrors(string propertyName)
        {
            // A null or empty name is mapped to Text.
            SetErrors(string.IsNullOrEmpty(propertyName) ? nameof(Text) : propertyName);
        }

        protected abstract bool IsValid(string value);
    }

    public sealed class AwgBinaryBitStreamViewModel : BitStreamViewModelBase
    {
        /// <summary>
        /// Whitespace is allowed between digits as a separator.
        /// </summary>
        protected override bool IsValid(string value) => value.All(c => c == '0' || c == '1' || char.IsWhiteSpace(c));
    }

    public sealed class AwgHexBitStreamViewModel : BitStreamViewModelBase
    {
        /// <summary>
        /// Uri.IsHexDigit accepts 0-9, a-f and A-F.
        /// </summary>
        protected override bool IsValid(string value) => value.All(c => Uri.IsHexDigit(c) || char.IsWhiteSpace(c));
    }
}

namespace Velbebex.ViewModels.VelbebexAi.Messages
{
    /// <summary>A question the user asked the assistant.</summary>
    public sealed class UserMessageViewModel : ViewModelBase
    {
        public UserMessageViewModel(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    /// <summary>A reply of the assistant, in Markdown; the user can rate it.</summary>
    public sealed class AgentMessageViewModel : ViewModelBase
    {
        public AgentMessageViewModel(string markdown)
        {
            Markdown = markdown;
            ThumbsUp = new ThumbsUpViewModel();
            ThumbsDown = new ThumbsDownViewModel();
        }

        public string Markdown { get; }

        public ThumbsUpViewModel ThumbsUp { get; }

        public ThumbsDownViewModel ThumbsDown { get; }
    }

    /// <summary>A rating of a reply with an optional comment; the comment goes with the analytics event.</summary>
    public abstract class RatingViewModelBase : ViewModelBase
    {
        private string comment = string.Empty;
        private bool rated;

        protected RatingViewModelBase(bool positive)
        {
            // Vote is enabled only until the reply is rated, and SubmitComment only after. Rated
            // is set only here and only to true, so a reply is rated once.
            Vote = new RelayCommand(() => Rated = true, () => !Rated);
            SubmitComment = new RelayCommand(() =>
            {
                // The event name depends on which derived class built the rating. The comment goes
                // with it.
                Velbebex.Services.Analytics.AnalyticsReporter.PostEvent(positive ? "AssistantThumbsUp" : "AssistantThumbsDown", Comment, null, false);
                // The comment is cleared after posting, so a later submit sends only newly typed
                // text. Submitting can repeat because Rated stays true.
                Comment = string.Empty;
            }, () => Rated);
        }

        public string Comment
        {
            get => comment;
            set => SetProperty(ref comment, value ?? string.Empty);
        }

        public bool Rated
        {
            get => rated;
            private set
            {
                if (!SetProperty(ref rated, value))
                    return;
                ((RelayCommand)Vote).RaiseCanExecuteChanged();
                ((RelayCommand)SubmitComment).RaiseCanExecuteChanged();
            }
        }

        protected ICommand Vote { get; }

        public ICommand SubmitComment { get; }
    }

    public sealed class ThumbsUpViewModel : RatingViewModelBase
    {
        public ThumbsUpViewModel() : base(true)
        {
        }

        /// <summary>
        /// Exposes the shared Vote command under the name the up button binds to.
        /// </summary>
        public ICommand UpVote => Vote;
    }

    public sealed class ThumbsDownViewModel : RatingViewModelBase
    {
        public ThumbsDownViewModel() : base(false)
        {
        }

        public ICommand DownVote => Vote;
    }
}

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>Searches the decoded packets for a text, up or down from the selected row.</summary>
    public sealed class SerialDecodingTableSearchViewModel : ViewModelBase
    {
        private string searchText = string.Empty;
        private int foundIndex = -1;
        private readonly Func<IReadOnlyList<string>> rows;

        public SerialDecodingTableSearchViewModel(Func<IReadOnlyList<string>> rows)
        {
            // A null source is treated as an empty list, so Find never calls a null delegate.
            this.rows = rows ?? (() => Array.Empty<string>());
            SearchDown = new RelayCommand(() => Find(+1), () => searchText.Length > 0);
            SearchUp = new RelayCommand(() => Find(-1), () => searchText.Length > 0);
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                if (!SetProperty(ref searchText, value ?? string.Empty))
                    return;
                ((RelayCommand)SearchDown).RaiseCanExecuteChanged();
                ((RelayCommand)SearchUp).RaiseCanExecuteChanged();
            }
        }

        public int FoundIndex
        {
            get => foundIndex;
            private set => SetProperty(ref foundIndex, value);
        }

        public ICommand SearchDown { get; }

        public ICommand SearchUp { get; }

        /// <summary>
        /// Searches run from the last match in direction step and wrap round the list. Only if
        /// every row misses is FoundIndex reset to -1.
        /// </summary>
        private void Find(int step)
        {
            // The delegate is called on every search, so each search sees the rows as they are
            // now.
            var all = rows();
            // With no rows the loop does not run, so % never sees a zero Count and FoundIndex
            // becomes -1.
            for (int i = 1; i <= all.Count; i++)
            {
                // C# % keeps the sign of the dividend, so Count is added before the second % to
                // keep the index in 0..Count-1. Example with Count 5: from row 0 going up, (0 - 1)
                // % 5 is -1, and (-1 + 5) % 5 gives row 4. From -1 going down, the first row tried
                // is 0. An index left past the end by a shorter list also wraps: 7 + 1 gives 8 %
                // 5, which is 3.
                var index = ((foundIndex + step * i) % all.Count + all.Count) % all.Count;
                // The match is a case-insensitive substring match under the current culture.
                if (all[index].IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    FoundIndex = index;
                    return;
                }
            }

            FoundIndex = -1;
        }
    }
}

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>A filter of the decoded packets: a field and the value it must hold.</summary>
    public sealed class SerialDecodingFilterItemViewModel : ViewModelBase
    {
        public SerialDecodingFilterItemViewModel(string field, string value, bool shouldAutoPop)
        {
            Field = field;
            Value = value;
            ShouldAutoPop = shouldAutoPop;
        }

        public string Field { get; }

        public string Value { get; set; }

        /// <summary>Whether the filter's popup opens as soon as the filter is shown (a new filter).</summary>
        public bool ShouldAutoPop { get; }
    }

    /// <summary>Adds a filter of the chosen field to the table's filters.</summary>
    public sealed class SerialDecodingFilterAddViewModel : ViewModelBase
    {
        private string selectedField;

        public SerialDecodingFilterAddViewModel(IEnumerable<string> fields, ObservableCollection<SerialDecodingFilterItemViewModel> filters)
        {
            // The fields are copied, so later changes to the source are not seen. A null source
            // throws here.
            Fields = fields.ToList();
            // With no fields this is null, which disables Add.
            selectedField = Fields.FirstOrDefault();
            // A new filter starts with an empty value and asks for its popup to open at once.
            Add = new RelayCommand(() => filters.Add(new SerialDecodingFilterItemViewModel(SelectedField, string.Empty, true)), () => SelectedField != null);
        }

        public IReadOnlyList<string> Fields { get; }

        public string SelectedField
        {
            get => selectedField;
            set => SetProperty(ref selectedField, value);
        }

        public ICommand Add { get; }
    }
}
