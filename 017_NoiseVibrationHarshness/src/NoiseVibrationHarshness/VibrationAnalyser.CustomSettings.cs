/*
 * Stores the plug-in's settings in one XML file at the user's custom-settings path and builds the
 * tabbed form for channel setup, condition, settings and record-and-analyze. Loading is split in
 * two: general settings and channel settings each read the same file on their own, so either can
 * fail and return false to fall back to defaults. Reading and writing both switch the thread
 * culture to invariant and restore it in a finally block, so values are formatted and parsed the
 * same way on any locale.
 */
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive;
using Velbebex.Common;
using TorleLia;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace NoiseVibrationHarshness;

public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
{
    private void OnHistoryRefresh(object sender, EventArgs e)
    {
        analyserDisplay.ClearData();
    }

    #region Settings load/save

    private bool TryLoadCustomSettings()
    {
        // A missing or zero-length file counts as having no saved settings and returns false
        // without logging. The whole file is read here only to check its length.
        if (File.Exists(UserPath.CustomSettingsFilename) && (File.ReadAllBytes(UserPath.CustomSettingsFilename).Length > 0))
        {
            XmlDocument nvhPluginConfigurationXmlDocument = new();
            try
            {
                nvhPluginConfigurationXmlDocument.Load(UserPath.CustomSettingsFilename);
                // The version object is built for 1.10.1, the same string that WriteSettingsXml
                // stamps into NvhFileVersion.
                ReadSettingsFromXml(nvhPluginConfigurationXmlDocument, default, vibrationSettings.CreateNvhFileVersion(new Version(1, 10, 1)));
                return true;
            }
            catch (Exception ex)
            {
                // Any load or apply failure is logged as a warning and returns false. Sections
                // that were applied before the exception stay as they were set.
                Tracer.WriteWarning("Loading NVH settings from file failed. Choosing default settings", "", true, false, "Choosing default settings", "");
                Tracer.WriteExceptionAsWarning(ex, true);
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    private bool TryLoadChannelSettings()
    {
        if (File.Exists(UserPath.CustomSettingsFilename) && (File.ReadAllBytes(UserPath.CustomSettingsFilename).Length > 0))
        {
            XmlDocument nvhPluginConfigurationXmlDocument = new();
            try
            {
                nvhPluginConfigurationXmlDocument.Load(UserPath.CustomSettingsFilename);
                // Channel settings are read with a version object built for 1.11.4, not the 1.10.1
                // used for general settings.
                ReadChannelSettingsFromXml(nvhPluginConfigurationXmlDocument, default, vibrationSettings.CreateNvhFileVersion(new Version(1, 11, 4)));
                return true;
            }
            catch (Exception ex)
            {
                Tracer.WriteWarning("Loading NVH customer settings from file failed. Choosing default customer settings", "", true, false, "Choosing default customer settings", "");
                Tracer.WriteExceptionAsWarning(ex, true);
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    private void ReadSettingsFromXml(XmlDocument xmlDocument, LoadedXmlFileSource loadedXmlFileSource, NvhFileVersion nvhFileVersion)
    {
        // The caller's culture is kept so that the finally block can restore it even when a
        // section reader throws.
        CultureInfo originalCulture = Thread.CurrentThread.CurrentCulture;
        XmlNode? node;
        try
        {
            node = xmlDocument.SelectSingleNode(@"NvhPluginSettings");
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            nvhFileVersion.SetReadCvtDataFromXml(node);
            if (XmlDocumentTools.NodeExists(node, "HideViewButtonIfCondition"))
            {
                // The stored flag is the inverse of AdvancedMode: true in the file gives
                // AdvancedMode false. Each of these three values is overwritten only when its
                // element exists, so a file without it keeps the current value.
                advancedOptions.AdvancedMode = !XmlDocumentTools.ReadElement(node, "HideViewButtonIfCondition", advancedOptions.AdvancedMode);
            }
            if (XmlDocumentTools.NodeExists(node, "EnableNvhWizard"))
            {
                advancedOptions.EnableNvhWizard = XmlDocumentTools.ReadElement(node, "EnableNvhWizard", advancedOptions.EnableNvhWizard);
            }
            if (XmlDocumentTools.NodeExists(node, "CalculateRoadSpeed"))
            {
                advancedOptions.CalculateRoadSpeed = XmlDocumentTools.ReadElement(node, "CalculateRoadSpeed", advancedOptions.CalculateRoadSpeed);
            }
            advancedOptions.LoadFromXml(node);
            GetPowertrainEditor().LoadFromXml(node);
            GetVibrationController().LoadFromXml(node);
            analyserDisplay.LoadXml(node, loadedXmlFileSource);
            // After every section is loaded, one settings-changed notification with empty
            // arguments is raised for advancedOptions.
            OnSettingChanged(advancedOptions, MelnoZa.Common.Settings.SettingChangedEventArgs.Empty);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = originalCulture;
        }
    }

    private void ReadChannelSettingsFromXml(XmlDocument xmlDocument, LoadedXmlFileSource loadedXmlFileSource, NvhFileVersion nvhFileVersion)
    {
        CultureInfo originalCulture = Thread.CurrentThread.CurrentCulture;
        XmlNode? node;
        try
        {
            node = xmlDocument.SelectSingleNode(@"NvhPluginSettings");
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Channel options need the capture controller's scope device as well as the node and
            // the file source.
            channelOptions.LoadFromXml(node, captureController.ScopeDevice, loadedXmlFileSource);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = originalCulture;
        }
    }

    private void SaveCustomSettings(ISettingsSource settingsSource)
    {
        try
        {
            using XmlWriter writer = XmlWriter.Create(UserPath.CustomSettingsFilename);
            writer.WriteStartDocument();
            // FileSavingDestination.None is passed for the user settings file. Any exception is
            // traced and swallowed, so the caller gets no failure signal.
            WriteSettingsXml(writer, FileSavingDestination.None, settingsSource);
            writer.WriteEndDocument();
        }
        catch (Exception ex)
        {
            Tracer.WriteException(ex, true);
        }
    }

    private void WriteSettingsXml(XmlWriter xmlWriter, FileSavingDestination fileSavingDestination, ISettingsSource settingsSource)
    {
        CultureInfo originalCulture = Thread.CurrentThread.CurrentCulture;
        try
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            xmlWriter.WriteStartElement("NvhPluginSettings");
            // The version is written first under the root, ahead of every section.
            xmlWriter.WriteElementString("NvhFileVersion", "1.10.1");
            // Defaults are applied before any section is written, so the values saved for disabled
            // options are the defaults.
            settingsSource.ApplyDefaultValuesIfDisabled();
            advancedOptions.SaveXML(xmlWriter);
            channelOptions.SaveXml(xmlWriter, fileSavingDestination);
            GetPowertrainEditor().SaveXml(xmlWriter);
            // The controller is saved through a static method, while it is loaded through an
            // instance method.
            VibrationController.SaveXml(GetVibrationController(), xmlWriter);
            analyserDisplay.WriteSettingsXml(xmlWriter, fileSavingDestination);
            xmlWriter.WriteEndElement();
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = originalCulture;
        }
    }

    #endregion

    private void OnSaveSettingsClick(object sender, EventArgs e)
    {
        // The applier combines the OEM features with the advanced options to decide which values
        // fall back to defaults.
        SaveCustomSettings(new AdvancedOptionsDefaultsApplier(oemFeatures, advancedOptions));
    }

    private void OnHelpClick(object sender, EventArgs e)
    {
        InformationDisplayController.LoadHelpFile(this);
    }

    private void OnCommandClick(object sender, EventArgs e)
    {
        ResetCapture();
    }

    /// <summary>
    /// analyserDisplay is created first because it is placed into the record-and-analyze tab. The
    /// tachometer host becomes a WPF host when support is available, and otherwise a centred label
    /// with a message. Tabs are added in the order channel setup, condition, settings, record and
    /// analyze. Layout is suspended on the containers while they are filled.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        analyserDisplay = new VibrationView(GetServiceProvider(), InvokeSelectedRegionSaveFile, this);
        mainTabs = new System.Windows.Forms.TabControl();
        contentTab = new System.Windows.Forms.TabPage();
        settingsTab = new System.Windows.Forms.TabPage();
        tachometerHost = WpfSupport.IsAvailable ? CreateTachometerHost() : new Label { Text = NoiseVibrationHarshness.Properties.Resources.WpfSupport_ViewNotAvailable, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
        calibrationTab = new System.Windows.Forms.TabPage();
        contentPanel = new System.Windows.Forms.Panel();
        analysisTab = new System.Windows.Forms.TabPage();
        toolStrip = new System.Windows.Forms.ToolStrip();

        mainTabs.SuspendLayout();
        contentTab.SuspendLayout();
        analysisTab.SuspendLayout();
        contentPanel.SuspendLayout();
        calibrationTab.SuspendLayout();
        SuspendLayout();

        mainTabs.Controls.Add(analysisTab);
        mainTabs.Controls.Add(settingsTab);
        mainTabs.Controls.Add(contentTab);
        mainTabs.Controls.Add(calibrationTab);
        mainTabs.Size = new System.Drawing.Size(583, 668);
        mainTabs.Font = new Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        mainTabs.Location = new System.Drawing.Point(0, 0);
        mainTabs.Dock = DockStyle.Fill;
        mainTabs.TabIndex = 85;
        mainTabs.Name = "tagTab";
        mainTabs.SelectedIndex = 0;

        settingsTab.Controls.Add(tachometerHost);
        settingsTab.Location = new System.Drawing.Point(4, 26);
        settingsTab.Name = "TagTab";
        settingsTab.Padding = new System.Windows.Forms.Padding(8, 6, 8, 6);
        settingsTab.Size = new System.Drawing.Size(575, 638);
        settingsTab.TabIndex = 47;
        settingsTab.Text = "Condition";
        settingsTab.UseVisualStyleBackColor = true;

        tachometerHost.Location = new System.Drawing.Point(0, 0);
        tachometerHost.Size = new System.Drawing.Size(559, 626);
        tachometerHost.Name = "_conditionWindow";
        tachometerHost.TabIndex = 0;
        tachometerHost.Dock = DockStyle.Fill;

        contentTab.Controls.Add(contentPanel);
        contentTab.Location = new System.Drawing.Point(4, 26);
        contentTab.Name = "TagTab";
        contentTab.Padding = new System.Windows.Forms.Padding(8, 6, 8, 6);
        contentTab.Size = new System.Drawing.Size(575, 638);
        contentTab.TabIndex = 47;
        contentTab.Text = "Settings";
        contentTab.UseVisualStyleBackColor = true;

        contentPanel.AutoScroll = true;
        contentPanel.Name = "panelNvhSettingsChild";
        contentPanel.Size = new System.Drawing.Size(559, 626);
        contentPanel.TabIndex = 0;
        contentPanel.Location = new System.Drawing.Point(8, 6);
        contentPanel.Dock = DockStyle.Fill;

        calibrationTab.Controls.Add(analyserDisplay);
        calibrationTab.Location = new System.Drawing.Point(4, 26);
        calibrationTab.Name = "TagTab";
        calibrationTab.Padding = new System.Windows.Forms.Padding(8, 6, 8, 6);
        calibrationTab.Size = new System.Drawing.Size(575, 638);
        calibrationTab.TabIndex = 26;
        calibrationTab.Tag = "tagObject";
        calibrationTab.Text = "Record and analyze";
        calibrationTab.UseVisualStyleBackColor = true;

        analysisTab.Controls.Add(channelOptions);
        analysisTab.Location = new System.Drawing.Point(4, 26);
        analysisTab.Name = "TagTab";
        analysisTab.Padding = new System.Windows.Forms.Padding(8, 6, 8, 6);
        analysisTab.Size = new System.Drawing.Size(575, 638);
        analysisTab.TabIndex = 47;
        analysisTab.Text = "Channel setup";
        analysisTab.UseVisualStyleBackColor = true;

        channelOptions.AutoScroll = true;
        channelOptions.Dock = System.Windows.Forms.DockStyle.Fill;
        channelOptions.Location = new System.Drawing.Point(8, 6);
        channelOptions.Name = "_channelOptions";
        channelOptions.Size = new System.Drawing.Size(559, 626);
        channelOptions.TabIndex = 0;

        analyserDisplay.Dock = DockStyle.Fill;
        analyserDisplay.TabIndex = 0;
        analyserDisplay.Location = new System.Drawing.Point(8, 6);
        analyserDisplay.Name = "_recordAndAnalyze";
        analyserDisplay.Size = new System.Drawing.Size(559, 626);
        analyserDisplay.AddDisplayChanged(SetEnabledState);

        toolStrip.Location = new System.Drawing.Point(0, 0);
        toolStrip.Size = new System.Drawing.Size(17, 11);
        toolStrip.Name = "_savingToolStrip";
        toolStrip.TabIndex = 0;

        Controls.Add(mainTabs);
        Size = new System.Drawing.Size(583, 668);
        Name = "VibrationAnalyser";
        mainTabs.ResumeLayout(false);
        analysisTab.ResumeLayout(false);
        contentTab.ResumeLayout(false);
        contentPanel.ResumeLayout(false);
        calibrationTab.ResumeLayout(false);
        ResumeLayout(false);
    }

    internal IHost GetHost()
    {
        return host;
    }

    private void SetHost(IHost value)
    {
        host = value;
    }

    /// <summary>
    /// InitializeComponent calls this method when it builds VibrationView, so SetHost must run
    /// before the form is built, or GetHost returns no host to read Services from.
    /// </summary>
    internal IServiceProvider GetServiceProvider()
    {
        return GetHost().Services;
    }
}
