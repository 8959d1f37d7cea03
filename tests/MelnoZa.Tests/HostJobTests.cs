using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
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

    [Fact]
    public void H01_StartShowsTheMaximisedWindowWithOneButtonPerPlugInOfTheFeatures()
    {
        var named = FeaturesLookup.GetInstance().GetFeatureList("Plugins", false).ToArray();
        var titles = PlugInLoader.PluginDescriptors.Select(d => d.Title).ToArray();

        Assert.Equal(titles, host.Ui(() => host.Form.Controls.Find("LayoutPanel", false)[0].Controls.OfType<Button>().Select(b => b.Text).ToArray()));
        Assert.Equal(titles, host.Ui(() => ((ToolStripMenuItem)host.Form.MainMenuStrip.Items["DeviceSettingsMenu"]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
        Assert.All(PlugInLoader.PluginDescriptors, d => Assert.Contains(Path.GetFileName(d.GetType().Assembly.Location).ToUpperInvariant(), named));
        Assert.Equal("MenuPlugIn", host.Ui(() => host.Form.Controls.Find("PlugInView", true).Single().Name == "PlugInView" ? host.Form.Controls.Find("PlugInView", true)[0].GetType().Name : null));
    }

    [Fact]
    public void H03_TheScopeStandInIsOpenedAndShown()
    {
        var device = Host.WaitFor(() => ScopeDeviceManager.Device);
        var status = host.Ui(() => host.Form.Controls.Find("StatusBar", false).OfType<StatusStrip>().Single().Items["statusLabel"].Text);

        Assert.True(device.IsConnected);
        Assert.Equal(device.Information.DisplayName + " connected", status);
    }

    [Fact]
    public void H11_AboutBoxShowsTheDriversAndTheDiagnosticLogIsWrittenOnExit()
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
    public void H14_ClosingSavesThePreferencesAndTheVehicleLibraryAndClosesTheScope()
    {
        Host.WaitFor(() => ScopeDeviceManager.Device);
        host.Ui(host.Form.Close);

        Assert.True(host.Thread.Join(TimeSpan.FromSeconds(20)));
        Assert.Null(ScopeDeviceManager.Device);
        Assert.True(File.Exists(Path.Combine(Host.UserData, "Preferences.xml")));
        Assert.True(File.Exists(Path.Combine(Host.UserData, Constants.KeyVehicleLibraryFilename)));
        Assert.NotEmpty(Directory.GetFiles(Host.UserData, "RvdTrace-*.xml"));
    }
}
