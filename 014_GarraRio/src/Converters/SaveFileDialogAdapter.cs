/*
 * Wraps the WPF save-file dialog for a save view model whose type is generic over a
 * file-dimensions parameter. The constructor hands the dialog to the base class, applies the save
 * and common options, and then sets the starting directory. The two prompt properties read and
 * write the wrapped dialog directly.
 */
using System.IO;
using Microsoft.Win32;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;

using Velbebex.ViewModels.Dialogs.File;

namespace Converters;

    internal sealed class SaveFileDialogAdapter<TFileDimensions> : FileDialogBase, ISaveFileDialog

    {
        private readonly Microsoft.Win32.SaveFileDialog _dialog;

        public SaveFileDialogAdapter(SelectFileSaveDialogViewModel<TFileDimensions> viewModel) : base(viewModel)
        {
            _dialog = new Microsoft.Win32.SaveFileDialog();
            dialog = _dialog;
            FileDialogs.SetSaveOptions(this, viewModel.Filter);
            FileDialogs.SetCommonOptions(this);
            this.InitialDirectory = viewModel.Directory;
        }

        /// <summary>
        /// These properties go straight to the wrapped dialog, so an assignment made after
        /// construction replaces any value set during construction.
        /// </summary>
        public bool CreatePrompt
        {
            get { return _dialog.CreatePrompt; }
            set { _dialog.CreatePrompt = value; }
        }

        public bool OverwritePrompt
        {
            get { return _dialog.OverwritePrompt; }
            set { _dialog.OverwritePrompt = value; }
        }

    }
