/*
 * Declares P/Invoke entry points into user32.dll. EnumWindows walks the top-level windows through
 * an EnumWindowsProc callback. FindWindowEx and GetParent move between child and parent windows,
 * GetWindowText copies a caption into a caller-sized StringBuilder, and SendMessage sends a
 * message with a string lParam.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Converters
{
    /// <summary>The user32 calls with which the file dialogs find and relabel a button of a native dialog.</summary>
    internal static class User32_FileIO
    {
        internal delegate bool EnumWindowsProc(int hwnd, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

        /// <summary>
        /// CharSet.Unicode marshals the strings as UTF-16.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);
    }
}
