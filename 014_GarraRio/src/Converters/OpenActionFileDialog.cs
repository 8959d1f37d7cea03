/*
 * Open dialog whose default extension is chosen by the view model's file category. Its starting
 * folder and file name are split from the view model's FilePath.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
namespace Converters;

internal sealed class OpenActionFileDialog : OpenFileDialogBase
  {
    /// <summary>
    /// Only Binary and Library have entries. Any other category makes the lookup in the constructor
    /// throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<FileCategory, string> DefaultExtensions = new Dictionary<FileCategory, string>()
    {
      {
        FileCategory.Binary,
        ".pssettings"
      },
      {
        FileCategory.Library,
        ".serialcfg"
      }
    };

    public OpenActionFileDialog(OpenActionDialogViewModel openActionDialogViewModel)
      : base(openActionDialogViewModel)
    {
      // The base constructor already applied open options with no extension; this applies them
      // again with the category's extension.
      FileDialogs.SetOpenOptions(this, OpenActionFileDialog.DefaultExtensions[openActionDialogViewModel.Category]);
      string directory = Path.GetDirectoryName(openActionDialogViewModel.FilePath);
      string fileName = Path.GetFileName(openActionDialogViewModel.FilePath);
      if (directory != null)
        this.InitialDirectory = directory;
      if (fileName != null)
        this.FileName = fileName;
    }
  }
