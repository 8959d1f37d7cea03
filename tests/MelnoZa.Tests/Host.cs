using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCaseOrderer("MelnoZa.Tests.ByName", "MelnoZa.Tests")]

namespace MelnoZa.Tests;

/// <summary>
/// The host program as its user starts it: <c>HellCatMain.Main</c> runs (as the entry assembly) on its own
/// thread with a user data folder of its own; the tests work its main window through <see cref="Ui"/>.
/// </summary>
public sealed class Host : IDisposable
{
    /// <summary>
    /// There is one GUID-named folder per run. It is static, so the host and every test class share
    /// it, and files one test writes can be read by a later one.
    /// </summary>
    public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "melnoza-tests-" + Guid.NewGuid().ToString("N"));

    public Host()
    {
        // the printer stand-in (stubs/cups, one preview printer), loaded before System.Drawing looks for CUPS
        if (dlopen(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libcups.so.2"), 0x102) == IntPtr.Zero)
        {
            throw new InvalidOperationException("The printer stand-in is missing: run make -C stubs/cups before the tests.");
        }

        Directory.CreateDirectory(DataHome);
        // The variable is set before Start, so the program's Main already finds it.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        Start();
    }

    public MainForm Form { get; private set; }

    public Thread Thread { get; private set; }

    /// <summary>Runs the program's <c>Main</c> with <paramref name="args"/> and waits for its main window.</summary>
    public void Start(params string[] args)
    {
        // ExecuteAssemblyByName runs the program inside this process, so statics such as
        // HellCatMain.MainForm and PlugInLoader are the same ones the tests read. The thread is a
        // background thread, so a hung program does not keep the test process alive.
        Thread = new Thread(() => AppDomain.CurrentDomain.ExecuteAssemblyByName("MelnoZa", args)) { IsBackground = true };
        // The window thread must be STA, as WinForms needs for dialogs and the clipboard.
        Thread.SetApartmentState(ApartmentState.STA);
        Thread.Start();
        WaitUntil(() => HellCatMain.MainForm is { IsHandleCreated: true, Visible: true });
        Form = HellCatMain.MainForm;
        // With a single plug-in the program opens it at start (H01 checks this). Its activation
        // dialogs must be cleared before a test drives the window.
        if (PlugInLoader.PluginDescriptors.Length == 1)
        {
            CloseDialogsUntil(() => PlugIn.Descriptor.Name == PlugInLoader.PluginDescriptors[0].Name && ActivationDone);
        }
    }

    /// <summary>Gets a value indicating whether the active plug-in's view is shown and no dialog of its activation is open.</summary>
    public bool ActivationDone => Ui(() => Form.Controls.Find("ScopePanel", true)[0].Controls.Count == 1 && !Application.OpenForms.Cast<Form>().Any(f => f != Form && f.Visible));

    /// <summary>Closes the dialogs a plug-in opens while it is activated until <paramref name="done"/>.</summary>
    public void CloseDialogsUntil(Func<bool> done)
    {
        var held = 0;
        WaitUntil(() =>
        {
            Ui(() =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Visible).ToArray())
                {
                    dialog.Close();
                }
            });
            // Any poll where done is false resets the count. For example done, done, not done,
            // done leaves held at 1.
            held = done() ? held + 1 : 0;
            return held == 3;   // still done two polls later: no dialog of the activation was on its way
        });
    }

    /// <summary>The active plug-in.</summary>
    public MelnoZa.Common.IHellCatPlugIn PlugIn => Ui(() => (MelnoZa.Common.IHellCatPlugIn)typeof(MainForm).GetField("plugIn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Form));

    /// <summary>The program's own data folder (preferences, vehicle library, trace).</summary>
    public static string UserData => Velbebex.Common.Preferences.ApplicationPaths.LocalUserData;

    /// <summary>
    /// Invoke blocks until the window's thread has run the delegate. Exceptions thrown there
    /// surface in the caller.
    /// </summary>
    public void Ui(Action action) => Form.Invoke(action);

    public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);

    public ToolStripMenuItem MenuItem(string menu, string item) =>
        Ui(() => (ToolStripMenuItem)((ToolStripMenuItem)Form.MainMenuStrip.Items[menu]).DropDownItems[item]);

    /// <summary>Clicks <paramref name="click"/> on the window's thread, then works the dialog named <paramref name="name"/> it shows.</summary>
    public void Drive<T>(Action click, string name, Action<T> work)
        where T : Form
    {
        // This uses BeginInvoke, not Invoke. The click shows a modal dialog, and Invoke would
        // block until that dialog closes.
        var clicked = Form.BeginInvoke(click);
        var dialog = WaitFor(() => Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Name == name)));
        try
        {
            Ui(() => work(dialog));
        }
        finally
        {
            // The dialog is closed in finally, so a failing work step does not leave the modal
            // dialog, and with it the click, pending.
            Ui(() => { if (dialog.Visible) dialog.Close(); });
            Assert.True(clicked.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "the dialog did not close");
        }

        // EndInvoke rethrows any exception the click raised on the window's thread.
        Form.EndInvoke(clicked);
    }

    /// <summary>
    /// Clicks <paramref name="click"/> on the window's thread, then works each dialog it shows in turn: the first visible
    /// one whose name or type name is the step's <c>Dialog</c>.
    /// </summary>
    public void DriveAll(Action click, params (string Dialog, Action<Form> Work)[] steps)
    {
        var clicked = Form.BeginInvoke(click);
        foreach (var step in steps)
        {
            var dialog = WaitFor(() => Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && (f.Name == step.Dialog || f.GetType().Name == step.Dialog))));
            Ui(() => step.Work(dialog));
            // The loop waits until the dialog hides before looking for the next one. Otherwise the
            // same dialog could be found again for the next step.
            WaitUntil(() => Ui(() => !dialog.Visible));
        }

        Assert.True(clicked.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "the last dialog did not close");
        Form.EndInvoke(clicked);
    }

    /// <summary>Types <paramref name="path"/> into a file dialog (Mono's own) and presses its Save or Open button.</summary>
    public static void ChooseFile(Form dialog, string path)
    {
        // The file name box is the plain ComboBox whose items hold no "*." pattern, which tells it
        // apart from the file type list. Single throws if the dialog shows more than one such box.
        var fileName = dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && !c.Items.Cast<object>().Any(i => i.ToString().Contains("*.")));
        fileName.Text = path;
        dialog.Controls.OfType<Button>().Single(b => b.Text == "Save" || b.Text == "Open").PerformClick();
    }

    public static void WaitUntil(Func<bool> condition) => WaitFor(() => condition() ? (object)true : null);

    public static T WaitFor<T>(Func<T> value)
        where T : class
    {
        // The wait is bounded at 20 s and polls every 50 ms. value runs on the calling thread, so
        // reads of controls must go through Ui.
        var end = DateTime.UtcNow.AddSeconds(20);
        while (DateTime.UtcNow < end)
        {
            var result = value();
            if (result != null)
            {
                return result;
            }

            Thread.Sleep(50);
        }

        throw new TimeoutException("Waited in vain.");
    }

    [System.Runtime.InteropServices.DllImport("libdl.so.2")]
    private static extern IntPtr dlopen(string file, int mode);

    public void Dispose()
    {
        var form = HellCatMain.MainForm;
        // The program is closed only while its thread still runs. H14 and H12 end it themselves.
        if (form is { IsHandleCreated: true } && Thread.IsAlive)
        {
            form.BeginInvoke(new Action(form.Close));
            Thread.Join(TimeSpan.FromSeconds(20));
        }
    }
}

[CollectionDefinition("host")]
public sealed class HostCollection : ICollectionFixture<Host>
{
}

/// <summary>
/// Runs a class's tests in the order of their names, but H12 last: H14 closes the program, and H12 starts it
/// again with a command line.
/// </summary>
public sealed class ByName : ITestCaseOrderer
{
    /// <summary>
    /// OrderBy on a bool puts false first, so every H12 test comes after the rest. Each group is
    /// then in ordinal name order: H01 … H14, then H12.
    /// </summary>
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases)
        where TTestCase : ITestCase =>
        testCases.OrderBy(t => t.TestMethod.Method.Name.StartsWith("H12", StringComparison.Ordinal)).ThenBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
}
