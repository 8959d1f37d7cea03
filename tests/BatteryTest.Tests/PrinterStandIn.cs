using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BatteryTest.Tests;

/// <summary>
/// The printer stand-in (stubs/cups, one preview printer): loaded before System.Drawing looks for CUPS, so that its
/// "libcups.so.2" is the one Mono finds.
/// </summary>
internal static class PrinterStandIn
{
    static PrinterStandIn()
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libcups.so.2");
        if (dlopen(path, 0x102) == IntPtr.Zero)   // RTLD_NOW | RTLD_GLOBAL
        {
            throw new InvalidOperationException("The printer stand-in is missing: run make -C stubs/cups before the tests.");
        }
    }

    /// <summary>
    /// Empty: calling it only makes the static constructor run, once per process, before anything
    /// prints.
    /// </summary>
    public static void Load()
    {
    }

    [DllImport("libdl.so.2")]
    private static extern IntPtr dlopen(string file, int mode);
}
