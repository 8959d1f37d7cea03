/*
 * A window that can append or clear text and show message boxes, including yes/no prompts.
 */
using System.Windows.Forms;

namespace PropshaftBalancing.Controls
{
    public interface IBalanceUIControl : IWin32Window
    {
        void AddText(string input);

        void ClearText();

        void ShowMessageBox(string text, string caption);

        bool ShowMessageBoxYesNo(string text, string caption);
    }
}
