/*
 * Declares the user32 calls and flag values the z-order extensions use to walk top-level windows
 * and restack them.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using GarraRio.Wpf.Helpers;

namespace Converters
{
    #region Win32 Helpers

    //--------------------------------------------------------------------------------------

    internal static class NativeWindowMethods
    {
        /// <summary>
        /// Makes GetWindow return the next window below the given one.
        /// </summary>
        internal const UInt32 GW_HWNDNEXT    = 2;
        /// <summary>
        /// Combined, these three flags make SetWindowPos change only the z order, not the size,
        /// position or activation.
        /// </summary>
        internal const UInt32 SWP_NOSIZE     = 0x0001;
        internal const UInt32 SWP_NOMOVE     = 0x0002;
        internal const UInt32 SWP_NOACTIVATE = 0x0010;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetTopWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindow(IntPtr hWnd, UInt32 uCmd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern UInt32 SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, Int32 X, Int32 Y, Int32 cx, Int32 cy, UInt32 uFlags);
    }

    #endregion
}
