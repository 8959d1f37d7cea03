/*
 * Declares the user32 imports for screen metrics, system parameters and monitor lookup, along with
 * the two structures they fill. WindowExtensions.GetWindowPosition uses them to find the work area
 * of a maximized window.
 */
using System;
using System.Runtime.InteropServices;

namespace Converters;

internal static class NativeMethods
{
    [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
    public static extern int GetSystemMetrics(int nIndex);

    [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
    public static extern bool SystemParametersInfo(int uiAction, int uiParam, ref NativeRect pvParam, int fWinIni);

    [DllImport("user32.dll", EntryPoint = "GetMonitorInfo", CharSet = CharSet.Auto)]
    public static extern bool GetMonitorInfo(HandleRef hmonitor, [In, Out] MonitorInfo info);

    [DllImport("user32.dll", EntryPoint = "MonitorFromWindow")]
    public static extern IntPtr MonitorFromWindow(HandleRef hwnd, int dwFlags);

    /// <summary>
    /// Mirrors the Win32 RECT with sequential fields left, top, right, bottom, so a rectangle from
    /// 100,50 to 1380,770 gives Width 1280 and Height 720.
    /// </summary>
    public struct NativeRect
    {
        public int left;

        public int top;

        public int Right;

        public int bottom;

        public int Width
        {
            get
            {
                return Right - left;
            }
        }

        public int Height
        {
            get
            {
                return bottom - top;
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
    public class MonitorInfo
    {
        /// <summary>
        /// GetMonitorInfo reads this size to tell which structure it was given, so it must be set
        /// before the call, as this initializer does.
        /// </summary>
        public int Size = Marshal.SizeOf(typeof(MonitorInfo));

        public NativeRect MonitorRect;

        public NativeRect WorkRect;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] DeviceName = new char[32];

        public int Flags;
    }
}
