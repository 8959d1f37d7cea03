using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CrashReportServerStub;
using ICSharpCode.SharpZipLib.Zip;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using Velbebex.Devices;
using Xunit;

namespace MelnoZa.Tests;

/// <summary>
/// Jobs H1 to H14 of the host, through the main window that <c>HellCatMain</c> creates.
/// </summary>
[Collection("host")]
public sealed class HostJobTests
{
    private readonly Host host;

    public HostJobTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// H04 writes this file and H05 opens it. H05 relies on the name order running H04 first.
    /// </summary>
    private static readonly string SavedFile = Path.Combine(Host.DataHome, "saved.pddata");

    /// <summary>The plug-in's button on the host's start page.</summary>
    private Button PlugInButton(IHellCatPlugInDescriptor descriptor) =>
        host.Ui(() => host.Form.Controls.Find("LayoutPanel", false)[0].Controls.OfType<Button>().Single(b => (string)b.Tag == descriptor.Name));

    /// <summary>Opens the test of the descriptor type named through its button, closing the dialogs it opens.</summary>
    private IHellCatPlugInDescriptor Activate(string descriptorType)
    {
        var descriptor = PlugInLoader.PluginDescriptors.Single(d => d.GetType().Name == descriptorType);
        var button = PlugInButton(descriptor);
        // BeginInvoke, so that the modal dialogs the activation shows can be closed from here
        // while the click is still running.
        var clicked = host.Form.BeginInvoke(new Action(button.PerformClick));
        // If the click has finished, EndInvoke rethrows its own exception, which then replaces the
        // timeout. Otherwise the timeout stands.
        try { host.CloseDialogsUntil(() => clicked.IsCompleted && host.PlugIn?.Descriptor.Name == descriptor.Name && host.ActivationDone); }
        catch (TimeoutException) { if (clicked.IsCompleted) host.Form.EndInvoke(clicked); throw; }
        return descriptor;
    }

