using Microsoft.Win32;
using System;
using System.Reactive.Disposables;
using System.Text;
using System.Windows.Interop;

namespace Converters;

/// <summary>
/// Helpers that change the text of a button on a native file dialog, driven by the window hook of
/// the dialog's owner.
/// </summary>
internal static class FileDialogExtensions
{
    public static IDisposable AttachButtonHook(this FileDialog dialog, HwndSource source, string findText, string setText)
    {
        // The title is read at this point, so it must be set before the hook is attached.
        return SetUpButtonHook(source, dialog.Title, findText, setText);
    }

    /// <summary>
    /// Hooks the messages of <paramref name="source"/> and, on each matching message, sends the given text to the button
    /// with the target text on the native dialog window owned by the source.
    /// </summary>
    /// <param name="source">The HwndSource that owns the native dialog window.</param>
    /// <param name="dialogTitle">The title of the native dialog window that contains the button.</param>
    /// <param name="findText">The text of the button to look for.</param>
    /// <param name="setText">The text sent to the button.</param>
    /// <returns>A disposable that removes the hook.</returns>
    static IDisposable SetUpButtonHook(HwndSource source, string dialogTitle, string findText, string setText)
    {
        IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only this message number starts the search. The hook returns zero and leaves handled
            // false, so every message still goes on to normal processing.
            if (msg == 178)
            {
                BindCustomButtonClickBehaviour(source, dialogTitle, findText, setText);
            }
            return IntPtr.Zero;
        }

        // The hook stays active until the returned disposable is disposed.
        source.AddHook(HookProc);

        return Disposable.Create(() => source.RemoveHook(HookProc));
    }

    /// <summary>
    /// Finds the button with the given text on the native dialog window and sends it a message with the given text.
    /// </summary>
    /// <param name="source">The window that owns the native dialog window.</param>
    /// <param name="windowTitle">The title of the native dialog window that contains the button.</param>
    /// <param name="findText">The text of the button to look for.</param>
    /// <param name="setText">The text sent to the button.</param>
    static void BindCustomButtonClickBehaviour(IWin32Window source, string windowTitle, string findText, string setText)
    {
        // Get parent window.
        var hwndFileDlg_ = GetParentWindowHwnd(source, windowTitle);
        // If no owned window with this title exists yet, nothing is done; the next matching
        // message tries again.
        if (hwndFileDlg_ == IntPtr.Zero)
        {
            return;
        }

        // Locate the native button on the dialog.
        var hwndNativeBtn_ = User32_FileIO.FindWindowEx(hwndFileDlg_, IntPtr.Zero, "Button", findText);
        if (hwndNativeBtn_ == IntPtr.Zero)
        {
            return;
        }

        // Sent synchronously, so this returns only after the button has handled the message.
        User32_FileIO.SendMessage(hwndNativeBtn_, 0x000C, IntPtr.Zero, setText);
    }

    /// <summary>
    /// Gets the parent window.
    /// </summary>
    /// <param name="source">The IWin32Window containing the parent</param>
    /// <param name="windowTitle">The title of the parent we are looking for.</param>
    /// <returns>IntPtr.Zero if no parent window is found, otherwise a handle to the parent window.</returns>
    private static IntPtr GetParentWindowHwnd(IWin32Window source, string windowTitle)
    {
        var parentHwnd = IntPtr.Zero;
        // Walks the top-level windows and stops at the first one owned by source whose title
        // matches exactly, with case-sensitive comparison.
        User32_FileIO.EnumWindows((hwnd, lParam) =>
        {
            IntPtr parent = new IntPtr(hwnd);

            if (User32_FileIO.GetParent(parent) != source.Handle)
            {
                return true; // Window is not owned by the source, so keep looking.
            }

            // Titles longer than 255 characters are cut off and therefore never match.
            StringBuilder stringBuilder = new StringBuilder(256);

            User32_FileIO.GetWindowText(parent, stringBuilder, 256);
            
            if (stringBuilder.ToString().Equals(windowTitle) == false)
            {
                return true; // Not the title of the window, so keep looking.
            }

            parentHwnd = parent;
            return false;
        }, IntPtr.Zero);

        return parentHwnd;
    }
}
