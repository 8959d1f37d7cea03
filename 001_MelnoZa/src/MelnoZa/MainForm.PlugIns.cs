/*
 * Swaps the plug-in hosted in the main form. LoadPlugIn creates a plug-in from a path and, under
 * the isClosing guard, tears down the current one, installs the new one and lets it finish its own
 * setup. Activation and unloading mirror each other: activation hooks events, docks the plug-in's
 * control in ScopePanel, puts its menu before Help and its help items after HelpSeparator, and
 * unloading detaches, removes and disposes the same things. The plugIn field holds the hosted
 * plug-in between the two calls, and the converter field holds a virtual scope that unloading
 * disposes. Vibration analyser plug-ins also drive the status labels and the print preview through
 * events.
 */
using MelnoZa.Common;
using MelnoZa.Common.Saving;
using HellCat.Properties;
using Velbebex.Automotive;
using Velbebex.Common;
using Velbebex.Devices;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
#pragma warning disable
namespace MelnoZa;
public partial class MainForm : Form, IFileSavable
{
    private void LoadPlugIn(string strPlugInPath)
    {
        // isClosing works as a reentrancy guard: a call that arrives while a swap is under way is
        // ignored, not queued.
        if (!isClosing)
        {
            isClosing = true;
            var IPlugIn = ((IHellCatPlugIn?)null);
            IPlugIn = PlugInLoader.CreatePlugIn(strPlugInPath, GetActiveScopeProperty());
            // ActivatePlugIn unloads once more; that call finds plugIn null after this one and
            // does nothing.
            UnloadPlugIn();
            try
            {
                ActivatePlugIn(IPlugIn);
            }
            catch
            {
                UnloadPlugIn();   // a plug-in whose activation failed is not in the window, whose disposal disposes the one shown: its threads would keep the program running
                isClosing = false;
                // isClosing is reset before rethrowing so that a later load is not ignored.
                throw;
            }
            // Runs after every activation that did not throw, including one that returned early
            // without adding a control.
            IPlugIn.PostSetUpFinalize();
            isClosing = false;
        }
    }
    #region Methoden

