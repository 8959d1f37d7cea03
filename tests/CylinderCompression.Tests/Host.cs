using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MelnoZa;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using MelnoZa.Common.Security;
using Velbebex;

/// <summary>
/// What the host sets up before a plug-in runs: its Bootstrap registers the managed IPP classes of 004 and its
/// ICommonOptions; the features are the host's own (read from its assembly, which a test run has not as the
/// entry assembly). They grant no licence.
/// </summary>
internal static class Host
{
    /// <summary>
    /// Runs once per test process, on first use of Host. The library load must come before anything
    /// from System.Drawing is touched.
    /// </summary>
    static Host()
    {
        // the printer stand-in (stubs/cups, one preview printer), loaded before System.Drawing looks for CUPS
        if (dlopen(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libcups.so.2"), 0x102) == IntPtr.Zero)
        {
            throw new InvalidOperationException("The printer stand-in is missing: run make -C stubs/cups before the tests.");
        }

        var features = new FeaturesLookup(typeof(HellCatMain).Assembly.GetManifestResourceStream("VelbebexFeatures.xml"), null);
        // Replaces the private lazy shared instance, so FeaturesLookup hands out the host's
        // features. This is set before Bootstrap.RegisterTypes runs.
        typeof(FeaturesLookup).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, new Lazy<FeaturesLookup>(() => features));
        Bootstrap.RegisterTypes();
    }

    /// <summary>
    /// Empty on purpose: calling it is what triggers the static constructor.
    /// </summary>
    public static void Ensure()
    {
    }

    /// <summary>
    /// Runs <paramref name="test"/> as the host runs a plug-in: on its one window thread, where the plug-in's
    /// analysis reports back and the host's options are first made.
    /// </summary>
    public static void OnWindowThread(Action test)
    {
        Exception error = null;
        // Invoke blocks until the delegate has run on the window thread. An exception is caught
        // there and rethrown on the calling thread.
        Window.Value.Invoke((Action)(() =>
        {
            try
            {
                test();
            }
            catch (Exception e)
            {
                error = e;
            }
        }));
        if (error != null)
        {
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace of the test
            // body.
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    /// <summary>
    /// Lazy, so the window thread is made once, on the first OnWindowThread, and shared by every
    /// later test.
    /// </summary>
    private static readonly Lazy<Control> Window = new Lazy<Control>(() =>
    {
        Control window = null;
        var ready = new ManualResetEventSlim();
        var thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            window = new Control();
            // CreateControl makes the handle, which Invoke needs before it can marshal calls to
            // this thread.
            window.CreateControl();

            // the paper a report was last printed on, which every report reads and writes: the host's options
            // do not hold it yet (a gap of 001), so it is added here as the host would hold it
            var options = (Dictionary<string, Option>)typeof(CommonOptions).GetField("_options", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(SimpleIoC.Current.Resolve<ICommonOptions>());
            // Added before ready.Set, so no test can run on this thread before the option exists.
            options["PageType"] = new StringOption(string.Empty, string.Empty);
            ready.Set();
            // Application.Run keeps the message loop pumping so Invoke calls are served. The
            // thread is a background thread, so the loop does not keep the process alive.
            Application.Run();
        }) { IsBackground = true };
        // Windows Forms needs a single-threaded apartment.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        // The window is handed out only after its handle and the option exist.
        ready.Wait();
        return window;
    });

    [DllImport("libdl.so.2")]
    private static extern IntPtr dlopen(string file, int mode);
}
