/*
 * Shared base for the open dialogs: it hands an OpenFileDialog to FileDialogBase and applies
 * common options and open options with no default extension. Subclasses then add their own
 * settings on top.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
namespace Converters;

internal class OpenFileDialogBase : FileDialogBase, IOpenFileDialog, IFileDialog, IShowFileDialog, IDisposable
  {
    private readonly OpenFileDialog openFileDialog = new OpenFileDialog();

    public OpenFileDialogBase(FileDialogViewModelBase openFileDialogViewModel)
      : base(openFileDialogViewModel)
    {
      this.dialog = this.openFileDialog;
      FileDialogs.SetCommonOptions(this);
      FileDialogs.SetOpenOptions(this, null);
    }

    public bool Multiselect
    {
      set => this.openFileDialog.Multiselect = value;
    }

    public bool ShowReadOnly
    {
      set => this.openFileDialog.ShowReadOnly = value;
    }

    /// <summary>
    /// The returned stream comes from the wrapped OpenFileDialog for the selected file, and the
    /// caller must dispose it.
    /// </summary>
    public Stream OpenFile() => this.openFileDialog.OpenFile();
  }
