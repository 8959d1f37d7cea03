/*
 * Wraps a save-file dialog for a SaveDialogViewModel: the base class receives the dialog, common
 * options are applied, and then save options with a filter set chosen by the view model. The two
 * prompt properties pass through to the wrapped dialog.
 */
using System;
using Microsoft.Win32;
using Velbebex.Common.Types.File;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
namespace Converters;

internal sealed class SaveDialogAdapter : FileDialogBase, ISaveFileDialog, IFileDialog, IShowFileDialog, IDisposable
  {
    private readonly SaveFileDialog saveFileDialog = new SaveFileDialog();

    public SaveDialogAdapter(SaveDialogViewModel saveDialogViewModel)
      : base(saveDialogViewModel)
    {
      this.dialog = this.saveFileDialog;
      FileDialogs.SetCommonOptions(this);
      // A read-only view model limits the choice to the garrario filters; otherwise all filters
      // are offered.
      SaveFilters openFileDialog = saveDialogViewModel.IsReadOnly ? SaveFilters.garrario : SaveFilters.all;
      FileDialogs.SetSaveOptions(this, openFileDialog);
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
