namespace MelnoZa.Common;

using System.Windows.Forms;
using MessageBox = Velbebex.Common.Controls.Skinned.MessageBox;

/// <summary>Utility to help decrease bloat in Dialogs.</summary>
public static class DialogUtilities
{
    /// <summary>
    /// Displays a message box in front of the specified object and with the specified text, caption, buttons, icon, and
    /// default button. Also displays a checkbox labeled [Do not show this message again].
    /// </summary>
    /// <param name="text">The text to display in the message box.</param>
    /// <param name="messageBoxButtons">One of the MessageBoxButton values that specifies which buttons to display in the message box.</param>
    /// <param name="defaultButtonIndex">A MessageBoxDefaultButton value that specifies the default button for the message box.</param>
    /// <param name="checkBoxText">Check box text.</param>
    /// <param name="checkBoxInitiallyChecked">Initial check state.</param>
    /// <param name="checkBoxFinallyChecked">Check state when closed.</param>
    /// <param name="icon">The MessageBoxIcon value that specifies which icon to display in the message box.</param>
    /// <param name="caption">The text to display in the title bar of the message box.</param>
    /// <param name="formStartPosition">Form start position.</param>
    /// <returns>Message box result.</returns>
    public static DialogResult ShowMessageBoxWithDoNotShowThisAgainOption(string text, MessageBoxButtons messageBoxButtons, MessageBoxDefaultButton defaultButtonIndex, string checkBoxText, bool checkBoxInitiallyChecked, out bool checkBoxFinallyChecked, MessageBoxIcon icon = MessageBoxIcon.Question, string? caption = null, FormStartPosition formStartPosition = FormStartPosition.CenterParent)
    {
        // Without a caption argument, the title bar shows the application's product name.
        caption ??= Application.ProductName;

        using MessageBox mb = new MessageBox(text, caption, messageBoxButtons, icon, defaultButtonIndex, checkBoxText, checkBoxInitiallyChecked, null) { StartPosition = formStartPosition };
        // ShowDialog blocks until the user closes the box.
        var result = mb.ShowDialog();
        // The checkbox state is read whichever button closed the box, including Cancel. It must be
        // read here, before the using declaration disposes the box at the end of the method.
        checkBoxFinallyChecked = mb.Checked;

        return result;
    }
}
