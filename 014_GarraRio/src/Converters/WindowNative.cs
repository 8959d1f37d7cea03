/*
 * Wraps the user32 window-long and placement calls so that callers get failures as a
 * Win32Exception instead of checking return codes. SetWindowLongSafe picks the 32- or 64-bit entry
 * point by process bitness, and GetWindowPlacementChecked throws when the placement cannot be
 * read.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

using HandleRef = System.Runtime.InteropServices.HandleRef;

namespace Converters;

internal sealed class WindowNative
{
    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

    //# SetWindowLongPtr
    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
    static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

    //# SetWindowLong
    [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
    static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
    public static extern void SetLastError(int error);

    //# GetWindowPlacement
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetWindowPlacement", SetLastError = true)]
    static extern bool GetWindowPlacement(HandleRef hWnd, ref LayoutMetrics lpwndpl);

    //# Minimize, maximize or restore a window.
    [DllImport("User32.dll", EntryPoint = "ShowWindow", SetLastError = true)]
    public static extern bool ShowWindow(HandleRef hWnd, int nCmdShow);

    //# SetWindowLongPtr
    public static IntPtr SetWindowLongSafe(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
    {
        // SetWindowLong returns zero both on failure and when the previous value was zero. The
        // error code is therefore cleared first, and only a zero result with a nonzero error
        // afterwards counts as a failure.
        SetLastError(0);

        IntPtr result;
        int lastError;

        // In a 32-bit process the value is cut to an int for SetWindowLong, while a 64-bit process
        // passes the full pointer to SetWindowLongPtr.
        if (IntPtr.Size == 4)
        {
            int num = SetWindowLong(hWnd, nIndex, IntToInt32(dwNewLong));

            result = new IntPtr(num);

            // Read right after the call, before any other interop can overwrite the thread's last
            // error.
            lastError = Marshal.GetLastWin32Error();
        }
        else
        {
            result = SetWindowLongPtr(hWnd, nIndex, dwNewLong);

            lastError = Marshal.GetLastWin32Error();
        }

        if ((result == IntPtr.Zero) && lastError != 0)
        {
            throw new Win32Exception(lastError);
        }

        return result;
    }

    /// <summary>
    /// In the default unchecked context the cast keeps only the low 32 bits of the value.
    /// </summary>
    private static int IntToInt32(IntPtr value)
    {
        return (int)value.ToInt64();
    }

    //# Retrieves the show state and the restored (normal), minimized, and maximized positions of a specified window.
    [SecurityCritical, SecuritySafeCritical]
    public static void GetWindowPlacementChecked(HandleRef hWnd, ref LayoutMetrics lpwndpl)
    {
        if (!GetWindowPlacement(hWnd, ref lpwndpl))
        {
            throw new Win32Exception(StringTable.GetString(54979));
        }
    }
}
