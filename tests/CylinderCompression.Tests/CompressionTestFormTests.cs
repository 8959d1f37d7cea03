using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CylinderCompression;
using CylinderCompression.Analyser;
using MelnoZa.Common;
using QuavoRix;
using Velbebex.Devices;
using Xunit;

public class CompressionTestFormTests
{
    // the host registers its ICommonOptions (Bootstrap) before a plug-in is created
    public CompressionTestFormTests() => Host.Ensure();

    static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    [Fact]
    public void SavedCaptureLoadsAnalysesMapsByFiringOrderAndPrints() => Host.OnWindowThread(() =>
    {
        IConverter scope = null;
        var plugIn = (CompressionTest)new CompressionTestPlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => scope, v => scope = v));
        using var form = new Form();
        form.Controls.Add(plugIn);
        form.Show();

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
        var file = new MemoryStream();
        FileLoader.Save(new BinaryWriter(file), args);
        file.Position = 0;

        plugIn.LoadFromBinaryReader(new BinaryReader(file), new Version(1, 0), null, "test", LoadingProgressWindowsRequirements.None);
        var end = DateTime.Now.AddSeconds(60);
        while (!plugIn.HasCopyData && DateTime.Now < end)
        {
            Application.DoEvents();
        }

        var bars = All(plugIn).OfType<CompressionBarGraphView>().Single().Data.ToList();
        Assert.Equal(new[] { "1", "2", "3", "4" }, bars.Select(b => b.Caption));
        Assert.Equal(bars.Min(b => b.Value), bars[3].Value);
        Assert.True(bars[3].Value < 0.85);
        Assert.Contains(All(plugIn).OfType<Label>(), l => l.Text == "Result: FAIL");

        var document = plugIn.PrintDocument;
        document.PrintController = new PreviewPrintController();
        document.Print();
        Assert.NotEmpty(((PreviewPrintController)document.PrintController).GetPreviewPageInfo());
        form.Close();
    });
}
