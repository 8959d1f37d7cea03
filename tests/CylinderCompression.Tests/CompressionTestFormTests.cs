using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CylinderCompression;
using CylinderCompression.Analyser;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using QuavoRix;
using Velbebex.Devices;
using Xunit;

public class CompressionTestFormTests
{
    // the host registers its ICommonOptions (Bootstrap) before a plug-in is created
    public CompressionTestFormTests() => Host.Ensure();

    static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    static CompressionTest Open(Form form)
    {
        IConverter scope = null;
        var plugIn = (CompressionTest)new CompressionTestPlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => scope, v => scope = v));
        form.Controls.Add(plugIn);
        form.Show();
        return plugIn;
    }

    /// <summary>
    /// Goes through FileLoader and the plug-in's file load, as opening a saved file would.
    /// </summary>
    static void Load(CompressionTest plugIn, CompressionTestArguments args)
    {
        var file = new MemoryStream();
        FileLoader.Save(new BinaryWriter(file), args);
        file.Position = 0;
        plugIn.LoadFromBinaryReader(new BinaryReader(file), new Version(1, 0), null, "test", LoadingProgressWindowsRequirements.None);
    }

    [Fact]
    public void SavedCaptureLoadsAnalysesMapsByFiringOrderAndPrints() => Host.OnWindowThread(() =>
    {
        using var form = new Form();
        var plugIn = Open(form);

        // OEM engine 2 (inline four, 1-3-4-2); pressure sensor on cylinder 1; cylinder 4 (third to fire) weak;
        // as the capture is taken: 1 s before cranking, then cranking up to its end
        var args = new CompressionTestArguments
        {
            IsOem = true,
            OemSelectionNumber = 2,
            CylinderCount = 4,
            UsePressureSensor = true,
            SensorCylinder = 0,
            ChannelA = CrankingCapture.Voltage(new[] { 0.6, 0.6, 0.3, 0.6 }, end: 11),
            ChannelB = CrankingCapture.Pressure(4, 0, 150, end: 11),
        };
        Load(plugIn, args);
        var end = DateTime.Now.AddSeconds(60);
        // The analysis finishes later; waits up to 60 s, pumping messages.
        while (!plugIn.HasCopyData && DateTime.Now < end)
        {
            Application.DoEvents();
        }

        var bars = All(plugIn).OfType<CompressionBarGraphView>().Single().Data.ToList();
        // Bars follow cylinder numbers, not firing order: with 1-3-4-2, the third to fire is
        // cylinder 4, bars[3].
        Assert.Equal(new[] { "1", "2", "3", "4" }, bars.Select(b => b.Caption));
        Assert.Equal(bars.Min(b => b.Value), bars[3].Value);
        Assert.True(bars[3].Value < 0.85);
        Assert.Contains(All(plugIn).OfType<Label>(), l => l.Text == "Result: FAIL");

        // the report's bar graph shows the bars: the good cylinders' green and the weak one's colour
        var document = plugIn.PrintDocument;
        document.PrintController = new PreviewPrintController();
        document.Print();
        // A copy of the page, so its pixels can be read.
        var page = new Bitmap(Assert.Single(((PreviewPrintController)document.PrintController).GetPreviewPageInfo()).Image);
        var colours = Enumerable.Range(0, page.Width * page.Height).Select(i => page.GetPixel(i % page.Width, i / page.Width).ToArgb()).ToList();
        // Each bar's colour must cover more than 100 pixels of the page.
        Assert.All(bars, b => Assert.True(colours.Count(c => c == b.Color.ToArgb()) > 100, b.Caption));
        form.Close();
    });

    [Fact]
    public void SettingsChosenOnTheScreenGoIntoTheTest() => Host.OnWindowThread(() =>
    {
        using var form = new Form();
        var plugIn = Open(form);
        Load(plugIn, new CompressionTestArguments { CylinderCount = 4, ChannelA = CrankingCapture.Voltage(new[] { 0.6, 0.6, 0.6, 0.6 }), ChannelB = CrankingCapture.Pressure(4, 0, 150) });

        // the OEM engine (Compression.xml's fifth: inline six, 1-5-3-6-2-4), the pressure sensor on cylinder 3
        All(plugIn).OfType<ComboBox>().Single(c => c.Name == "selectSensorCyl").SelectedIndex = 4;
        All(plugIn).OfType<ButtonSelector>().Single(c => c.Name == "studBtn10").SelectedIndex = 3;

        // the compensation popup, opened from the plug-in's menu: compression ratio 11.5
        plugIn.Menu.PerformClick();
        // The popup lives in a private field of a private field, so it is reached by reflection.
        var popup = (Popup)typeof(CompensationPopupControls).GetField("_screen", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(typeof(CompressionTest).GetField("ctrlCompensationArgs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn));
        Assert.True(popup.Visible);
        var values = ((ToolStripControlHost)popup.Items[0]).Control;
        Assert.Equal("Use pressure sensor", All(values).OfType<Label>().Single(l => l.Name == "labelSensor").Text);
        Assert.Equal("Engine capacity", All(values).OfType<Label>().Single(l => l.Name == "labelCylinderDisplacementEngine").Text);
        All(values).OfType<NumericUpDown>().Single(n => n.Name == "numCompRatio").Value = 11.5m;
        popup.Close();

        var file = new MemoryStream();
        plugIn.SaveToBinaryWriter(new BinaryWriter(file), null);
        file.Position = 0;
        var saved = FileLoader.Load(new BinaryReader(file), null, true);
        // The engine saved from index 4 is number 5.
        Assert.Equal(5, saved.OemSelectionNumber);
        Assert.Equal(6, saved.CylinderCount);
        Assert.Equal("1-5-3-6-2-4", saved.FiringOrder.ToString());
        Assert.Equal(2, saved.SensorCylinder);
        Assert.True(saved.UsePressureSensor);
        Assert.Equal(11.5, saved.CompressionRatio);
        form.Close();
    });

    [Fact]
    public void MalformedEngineFileOpensWithoutTheOemEngines() => Host.OnWindowThread(() =>
    {
        // an engine file beside the program that is cut short: the plug-in opens for any engine
        File.WriteAllText("Compression.xml", "<ArrayOfPreDefinedEngine><PreDefinedEngine><Number>1");
        try
        {
            using var form = new Form();
            var plugIn = Open(form);
            // The cylinder-count buttons remain usable without the OEM engines.
            Assert.True(All(plugIn).OfType<Button>().Single(b => b.Name == "cylinderCountButton2").Visible);
            form.Close();
        }
        finally
        {
            File.Delete("Compression.xml");
        }
    });

    [Fact]
    public void SignalBeforeACaptureShowsTheEmptyView() => Host.OnWindowThread(() =>
    {
        using var form = new Form();
        var plugIn = Open(form);
        All(plugIn).OfType<Button>().Single(b => b.Text == "Signal").PerformClick();
        var view = All(plugIn).OfType<CylinderCompression.Controls.CompressionSignalView>().Single();
        // A zero height would make the Bitmap constructor below throw ArgumentException.
        Assert.True(view.Height > 0);
        view.DrawToBitmap(new Bitmap(view.Width, view.Height), view.ClientRectangle);
        form.Close();
    });
}
