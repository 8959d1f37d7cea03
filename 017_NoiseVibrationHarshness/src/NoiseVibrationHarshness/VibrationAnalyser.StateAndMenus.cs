using System;
using System.Collections.Immutable;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Views.Dialogs;
using NoiseVibrationHarshness.Gui.FunctionGenerator;
using NoiseVibrationHarshness.Properties;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Collections;
using Velbebex.Common;
using Velbebex.Common.Controls.Dialogs;
using Velbebex.Devices;
using Velbebex.Numerics;
using Velbebex.VehicleCommunications;
using Velbebex.Windows.Forms;
using BrivaVik.Signals;
using Velbebex.Automotive.RP1210;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using NoiseVibrationHarshness.DeviceConfig;
using Velbebex.VehicleCommunications.Rp1210;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// The main User Interface for the vibration application.
    /// </summary>
    public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
    {
        #region Methods

        /// <summary>
        /// Sets the text of the tabs.
        /// </summary>
        private void LocalizeTabTexts()
        {
            NvhEnumLocalizationConverter enumConverter = new NvhEnumLocalizationConverter(typeof (NVHTab));
            analysisTab.Text = (string)enumConverter.ConvertTo(NVHTab.RecordAndAnalyze, typeof(string));
            settingsTab.Text = (string)enumConverter.ConvertTo(NVHTab.Comparisons, typeof(string));
            contentTab.Text = (string)enumConverter.ConvertTo(NVHTab.TestHistory, typeof(string));
            calibrationTab.Text = (string)enumConverter.ConvertTo(NVHTab.VibrationViewer, typeof(string));
        }

        /// <summary>
        /// Each field is set to null before Dispose, so a re-entrant call during disposal finds
        /// nothing left to dispose.
        /// </summary>
        private void DisposeGenerator()
        {
            if (functionGeneratorForm != null)
            {
                FunctionGeneratorForm toDispose = functionGeneratorForm;
                functionGeneratorForm = null;
                toDispose.Dispose();
            }

            if (functionGenerator != null)
            {
                FunctionGenerator toDispose = functionGenerator;
                functionGenerator = null;
                // Handlers are detached before Dispose, so state events raised during disposal do
                // not reach OnGeneratorStateChanged.
                toDispose.MutedStateChanged -= OnGeneratorStateChanged;
                toDispose.ActiveChanged -= OnGeneratorStateChanged;
                toDispose.Dispose();
            }
        }

        private void OnGeneratorStateChanged(object sender, EventArgs e)
        {
            if (sender is FunctionGenerator fg)
            {
                // Stores a new snapshot of the generator's Active and Muted values instead of
                // keeping a reference to the generator.
                vibrationSettings.FunctionGeneratorState = new FunctionGeneratorState { Active = fg.Active, Muted = fg.Muted };
            }
        }

        /// <summary>
        /// Disconnects the virtual scope and updates the state that depends on the configuration.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnScopeDisconnected(object sender, EventArgs e)
        {
            DisconnectVirtualScope();
            UpdateFromConfiguration();
        }

        /// <summary>
        /// Sets the enabled state of the control.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        private void SetEnabledState(bool enabled)
        {
            Enabled = enabled;
        }

        /// <summary>
        /// Called when the user requests to edit the scope data.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="selection">The selection.</param>
        private void OnEditRequested(object sender, ConnectionEventArgs selection)
        {
            // Edits are applied only if the user confirms the editor dialog and then the warning.
            using (EditSelectedRegion editor = new EditSelectedRegion(
                selection.GetMessageNumber(), selection.GetExpectedMessageNumber())
                {
                    StartPosition = FormStartPosition.CenterParent,
                    DesktopLocation = selection.GetWindowLocation()
                })
            {
                if (editor.ShowDialog(HellCatHelp.MainForm) == DialogResult.OK)
                {
                    if (MessageBox.Show(Resources.VibrationAnalyser_RequestToEdit_You_are_about_to_modify_the_contents_of_the_captured_data__Please_ensure_you_have_saved_the_data_before_continuing_in_order_to_be_able_to_revert_back_to_it_at_a_later_date_,
                        Resources.VibrationAnalyser_RequestToEdit_Alert, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    {
                        return;
                    }

                    if (editor.HasRpm)
                    {
                        interfaceManager.EditSelectedRpm(editor.Rpm, analyserDisplay.GetPresenter().GetSelectedRange());
                    }

                    if (editor.HasRoadSpeed)
                    {
                        interfaceManager.EditSelectedRoadSpeed(editor.RoadSpeed, analyserDisplay.GetPresenter().GetSelectedRange());
                    }

                    // Gear samples in the edited range are always removed, even when only RPM or
                    // road speed changed.
                    interfaceManager.RemoveGearSamples(analyserDisplay.GetPresenter().GetSelectedRange());
                    // Cleared before re-requesting, so the new analysis does not return results
                    // cached from before the edit.
                    analysisEngine.ClearCache();
                    RequestCapturedData(advancedOptions);
                }
            }
        }

        /// <summary>
        /// Requests the data of the current selection, or of the end of the signal history, from the display.
        /// </summary>
        /// <param name="config">The advanced options.</param>
        private void RequestCapturedData(AdvancedOptions config)
        {
            // Does nothing while capturing. Without a selection, it analyses the last ScanTime
            // seconds of the history. For example, a history from 10 to 40 s with a scan time of 8
            // s gives a start of 32 and a duration of 8. A 5 s history gives a duration of 5 that
            // starts where the history starts.
            if (interfaceManager.Capturing)
            {
                return;
            }

            double startPos;
            double duration;
            SelectedTimeOrDurationChangedEventArgs selection = interfaceManager.CurrentSelection;
            if (selection != null)
            {
                startPos = selection.Time;
                duration = selection.Duration;
            }
            else
            {
                NumericRange<double>? timeSlot = interfaceManager.SignalHistory.Range;
                if (timeSlot != null)
                {
                    duration = Math.Min(config.ScanTime, timeSlot.Value.Length);
                    startPos = timeSlot.Value.End - duration;
                }
                else
                {
                    // With no history range, the request starts at 0 and uses the full scan time.
                    duration = config.ScanTime;
                    startPos = 0;
                }
            }

            analyserDisplay.ProcessData(new NumericRange<double>(startPos, startPos + duration),
                config.ScanTime, false, new DataRequest(OnDataResultReady));
        }

        /// <summary>
        /// Applies the set-up parameters to the connected scope device.
        /// </summary>
        private void ApplyDeviceSetup()
        {
            // Test converters get no device set-up, and null parameters are skipped.
            if (captureController.ScopeDevice != null && !(captureController.ScopeDevice is ITestConverter))
            {
                DeviceSetUpParameters setUpParameters = vibrationSettings.GetDeviceSetUpParameters(captureController.ScopeDevice);
                if (setUpParameters != null)
                {
                    SetUpDevice(setUpParameters);
                }
            }
        }

        /// <summary>
        /// Updates the menu, the device set-up and the square wave channel from the configuration.
        /// </summary>
        private void UpdateFromConfiguration()
        {
            isGraphRangeReset = true;
            UpdateMenuVisibility();
            ApplyDeviceSetup();
            // GetTachController() is evaluated on the calling thread when the delegate is created.
            // Only the invalidation runs on the UI thread.
            this.ExecuteOnUiThread(new Action(GetTachController().InvalidateSquareWaveChannelIndex));
        }

        /// <summary>
        /// Shows the calibrate menu item only for the configurations that support it.
        /// </summary>
        private void UpdateMenuVisibility()
        {
            if (calibrateMenuItem != null)
            {
                NvhHardwareConfiguration config = vibrationSettings.NvhHardwareConfiguration;
                ToolStripMenuItem jeriMenu = calibrateMenuItem;
                // Visible only with no microphone, not IEPE, 1 to 4 boxes, and the first box in
                // ThreeAxis mode. The count is checked before index 0 is read.
                bool visibility = 
                    config.UsesMicrophone == false && config.IsIepe == false 
                    && config.NvhBoxConfigurations.Count > 0 
                    && config.NvhBoxConfigurations.Count < 5 
                    && config.NvhBoxConfigurations[0].NvhBoxMode == NvhBoxMode.ThreeAxis;
                jeriMenu.Visible = visibility;
            }
        }

        /// <summary>
        /// Passes the transmission gear type to the display.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnGearTypeChanged(object sender, EventArgs e)
        {
            analyserDisplay.OnTransmissionGearChanged(_powertrain.Transmission.GearType);
        }

        /// <summary>
        /// Sets the RP1210 searching feature and the tachometer input handlers.
        /// </summary>
        private void InitializeFeatures()
        {
            RP1210Tools.RP1210SearchingEnabled = featuresLookup.GetFeature<bool>(SecurityStrings.Rp1210Searching, true);
            // Handlers are attached before the input type is set, so any TachInputChanged raised
            // by that assignment reaches OnTachInputChanged.
            GetTachController().TachInputChanged += OnTachInputChanged;
            GetTachController().VciCommunicationHandlerChanged += OnVciCommunicationHandlerChanged;
            GetTachController().TachometerInputType = TachInputType.None;
        }

        /// <summary>
        /// Lets the user load an audio file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnLoadAudioFileClicked(object sender, EventArgs e)
        {
            // Stops the interface before an audio file replaces the data.
            interfaceManager.Stop(false);
            LoadAudioFileViewModel viewModel = new LoadAudioFileViewModel();
            viewModel.SignalCreated += OnSignalCreated;
            if (WpfSupport.IsAvailable)
            {
                ShowLoadAudioFileView(viewModel);
            }

            // The handler is detached once the view returns, so later SignalCreated events from
            // this view model are ignored. Without WPF, no view is shown.
            viewModel.SignalCreated -= OnSignalCreated;
        }

        /// <summary>
        /// Sets the signal history that is analysed.
        /// </summary>
        /// <param name="signalHistory">The signal history.</param>
        private void SetSignalHistory(SignalHistory signalHistory)
        {
            Tracer.WriteInfo(StringLookup.GetString(24266), "", true, false, StringLookup.GetString(24214), StringLookup.GetString(24153), 86);
            // Capture is stopped and the presenter rescaled before the history is replaced.
            Stop(false);
            analyserDisplay.SetPresenterScale(advancedOptions.ScanTime);
            interfaceManager.SignalHistory = signalHistory;
        }

        /// <summary>
        /// Updates the graphs's ranges from the signal history.
        /// </summary>
        private void UpdateRanges()
        {
            // The graph upper bounds come from the highest RPM and road speed in the history,
            // narrowed to float. The view then switches to calibrationTab.
            GetVibrationController().RpmRange = (float)interfaceManager.SignalHistory.RpmSignal.RangeY.High;
            GetVibrationController().RoadSpeedRangeUpperBound = (float)interfaceManager.SignalHistory.RoadSpeedSignal.RangeY.High;
            RefreshLicenseState();
            analyserDisplay.RefreshView();
            mainTabs.SelectTab(calibrationTab);
        }

        /// <summary>
        /// Saves the settings as XML.
        /// </summary>
        /// <returns>The XML as bytes.</returns>
        private byte[] SaveToXmlBytes()
        {
            // A UTF-8 encoding created with the parameterless constructor writes no byte order
            // mark. Flush moves the writer's buffered output into the stream before ToArray copies
            // it.
            byte[] buffer = null;

            using (MemoryStream stream = new MemoryStream())
            using (XmlWriter writer = new XmlTextWriter(stream, new System.Text.UTF8Encoding()))
            {
                WriteSettingsXml(writer, FileSavingDestination.Server, new EmptyFeatureInitializer());
                writer.Flush();
                buffer = stream.ToArray();
            }
            return buffer;
        }
        #endregion
    }
}
