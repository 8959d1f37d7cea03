/*
 * Handles the main form's printing, title, preferences, test selection and reaction to probe
 * changes, all driven through the loaded plug-in held in plugIn. Probe state events from
 * ScopeDeviceManager are moved onto the UI thread and passed to CheckProbeChanges. That method
 * first calls UpdateProbeStatuses, which compares the device's current probe statuses with a
 * stored baseline and can stop collection and show a dialog. It then calls TryGetProbeError to
 * choose what error, if any, to show. The plugIn, preferences and probeErrorMessage fields are
 * shared across these methods.
 */
using System;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Windows.Forms;

namespace MelnoZa
{
    public partial class MainForm : Form, IFileSavable
    {
        //Methods...

        private void PrintData()
        {
            try
            {
                // Printing is refused with a message when no plug-in is loaded or it has nothing
                // captured, so the print document is only requested once data exists.
                if(plugIn==null || !plugIn.HasCapturedData)
                    MessageBox.Show(Properties.Resources.LocalizedString123(), Application.ProductName+ApplicationTitleSuffix);
                else
                {
                    var document = plugIn.PrintDocument;
                    // This exception is not an InvalidPrinterException, so the catch below does
                    // not handle it and it reaches the caller.
                    if(document==null)
                        throw new InvalidOperationException("Attempted to print when no document has captured data");

                    // The document is filled before the dialog opens, so PrintDialog gets a
                    // complete document. Print runs only on OK, and a cancelled dialog prints
                    // nothing.
                    FillPrintDocument(document);

                    using(var dlg = new PrintDialog { Document = document })
                        if(dlg.ShowDialog(this) == DialogResult.OK)
                            document.Print();
                }
            }
            catch(InvalidPrinterException ex)
            {
                // A printer problem is traced with its exception and reported to the user in an
                // error box instead of escaping the method.
                Tracer.WriteError(Properties.Resources.LocalizedString126(), "", true, "MainForm", "PrintHandlerSafe");
                Tracer.WriteException(ex, true);
                MessageBox.Show(Properties.Resources.LocalizedString126(), Application.ProductName+Properties.Resources.LocalizedString057(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UpdateTitle()
        {
            // Resources are tried first, then the feature lookup, whose own default is a localized
            // string.
            var title = AppResources.GetString("MainFormTitle", true, false) ?? FeaturesLookup.GetInstance().GetFeature<string>("MainFormTitle", Properties.Resources.LocalizedString003());
            // An empty plug-in title leaves the base title alone. A title "T" yields "<base> - T".
            if(plugIn!=null && plugIn.Descriptor.Title!="")
                Text= title + " - " + plugIn.Descriptor.Title;
            else
                Text=title;
            // TitlePrefix is set from the final Text, so both hold the same title.
            TitlePrefix=Text;
        }

        private void OpenPreferences(object sender, EventArgs e)
        {
            // The handler is attached before the modal ShowDialog, so preferences applied while
            // the dialog is open reach the plug-in. The using block disposes the dialog once it
            // closes.
            using(var dlg = new PreferencesForm(preferences))
            {
                dlg.NewPreferencesApplied += OnPreferencesApplied;
                dlg.ShowDialog(this);
            }
        }

        private void OnPreferencesApplied(object sender, EventArgs e)
        {
            // Preferences can be applied while no test is loaded, and then there is nothing to
            // notify.
            if(plugIn==null)
                return;
            plugIn.NewPreferencesAppliedByPreferencesForm();
        }

        private void OnTagItemClick(object sender, EventArgs e)
        {
            // The user confirms before the tag is read, so a refused selection leaves the current
            // plug-in untouched.
            if(!ConfirmNewTestSelection())
                return;

            string test = null;
            
            // Menu items and buttons both carry the test name in Tag. Any other sender, or a tag
            // that is not a string, leaves test null and nothing is loaded.
            if(sender is ToolStripMenuItem menuItem)
                test = menuItem.Tag as string;
            else if(sender is Button button)
                test = button.Tag as string;

            if(!string.IsNullOrEmpty(test))
            {
                Tracer.WriteInfo("AltaVan.MainForm.RequestRunningTest: "+test);
                LoadPlugIn(test);
            }
        }

        
        /// <summary>
        /// Called before a new test is started.
        /// Pop up a warning message so the user can undo the attempted action
        /// </summary>
        /// <returns>returns false if the attempted action should not happen</returns>
        private bool ConfirmNewTestSelection()
        {
            // Starts as true, so selection goes ahead without a prompt when the warning is off or
            // nothing has been captured.
            bool retVal = true;

            if (preferences.ShowWarningOnNewTestSelection)
            {
                if (plugIn != null &&
                        plugIn.HasCapturedData)
                {
                    bool doNotShowAgain = false;

                    DialogResult result =
                        DialogUtilities.ShowMessageBoxWithDoNotShowThisAgainOption(
                            Common.Properties.Resources.Selecting_a_new_test_will_cause_current_test_data_to_be_lost_continue,
                            MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1, Common.Properties.Resources.Dont_show_this_message_again,
                            false, out doNotShowAgain, MessageBoxIcon.Question);
                    
                    // Once the "Dont show me" is pressed don't show this again
                    preferences.ShowWarningOnNewTestSelection = !doNotShowAgain;
                    
                    // Only Yes lets the selection proceed. The do-not-show choice above is saved
                    // whichever button was pressed.
                    retVal = (result == DialogResult.Yes);
                }
            }

            return retVal;
        }

        /// <summary>
        /// IntelligentProbeStateChanged drives the probe checks, and StateRunning clears the time
        /// label.
        /// </summary>
        private void SubscribeDeviceEvents()
        {
            ScopeDeviceManager.ProgressChanged += HandleOpenRequested;
            ScopeDeviceManager.EnumerationComplete += HandleExportRequested;
            ScopeDeviceManager.DeviceChanged += HandleSaveRequested;
            ScopeDeviceManager.IntelligentProbeStateChanged += OnIntelligentProbeStateChanged;
            ScopeDeviceManager.StateRunning += ClearStatusText;
        }

        /// <summary>
        /// Returns false when the GUI is suppressed, when the plug-in's probe dialog is already
        /// open, or when the user cancels the error dialog. Otherwise it returns true.
        /// </summary>
        private bool CheckProbeChanges()
        {
            UpdateProbeStatuses();

            // Any earlier error dialog is disposed first, so at most one is held in
            // probeErrorMessage.
            DisposeProbeErrorMessage();
            
            // We skip showing a dialog that allows continuing collecting when ErrorMessageHandler.SuppressGraphicalUserInterface = true
            if (ErrorMessageHandler.SuppressGraphicalUserInterface)
            {
                return false;
            }

            if (VirtualScopeInUse)
            {
                return true;
            }

            var dialogAlreadyVisible = (!(plugIn is null) && plugIn.ProbeChangeDuringCaptureHandling.DialogVisible);
            if (dialogAlreadyVisible)
            {
                return false;
            }

            // With no message to show, the current statuses become the baseline that
            // UpdateProbeStatuses compares against next time.
            var intelligentProbeDeviceIsAttached = TryGetProbeError(out var intelligentProbeInfoMessage, out var useWarningIcon);
            if (!intelligentProbeDeviceIsAttached)
            {
                if (!(plugIn is null))
                {
                    plugIn.ProbeChangeDuringCaptureHandling.PreviousProbeStatuses = GetActiveDevice()?.GetChannelProbeStatuses().DeepClone();
                }

                return true;
            }

            // MaximumSize is the main form's size, so the dialog never grows larger than the
            // window.
            probeErrorMessage = new IntelligentProbeErrorMessage(intelligentProbeInfoMessage, useWarningIcon) { MaximumSize = Size };
            probeErrorMessage.ShowDialog(this);

            // Cancelling disposes the dialog and switches to the menu plug-in, and the false
            // result reports that collection should not continue.
            if (probeErrorMessage != null && probeErrorMessage.Cancelled)
            {
                DisposeProbeErrorMessage();
                RunMenuPlugIn();
                return false;
            }

            return true;
        }

        private void UpdateProbeStatuses()
        {
            if(plugIn is null)
            {
                return;
            }

            if (VirtualScopeInUse)
            {
                // A virtual scope has no physical probes, so the plug-in gets an empty list.
                plugIn.ChannelProbeStatuses = Array.Empty<IDeviceProbeStatus>();
            }
            else
            {
                var actualProbeStatuses = GetActiveDevice()?.GetChannelProbeStatuses().DeepClone();

                var probeChangeDuringCaptureHandling = plugIn.ProbeChangeDuringCaptureHandling;
                if (!(probeChangeDuringCaptureHandling is null))
                {
                    // Collection is stopped only when no dialog is open, a baseline exists, and
                    // the current statuses differ from it.
                    if (!probeChangeDuringCaptureHandling.DialogVisible && probeChangeDuringCaptureHandling.PreviousProbeStatuses != null && 
                        !ProbeChangeDuringCaptureHandling.ProbeStatusesAreEqual(probeChangeDuringCaptureHandling.PreviousProbeStatuses, actualProbeStatuses))
                    {
                        // The flag is cleared first, so it reads true afterwards only if
                        // StopCollectingAsConnectedProbesHaveChanged set it.
                        probeChangeDuringCaptureHandling.IntelligentProbeStatusChangedDuringDataCollection = false;
                        plugIn.StopCollectingAsConnectedProbesHaveChanged();

                        if (probeChangeDuringCaptureHandling.IntelligentProbeStatusChangedDuringDataCollection)
                        {                        
                            // The pre-change baseline becomes the configuration that closes the
                            // dialog automatically once the probes are plugged back in the same
                            // way.
                            probeChangeDuringCaptureHandling.ProbeStatesRequiredToAutomaticallyCloseProbesDialog = probeChangeDuringCaptureHandling.PreviousProbeStatuses.DeepClone();
                            var message = AppResources.GetString("ProbeChangeDuringCaptureMessage", true, false);
                            var title = AppResources.GetString("MainWindowTitle", true, false);

                            // Abort accepts the new configuration as the baseline, so the same
                            // difference does not trigger again. The return skips the status
                            // update and the notification at the end.
                            if (probeChangeDuringCaptureHandling.ShowDialog(this, message, Text, title) == TaskDialogButton.Abort)
                            {
                                probeChangeDuringCaptureHandling.PreviousProbeStatuses = actualProbeStatuses.DeepClone();
                            }

                            return;
                        }
                    }
                }

                // While the dialog is open, reconnecting probes that match the saved configuration
                // closes it and lets the plug-in resume collecting.
                if(probeChangeDuringCaptureHandling.DialogVisible && probeChangeDuringCaptureHandling.ProbesMatchEnablingClosureOfDialog(actualProbeStatuses))
                {
                    probeChangeDuringCaptureHandling.CloseDialog();
                    plugIn.OptionallyResumeCollectingAfterProbesReconnectedInOriginalConfiguration();                    
                }

                // A missing active device gives null, which becomes an empty list.
                plugIn.ChannelProbeStatuses = actualProbeStatuses ?? Array.Empty<IDeviceProbeStatus>();
            }

            // Both the virtual and the physical paths end here unless the dialog branch returned
            // early.
            plugIn.PhysicallyAttachedScopesProbesChanged();
        }

        /// <summary>
        /// The checks run in order: a probe with a component error gives a channel-specific
        /// message; if no probe needs power, the plug-in supplies the message; otherwise a generic
        /// check-all-probes message is used.
        /// </summary>
        private bool TryGetProbeError(out string intelligentProbeErrorMessage, out bool useWarningIcon)
        {
            useWarningIcon = true;
            intelligentProbeErrorMessage = null;
            var appResources = Velbebex.SimpleIoC.Current.Resolve<Velbebex.Interfaces.Resources.IAppResourceProvider>();
            var hasIntelligentProbes = GetActiveDevice()?.GetChannelProbeStatuses();
            var intelligentProbe = hasIntelligentProbes.WhereNotNull().FirstOrDefault(ProbeFilters.Instance.HasComponentError);

            if (intelligentProbe != null)
            {
                var message = appResources.GetString(Velbebex.Interfaces.Resources.ResourceBundles.Application, "DataCaptureIterruptedByProbeChangePleaseChangeProbeBackInSubSystem1", true);
                // The channel index is turned into a letter and formatted into the localized text.
                intelligentProbeErrorMessage = string.Format(CultureInfo.CurrentCulture, message, QuavoRix.CharTools.UppercaseLetterFromZeroBasedIndex(intelligentProbe.Channel));
                useWarningIcon = false;
            }
            else if (hasIntelligentProbes.WhereNotNull().FirstOrDefault(ProbeFilters.Instance.NeedsPower) is null)
            {
                // Only this branch keeps the warning icon, and its message may be null, so the
                // result can be false.
                intelligentProbeErrorMessage = plugIn?.GetIntelligentProbeErrorMessage(hasIntelligentProbes, plugIn.Descriptor.Title, GetActiveDevice());
            }
            else
            {
                intelligentProbeErrorMessage = appResources.GetString(Velbebex.Interfaces.Resources.ResourceBundles.Application, "CheckAllProbesAreConnected", true) + Environment.NewLine + appResources.GetString(Velbebex.Interfaces.Resources.ResourceBundles.Application, "MissingProbesCanStillBeDataCaptured", true);
                useWarningIcon = false;
            }

            // True only when some branch produced a message that is not blank.
            return QuavoRix.StringTools.IsNotNullOrWhiteSpace(intelligentProbeErrorMessage);
        }

        private void DisposeProbeErrorMessage()
        {
            // Calling this when no dialog exists does nothing, so it can be called repeatedly.
            if(probeErrorMessage is null)
            {
                return;
            }

            probeErrorMessage.Dispose();
            probeErrorMessage = null;
        }

        private void OnIntelligentProbeStateChanged()
        {
            // Events from other threads are posted asynchronously to the UI thread. Before the
            // handle exists, the check runs on the calling thread.
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new Action(OnIntelligentProbeStateChanged));
                return;
            }

            CheckProbeChanges();
        }

        private void ClearStatusText(object sender, EventArgs e)
        {
            TimeLabel.Text = string.Empty;
        }

        private void OnMessageReceived(object sender, MessageEventArgs e)
        {
            // The context carries the form and the event data into the callback that runs on the
            // UI thread.
            var context = new MessageContext { owner = this, eventArgs = e };
            this.ExecuteOnUiThread(context.ApplyStatusMessage);
        }

        private void OnIdleProcessEvents(object sender, EventArgs eventInfo)
        {
            // Pending window messages are pumped each time the application goes idle.
            Application.DoEvents();
        }

        private void OnExitClicked(object sender, EventArgs e)
        {
            Close();
        }
    }    
}
