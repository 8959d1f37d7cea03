/*
 * Wraps a save-file dialog for a measurement-logging file. The base class receives the dialog,
 * common options and save options with the ppcsv filters are applied, and the view model's
 * FilePath is split into starting folder and file name. OverwritePrompt and CreatePrompt read and
 * write the wrapped dialog directly.
 */
using System;
using System.IO;
using Config;
using Microsoft.Win32;
using Velbebex.Common.Types.File;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
namespace Converters;

internal sealed class MeasurementsLoggingSaveDialog : FileDialogBase, ISaveFileDialog, IFileDialog, IShowFileDialog, IDisposable
  {
    private readonly SaveFileDialog saveFileDialog = new SaveFileDialog();

    public MeasurementsLoggingSaveDialog(MeasurementsLoggingFilePathDialogViewModel viewModel)
      : base(viewModel)
    {
      this.dialog = this.saveFileDialog;
      FileDialogs.SetCommonOptions(this);
      string directory = Path.GetDirectoryName(viewModel.FilePath);
      string fileName = Path.GetFileName(viewModel.FilePath);
      FileDialogs.SetSaveOptions(this, SaveFilters.ppcsv);
      // Path.GetDirectoryName gives null for a null or root path, and Path.GetFileName gives null
      // for a null path. In those cases the values already set stay in place.
      if (directory != null)
        this.InitialDirectory = directory;
      if (fileName != null)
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
