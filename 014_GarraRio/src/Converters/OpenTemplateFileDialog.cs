using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
namespace Converters;

internal sealed class OpenTemplateFileDialog : OpenFileDialogBase
  {
    public OpenTemplateFileDialog(OpenTemplateFileDialogViewModel openFileDialogViewModel)
      : base(openFileDialogViewModel)
    {
      FileDialogs.SetOpenSerialDecodingTemplateOptions(this);
      // Assigned last so the view model's directory overrides any set by the helper above.
      this.dialog.InitialDirectory = openFileDialogViewModel.InitialDirectory;
    }
  }
