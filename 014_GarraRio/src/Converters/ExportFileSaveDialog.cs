/*
 * Save dialog for general exports whose filter and starting folder come directly from the view
 * model. The base class shows it and writes the result back.
 */
using Microsoft.Win32;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

// ReSharper disable once CheckNamespace
namespace Converters;

internal sealed class ExportFileSaveDialog : FileDialogBase, ISaveFileDialog
{
    public ExportFileSaveDialog(ExportFileDialogViewModel viewModel) : base(viewModel)
    {
        dialog = new SaveFileDialog();

        FileDialogs.SetSaveOptions(this, viewModel.Filter, viewModel.InitialDirectory);
        // Set again after the option helper, so the dialog ends up holding the view model's
        // InitialDirectory.
        dialog.InitialDirectory = viewModel.InitialDirectory;
    }

    public bool CreatePrompt
    {
        get => this._createPrompt;
        set => this._createPrompt = value;
    }

    public bool OverwritePrompt
    {
        get => this._overwritePrompt;
        set => this._overwritePrompt = value;
    }

    private bool _createPrompt;
    private bool _overwritePrompt;
}