    [Fact]
    public void H01_StartShowsTheMaximisedWindowWithOneButtonPerPlugInOfTheFeatures()
    {
        var named = FeaturesLookup.GetInstance().GetFeatureList("Plugins", false).ToArray();
        var titles = PlugInLoader.PluginDescriptors.Select(d => d.Title).ToArray();

        Assert.Equal(titles, host.Ui(() => host.Form.Controls.Find("LayoutPanel", false)[0].Controls.OfType<Button>().Select(b => b.Text).ToArray()));
        Assert.Equal(titles, host.Ui(() => ((ToolStripMenuItem)host.Form.MainMenuStrip.Items["DeviceSettingsMenu"]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
        // The feature list is compared against the upper-case file name of each descriptor's
        // assembly.
        Assert.All(PlugInLoader.PluginDescriptors, d => Assert.Contains(Path.GetFileName(d.GetType().Assembly.Location).ToUpperInvariant(), named));
        var shown = host.Ui(() => host.Form.Controls.Find("ScopePanel", true).Single().Controls.Cast<Control>().Single());
        if (titles.Length == 1)
        {
            Assert.Equal(titles[0], host.PlugIn.Descriptor.Title);   // the only plug-in is opened at the start
        }
        else
        {
            Assert.IsType<MenuPlugIn>(shown);
        }
    }

    [Fact]
    public void H02_APlugInButtonOpensItsTestWithItsMenu()
    {
        var descriptor = PlugInLoader.PluginDescriptors.First();
        var button = PlugInButton(descriptor);
        var clicked = host.Form.BeginInvoke(new Action(button.PerformClick));
        host.CloseDialogsUntil(() => clicked.IsCompleted && host.PlugIn.Descriptor.Name == descriptor.Name && host.ActivationDone);

        var plugIn = host.PlugIn;
        host.Ui(() =>
        {
            var view = host.Form.Controls.Find("ScopePanel", true).Single().Controls.Cast<Control>().Single();
            Assert.Equal(("PlugInView", DockStyle.Fill), (view.Name, view.Dock));
            Assert.Equal(descriptor.GetType().Assembly, view.GetType().Assembly);
            Assert.Equal("HellCat - " + descriptor.Title, host.Form.Text);
            if (plugIn.Menu != null)
            {
                // A plug-in's menu sits immediately before the Help menu.
                Assert.Equal(host.Form.MainMenuStrip.Items.IndexOf(host.Form.MainMenuStrip.Items["HelpMenu"]) - 1, host.Form.MainMenuStrip.Items.IndexOf(plugIn.Menu));
            }
        });
    }

    [Fact]
    public void H02_ATestsStartUpWizardOpensAgainOnItsFirstStepFromItsSetupButton()
    {
        Activate("CylinderBalancePlugInDescriptor");   // its start-up wizard is closed as Cancel closes it
        var setup = host.Ui(() => host.PlugIn.Control.Controls.Find("btnConnection", true).OfType<Button>().Single());

        host.DriveAll(setup.PerformClick, ("CylinderBalanceWizard", wizard =>
        {
            Assert.Single(wizard.Controls.Find("PanelStep", true).Single().Controls.Cast<Control>(), step => step.Name == "WarningStage");
            wizard.Close();
        }));
    }

    [Fact]
    public void H02_AnActivationThatFailsUnloadsThePlugInAndLeavesTheButtonsWorking()
    {
        // NVH's licence prompt (WPF) cannot load under Mono: its activation fails; the plug-in's threads end with its disposal
        var descriptor = PlugInLoader.PluginDescriptors.Single(d => d.GetType().Name == "VibrationAnalyserDescriptor");
        var button = PlugInButton(descriptor);
        // This counts this process's threads named RequestThread through /proc. A thread that ends
        // between listing and reading throws IOException and is not counted.
        int RequestThreads() => Directory.GetDirectories("/proc/self/task").Count(t => { try { return File.ReadAllText(Path.Combine(t, "comm")).StartsWith("RequestThread", StringComparison.Ordinal); } catch (IOException) { return false; } });
        var before = RequestThreads();
        var clicked = host.Form.BeginInvoke(new Action(button.PerformClick));
        host.CloseDialogsUntil(() => clicked.IsCompleted);
        // Invoke wraps the activation's exception in TargetInvocationException. The type load
        // failure is its inner exception.
        Assert.IsType<TypeLoadException>(Assert.Throws<System.Reflection.TargetInvocationException>(() => host.Form.EndInvoke(clicked)).InnerException);

        // The test waits rather than asserts at once, because the threads end some time after the
        // plug-in is disposed.
        Host.WaitUntil(() => RequestThreads() == before);   // the analysis threads of the plug-in made for the button
        Assert.Null(host.PlugIn);
        // The buttons must still work: another plug-in activates after the failure.
        Activate("StarterTestPlugInDescriptor");
    }

    [Fact]
    public void H03_TheScopeStandInIsOpenedAndShown()
    {
        Activate("StarterTestPlugInDescriptor");   // a test that no missing licence keeps from the scope
        var device = Host.WaitFor(() => ScopeDeviceManager.Device);
        // The scope is taken as connected once the status bar's progress bar is hidden again.
        Host.WaitUntil(() => host.Ui(() => !host.Form.Controls.Find("StatusBar", false).OfType<StatusStrip>().Single().Items["progressBar"].Visible));

        Assert.True(device.IsConnected);
        Assert.Same(device, ScopeDeviceManager.Device);

        // the property is write-only: the plug-in keeps the scope it was handed in a field of its own or of its capture helper
        var plugIn = host.PlugIn;
        var helpers = Fields(plugIn, t => t.Assembly == plugIn.GetType().Assembly);
        // The scope may sit in a field of the plug-in itself, or in a field of one of its helper
        // objects from the plug-in's own assembly.
        Assert.Contains(device, Fields(plugIn, typeof(IConverter).IsAssignableFrom).Concat(helpers.SelectMany(h => Fields(h, typeof(IConverter).IsAssignableFrom))));
    }

    private static IEnumerable<object> Fields(object owner, Func<Type, bool> ofType)
    {
        // The loop walks base types because DeclaredOnly returns only each level's own private
        // fields. A null owner yields nothing.
        for (var type = owner?.GetType(); type != null; type = type.BaseType)
        {
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly).Where(f => ofType(f.FieldType)))
            {
                yield return field.GetValue(owner);
            }
        }
    }

    [Fact]
    public void H04_SavingWritesHeaderVersionOptionsPlugInDataAndAppendedFiles()
    {
        Activate("BatteryTestPlugInDescriptor");
        // Menu items are found by name, and a name need not match what it does. FileOpenItem saves
        // here, and FileNewItem opens in H05.
        host.DriveAll(host.MenuItem("FileMenu", "FileOpenItem").PerformClick,
            ("DetailsForm", details =>
            {
                ((DetailsForm)details).VehicleId = "WHILLMANIMP000002";
                ((DetailsForm)details).Notes = "Misfire check";
                details.Controls.Find("btnOk", true).OfType<Button>().Single().PerformClick();
            }),
            ("DialogForm", dialog => Host.ChooseFile(dialog, SavedFile)));

        // The fields are read in file order: a marker, format number 2, an XML header,
        // count-prefixed option pairs, the plug-in's name, then the appended data. BinaryReader
        // strings are length-prefixed.
        using (var stream = File.OpenRead(SavedFile))
        using (var reader = new BinaryReader(stream))
        {
            Assert.Equal("HellCatFile", reader.ReadString());
            Assert.Equal(2, reader.ReadInt32());
            Assert.Contains("<FileVersion>1.12.1.3934</FileVersion>", reader.ReadString());
            var options = Enumerable.Range(0, reader.ReadInt32()).Select(_ => (Key: reader.ReadString(), Value: reader.ReadString())).ToDictionary(o => o.Key, o => o.Value);
            Assert.Equal("Misfire check", options[CommonOptions.Notes]);
            Assert.Equal("WHILLMANIMP000002", options[CommonOptions.VehicleId]);
            // The ShowCommandsText option holds the vehicle id's hash, written with invariant
            // culture.
            Assert.Equal(VehicleIdHashCreator.CreateHash("WHILLMANIMP000002", false).ToString(CultureInfo.InvariantCulture), options[CommonOptions.ShowCommandsText]);
            Assert.Equal("Battery Test", reader.ReadString());   // the battery test's own data, led by its plug-in's name
            Assert.True(new AppendedFileDataReader(stream).StreamIsInAppendedDataFormat);
        }
    }

    [Fact]
    public void H05_OpeningASavedFileStartsItsPlugInWithTheSavedOptions()
    {
        Activate("StarterTestPlugInDescriptor");
        var clicked = host.Form.BeginInvoke(new Action(host.MenuItem("FileMenu", "FileNewItem").PerformClick));
        var dialog = Host.WaitFor(() => host.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm")));
        host.Ui(() => Host.ChooseFile(dialog, SavedFile));
        host.CloseDialogsUntil(() => clicked.IsCompleted && host.ActivationDone);
        // EndInvoke last, so an exception from opening the file fails the test.
        host.Form.EndInvoke(clicked);

        Assert.Equal("Battery Test", host.PlugIn.Descriptor.Name);
        Assert.Equal("WHILLMANIMP000002", host.Ui(() => Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option(CommonOptions.VehicleId).Value));
    }

    [Fact]
    public void H05_OpeningAnOldFileOfATestThatIsNotInstalledIsReportedAndNotTakenAsLoaded()
    {
        Activate("StarterTestPlugInDescriptor");
        var oldFile = Path.Combine(Host.DataHome, "old.pddata");
        using (var writer = new BinaryWriter(File.Create(oldFile)))
        {
            // The file holds only the name, of a test that is not installed, and nothing after it.
            writer.Write("Misfire Test");   // an old file starts with the name of its plug-in
        }

        var title = host.Ui(() => host.Form.Text);
        host.DriveAll(host.MenuItem("FileMenu", "FileNewItem").PerformClick,
            ("DialogForm", dialog => Host.ChooseFile(dialog, oldFile)),
            ("MessageBoxForm", box => box.Close()));

        // An unchanged title shows the file was not taken as loaded.
        Assert.Equal(title, host.Ui(() => host.Form.Text));
    }

    [Fact]
    public void H06_ExportWritesTheRecordingOfTheNvhTestAsAtfx()
    {
        // NVH, the plug-in with an export format: its licence prompt (WPF) is declined as its user did before
        Preferences.Instance[Constants.DoNotShowNvhKeyRequestDialogWhenScopeIsNotLicensed] = bool.TrueString;
        Activate("VibrationAnalyserDescriptor");
        // 0.5 s at 8 kHz is 4000 samples. Each sample has amplitude 0.5, well within range.
        var wav = Path.Combine(Host.DataHome, "tone.wav");   // 0.5 s of 200 Hz at 8 kHz, 16 bit mono
        using (var writer = new NAudio.Wave.WaveFileWriter(wav, new NAudio.Wave.WaveFormat(8000, 16, 1)))
        {
            for (var i = 0; i < 4000; i++) writer.WriteSample((float)(0.5 * Math.Sin(2 * Math.PI * 200 * i / 8000)));
        }

        // the recording, as the audio file dialog's model hands it to the plug-in (its WPF window cannot load under Mono)
        host.Ui(() =>
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var model = new NoiseVibrationHarshness.ViewModels.Dialogs.LoadAudioFileViewModel();
            // audioData is private. It is filled as the dialog would fill it after reading the
            // file.
            model.GetType().GetField("audioData", flags).SetValue(model, Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance.CreateSignalFromFile(wav));
            model.FileOpened = true;
            model.SignalCreated += (s, e) => host.PlugIn.GetType().GetMethod("OnSignalCreated", flags).Invoke(host.PlugIn, new[] { s, e });
            model.CreateSignalCommand.Execute(null);
        });

        var path = Path.Combine(Host.DataHome, "exported.atfx");
        host.DriveAll(host.MenuItem("FileMenu", "FileSaveAsItem").PerformClick, ("DialogForm", dialog => Host.ChooseFile(dialog, path)));

        // the application model, naming the component file beside it that holds each column of the recording's 4000 samples at 8 kHz
        var atfx = System.Xml.Linq.XDocument.Load(path).Descendants().ToLookup(e => e.Name.LocalName);
        Assert.Contains(atfx["basename"], e => e.Value == "AoMeasurementQuantity");
        Assert.Equal("exported.sig", atfx["filename"].Single().Value);
        // The second factor of time_string is the sample interval, 1 / 8000 = 0.000125 s, compared
        // to 9 places.
        Assert.Equal(1.0 / 8000, double.Parse(atfx["time_string"].Single().Value.Split('*')[1], CultureInfo.InvariantCulture), 9);
        int Value(System.Xml.Linq.XElement component, string name) => (int)component.Elements().Single(e => e.Name.LocalName == name);
        // A component's end byte is start_offset + item_count · bytes_per_value. The largest end
        // must equal the length of the .sig file.
        var columns = atfx["component"].Select(c => (Count: Value(c, "item_count"), End: Value(c, "start_offset") + Value(c, "item_count") * Value(c, "bytes_per_value"))).ToArray();
        Assert.NotEmpty(columns);
        Assert.All(columns, c => Assert.Equal(4000, c.Count));
        Assert.Equal(columns.Max(c => c.End), new FileInfo(Path.Combine(Host.DataHome, "exported.sig")).Length);
        // 4000 samples · 28 bytes per row gives 112000 bytes.
        Assert.Equal(4000 * (8 + 8 + 4 + 8), new FileInfo(Path.Combine(Host.DataHome, "exported.sig")).Length);   // rpm, road speed, gear and the recorded channel
        // H12 runs last and reads this file, so it must exist before H12.
        host.Ui(() => host.Form.SavePdDataFile(NvhFile));   // converted from the command line in H12
        // Switching away asks whether the recording may be lost, and is answered Yes.
        SwitchAnsweringYes("Starter");   // the recording is left behind
    }

    [Fact]
    public void H07_AnOpenedTestPreviewsAndPrintsItsReportWithTheVehicleDetails()
    {
        // a compression test that holds a capture (cylinder 4 weak), saved through the host
        var file = Path.Combine(Host.DataHome, "compression.pddata");
        Activate("CompressionTestPlugInDescriptor");
        var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
        host.Ui(() =>
        {
            var data = new MemoryStream();
            // The capture is written with the plug-in's own saver to memory, then loaded back as
            // version 1.0 data, as from a file.
            CylinderCompression.FileLoader.Save(new BinaryWriter(data), new CylinderCompression.Analyser.CompressionTestArguments
            {
                IsOem = true, OemSelectionNumber = 2, CylinderCount = 4, ChannelA = CrankingCapture.Voltage(new[] { 0.6, 0.6, 0.3, 0.6 }, end: 11),
            });
            data.Position = 0;
            host.PlugIn.LoadFromBinaryReader(new BinaryReader(data), new Version(1, 0), null, "test", LoadingProgressWindowsRequirements.None);
            options.Option(CommonOptions.VehicleId).Value = "WHILLMANIMP000007";
            host.Form.SavePdDataFile(file);
            // The id is cleared after saving, so the id the report shows later can only come from
            // the opened file.
            options.Option(CommonOptions.VehicleId).Value = string.Empty;
        });
        var opened = host.Form.BeginInvoke(new Action(host.MenuItem("FileMenu", "FileNewItem").PerformClick));
        var dialog = Host.WaitFor(() => host.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm")));
        host.Ui(() => Host.ChooseFile(dialog, file));
        // HasCopyData is true only once the opened capture is loaded.
        host.CloseDialogsUntil(() => opened.IsCompleted && host.ActivationDone && host.PlugIn.HasCopyData);
        host.Form.EndInvoke(opened);

        // print preview: the report's pages, with the vehicle details of the file
        var clicked = host.Form.BeginInvoke(new Action(host.MenuItem("FileMenu", "FileExitItem").PerformClick));
        var preview = Host.WaitFor(() => host.Ui(() => Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault(f => f.Visible)));
        // page_infos is the preview control's private page list. WaitFor polls until the preview
        // has filled it.
        var pages = Host.WaitFor(() => host.Ui(() => (System.Drawing.Printing.PreviewPageInfo[])typeof(PrintPreviewControl).GetField("page_infos", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(preview.PrintPreviewControl)));
        var document = host.Ui(() => (HellCatPrintDocument)preview.Document);
        host.Ui(preview.Close);
        Assert.True(clicked.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)));
        host.Form.EndInvoke(clicked);

        Assert.Equal("CompressionPrintDocument", document.GetType().Name);
        Assert.Single(pages);
        Assert.Equal("WHILLMANIMP000007", document.VehicleId);

        // printing: the print dialog's OK sends the same pages to the printer (the stand-in keeps the job)
        var printed = Directory.CreateDirectory(Path.Combine(Host.DataHome, "printed")).FullName;
        // The printer library reads this variable, so it is set before the print is started.
        Environment.SetEnvironmentVariable("CUPS_STUB_OUTPUT", printed);
        host.DriveAll(host.MenuItem("FileMenu", "FileCloseItem").PerformClick, ("DialogForm", dialog => ((Button)dialog.AcceptButton).PerformClick()));
        var job = File.ReadAllText(Directory.GetFiles(printed).Single());
        // The PostScript "%%Pages:" comment must count as many pages as the preview showed.
        Assert.Contains("%%Pages: " + pages.Length + "\n", job);

        // another test asks before the report's data is lost
        SwitchAnsweringYes("Starter");
    }

    /// <summary>Opens the test titled <paramref name="title"/>, answering Yes to the question whether the data held may be lost.</summary>
    private void SwitchAnsweringYes(string title)
    {
        var button = host.Ui(() => host.Form.Controls.Find("LayoutPanel", false)[0].Controls.OfType<Button>().Single(b => b.Text == title));
        var switched = host.Form.BeginInvoke(new Action(button.PerformClick));
        var warning = Host.WaitFor(() => host.Ui(() => Application.OpenForms.OfType<Velbebex.Common.Controls.Skinned.MessageBox>().FirstOrDefault(f => f.Visible)));
        // Setting DialogResult on a modal form closes it with that answer.
        host.Ui(() => warning.DialogResult = DialogResult.Yes);
        host.CloseDialogsUntil(() => switched.IsCompleted && host.PlugIn.Descriptor.Title == title && host.ActivationDone);
        host.Form.EndInvoke(switched);
    }

    [Fact]
    public void H08_CopyPutsTheTestsViewOnTheClipboard()
    {
        Activate("BatteryTestPlugInDescriptor");
        // The clipboard is cleared first, so content left from before cannot pass the check.
        host.Ui(() => Clipboard.Clear());
        host.Ui(host.MenuItem("ToolsMenu", "ToolsSubItem").PerformClick);

        Assert.True(host.Ui(() => Clipboard.ContainsText() || Clipboard.ContainsImage()));
    }

    [Fact]
    public void H09_PreferencesSetTheUnitsOfTheCommonOptions()
    {
        host.Drive<Form>(host.MenuItem("FileMenu", "ViewMenuItem").PerformClick, "PreferencesForm", preferences =>
        {
            var system = preferences.Controls.Find("_measurementSystemCombobox", true).OfType<ComboBox>().Single();
            // Each measurement system is listed once.
            Assert.Equal(system.Items.Count, system.Items.Cast<MeasurementSystemItem>().Select(i => i.Value).Distinct().Count());
            Assert.Equal(new[] { "\u00B0C", "\u00B0F" }, preferences.Controls.Find("_temperatureTypeCombobox", true).OfType<ComboBox>().Single().Items.Cast<object>().Select(i => i.ToString()));
            system.SelectedItem = system.Items.Cast<MeasurementSystemItem>().First(i => i.Value == MeasurementSystems.Imperial);
            preferences.Controls.Find("_okButton", true).OfType<Button>().Single().PerformClick();
        });

        var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
        Assert.Equal(MeasurementSystems.Imperial, options.Option(UserPreferenceKeywords.MeasurementSystem).Value);
        Assert.Same(TorleLia.BrivaVik.Core.Units.RoadSpeedUnits.Mph, ((BrivaVik.Units.Unit)options.Option(UserPreferenceKeywords.AppSpeedUnits).Value).Base);
        Assert.Same(BrivaVik.Units.StaticUnits.TemperatureF, ((BrivaVik.Units.Unit)options.Option(UserPreferenceKeywords.AppTemperatureUnits).Value).Base);
        Assert.Equal(MeasurementSystems.Imperial.ToString(), Preferences.Instance[UserPreferenceKeywords.MeasurementSystem]);
    }

    [Fact]
    public void H10_VehicleDetailsGoIntoTheCommonOptionsWithTheVinHash()
    {
        // H14 expects "Hillman" in the saved vehicle library, so this make must be added before
        // H14.
        var model = host.Ui(() => Velbebex.Common.VehicleLibrary.Makes.Add("Hillman").Models.Add("Imp"));
        host.Drive<DetailsForm>(host.MenuItem("DeviceMenu", "DeviceConnectItem").PerformClick, "DetailsForm", details =>
        {
            details.VehicleModel = model;
            details.VehicleId = "WHILLMANIMP000001";
            details.Notes = "Idle shake";
            details.Controls.Find("btnOk", true).OfType<Button>().Single().PerformClick();
        });

        var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
        Assert.Equal("Hillman Imp", ((Velbebex.Common.VehicleLibrary.Model)options.Option(CommonOptions.VehicleModel).Value).Make.Name + " " + model.Name);
        Assert.Equal("WHILLMANIMP000001", options.Option(CommonOptions.VehicleId).Value);
        Assert.Equal("Idle shake", options.Option(CommonOptions.Notes).Value);
        Assert.Equal(false, options.Option(CommonOptions.VehicleIdCameFromObd).Value);
        Assert.Equal(VehicleIdHashCreator.CreateHash("WHILLMANIMP000001", false).ToString(CultureInfo.InvariantCulture), options.Option(CommonOptions.ShowCommandsText).Value);
        Assert.True(options.Valid);
        Assert.False(MainForm.GetVehicleIdCameFromObd(options, "WHILLMANIMP000001"));

        // the flag alone does not make a typed id one read from the vehicle, nor does editing the details again
        options.Option(CommonOptions.VehicleIdCameFromObd).Value = true;
        Assert.False(MainForm.GetVehicleIdCameFromObd(options, "WHILLMANIMP000001"));
        options.Option(CommonOptions.VehicleIdCameFromObd).Value = false;
        bool shownAsRead = true;
        host.Drive<DetailsForm>(host.MenuItem("DeviceMenu", "DeviceConnectItem").PerformClick, "DetailsForm", details =>
        {
            shownAsRead = details.VehicleIdCameFromObd;
            details.Controls.Find("btnOk", true).OfType<Button>().Single().PerformClick();
        });
        Assert.False(shownAsRead);
        Assert.False(MainForm.GetVehicleIdCameFromObd(options, "WHILLMANIMP000001"));
    }

    [Fact]
    public void H10_VehicleDetailsEditedAgainKeepTheirYear()
    {
        var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
        // The year is set outside the form. Pressing OK with no edits must keep it.
        host.Ui(() => options.Option(CommonOptions.VehicleYear).Value = "1968");
        host.Drive<DetailsForm>(host.MenuItem("DeviceMenu", "DeviceConnectItem").PerformClick, "DetailsForm", details =>
            details.Controls.Find("btnOk", true).OfType<Button>().Single().PerformClick());

        Assert.Equal("1968", options.Option(CommonOptions.VehicleYear).Value);
    }

    [Fact]
    public void H11_AboutBoxShowsTheDriverVersions()
    {
        Host.WaitFor(() => ScopeDeviceManager.Device);
        string text = null;
        host.Drive<Form>(host.MenuItem("HelpMenu", "ScopeSettingsItem").PerformClick, "AboutForm", about =>
        {
            text = about.Controls.Find("diagnosticInformation_TextBox", true).Single().Text;
            about.Close();
        });

        Assert.Contains(PS4000A.DriverFilename, text);
        Assert.Contains(PS4000.DriverFilename, text);
    }

    [Fact]
    public void H13_AnUnhandledExceptionShowsTheCrashDialogThatUploadsTheReport()
    {
        var store = Path.Combine(Host.DataHome, "crash-server");
        // The upload server listens at the address from the app's configuration. Leaving the using
        // block stops it after the dialog's send has returned.
        using (new CrashReportServer(ConfigurationManager.AppSettings["CrashReportUrl"], "/api/upload", store))
        {
            PaintEventHandler crash = (sender, e) => throw new InvalidOperationException("Crash made by H13");
            // The handler is added on the window's thread inside the click, so the next paint
            // throws. It is removed first in the dialog, so repaints do not crash again.
            host.Drive<Form>(() => { host.Form.Paint += crash; host.Form.Invalidate(); }, "ExceptionPrimaryDialog", dialog =>
            {
                host.Form.Paint -= crash;
                dialog.Controls.Find("userEmailAddressTextBox", true).Single().Text = "tester@example.com";
                dialog.Controls.Find("sendReportOnCrash", true).OfType<CheckBox>().Single().Checked = false;
                dialog.Controls.Find("sendErrorButton", true).OfType<Button>().Single().PerformClick();
            });
        }

        using (var zip = new ZipFile(Directory.GetFiles(store, "upload-*.zip").Single()))
        using (var readme = new StreamReader(zip.GetInputStream(zip.GetEntry("Readme.txt"))))
        {
            var text = readme.ReadToEnd();
            Assert.Contains("tester@example.com", text);
            Assert.Contains("Crash made by H13", text);
            Assert.NotNull(zip.GetEntry(Path.GetFileName(Velbebex.Common.Tracer.TraceFileName)));
        }
    }

    [Fact]
    public void H14_ClosingSavesPreferencesVehicleLibraryAndDiagnosticLogAndClosesTheScope()
    {
        // The serial is read before closing, because Device is null afterwards.
        var serial = Host.WaitFor(() => ScopeDeviceManager.Device).Information.Serial;
        host.Ui(host.Form.Close);

        // Closing the main window ends Main and with it the program's thread. H12 must start it
        // again.
        Assert.True(host.Thread.Join(TimeSpan.FromSeconds(20)));
        Assert.Null(ScopeDeviceManager.Device);
        Assert.True(File.Exists(Path.Combine(Host.UserData, "Preferences.xml")));
        Assert.True(File.Exists(Path.Combine(Host.UserData, Constants.KeyVehicleLibraryFilename)));
        var log = System.Xml.Linq.XDocument.Load(Directory.GetFiles(Host.UserData, "RvdTrace-*.xml").Single());
        Assert.Contains(log.Root.Elements("Connection"), e => e.Value.Contains("deviceSerial=" + serial));
        Assert.Contains("<MeasurementSystem>" + MeasurementSystems.Imperial + "</MeasurementSystem>", File.ReadAllText(Path.Combine(Host.UserData, "Preferences.xml")));
        Assert.Contains("Hillman", File.ReadAllText(Path.Combine(Host.UserData, Constants.KeyVehicleLibraryFilename)));
    }

    [Fact]
    public void H12_TheCommandLineStartsThePlugInLoadsNotesReportsTheTestExceptionAndConvertsToAtfx()
    {
        // The program may still run if H14 did not run or failed before closing it.
        if (host.Thread.IsAlive)
        {
            host.Ui(host.Form.Close);
            host.Thread.Join();
        }

        var notes = Path.Combine(Host.DataHome, "notes.txt");
        File.WriteAllText(notes, "Rattle at 2000 rpm");
        // "/test" throws a test exception on the user interface thread, which opens the crash
        // dialog.
        host.Start(".NOTES=" + notes, ".NVH=Battery Test", "/test");
        try
        {
            var dialog = Host.WaitFor(() => host.Ui(() => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible && f.Name == "ExceptionPrimaryDialog")));
            host.Ui(() =>
            {
                dialog.Controls.Find("sendReportOnCrash", true).OfType<CheckBox>().Single().Checked = false;
                dialog.Close();
            });
            // The dialog must be disposed first. Until then its modal loop is still running, and
            // closing the main window would not end the program.
            Host.WaitUntil(() => host.Ui(() => dialog.IsDisposed));   // its modal loop is over: closing the window now ends the program

            Assert.Equal("Rattle at 2000 rpm", Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option(CommonOptions.Notes).Value);
            Assert.Equal("Battery Test", host.PlugIn.Descriptor.Name);   // the plug-in ".NVH=" names is started
            // FileShare.ReadWrite is used because the program still holds the trace file open for
            // writing.
            using (var trace = new StreamReader(new FileStream(Velbebex.Common.Tracer.TraceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("Test exception thrown on the user interface thread (/t).", trace.ReadToEnd());
            }
        }
        finally
        {
            host.Ui(host.Form.Close);
            Assert.True(host.Thread.Join(TimeSpan.FromSeconds(20)));
        }

        // "atfx <in> <out>": the NVH test saved in H06 is converted with no window and the program ends; the output is
        // named relative to the working folder, as typed in a shell
        var folder = Environment.CurrentDirectory;
        // CurrentDirectory is process-wide. It is restored before asserting, so a failure does not
        // leave it changed for other tests.
        Environment.CurrentDirectory = Host.DataHome;
        var conversion = new Thread(() => AppDomain.CurrentDomain.ExecuteAssemblyByName("MelnoZa", new[] { "atfx", NvhFile, "converted.atfx" })) { IsBackground = true };
        conversion.SetApartmentState(ApartmentState.STA);
        conversion.Start();
        bool ended = conversion.Join(TimeSpan.FromSeconds(60));
        Environment.CurrentDirectory = folder;
        Assert.True(ended);
        Assert.Contains("AoMeasurementQuantity", File.ReadAllText(Path.Combine(Host.DataHome, "converted.atfx")));
    }

    /// <summary>
    /// H06 writes this file and H12 converts it.
    /// </summary>
    private static string NvhFile => Path.Combine(Host.DataHome, "nvh.pddata");
}