    /// <summary>
    /// Releases the hosted plug-in in the reverse order of activation; with no plug-in only the
    /// status labels are cleared. Converter errors, a disconnected device and unsupported menu
    /// operations are logged, so the rest of the teardown and the disposal still run.
    /// </summary>
    private void UnloadPlugIn()
    {
        this.DeviceLabel.Text = String.Empty;
        this.ConnectionLabel.Text = String.Empty;

        if (plugIn is not null)
        {
            var vibrationAnalyserPlugin = plugIn as IVibrationAnalyserPlugin;
            if (vibrationAnalyserPlugin is not null)
            {
                // Detaches the same handlers ActivatePlugIn attached, so the plug-in being
                // disposed keeps no reference to the form.
                vibrationAnalyserPlugin.SaveFile -= SaveDataFile;
                vibrationAnalyserPlugin.OnLoadFile -= ShowOpenFileDialog;
                vibrationAnalyserPlugin.OnPrintPreviewData -= ShowPrintPreview;
                vibrationAnalyserPlugin.OnShowDetails -= EditVehicleDetails;
                vibrationAnalyserPlugin.VehicleCommunicationInterfaceStatusChanged -= OnVciStatusChanged;
            }
            plugIn.Abort();
            plugIn.RelinquishAccessToMainFormsVirtualScopeProperty();

            try
            {
                if (plugIn.ActiveScopePropertySupported)
                {
                    // The plug-in lets go of the device first; only then is the virtual scope
                    // disposed and the real device stopped.
                    plugIn.ActiveScope = null;

                    var lastVirtualScope = converter;

                    if (lastVirtualScope is not null)
                        lastVirtualScope.Dispose();

                    converter = null;

                    if (GetActiveDevice() is not null)
                    {
                        try
                        {
                            // Capture is stopped before the channels are reset, leaving the device
                            // idle for the next plug-in; a device that has gone away is only
                            // logged.
                            GetActiveDevice().StopCapture();
                            GetActiveDevice().ResetAllChannels();
                        }
                        catch (ConverterDisconnectedException ex)
                        {
                            Tracer.WriteException(ex);
                        }
                    }
                }
            }
            catch (ConverterException ex)
            {
                Tracer.WriteException(ex);
            }

            plugIn.Message -= messageHandler;

            // Clear removes the docked plug-in control from the panel without disposing it.
            ScopePanel.Controls.Clear();

            try
            {
                if (plugIn.Menu is not null)
                    MainMenu.Items.Remove(plugIn.Menu);

                if (plugIn.HelpItems is not null)
                {
                    if (plugIn.HelpItems.Length > 0)
                    {
                        // Items are collected first and removed afterwards, because removing them
                        // inside the foreach would change the collection being enumerated and
                        // throw.
                        var removableItems = new List<ToolStripItem>();
                        var startFound = false;

                        #region Alte Items entfernen
                        // Matching is by text. Once an item matches, the next separator is
                        // collected too, which removes the separator ActivatePlugIn added after
                        // the plug-in's last help item. With [HelpSeparator, A, B, Sep, About] and
                        // help items A and B, the pass for A collects A, and the pass for B
                        // collects B and then Sep. HelpSeparator is kept because no match comes
                        // before it.
                        foreach (var newItem in plugIn.HelpItems)
                        {
                            foreach (ToolStripItem currentItem in this.HelpMenu.DropDownItems)
                            {
                                if (currentItem.Text == newItem.Text)
                                {
                                    removableItems.Add(currentItem);
                                    startFound = true;
                                }
                                else
                                {
                                    if (startFound && currentItem is ToolStripSeparator)
                                    {
                                        removableItems.Add(currentItem);
                                        continue;
                                    }

                                    startFound = currentItem is ToolStripSeparator;
                                }
                            }
                        }

                        foreach (var currentItem in removableItems)
                        {
                            this.HelpMenu.DropDownItems.Remove(currentItem);
                        }
                        #endregion
                    }
                }
            }
            catch (NotSupportedException ex)
            {
                Tracer.WriteException(ex);
            }

            plugIn.Dispose();
            plugIn = null;   // ActivatePlugIn unloads again: the disposed plug-in is not unloaded twice
        }
    }

    /// <summary>
    /// Sets up the menues and controls for the plugin.
    /// </summary>
    /// <param name="IPlugIn">The plugin that will be installed.</param>
    private void ActivatePlugIn(IHellCatPlugIn IPlugIn)
    {
        Velbebex.Common.Tracer.WriteInfo($"{Resources.DiagnosystemStrings.masFPlContFin}{IPlugIn.Descriptor.Name}");

        var lastActivePlugin = plugIn;

        // Unloading here means callers need not unload first; after LoadPlugIn has already
        // unloaded, this call does nothing.
        UnloadPlugIn();

        try
        {
            // plugIn is set before the checks below, so after an early return the new plug-in is
            // the hosted one even though its control is not shown, and the next unload disposes
            // it.
            plugIn = IPlugIn;

            if (IPlugIn.ActiveScopePropertySupported)
            {
                // The real device is handed over only when no virtual scope is in use; otherwise
                // ActiveScope is not assigned here.
                if (NoVirtualScopeInUse)
                    IPlugIn.ActiveScope = GetActiveDevice();
            }

            if (IPlugIn is IPropshaftBalancingPlugin)
            {
                // A propshaft balancing plug-in is refused on a device of exactly this product
                // type, and it is not set up when CheckProbeChanges returns false. Both returns
                // skip the control setup and the ready message, but the finally block still
                // updates the title.
                if (GetActiveDevice() is not null && GetActiveDevice().Information.ProductType == "Velbebex4262")
                {
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                        AppResources.GetString("MsgVelbebexDievNotSupportedForCurrentPlugin"),
                        GetActiveDevice().Information.ProductType, IPlugIn.Descriptor.Title),
                        Application.ProductName);

                    return;
                }

                if (!CheckProbeChanges())
                    return;
            }

