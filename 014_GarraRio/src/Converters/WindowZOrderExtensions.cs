/*
 * Reads and changes the stacking order of an application's WPF windows through Win32.
 * GetZOrderedHandles walks top-level windows front to back from GetTopWindow via GW_HWNDNEXT, and
 * GetWindowsInZOrder keeps only the handles that map to the application's windows. SetZIndex
 * removes the window from the ascending list and reinserts it at the clamped index. CheckZOrder
 * then restacks each adjacent pair with SetWindowPos and compares a fresh enumeration against the
 * requested order. In ascending order, index 0 is the back-most window.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using GarraRio.Wpf.Helpers;
using WindowZOrderControl = GarraRio.Wpf.Helpers.WindowZOrderControl;

namespace Converters
{
    internal static class WindowZOrderExtensions
    {
        #region " Public Methods "

        //--------------------------------------------------------------------------------------

        public static IntPtr[] GetZOrderedHandles(IntPtr hWnd, WindowZOrderControl.ZIndexOrdering order)
        {
            IntPtr currentWindowPtr = IntPtr.Zero;
            bool currentPtrIsValid = false;
            var windowPtrs = new List<IntPtr>();

            // A zero handle starts at the first top-level window, so the walk runs front to back
            // and the list is collected in descending order.
            currentWindowPtr = NativeWindowMethods.GetTopWindow(hWnd);
            currentPtrIsValid = currentWindowPtr != IntPtr.Zero;

            // The walk stops when GetWindow returns zero past the bottom window; with a zero start
            // the list includes windows of other processes.
            while (currentPtrIsValid)
            {
                windowPtrs.Add(currentWindowPtr);
                currentWindowPtr = GetNextWindowHandle(currentWindowPtr);
                currentPtrIsValid = currentWindowPtr != IntPtr.Zero;
            }

            // Any ordering other than Descending reverses the list, so Ascending puts the
            // back-most window at index 0.
            if (order != WindowZOrderControl.ZIndexOrdering.Descending)
            {
                windowPtrs.Reverse();
            }

            return windowPtrs.ToArray();
        }

        //--------------------------------------------------------------------------------------

        public static IntPtr GetNextWindowHandle(IntPtr lpHwnd)
        {
            // Returns zero after the bottom window, which ends the walk above.
            return NativeWindowMethods.GetWindow(lpHwnd, NativeWindowMethods.GW_HWNDNEXT);
        }

        //--------------------------------------------------------------------------------------

        public static IntPtr[] GetZOrderedHandles(WindowZOrderControl.ZIndexOrdering order)
        {
            return GetZOrderedHandles(IntPtr.Zero, order);
        }

        public static IntPtr GetWindowHandle(this Window window)
        {
            // Handle stays zero until the native window exists, so such a window never matches an
            // enumerated handle.
            return new WindowInteropHelper(window).Handle;
        }

        //--------------------------------------------------------------------------------------

        public static List<Window> GetWindowsInZOrder(WindowZOrderControl.ZIndexOrdering order)
        {
            return GetWindowsInZOrder(Application.Current, order);
        }

        /// <summary>
        /// Returns a <see cref="List{Window}"/> object containing the windows of the application in the given z-order
        /// </summary>
        /// <returns>A list of windows</returns>
        public static List<Window> GetWindowsInZOrder(this Application application, WindowZOrderControl.ZIndexOrdering order)
        {
            // Handles of other processes have no map entry and are skipped, so the result holds
            // only this application's windows, in the requested order; a window with no handle yet
            // is left out.
            IntPtr[] windowPtrs = GetZOrderedHandles(order);
            var windows = ToWindowList(application.Windows);
            var ptrToWindowMap = GetPtrToWindowMap(windows);
            var orderedWindows = new List<Window>(windows.Count);

            foreach (IntPtr ptr in windowPtrs)
            {
                if (!ptrToWindowMap.TryGetValue(ptr, out var window))
                {
                    continue;
                }

                orderedWindows.Add(window);
            }

            return orderedWindows;
        }

        public static bool CheckZOrder(this Application application, List<Window> windows, WindowZOrderControl.ZIndexOrdering order)
        {
            // The list is copied before reversing, so the caller's list is untouched; the private
            // overload expects ascending order.
            if (order == WindowZOrderControl.ZIndexOrdering.Descending)
            {
                windows = windows.ToList();
                windows.Reverse();
            }

            return application.CheckZOrder(windows);
        }

        //--------------------------------------------------------------------------------------

        private static bool CheckZOrder(this Application application, List<Window> windows)
        {
            bool result = true;

            // Walks adjacent pairs from the top down, so each window is placed relative to one
            // already placed: for ascending [A,B,C], B goes under C first, then A goes under B.
            for (int curIdx = windows.Count - 2; curIdx >= 0; curIdx--)
            {
                var currentWindow = windows[curIdx];
                var nextWindow = windows[curIdx + 1];
                bool fCurrentWindowPlacedBelowNext = currentWindow.IsWindowAbove(nextWindow);
                // A failed placement clears the result, but the loop still tries every remaining
                // pair.
                result &= fCurrentWindowPlacedBelowNext;
            }

            // The sync is the left operand of the &&, so the fresh enumeration always happens,
            // even after a failed placement.
            return application.TrySyncZOrderWithApplication(windows) && result;
        }

        private static bool TrySyncZOrderWithApplication(this Application application, List<Window> windows)
        {
            // Re-reads the stacking the system now reports, back-most first.
            var actualZOrder = GetWindowsInZOrder(application, WindowZOrderControl.ZIndexOrdering.Ascending);

            // Drops windows the caller did not list, so only the requested windows are compared.
            RemoveConfirmed(windows, actualZOrder);

            // Windows compare by reference, so the result is true only when the requested windows
            // appear in exactly that order; a requested window missing from the enumeration makes
            // it false.
            return actualZOrder.SequenceEqual(windows);
        }

        //--------------------------------------------------------------------------------------

        private static void RemoveConfirmed(List<Window> previousZOrder, List<Window> actualZOrder)
        {
            // Iterates a copy because windows are removed from actualZOrder inside the loop.
            foreach (var window in actualZOrder.ToList())
            {
                if (!previousZOrder.Contains(window))
                {
                    actualZOrder.Remove(window);
                }
            }
        }

        //--------------------------------------------------------------------------------------

        public static bool BringToFront(this Window window)
        {
            return window.BringToFront(Application.Current);
        }

        public static bool BringToFront(this Window window, Application application)
        {
            // int.MaxValue is clamped to the count of other windows, which puts the window front
            // most.
            return window.SetZIndex(int.MaxValue, application);
        }

        //--------------------------------------------------------------------------------------

        public static bool SendToBack(this Window window)
        {
            return window.SendToBack(Application.Current);
        }

        //--------------------------------------------------------------------------------------

        public static bool SendToBack(this Window window, Application application)
        {
            // Index 0 is the back of the ascending list.
            return window.SetZIndex(0, application);
        }

        //--------------------------------------------------------------------------------------

        public static int GetZIndex(this Window window)
        {
            return window.GetZIndex(Application.Current);
        }

        public static int GetZIndex(this Window window, Application application)
        {
            var windowList = application.GetWindowsInZOrder(WindowZOrderControl.ZIndexOrdering.Ascending);
            // Returns -1 when the window is not among the application's enumerated windows.
            return windowList.IndexOf(window);
        }

        //--------------------------------------------------------------------------------------

        /// <summary>
        /// Explicitly sets the <see cref="Window"/> to the given z-index.
        /// </summary>
        /// <param name="index">Clamped between 0 (back most) and the number of other windows (front most)</param>
        public static bool SetZIndex(this Window windowToMove, int index)
        {
            return windowToMove.SetZIndex(index, Application.Current);
        }

        public static bool SetZIndex(this Window windowToMove, int index, Application application)
        {
            var windowList = application.GetWindowsInZOrder(WindowZOrderControl.ZIndexOrdering.Ascending);
            // A window absent from the enumeration is left alone, and false is returned without
            // restacking anything.
            if (!windowList.Remove(windowToMove))
            {
                return false;
            }

            // Clamps the index to 0..Count: with three other windows, 10 becomes 3 and lands on
            // top, and -5 becomes 0.
            index = Math.Max(0, index);
            index = Math.Min(windowList.Count, index);
            windowList.Insert(index, windowToMove);
            // The list is already ascending, so no reversal occurs before restacking.
            return application.CheckZOrder(windowList, WindowZOrderControl.ZIndexOrdering.Ascending);
        }

        //--------------------------------------------------------------------------------------

        public static bool CheckZOrder(List<Window> windows, WindowZOrderControl.ZIndexOrdering order)
        {
            return CheckZOrder(Application.Current, windows, order);
        }

        public static List<Window> ToWindowList(this WindowCollection windowCollection)
        {
            var windows = new List<Window>();
            // WindowCollection is non-generic; the typed foreach casts each element to Window.
            foreach (Window window in windowCollection)
            {
                windows.Add(window);
            }

            return windows;
        }

        //--------------------------------------------------------------------------------------

        public static bool IsWindowAbove(this Window window, Window windowAbove)
        {
            IntPtr hWnd = window.GetWindowHandle();
            IntPtr hWndInsertAfter = windowAbove.GetWindowHandle();
            // Places hWnd directly below windowAbove in the z order; the zero coordinates and
            // sizes are ignored because of the flags.
            uint result = NativeWindowMethods.SetWindowPos(hWnd, hWndInsertAfter, 0, 0, 0, 0, NativeWindowMethods.SWP_NOSIZE | NativeWindowMethods.SWP_NOMOVE | NativeWindowMethods.SWP_NOACTIVATE);
            // SetWindowPos returns nonzero on success.
            return result > 0;
        }

        //--------------------------------------------------------------------------------------

        public static bool IsBelow(this Window behindWindow, Window frontWindow)
        {
            return behindWindow.IsBelow(frontWindow, Application.Current);
        }

        //--------------------------------------------------------------------------------------

        public static bool IsBelow(this Window behindWindow, Window frontWindow, Application application)
        {
            var windowList = application.GetWindowsInZOrder(WindowZOrderControl.ZIndexOrdering.Ascending);
            int behindIndex = windowList.IndexOf(behindWindow);
            int frontIndex = windowList.IndexOf(frontWindow);

            // If either window is not enumerated the answer is false, so false does not mean the
            // reverse order.
            if (behindIndex < 0 || frontIndex < 0)
            {
                return false;
            }

            // In ascending order, a lower index is further back.
            return behindIndex < frontIndex;
        }

        //--------------------------------------------------------------------------------------

        public static bool IsAbove(this Window frontWindow, Window behindWindow)
        {
            return frontWindow.IsAbove(behindWindow, Application.Current);
        }

        //--------------------------------------------------------------------------------------

        public static bool IsAbove(this Window frontWindow, Window behindWindow, Application application)
        {
            // Swaps the arguments, so the same missing-window rule applies.
            return behindWindow.IsBelow(frontWindow, application);
        }

        //--------------------------------------------------------------------------------------

        /// <summary>
        /// Maps the native handle of each window to the window.
        /// </summary>
        /// <param name="oApplicationWindows">Windows of the application</param>
        /// <returns>The windows keyed by their native handles</returns>
        private static Dictionary<IntPtr, Window> GetPtrToWindowMap(IEnumerable<Window> oApplicationWindows)
        {
            var oPtrWindowMap = new Dictionary<IntPtr, Window>();

            foreach (var window in oApplicationWindows)
            {
                IntPtr windowPointer = window.GetWindowHandle();
                // The indexer, unlike Add, lets a repeated handle overwrite the earlier window
                // instead of throwing.
                oPtrWindowMap[windowPointer] = window;
            }

            return oPtrWindowMap;
        }

        #endregion    //--" Public Methods "
    }
}
