/*
 * Wraps a WPF SaveFileDialog for CSV export, seeding its starting folder and file name from the
 * view model's FilePath; the base class then shows it and hands the chosen path back to the same
 * view model.
 */
using Microsoft.Win32;
using Velbebex.Common.Types.File;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;
using System.IO;

// ReSharper disable once CheckNamespace
namespace Converters;

internal sealed class ExportDecoderSaveFileDialog : FileDialogBase, ISaveFileDialog
{
    private readonly SaveFileDialog _saveFileDialog = new SaveFileDialog();

    public ExportDecoderSaveFileDialog(ExportDecoderActionDialogViewModel viewModel) : base(viewModel)
    {
        // The base class field must be set first, because every base property and the option
        // helpers below write through it.
        dialog = _saveFileDialog;

        FileDialogs.SetCommonOptions(this, null);

        // A blank path yields no directory, and a folder that no longer exists is skipped below.
        // For example, C:\out\a.csv gives C:\out and a.csv.
        var directory = string.IsNullOrWhiteSpace(viewModel.FilePath) ? null : Path.GetDirectoryName(viewModel.FilePath);
        var fileName = Path.GetFileName(viewModel.FilePath);

        FileDialogs.SetSaveOptions(this, SaveFilters.Csv, null);

        if (directory != null && Directory.Exists(directory))
        {
            InitialDirectory = directory;
        }
        // Path.GetFileName returns null only for a null FilePath; an empty path still sets an
        // empty file name.
        if (fileName != null)
        {
            FileName = fileName;
        }
    }

    public bool CreatePrompt
    {
        get => this._saveFileDialog.CreatePrompt;
        set => this._saveFileDialog.CreatePrompt = value;
    }

    public bool OverwritePrompt
    {
        get => this._saveFileDialog.OverwritePrompt;
        set => this._saveFileDialog.OverwritePrompt = value;
    }
}
