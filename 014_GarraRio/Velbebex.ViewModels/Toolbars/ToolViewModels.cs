/*
 * Defines the tools of the toolbar, the tools panel and the "more tools" options panel as view
 * models that hold only resource ids for their label and icon, plus two commands whose behaviour
 * is supplied later through SetAction. Each concrete tool class differs only in the resource ids
 * it passes to ToolViewModelBase. ToolsPanelViewModel takes a fixed set of tools and keeps
 * FilteredFavouritesList in step with each tool's IsFavourite flag, and MoreToolsGroupViewModel
 * groups tool instances for the options panel. The same tool object can sit in several of these
 * collections, so its enabled and favourite state is shared among them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    ///     A tool of the "more tools" set: its label and icon, the action run by its button
    ///     (<see cref="PressButton" />), and <see cref="ShowPanel" />, which opens its options.
    /// </summary>
    public abstract class ToolViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Tools start enabled, so PressButton can execute from construction, and start as
        /// non-favourites.
        /// </summary>
        private bool isEnabled = true;
        private bool isFavourite;
        /// <summary>
        /// Both delegates stay null until SetAction is called, and until then both commands do
        /// nothing.
        /// </summary>
        private Action action;
        private Action showPanel;

        protected ToolViewModelBase(string labelResourceId, string iconResourceId)
        {
            LabelResourceId = labelResourceId;
            IconResourceId = iconResourceId;
            // PressButton runs the pressed action only while IsEnabled is true. The
            // null-conditional invoke turns a press before SetAction into a no-op rather than an
            // exception.
            PressButton = new RelayCommand(() => action?.Invoke(), () => IsEnabled);
            // ShowPanel has no can-execute check, so it runs even while the tool is disabled. When
            // no panel action was given, it falls back to the pressed action, so a tool without
            // options opens the same way its button does.
            ShowPanel = new RelayCommand(() => (showPanel ?? action)?.Invoke());
        }

        public string LabelResourceId { get; }

        public string IconResourceId { get; }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                // Bound buttons learn of the new IsEnabled value through CanExecuteChanged, which
                // is raised only when SetProperty reports a change. The cast holds because the
                // constructor always assigns a RelayCommand to PressButton.
                if (SetProperty(ref isEnabled, value))
                    ((RelayCommand)PressButton).RaiseCanExecuteChanged();
            }
        }

        /// <summary>Whether the tool is shown in the tools panel beside the options.</summary>
        public bool IsFavourite
        {
            get => isFavourite;
            set => SetProperty(ref isFavourite, value);
        }

        public ICommand PressButton { get; }

        public ICommand ShowPanel { get; }

        /// <summary>Sets what the tool does (set by the application model that owns the tool).</summary>
        public void SetAction(Action pressed, Action panel = null)
        {
            // Each call overwrites both delegates. A call with only pressed clears any earlier
            // panel action, after which ShowPanel falls back to pressed.
            action = pressed;
            showPanel = panel;
        }
    }

    /// <summary>The tools panel: the "more tools" button and the favourite tools.</summary>
    public sealed class ToolsPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// The tools sequence is enumerated once by ToArray, so tools added to the source
        /// afterwards are neither listed nor watched.
        /// </summary>
        public ToolsPanelViewModel(ToolsPanel.MoreToolsToolsPanelViewModel moreTools, System.Collections.Generic.IEnumerable<ToolViewModelBase> tools)
        {
            MoreToolsToolsPanelViewModel = moreTools;
            Tools = tools.ToArray();
            // The initial favourites follow the order of Tools.
            FilteredFavouritesList = new ObservableCollection<ViewModelBase>(Tools.Where(t => t.IsFavourite));
            // For each tool, AttachMethodUp is given the IsFavourite property and a callback that
            // calls Refilter, and its result is handed to ShouldDispose together with this view
            // model.
            foreach (var tool in Tools)
                ShouldDispose(tool.AttachMethodUp(() => tool.IsFavourite, _ => Refilter()));
        }

        public ToolsPanel.MoreToolsToolsPanelViewModel MoreToolsToolsPanelViewModel { get; }

        public ToolViewModelBase[] Tools { get; }

        /// <summary>The favourite tools, in the order the user chose them.</summary>
        public ObservableCollection<ViewModelBase> FilteredFavouritesList { get; }

        /// <summary>
        /// Updates the list in place instead of rebuilding it, so existing favourites keep their
        /// positions and newly marked ones go to the end. Example: Tools A, B, C with A and C as
        /// favourites gives A, C. Marking B gives A, C, B, and then unmarking A gives C, B.
        /// </summary>
        private void Refilter()
        {
            // The removals are collected with ToArray first, because removing from
            // FilteredFavouritesList while enumerating it would throw. Only ToolViewModelBase
            // entries are checked, so any other ViewModelBase item stays in the list.
            foreach (var removed in FilteredFavouritesList.OfType<ToolViewModelBase>().Where(t => !t.IsFavourite).ToArray())
                FilteredFavouritesList.Remove(removed);
            // The Contains check keeps a tool that is already listed from being added a second
            // time. The loop enumerates Tools rather than the list it adds to, so adding during
            // the loop is allowed.
            foreach (var added in Tools.Where(t => t.IsFavourite && !FilteredFavouritesList.Contains(t)))
                FilteredFavouritesList.Add(added);
        }
    }
}

namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>The "more tools" button of the toolbar: opens the panel of all tools.</summary>
    public sealed class MoreToolsToolbarViewModel : ToolViewModelBase
    {
        /// <summary>
        /// The concrete tools from here on only pair a label resource id with an icon resource id.
        /// What pressing them does comes from SetAction on the base class.
        /// </summary>
        public MoreToolsToolbarViewModel()
            : base("Toolbars.MoreTools.Label", "Icon.MoreTools")
        {
        }
    }

    public sealed class AboutToolbarViewModel : ToolViewModelBase
    {
        public AboutToolbarViewModel()
            : base("Toolbars.About.Label", "Icon.About")
        {
        }
    }

    public sealed class SendFeedbackToolbarViewModel : ToolViewModelBase
    {
        public SendFeedbackToolbarViewModel()
            : base("Toolbars.SendFeedback.Label", "Icon.SendFeedback")
        {
        }
    }

    public sealed class SettingsToolbarViewModel : ToolViewModelBase
    {
        public SettingsToolbarViewModel()
            : base("Toolbars.Settings.Label", "Icon.Settings")
        {
        }
    }

    public sealed class GuidedTestsToolbarViewModel : ToolViewModelBase
    {
        public GuidedTestsToolbarViewModel()
            : base("Toolbars.GuidedTests.Label", "Icon.GuidedTests")
        {
        }
    }

    public sealed class OpenDialogToolbarViewModel : ToolViewModelBase
    {
        public OpenDialogToolbarViewModel()
            : base("Toolbars.OpenDialog.Label", "Icon.OpenDialog")
        {
        }
    }

    public sealed class PrintToolbarViewModel : ToolViewModelBase
    {
        public PrintToolbarViewModel()
            : base("Toolbars.Print.Label", "Icon.Print")
        {
        }
    }

    public sealed class CopyAsTextToolbarViewModel : ToolViewModelBase
    {
        public CopyAsTextToolbarViewModel()
            : base("Toolbars.CopyAsText.Label", "Icon.CopyAsText")
        {
        }
    }

    public sealed class CopyAsImageToolbarViewModel : ToolViewModelBase
    {
        public CopyAsImageToolbarViewModel()
            : base("Toolbars.CopyAsImage.Label", "Icon.CopyAsImage")
        {
        }
    }

    public sealed class ConnectDeviceToolbarViewModel : ToolViewModelBase
    {
        public ConnectDeviceToolbarViewModel()
            : base("Toolbars.ConnectDevice.Label", "Icon.ConnectDevice")
        {
        }
    }

    public sealed class NotesToolbarViewModel : ToolViewModelBase
    {
        public NotesToolbarViewModel()
            : base("Toolbars.Notes.Label", "Icon.Notes")
        {
        }
    }

    public sealed class ConnectDetectToolbarViewModel : ToolViewModelBase
    {
        public ConnectDetectToolbarViewModel()
            : base("Toolbars.ConnectDetect.Label", "Icon.ConnectDetect")
        {
        }
    }

    public sealed class HelpToolbarViewModel : ToolViewModelBase
    {
        public HelpToolbarViewModel()
            : base("Toolbars.Help.Label", "Icon.Help")
        {
        }
    }

    public sealed class WaveformLibraryToolbarViewModel : ToolViewModelBase
    {
        public WaveformLibraryToolbarViewModel()
            : base("Toolbars.WaveformLibrary.Label", "Icon.WaveformLibrary")
        {
        }
    }

    public sealed class AutoSetupToolbarViewModel : ToolViewModelBase
    {
        public AutoSetupToolbarViewModel()
            : base("Toolbars.AutoSetup.Label", "Icon.AutoSetup")
        {
        }
    }

    public sealed class MathChannelsToolbarViewModel : ToolViewModelBase
    {
        public MathChannelsToolbarViewModel()
            : base("Toolbars.MathChannels.Label", "Icon.MathChannels")
        {
        }
    }

    public sealed class MeasurementsToolbarViewModel : ToolViewModelBase
    {
        public MeasurementsToolbarViewModel()
            : base("Toolbars.Measurements.Label", "Icon.Measurements")
        {
        }
    }

    public sealed class ReferenceWaveformToolbarViewModel : ToolViewModelBase
    {
        public ReferenceWaveformToolbarViewModel()
            : base("Toolbars.ReferenceWaveform.Label", "Icon.ReferenceWaveform")
        {
        }
    }

    public sealed class ResetConfigurationToolbarViewModel : ToolViewModelBase
    {
        public ResetConfigurationToolbarViewModel()
            : base("Toolbars.ResetConfiguration.Label", "Icon.ResetConfiguration")
        {
        }
    }

    public sealed class DefaultSetupToolbarViewModel : ToolViewModelBase
    {
        public DefaultSetupToolbarViewModel()
            : base("Toolbars.DefaultSetup.Label", "Icon.DefaultSetup")
        {
        }
    }

    public sealed class MasksToolbarViewModel : ToolViewModelBase
    {
        public MasksToolbarViewModel()
            : base("Toolbars.Masks.Label", "Icon.Masks")
        {
        }
    }

    public sealed class SerialDecodingToolbarViewModel : ToolViewModelBase
    {
        public SerialDecodingToolbarViewModel()
            : base("Toolbars.SerialDecoding.Label", "Icon.SerialDecoding")
        {
        }
    }

    public sealed class ViewportsToolbarViewModel : ToolViewModelBase
    {
        public ViewportsToolbarViewModel()
            : base("Toolbars.Viewports.Label", "Icon.Viewports")
        {
        }
    }

    public sealed class InstrumentsToolbarViewModel : ToolViewModelBase
    {
        public InstrumentsToolbarViewModel()
            : base("Toolbars.Instruments.Label", "Icon.Instruments")
        {
        }
    }

    public sealed class RulersToolbarViewModel : ToolViewModelBase
    {
        public RulersToolbarViewModel()
            : base("Toolbars.Rulers.Label", "Icon.Rulers")
        {
        }
    }

    public sealed class VehicleDetailsToolbarViewModel : ToolViewModelBase
    {
        public VehicleDetailsToolbarViewModel()
            : base("Toolbars.VehicleDetails.Label", "Icon.VehicleDetails")
        {
        }
    }

    public sealed class SaveDialogToolbarViewModel : ToolViewModelBase
    {
        public SaveDialogToolbarViewModel()
            : base("Toolbars.SaveDialog.Label", "Icon.SaveDialog")
        {
        }
    }

    public sealed class ChannelLabelsToolbarViewModel : ToolViewModelBase
    {
        public ChannelLabelsToolbarViewModel()
            : base("Toolbars.ChannelLabels.Label", "Icon.ChannelLabels")
        {
        }
    }

    public sealed class FullscreenModeToolbarViewModel : ToolViewModelBase
    {
        public FullscreenModeToolbarViewModel()
            : base("Toolbars.FullscreenMode.Label", "Icon.FullscreenMode")
        {
        }
    }

    public sealed class ActionsToolbarViewModel : ToolViewModelBase
    {
        public ActionsToolbarViewModel()
            : base("Toolbars.Actions.Label", "Icon.Actions")
        {
        }
    }

    public sealed class DeepMeasureToolbarViewModel : ToolViewModelBase
    {
        public DeepMeasureToolbarViewModel()
            : base("Toolbars.DeepMeasure.Label", "Icon.DeepMeasure")
        {
        }
    }

    public sealed class WaveformManagerToolbarViewModel : ToolViewModelBase
    {
        public WaveformManagerToolbarViewModel()
            : base("Toolbars.WaveformManager.Label", "Icon.WaveformManager")
        {
        }
    }

    public sealed class SetupWizardToolbarViewModel : ToolViewModelBase
    {
        public SetupWizardToolbarViewModel()
            : base("Toolbars.SetupWizard.Label", "Icon.SetupWizard")
        {
        }
    }

    public sealed class VelbebexAiToolbarViewModel : ToolViewModelBase
    {
        public VelbebexAiToolbarViewModel()
            : base("Toolbars.VelbebexAi.Label", "Icon.VelbebexAi")
        {
        }
    }
}

namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>The "more tools" item of the tools panel.</summary>
    public sealed class MoreToolsToolsPanelViewModel : ToolViewModelBase
    {
        /// <summary>
        /// Uses the same label and icon ids as the toolbar's more-tools button, but it is a
        /// separate instance with its own enabled, favourite and action state.
        /// </summary>
        public MoreToolsToolsPanelViewModel()
            : base("Toolbars.MoreTools.Label", "Icon.MoreTools")
        {
        }
    }

    /// <summary>Places a text annotation on the graph.</summary>
    public sealed class AnnotationsToolsPanelViewModel : ToolViewModelBase
    {
        public AnnotationsToolsPanelViewModel()
            : base("Toolbars.Annotations.Label", "Icon.Annotations")
        {
        }
    }

    public sealed class GuidedTestsToolsPanelViewModel : ToolViewModelBase
    {
        public GuidedTestsToolsPanelViewModel()
            : base("Toolbars.GuidedTest.Label", "Icon.GuidedTests")
        {
        }
    }

    public sealed class MeasurementsToolsPanelViewModel : ToolViewModelBase
    {
        /// <summary>
        /// Its label comes from the TextsStats.Label resource, while its icon is the same one the
        /// toolbar measurements tool uses.
        /// </summary>
        public MeasurementsToolsPanelViewModel()
            : base("TextsStats.Label", "Icon.Measurements")
        {
        }
    }
}

namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    using Velbebex.ViewModels.MoreTools;

    /// <summary>A group of tools in the "more tools" options panel.</summary>
    public sealed class MoreToolsGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// The params array is copied into a new observable collection, so a call with no tools
        /// yields an empty group. The tool objects themselves are not copied, so one instance may
        /// appear in several groups and in the tools panel while sharing its state.
        /// </summary>
        public MoreToolsGroupViewModel(string titleResourceId, params ToolViewModelBase[] tools)
        {
            TitleResourceId = titleResourceId;
            Tools = new ObservableCollection<ToolViewModelBase>(tools);
        }

        public string TitleResourceId { get; }

        public ObservableCollection<ToolViewModelBase> Tools { get; }
    }
}
