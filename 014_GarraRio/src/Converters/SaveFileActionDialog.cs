/*
 * Wraps a save-file dialog whose filters come from the view model. The view model's FilePath is
 * split into starting folder and file name after common options are set. OverwritePrompt and
 * CreatePrompt pass through to the wrapped dialog.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
namespace Converters;

internal sealed class SaveFileActionDialog : FileDialogBase, ISaveFileDialog, IFileDialog, IShowFileDialog, IDisposable
  {
    private readonly SaveFileDialog saveFileDialog = new SaveFileDialog();

    public SaveFileActionDialog(SaveFileActionDialogViewModel saveFileActionDialogViewModel)
      : base(saveFileActionDialogViewModel)
    {
      this.dialog = this.saveFileDialog;
      FileDialogs.SetCommonOptions(this);
      string directory = Path.GetDirectoryName(saveFileActionDialogViewModel.FilePath);
      string fileName = Path.GetFileName(saveFileActionDialogViewModel.FilePath);
      FileDialogs.SetSaveOptions(this, saveFileActionDialogViewModel.Filters);
      // A null directory, from a null or root path, leaves InitialDirectory unchanged.
      if (directory != null)
        this.InitialDirectory = directory;
      // The file name is assigned even when it is null, which happens when FilePath is null.
      this.FileName = fileName;
    }

    public bool OverwritePrompt
    {
      get => this.saveFileDialog.OverwritePrompt;
      set => this.saveFileDialog.OverwritePrompt = value;
    }

    public bool CreatePrompt
    {
      get => this.saveFileDialog.CreatePrompt;
      set => this.saveFileDialog.CreatePrompt = value;
    }
  }
