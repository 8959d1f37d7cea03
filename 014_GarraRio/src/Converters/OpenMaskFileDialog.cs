/*
 * Open dialog for mask templates: after the base setup it applies the mask-template options and
 * takes the starting folder from the view model.
 */
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
namespace Converters;

/// <summary>
/// Open dialog for serial-decoding templates: after the base setup it applies the template options
/// and takes the starting folder from the view model.
/// </summary>
internal sealed class OpenMaskFileDialog : OpenFileDialogBase
  {
    public OpenMaskFileDialog(OpenMaskFileDialogViewModel openFileDialogViewModel)
      : base(openFileDialogViewModel)
    {
      FileDialogs.SetOpenMasksTemplateOptions(this);
      this.dialog.InitialDirectory = openFileDialogViewModel.InitialDirectory;
    }
  }
