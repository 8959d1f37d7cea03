/*
 * Gives the user-interface code the WinForms dialogs it asks for through IViewLocator. Each call
 * to GetSaveFileDialog wraps a new SaveFileDialog whose properties pass straight through, and the
 * caller owns and disposes it.
 */
using System.Windows.Forms;
using Velbebex.Interfaces.UI;

namespace Velbebex.Common.Controls
{
    /// <summary>
    /// Makes the WinForms dialogs.
    /// </summary>
    public class WinFormsViewLocator : IViewLocator
    {
        public ISaveFileDialog GetSaveFileDialog()
        {
            return new WinFormsSaveFileDialog();
        }

        private sealed class WinFormsSaveFileDialog : ISaveFileDialog
        {
            private readonly SaveFileDialog dialog = new SaveFileDialog();

            public string Filter
            {
                get => dialog.Filter;
                set => dialog.Filter = value;
            }

            public string InitialDirectory
            {
                get => dialog.InitialDirectory;
                set => dialog.InitialDirectory = value;
            }

            public string FileName
            {
                get => dialog.FileName;
                set => dialog.FileName = value;
            }

            public Velbebex.Interfaces.UI.DialogResult ShowDialog(object owner)
            {
                // The owner may be a control rather than a window, so the dialog is parented to
                // that control's form; with any other owner, or a control not on a form, it shows
                // unparented.
                var window = (owner as Control)?.FindForm();
                var result = window == null ? dialog.ShowDialog() : dialog.ShowDialog(window);
                // Every WinForms result but OK comes back as Cancel.
                return result == System.Windows.Forms.DialogResult.OK ? Velbebex.Interfaces.UI.DialogResult.Ok : Velbebex.Interfaces.UI.DialogResult.Cancel;
            }

            public void Dispose()
            {
                // Disposing the wrapper disposes the wrapped dialog.
                dialog.Dispose();
            }
        }
    }
}

namespace Velbebex.Common.Controls.Dialogs
{
    /// <summary>
    /// Shows WinForms message boxes.
    /// </summary>
    public class MessageBoxService : IMessageBoxService
    {
    }
}
