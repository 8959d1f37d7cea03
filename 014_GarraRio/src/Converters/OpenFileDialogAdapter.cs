/*
 * Wraps the WPF open-file dialog so that a file-selection view model can set it up and run it. The
 * constructor copies the view model's directory, filter and multi-select choice onto the dialog,
 * and the chosen file can then be opened as a stream.
 */
using System.IO;
using Microsoft.Win32;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

namespace Converters;

    internal sealed class OpenFileDialogAdapter : FileDialogBase, IOpenFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog _dialog = new();

        public OpenFileDialogAdapter(SelectFileOpenDialogViewModel viewModel) : base(viewModel)
        {
            // The wrapped dialog is assigned first, so the option and InitialDirectory calls below
            // act on a dialog that is already in place.
            dialog = _dialog;
            this.InitialDirectory = viewModel.Directory;
            FileDialogs.SetOpenOptions(this, viewModel.Filter);
            FileDialogs.SetCommonOptions(this);
            this.Multiselect = viewModel.IsMultiSelect;
        }

        public bool Multiselect { set => _dialog.Multiselect = value; }

        public bool ShowReadOnly { set => _dialog.ShowReadOnly = value; }

        public Stream OpenFile() => _dialog.OpenFile();
    }