            if (IPlugIn.Control is not null)
            {
                IPlugIn.Control.Location = new(0, 0);
                IPlugIn.Control.Dock = DockStyle.Fill;
                IPlugIn.Control.Name = "PlugInView";
                IPlugIn.Control.TabIndex = 0;

                try
                {
                    // A device still sampling in block or rapid mode is stopped before the new
                    // view is shown; a device that does not implement stopping is only logged.
                    if (GetActiveDevice() is not null
                        && GetActiveDevice().State is DeviceStates.Blocksampling or DeviceStates.Rapidsampling)
                        GetActiveDevice().StopCapture();
                }
                catch (NotImplementedException ex)
                {
                    Velbebex.Common.Tracer.WriteException(ex);
                }

                try
                {
                    if (IPlugIn.SignalSupported)
                        IPlugIn.Signal = default;
                }
                catch (NotImplementedException ex)
                {
                    Velbebex.Common.Tracer.WriteException(ex);
                }

                var batteryTestPlugin = IPlugIn as IBatteryTestPlugin;
                if (batteryTestPlugin is not null)
                    batteryTestPlugin.FileSavable = this;

                IPlugIn.Message += messageHandler;

                var vibrationAnalyserPlugin = IPlugIn as IVibrationAnalyserPlugin;
                if (vibrationAnalyserPlugin is not null)
                {
                    vibrationAnalyserPlugin.SaveFile += SaveDataFile;
                    vibrationAnalyserPlugin.OnLoadFile += ShowOpenFileDialog;
                    vibrationAnalyserPlugin.OnPrintPreviewData += ShowPrintPreview;
                    vibrationAnalyserPlugin.OnShowDetails += EditVehicleDetails;
                    vibrationAnalyserPlugin.VehicleCommunicationInterfaceStatusChanged += OnVciStatusChanged;
                    vibrationAnalyserPlugin.GetLastDirectoryCallback = GetLastDirectory;
                    // HelpAboutItem gives up F1 while a vibration analyser plug-in is hosted and
                    // gets it back with any other plug-in that has a control.
                    HelpAboutItem.ShortcutKeys = Keys.None;
                }
                else
                    HelpAboutItem.ShortcutKeys = Keys.F1;

                // Layout is suspended so that the docked control is laid out once, on
                // ResumeLayout.
                this.SuspendLayout();
                this.ScopePanel.Controls.Add(IPlugIn.Control);

                this.ResumeLayout();

                #region Setze Menupunkt Drucken
                try
                {
                    this.ToolsMenu.Visible = IPlugIn.CopyToClipboardSupported;
                }
                catch (NotSupportedException ex)
                {
                    Velbebex.Common.Tracer.WriteException(ex);
                }
                catch (NotImplementedException ex)
                {
                    Velbebex.Common.Tracer.WriteException(ex);
                }
                #endregion

                #region Füge Menü in Hauptmenu ein
                if (IPlugIn.Menu is not null)
                {
                    int menuIndex = MainMenu.Items.IndexOf(HelpMenu);

                    Tracer.WriteInfo($"Inserting {IPlugIn.Menu}, curIndex: {menuIndex}, Count: {MainMenu.Items.Count}");

                    // Inserting at Help's index puts the plug-in menu directly before Help and
                    // shifts Help one place to the right.
                    MainMenu.Items.Insert(menuIndex, IPlugIn.Menu);
                }
                #endregion

                if (IPlugIn.HelpItems is not null)
                {
                    if (IPlugIn.HelpItems.Length > 0)
                    {
                        // Help items go right after HelpSeparator, in order, followed by a new
                        // separator that UnloadPlugIn later removes along with them. With
                        // HelpSeparator at index 2, the items take indices 3 and 4 and the
                        // separator takes 5. If HelpSeparator were missing, IndexOf would give -1
                        // and insertion would start at 0.
                        int index = HelpMenu.DropDownItems.IndexOf(HelpSeparator) + 1;

                        foreach (var currentItem in IPlugIn.HelpItems)
                        {
                            Tracer.WriteInfo($"Inserting at index {index - 1} {currentItem}, Count: {HelpMenu.DropDownItems.Count}");
                            HelpMenu.DropDownItems.Insert(index++, currentItem);
                        }

                        HelpMenu.DropDownItems.Insert(index, new ToolStripSeparator());
                        Tracer.WriteInfo($"Inserting at index {index} separator, Count: {HelpMenu.DropDownItems.Count}");
                    }
                }

                OnIntelligentProbeStateChanged();
            }
            else
            {
                plugIn = IPlugIn;   // the previous plug-in was disposed while unloading; this one is disposed at the next unload

                return;
            }
        }
        finally
        {
            UpdateTitle();
        }

        // Reached only when the plug-in has a control and no check returned early.
        OnMessageReceived(this, new MessageEventArgs(string.Format(CultureInfo.InvariantCulture, ReadyFormat, plugIn.Descriptor.Title)));

    }

    /// <summary>
    /// Is called when the status of the vehicle communication interface has changed.
    /// </summary>
    /// <param name="sender">The object that has send this event.</param>
    /// <param name="e"> The information about the new status.</param>
    private void OnVciStatusChanged(object sender, VehicleCommunicationInterfaceStatusEventArgs e)
    {
        // Colors and texts are copied straight from the event; UnloadPlugIn clears the texts but
        // leaves the colors as they are.
        this.DeviceLabel.ForeColor = e.VciColor;

        this.ConnectionLabel.Text = e.VehicleStatus;
        this.ConnectionLabel.ForeColor = e.VehicleColor;
        this.DeviceLabel.Text = e.VciStatus;
    }

    /// <summary>
    /// Shows a print preview of the print document of the active plugin.
    /// </summary>
    private void ShowPrintPreview()
    {
        var printPreviewDialog = ((PrintPreviewDialog?)null);

        try
        {
            var printDocument = plugIn?.PrintDocument;
            if (printDocument is null)
            {
                MessageBox.Show(Resources.LocalizedString122(), Application.ProductName + " - " + ApplicationTitleSuffix);
                return;
            }

            FillPrintDocument(printDocument);

            // The preview opens centered and with the main form's bounds.
            printPreviewDialog = new PrintPreviewDialog()
            {
                Document = printDocument,
                StartPosition = FormStartPosition.CenterScreen,
                DesktopLocation = DesktopLocation,
                DesktopBounds = DesktopBounds
            };

            // The wheel handler is attached only for the modal ShowDialog call and is removed once
            // that call returns.
            printPreviewDialog.MouseWheel += OnPreviewMouseWheel;

            printPreviewDialog.ShowDialog(this);

            printPreviewDialog.MouseWheel -= OnPreviewMouseWheel;

        }
        catch (InvalidPrinterException ex)
        {
            Tracer.WriteError(Resources.LocalizedString126());
            Tracer.WriteException(ex);
            MessageBox.Show(Resources.LocalizedString126(), Application.ProductName + " - " + Resources.LocalizedString057(),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // The dialog is null here when the plug-in had no print document, since it was never
            // created on that path.
            if (printPreviewDialog is not null)
                printPreviewDialog.Dispose();
        }
    }

    private void OnPreviewMouseWheel(object? sender, MouseEventArgs e)
    {
        // A positive Delta, with the wheel rolled away from the user, sends Page Up, and a
        // negative or zero Delta sends Page Down. SendKeys.Send goes to the active window, which
        // is the modal preview while it is shown.
        SendKeys.Send(e.Delta > 0 ? "{PGUP}" : "{PGDN}");
    }
    #endregion Methoden
}
