/*
 * Wraps the Win32 calls that obtain, query and release a window's device context. GetDeviceContext
 * turns a failed GetDC into an exception. Each context it returns must later be passed to
 * ReleaseDeviceContext together with the same window handle.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace Converters;

internal static class DisplayNativeMethods
{
    [DllImport("user32.dll", EntryPoint = "GetDC", CharSet = CharSet.Auto, SetLastError = true)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    private static extern nint GetDC(HandleRef hWnd);

    [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", CharSet = CharSet.Auto, SetLastError = true)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetDeviceCaps(HandleRef hdc, int nIndex);

    [DllImport("user32.dll", EntryPoint = "ReleaseDC", CharSet = CharSet.Auto)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    private static extern int ReleaseDC(HandleRef hWnd, HandleRef hDC);

    [SecurityCritical]
    public static nint GetDeviceContext(HandleRef hWnd)
    {
        var dc = GetDC(hWnd);

        // GetDC returns zero on failure. Because SetLastError is enabled, the parameterless
        // Win32Exception picks up that error code and message.
        if (dc == nint.Zero)
        {
            throw new Win32Exception();
        }

        return dc;
    }

    /// <summary>
    /// Returns ReleaseDC's raw result: 1 when the context was released, 0 when it was not.
    /// </summary>
    [SecurityCritical]
    public static int ReleaseDeviceContext(HandleRef hWnd, HandleRef hDC) => ReleaseDC(hWnd, hDC);
}
