using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BatteryTest.Analyser;
using BrivaVik.Units;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using QuavoRix;
using Velbebex;
using Velbebex.Devices;
using Xunit;

// The form, the timers and the scope stand-in (one unit) are used by one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BatteryTest.Tests;

/// <summary>
/// Jobs BT1 to BT4 through the plug-in as the host creates it, shown in a window under Xvfb. The licence check of
/// ActiveScope needs the host's features: the captures here begin behind it, with the plug-in's own controller.
/// </summary>
public sealed class FormTests : IDisposable
{
    /// <summary>
    /// The flags reach the private fields of BatteryTestForm and the private BuildResultsPanel of
    /// the print document.
    /// </summary>
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    private readonly Form window = new Form { Width = 1000, Height = 700 };
    private readonly BatteryTestForm form;
    private readonly CrankingProfile profile = new CrankingProfile();

    /// <summary>
    /// Runs once, before the first test creates a plug-in, so the IPP classes and the shared
    /// options are registered by the time the form is built.
    /// </summary>
    static FormTests()
    {
        BrivaVik.Tests.Ipp.Register();
        SimpleIoC.RegisterSingleton<ICommonOptions, TestOptions>();
    }

    public FormTests()
    {
        // The converter property returns null and ignores what is set, so the form starts with no
        // scope and its Start button disabled; tests that capture install one with
        // BehindTheLicence.
        form = (BatteryTestForm)new BatteryTestPlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => null, scope => { }));
        form.Control.Dock = DockStyle.Fill;
        window.Controls.Add(form.Control);
        window.Show();
        // Pumps the show and layout messages so the controls have their sizes before a test looks
        // them up.
        Application.DoEvents();
    }

    public void Dispose()
    {
        window.Dispose();
    }

    /// <summary>
    /// The rows the analysis writes, as description then value; Row reads them by description.
    /// </summary>
    private ListView Results => Find<ListView>("_textView");

    [Fact]
    public void TheFormOpensWithTheTestSettings()
    {
        Button start = Find<Button>("_startStopButton");

        Assert.Equal("Start", start.Text);
        Assert.False(start.Enabled);                                           // no scope
        Assert.Equal(300, Find<NumericUpDown>("_cankingRatingNumeric").Value);
        Assert.Equal(2, Find<ComboBox>("_batteryChemComboBox").Items.Count);
        Assert.Equal("CCA", Find<ComboBox>("_ratingUnitComboBox").SelectedItem.ToString());
        Assert.Equal(SystemVoltage.Volts12, Find<ComboBox>("_systemVoltageComboBox").SelectedItem);
        Assert.Equal(4, Results.Groups.Count);
    }

    [Fact]
    public void ACaptureThroughTheControllerReachesTheAnalysisWithOrWithoutTheExtendedDrop()
    {
        // a 1.8 s crank of a 12.4 V, 10 mOhm battery, then charging at 14.4 V, 12 A with 0.08 V of ripple: the ripple's
        // 1 s window cut from the voltage holds a sample more than the one cut from its low-pass, so the ripple is the difference of two windows of unequal length
        var scoped = new CrankingProfile
        {
            Interval = 0.0005, Emf = 12.4, Resistance = 0.010, CrankStart = 3.3, CrankStop = 5.1,
            ChargingLevel = 14.4, ChargingCurrent = 12, AlternatorRipple = 0.08,
        };
        // A name of its own per run. The variable names this file as the scope's waveform and is
        // cleared in finally, so later tests do not open the scope with it.
        string wave = Path.Combine(Path.GetTempPath(), $"battery-wave-{Guid.NewGuid():N}.csv");
        File.WriteAllLines(wave, scoped.ScopeRows(1000));
        Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", wave);
        try
        {
            using PS3000 scope = OpenScope();
            BehindTheLicence(scope);
            Button start = Find<Button>("_startStopButton");
            Assert.True(start.Enabled);
            // Started before the click so that a failure box is closed instead of blocking the
            // wait below; the using disposes the timer when no such box shows.
            using var failed = Answer<Form>(box => box.Close(), box => box.Text == "Battery test analysis failed");

            start.PerformClick();
            Assert.Equal("Stop", start.Text);
            // The capture and its analysis run only while WaitUntil pumps messages; 60 s is the
            // limit for both.
            WaitUntil(() => Results.Items.Count > 0, 60);

            Assert.Equal("Start", start.Text);
            Assert.True(form.HasCapturedData);
            Assert.Equal(scoped.Emf, Number(Row("Initial voltage")[1]), 1);
            Assert.Equal("Marginal", Row("Battery condition")[1]);
            Assert.StartsWith("Charging", Row("Charging status")[1]);
            Assert.Equal("10.00 m\u03A9", Row("Battery resistance")[1]);
            Assert.EndsWith(" CCA", Row("Cranking capacity")[1]);
            Assert.EndsWith(" m\u03A9", Row("Starter motor resistance")[1]);
            Assert.EndsWith(" mV", Row("Charging ripple")[1]);

            // the extended drop turned on after the capture analyses the two extra voltages it took
            Answer<OptionsForm>(dialog =>
            {
                dialog.Options[0].Value = true;
                dialog.DialogResult = DialogResult.OK;
            });
            // The menu opens the options dialog modally, so this click returns only after the
            // timer set up above has answered it.
            form.Menu.PerformClick();
            // 19 rows with the extended drop, 13 without. Waiting for Enabled as well keeps the
            // next step from acting on a form that is still busy.
            WaitUntil(() => Results.Items.Count == 19 && form.Enabled, 30);
            Assert.Equal("1.50 m\u03A9", Row("Ground path resistance")[1]);
            Assert.EndsWith(" m\u03A9", Row("Starter motor true resistance")[1]);

            // the four channels are kept over the same time
            BatteryTestArgs saved = FileSavingAndLoading.Load(new BinaryReader(new MemoryStream(Write(w => form.SaveToBinaryWriter(w, null)))));
            // Each extra voltage must start at the battery voltage's first time and hold the same
            // number of samples.
            Assert.All(saved.ExtraVoltage, v => Assert.Equal((saved.BatteryVoltage.RangeX.Low, saved.BatteryVoltage.Length), (v.RangeX.Low, v.Length)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", null);
            File.Delete(wave);
        }
    }

    [Fact]
    public void ASavedTestAndAnImportedRawFileLoadBack()
    {
        BatteryTestArgs args = CapturedArgs();
        byte[] saved = Write(w => FileSavingAndLoading.Save(w, args));

        Load(saved);
        // The resend button analyses the loaded test again. The count is 19 because CapturedArgs
        // turns the extended drop on.
        AnalyseAgain(19);
        Assert.Equal(profile.Emf, Number(Row("Initial voltage")[1]), 1);

        // saved again from the form, the loaded test keeps its signals and settings
        byte[] again = Write(w => form.SaveToBinaryWriter(w, new Dictionary<string, byte[]>()));
        BatteryTestArgs first = FileSavingAndLoading.Load(new BinaryReader(new MemoryStream(saved)));
        BatteryTestArgs second = FileSavingAndLoading.Load(new BinaryReader(new MemoryStream(again)));
        Assert.Equal(((BrivaVik.Signals.SignalF)first.BatteryVoltage).Data, ((BrivaVik.Signals.SignalF)second.BatteryVoltage).Data);
        Assert.Equal(((BrivaVik.Signals.SignalF)first.BatteryCurrent).Data, ((BrivaVik.Signals.SignalF)second.BatteryCurrent).Data);
        Assert.Equal(2, second.ExtraVoltage.Length);
        // 800 and the extended drop come from CapturedArgs. The capture time must come back
        // unchanged through the form's own save.
        Assert.Equal((800, 22.0, true, "CCA", args.CaptureTime), (second.ReferenceCCA, second.CurrentTemperature, second.ExtendedDrop, second.BatteryRatingUnit.Name, second.CaptureTime));

        // a raw file (the test's data, gzip-compressed) loads when the raw data library is beside the program
        string raw = Path.Combine(Path.GetTempPath(), $"battery-{Guid.NewGuid():N}{Strings.TestDataFileExt}");
        byte[] data = FileSavingAndLoading.GetBatteryDataToUpload(CapturedArgs(new CrankingProfile { Emf = 12.5 }));
        using (var zip = new GZipStream(File.Create(raw), CompressionMode.Compress))
            zip.Write(data, 0, data.Length);
        // A static field, so it is put back in finally; left true, it would make imports succeed
        // in the later tests.
        FieldInfo libraryFound = typeof(BatteryTestForm).GetField("s_didLoad", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            // A valid raw file is still refused while the flag says the library was not loaded.
            Assert.Equal(RawFileSupport.Unsupported, form.ImportRawFileData(raw));
            libraryFound.SetValue(null, true);
            Assert.Equal(RawFileSupport.FileSupported, form.ImportRawFileData(raw));
            // Importing does not analyse; the rows appear only after the resend.
            Assert.Empty(Results.Items);
            AnalyseAgain(19);
            Assert.Equal(12.5, Number(Row("Initial voltage")[1]), 1);
        }
        finally
        {
            libraryFound.SetValue(null, false);
            File.Delete(raw);
        }
    }

    [Fact]
    public void ASavedTestWithoutOneExtraVoltageLoadsTheOtherBack()
    {
        BatteryTestArgs args = CapturedArgs();
        args.ExtraVoltage[0] = null;                                            // the starter's positive terminal was not captured

        BatteryTestArgs loaded = FileSavingAndLoading.Load(new BinaryReader(new MemoryStream(Write(w => FileSavingAndLoading.Save(w, args)))));

        // The missing voltage stays null in its slot, and the ground path stays second.
        Assert.Null(loaded.ExtraVoltage[0]);
        Assert.Equal(((BrivaVik.Signals.SignalS)args.ExtraVoltage[1]).Data, ((BrivaVik.Signals.SignalS)loaded.ExtraVoltage[1]).Data);
    }

    [Fact]
    public void TheResultsReadInTheirUnitsAndCopyAsShown()
    {
        Load(Write(w => FileSavingAndLoading.Save(w, CapturedArgs())));
        // Analysed twice on purpose: the copied text must still hold only the analysis on screen.
        AnalyseAgain(19);
        AnalyseAgain(19);

        form.CopyToClipboard();
        string text = Clipboard.GetText();

        Assert.Contains("Initial voltage  12.72 V", text);
        Assert.Single(Regex.Matches(text, "Initial voltage"));                 // the analysis shown, not each one made
        Assert.Contains("Starter motor true resistance", text);
        Assert.All(Results.Items.Cast<ListViewItem>().Where(i => i.Text == "Cranking capacity"), i => Assert.EndsWith(" CCA", i.SubItems[1].Text));
        Assert.Matches(@"^\d+\.\d\d m?V$", Row("Ground path maximum voltage drop")[1]);
        // TestOptions is metric, so the temperature reads in degrees Celsius.
        Assert.Equal("22\u00B0C", Find<NumericUpDown>("_ambientTemperatureNumeric").Text);
    }

    [Fact]
    public void TheReportPrintsToAPreviewAndLeavesAFailedStepBlankAsTheScreenDoes()
    {
        // Loads the printer library before the print document is made. Any later call does
        // nothing.
        PrinterStandIn.Load();
        Assert.Null(form.PrintDocument);                                       // nothing captured yet
        // With no engine start, the charging current cannot be measured, and its row is blank.
        Load(Write(w => FileSavingAndLoading.Save(w, CapturedArgs(new CrankingProfile { EngineStarts = false }))));
        AnalyseAgain(19);

        using HellCatPrintDocument report = form.PrintDocument;
        var preview = new PreviewPrintController();
        report.PrintController = preview;
        report.Print();

        Assert.NotEmpty(preview.GetPreviewPageInfo());
        // In the results panel, label 0 holds the row names and label 1 the values, one per line,
        // so a name's index finds its printed value.
        var charging = (SimpleControls.SimpleContainer)report.GetType().GetMethod("BuildResultsPanel", Private).Invoke(report, null);
        string[] printed = ((SimpleControls.SimpleLabel)charging.Controls.ElementAt(1)).Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        Assert.Equal(string.Empty, Row("Charging current")[1]);
        Assert.Equal(string.Empty, printed[Array.IndexOf(((SimpleControls.SimpleLabel)charging.Controls.ElementAt(0)).Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None), "Charging current")]);
    }

    [Fact]
    public void OptionsSetTheExtendedDropAndMinimumSpanOfTheNextAnalysisAndCapture()
    {
        using PS3000 scope = OpenScope();
        BehindTheLicence(scope);
        Load(Write(w => FileSavingAndLoading.Save(w, CapturedArgs())));
        AnalyseAgain(19);

        Answer<OptionsForm>(dialog =>
        {
            // True because the loaded args had the extended drop on.
            Assert.Equal(true, dialog.Options[0].Value);
            dialog.Options[0].Value = false;
            // Read back at the end from the capture controller, which is why BehindTheLicence runs
            // first.
            dialog.Options[1].Value = new Time(8);
            dialog.DialogResult = DialogResult.OK;
        });
        form.Menu.PerformClick();
        WaitUntil(() => Results.Items.Count == 13, 30);                       // analysed again without the extended drop

        Assert.Equal(8, CaptureController().GetMinimumSpan());
    }

    private BatteryTestArgs CapturedArgs(CrankingProfile test = null)
    {
        // With no profile given, the test's shared profile is used.
        test ??= profile;
        BatteryTestArgs args = BatteryTestArgs.Default;
        args.ReferenceCCA = 800;
        args.ExtendedDrop = true;
        args.BatteryVoltage = test.Captured(test.Voltage, 50);
        args.BatteryCurrent = test.Captured(test.Current, 1000);
        // The order is starter positive, then ground path; the test that clears index 0 relies on
        // it.
        args.ExtraVoltage = new BrivaVik.Signals.Signal[] { test.Captured(test.StarterPositive, 50), test.Captured(test.GroundPath, 50) };
        return args;
    }

    /// <summary>Loads a saved test as the host does when it opens a file.</summary>
    private void Load(byte[] saved) =>
        form.LoadFromBinaryReader(new BinaryReader(new MemoryStream(saved)), new Version(1, 0), null, "test", default);

    private void AnalyseAgain(int rows)
    {
        Find<Button>("_resendButton").PerformClick();
        WaitUntil(() => Results.Items.Count == rows && form.Enabled, 30);
    }

    private string[] Row(string description) =>
        Results.Items.Cast<ListViewItem>().Where(i => i.Text == description)
            .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).Single();

    /// <summary>
    /// Takes the text before the first space, so "12.72 V" gives 12.72. The parse uses the current
    /// culture.
    /// </summary>
    private static double Number(string value) => double.Parse(value.Split(' ')[0]);

    private static byte[] Write(Action<BinaryWriter> save)
    {
        var memory = new MemoryStream();
        using (var writer = new BinaryWriter(memory))
            save(writer);
        // ToArray still works after the writer has closed the stream. Disposing flushes the writer
        // first, so every byte is there.
        return memory.ToArray();
    }

    private RealtimeCaptureController CaptureController() =>
        (RealtimeCaptureController)typeof(BatteryTestForm).GetField("_captureManager", Private).GetValue(form);

    /// <summary>What ActiveScope does once the licence allows the scope.</summary>
    private void BehindTheLicence(IConverter scope)
    {
        var controller = new RealtimeCaptureController(form, scope);
        // Puts this controller in place of the one the form holds; CaptureController reads the
        // same field.
        typeof(BatteryTestForm).GetField("_captureManager", Private).SetValue(form, controller);
        controller.ConnectCapture();
    }

    private static PS3000 OpenScope()
    {
        var scope = new PS3000();
        AsyncOpenResult<PS3000> open = scope.BeginOpen();
        // The open finishes asynchronously; pumping while waiting keeps any UI callbacks moving,
        // and EndOpen comes only after completion.
        WaitUntil(() => open.IsCompleted, 10);
        scope.EndOpen(open);
        return scope;
    }

    /// <summary>Answers the next dialog of type <typeparamref name="T"/> (that <paramref name="which"/> picks) once it shows.</summary>
    private static System.Windows.Forms.Timer Answer<T>(Action<T> answer, Func<T, bool> which = null) where T : Form
    {
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // Ticks fire only while messages are pumped, by WaitUntil or a modal loop. A dialog
            // not yet visible is left for a later tick.
            T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(d => d.Visible && (which == null || which(d)));
            if (dialog != null)
            {
                // Disposed before answering, so a dialog is answered once even if the answer pumps
                // messages.
                timer.Dispose();
                answer(dialog);
            }
        };
        timer.Start();
        return timer;
    }

    private static void WaitUntil(Func<bool> done, int seconds)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            // Fails the test, with "timed out", instead of waiting forever.
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(seconds), "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Searches all nested controls; the name must match exactly one.
    /// </summary>
    private T Find<T>(string name) where T : Control => (T)form.Controls.Find(name, true).Single();
}
