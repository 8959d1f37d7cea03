using System;

namespace Velbebex.Interfaces.UI
{
    /// <summary>The answer of a dialog.</summary>
    public enum DialogResult
    {
        None,
        Ok,
        Cancel,
    }

    /// <summary>A file-save dialog.</summary>
    public interface ISaveFileDialog : IDisposable
    {
        string Filter { get; set; }

        string InitialDirectory { get; set; }

        string FileName { get; set; }

        /// <summary>Shows the dialog over <paramref name="owner"/> (a window, or the control that raised the event).</summary>
        DialogResult ShowDialog(object owner);
    }

    /// <summary>Makes the dialogs of the user interface in use.</summary>
    public interface IViewLocator
    {
        ISaveFileDialog GetSaveFileDialog();
    }

    /// <summary>Shows message boxes.</summary>
    public interface IMessageBoxService
    {
    }
}
