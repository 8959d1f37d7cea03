/*
 * Picks the DataTemplate for each favourites toolbar item from the run-time type of its view
 * model. The templates are plain settable properties, so they must be filled in from outside,
 * usually in markup, before WPF calls SelectTemplate for each item. The selector keeps no other
 * state and ignores the container argument.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Toolbars
{
  /// <summary>
  /// Each template property starts as null, so an item whose arm points at an unassigned property
  /// gets null back rather than an exception.
  /// </summary>
  internal sealed class FavouritesToolBarItemTemplateSelector : DataTemplateSelector
  {
    public DataTemplate AboutTemplate { get; set; }

    public DataTemplate SendFeedbackTemplate { get; set; }

    public DataTemplate SettingsTemplate { get; set; }

    public DataTemplate GuidedTestsTemplate { get; set; }

    public DataTemplate OpenDialogTemplate { get; set; }

    public DataTemplate PrintTemplate { get; set; }

    public DataTemplate CopyAsTextTemplate { get; set; }

    public DataTemplate CopyAsImageTemplate { get; set; }

    public DataTemplate ConnectDeviceTemplate { get; set; }

    public DataTemplate NotesTemplate { get; set; }

    public DataTemplate ConnectDetectTemplate { get; set; }

    public DataTemplate HelpTemplate { get; set; }

    public DataTemplate WaveformLibraryTemplate { get; set; }

    public DataTemplate AutoSetupTemplate { get; set; }

    public DataTemplate MathChannelsTemplate { get; set; }

    public DataTemplate MeasurementsTemplate { get; set; }

    public DataTemplate ReferenceWaveformTemplate { get; set; }

    public DataTemplate ResetConfigTemplate { get; set; }

    public DataTemplate DefaultSetupTemplate { get; set; }

    public DataTemplate MasksTemplate { get; set; }
    public DataTemplate SerialDecodingTemplate { get; set; }

    public DataTemplate UnusedTemplate { get; set; }

    public DataTemplate ViewportsTemplate { get; set; }

    public DataTemplate InstrumentsTemplate { get; set; }

    public DataTemplate RulersTemplate { get; set; }

    /// <summary>
    /// Returned for SaveDialogToolbarViewModel items; property names do not always mirror the view
    /// model names, as here and with ResetConfigTemplate for ResetConfigurationToolbarViewModel.
    /// </summary>
    public DataTemplate SaveProcessTemplate { get; set; }

    public DataTemplate ChannelLabelsTemplate { get; set; }

    public DataTemplate VehicleDetailsTemplate { get; set; }

    public DataTemplate FullscreenModeTemplate { get; set; }

    public DataTemplate ActionsTemplate { get; set; }

    public DataTemplate DeepMeasureTemplate { get; set; }

    public DataTemplate WaveformManagerTemplate { get; set; }

    public DataTemplate SetupWizardTemplate { get; set; }

    public DataTemplate VelbebexAiTemplate { get; set; }

    /// <summary>
    /// Returns whatever template object the matching property currently holds; nothing is created
    /// or copied here.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // Arms are type patterns tried top to bottom, so an item whose type derives from more than
      // one listed type takes the first matching arm; otherwise order does not matter. A null item
      // matches no type pattern and, like any unlisted type, reaches the discard arm, which throws
      // ArgumentOutOfRangeException. A new toolbar view model type therefore needs both a new
      // property and a new arm here.
      return item switch
      {
        AboutToolbarViewModel => AboutTemplate,
        SendFeedbackToolbarViewModel => SendFeedbackTemplate,
        SettingsToolbarViewModel => SettingsTemplate,
        GuidedTestsToolbarViewModel => GuidedTestsTemplate,
        OpenDialogToolbarViewModel => OpenDialogTemplate,
        PrintToolbarViewModel => PrintTemplate,
        CopyAsTextToolbarViewModel => CopyAsTextTemplate,
        CopyAsImageToolbarViewModel => CopyAsImageTemplate,
        ConnectDeviceToolbarViewModel => ConnectDeviceTemplate,
        NotesToolbarViewModel => NotesTemplate,
        ConnectDetectToolbarViewModel => ConnectDetectTemplate,
        HelpToolbarViewModel => HelpTemplate,
        WaveformLibraryToolbarViewModel => WaveformLibraryTemplate,
        AutoSetupToolbarViewModel => AutoSetupTemplate,
        MathChannelsToolbarViewModel => MathChannelsTemplate,
        MeasurementsToolbarViewModel => MeasurementsTemplate,
        ReferenceWaveformToolbarViewModel => ReferenceWaveformTemplate,
        ResetConfigurationToolbarViewModel => ResetConfigTemplate,
        DefaultSetupToolbarViewModel => DefaultSetupTemplate,
        MasksToolbarViewModel => MasksTemplate,
        SerialDecodingToolbarViewModel => SerialDecodingTemplate,
        ViewportsToolbarViewModel => ViewportsTemplate,
        InstrumentsToolbarViewModel => InstrumentsTemplate,
        RulersToolbarViewModel => RulersTemplate,
        VehicleDetailsToolbarViewModel => VehicleDetailsTemplate,
        SaveDialogToolbarViewModel => SaveProcessTemplate,
        ChannelLabelsToolbarViewModel => ChannelLabelsTemplate,
        FullscreenModeToolbarViewModel => FullscreenModeTemplate,
        ActionsToolbarViewModel => ActionsTemplate,
        DeepMeasureToolbarViewModel => DeepMeasureTemplate,
        WaveformManagerToolbarViewModel => WaveformManagerTemplate,
        SetupWizardToolbarViewModel => SetupWizardTemplate,
        VelbebexAiToolbarViewModel => VelbebexAiTemplate,
        _ => throw new ArgumentOutOfRangeException(),
      };
    }
  }
}
