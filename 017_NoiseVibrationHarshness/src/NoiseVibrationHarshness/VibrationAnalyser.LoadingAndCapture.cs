/*
 * Restores a saved vibration session from a binary stream and handles live capture blocks for the
 * analyser. Loading starts in ReadXmlSection, which parses an embedded XML string for general and
 * channel settings and then calls ReadFileSection to read the signal history, the powertrain,
 * pulley values (minor version 11 and up) and the display state, in that fixed order, from the
 * same reader. During capture, ProcessSignalBlock hands each block to the UI thread, updates the
 * tach controller from the strobe channel and appends vibration channels to the signal history
 * only while capturing. UpdateVibrationQualities reduces each channel's range maximum to one
 * quality value per interface box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.DeviceConfig;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using Velbebex.Automotive;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Common;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness
{
    public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
    {
        #region LoadXml & OldLoadMethod

        /// <summary>
        /// Reads fields one after another from the current stream position, so the order of reads
        /// must match the order in which the file was written. Any exception inside the try is held
        /// in error and thrown again after it, so callers see every failure.
        /// </summary>
        private void ReadFileSection(BinaryReader binaryReader, int fileVersionMinor, NvhFileVersion nvhFileVersion, AppendedFileDataReader appendedFileDataReader)
        {
            SignalHistory signalHistory = null;
            IPowertrain loadedPowertrain = null;
            PulleyValues pulleyValues = null;
            Exception error = null;
            try
            {
                // Uses the road speed unit chosen in the common options, or kilometres per hour
                // when that option has no value.
                var unit = (Unit)Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option(MelnoZa.Common.Options.OptionConstants.MeasuredValues.RoadSpeedUnit).Value ?? new TorleLia.BrivaVik.Core.Units.RoadSpeedKph();

                var unitBase = unit.Base;

                signalHistory = FileLoader.LoadSignalHistory(vibrationSettings, binaryReader, fileVersionMinor, GetTachController(), unitBase, appendedFileDataReader);
                channelOptions.MaximumSignalHistory = signalHistory.MaximumSignalTimeInSeconds;
                SetSignalHistory(signalHistory);
                // Assigned again after SetSignalHistory, so the option ends up holding the loaded
                // history's length whatever that call changed.
                channelOptions.MaximumSignalHistory = signalHistory.MaximumSignalTimeInSeconds;

                // Files older than minor version 5 store only a powertrain id. If the collection
                // has no powertrain with that id, or no collection exists, the current selection
                // is left unchanged.
                if (fileVersionMinor < 5)
                {
                    int iPowertrainId = binaryReader.ReadInt32();
                    binaryReader.ReadInt32(); // This is the wheel diameter that was previously saved in the Nvh file which seems to be redundant at this stage (considering that the powertrain is saved as well).
                    var powertrain = GetPowertrainCollection()?.Find(iPowertrainId);

                    if (powertrain != null)
                    {
                        GetPowertrainEditor().SelectPowertrain(powertrain);
                    }
                }
                else
                {
                    // Newer files store the whole powertrain. The Int32 that follows it is read
                    // and discarded only to keep the reader aligned with the next field.
                    loadedPowertrain = new Powertrain(binaryReader, fileVersionMinor, nvhFileVersion, vibrationSettings.TireCorrectionFactorLookup);
                    binaryReader.ReadInt32();

                    // The loaded powertrain is added to the collection, persisted and selected
                    // only for versions without fractional wheel sizes. Otherwise it is read here
                    // but neither stored nor selected.
                    if (!nvhFileVersion.SupportsFractionalWheelSizes)
                    {
                        if (GetPowertrainCollection() != null && !GetPowertrainCollection().Contains(loadedPowertrain))
                        {
                            GetPowertrainCollection().AddDistinct(loadedPowertrain);
                            GetPowertrainCollection().SaveXml();
                        }

                        GetPowertrainEditor().SelectPowertrain(loadedPowertrain);
                    }
                }

                if (fileVersionMinor >= 11)
                {
                    // The pulley values are read from the stream before the copy is attempted, so
                    // the reader has already moved past them even if copying into the engine
                    // fails.
                    pulleyValues = new PulleyValues(binaryReader, nvhFileVersion);

                    try
                    {
                        _powertrain.Engine.PulleyValues.CopyFrom(pulleyValues);
                    }
                    catch (Exception exception)
                    {
                        // A copy failure is logged and not rethrown, so loading continues with the
                        // display section.
                        Tracer.WriteError(Resources.Exception_PulleyValues_Caught,
                            string.Empty, true, Resources.LoadOldFile_Load);
                        Tracer.WriteException(exception);
                    }
                }

                // The display state is the last section read from the stream.
                analyserDisplay.Load(binaryReader, vibrationSettings, nvhFileVersion, appendedFileDataReader);

            }
            catch (PowertrainNotFoundException e)
            {
                error = e;
            }
            catch (Exception e)
            {
                error = e;
            }

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// BinaryReader.ReadString reads a length-prefixed string, so the XML text must have been
        /// written with the matching BinaryWriter call. The binary sections read by ReadFileSection
        /// follow it in the same stream.
        /// </summary>
        private void ReadXmlSection(BinaryReader binaryReader, int fileVersionMinor, NvhFileVersion nvhFileVersion, AppendedFileDataReader appendedFileDataReader)
        {
            try
            {
                var xmlString = binaryReader.ReadString();
                var xmlDocument = new XmlDocument();
                Action lastSelectChartDataChanged;

                xmlDocument.LoadXml(xmlString);

                // The pending deferred action is held aside and the field cleared while settings
                // are read, then put back afterwards.
                lastSelectChartDataChanged = deferredInitialisation;
                deferredInitialisation = null;
                // A fresh loading behaviour is used for the settings reads. Freeing up the tach
                // channel is allowed only after both reads have completed.
                vibrationSettings.FileLoadingBehavior = new FileLoadingBehaviour();
                ReadSettingsFromXml(xmlDocument, LoadedXmlFileSource.Archive, nvhFileVersion);
                ReadChannelSettingsFromXml(xmlDocument, LoadedXmlFileSource.Archive, nvhFileVersion);
                deferredInitialisation = lastSelectChartDataChanged;
                vibrationSettings.FileLoadingBehavior.CanFreeUpTachChannel = true;
            }
            catch (Exception e)
            {
                // XML errors are logged and rethrown, so ReadFileSection never runs after a failed
                // settings load.
                Tracer.WriteError(Resources.Exception_XMLDocument_Load,
                    string.Empty, true, Resources.LoadOldFile_Load);
                Tracer.WriteException(e);
                throw;
            }
            ReadFileSection(binaryReader, fileVersionMinor, nvhFileVersion, appendedFileDataReader);
        }

        #endregion

        #region VibrationAnalyser routines

        /// <summary>
        /// Shows a modal marquee dialog while buffering. ShowDialog blocks the caller until the
        /// dialog is closed, either by ProcessSignalBlock or by the user cancelling.
        /// </summary>
        private void ShowBufferingIndicator()
        {
            var strWaiting = Resources.VibrationAnalyzer_Buffering;

            try
            {
                indicatorForm = new IndicatorForm();
                indicatorForm.Cancel += new EventHandler(OnBufferingCancelled);


                if (ParentForm != null)
                {
                    // Centres the dialog over the parent. For example, a parent at Left 100 with
                    // Width 800 and a dialog Width of 300 gives 100 + (800 - 300) / 2 = 350.
                    indicatorForm.Left = ParentForm.Left + (ParentForm.Width - indicatorForm.Width) / 2;
                    indicatorForm.Top = ParentForm.Top + (ParentForm.Height - indicatorForm.Height) / 2;
                }

                // The height is set after centring, so the vertical position was computed from the
                // dialog's earlier height.
                indicatorForm.Height = 73;

                indicatorForm.Style = ProgressBarStyle.Marquee;

                indicatorForm.Message = strWaiting;
                indicatorForm.ShowDialog(ParentForm);
            }
            catch (ObjectDisposedException)
            {
                // The indicator may already have been closed and disposed.
            }
        }

        /// <summary>
        /// Cancelling the buffering dialog logs the event and stops capture through Stop(false).
        /// </summary>
        private void OnBufferingCancelled(object sender, EventArgs e)
        {
            Tracer.WriteInfo(
                Resources.VibrationAnalyzer_Pre_Capture_Waiting_For_Trigger_Cancelled);

            Stop(false);
        }

        /// <summary>
        /// Configures the device only when a scope device is attached. An incompatible device
        /// produces a message box, and any other exception propagates to the caller.
        /// </summary>
        private void SetUpDevice(DeviceSetUpParameters deviceSetUpParameters)
        {
            try
            {
                if (captureController.ScopeDevice != null)
                {
                    ScopeDeviceController.ConfigureDevice(captureController, deviceSetUpParameters);
                }
            }
            catch (IncompatibleDeviceException)
            {
                MessageBox.Show(Resources.VibrationAnalyser_SetupDevice_The_selected_device_is_incompatible,
                    Resources.VibrationAnalyser_SetupDevice_Incompatible_Device, MessageBoxButtons.OK);

            }
        }
        /// <summary>
        /// Computes one quality value per interface box as the largest RangeY.High among that box's
        /// vibration channel signals. Channels whose index is past the end of the array, and null
        /// signals, are skipped.
        /// </summary>
        private void UpdateVibrationQualities(SparseArray<Signal> signals)
        {
            if (signals == null || captureController.ScopeDevice == null)
            {
                return;
            }

            var channelConfiguration = vibrationSettings.ChannelsConfiguration;
            var nvhChannelsConfigurationBehaviour = channelConfiguration.ConfigurationBehaviour;
            var channels = nvhChannelsConfigurationBehaviour
                .GetValidVibrationChannels(new ChannelExistsValidator(vibrationSettings));
            var chnToErrorLevel = new List<Tuple<int, double>>(channels.Count);

            foreach (var channel in channels)
            {
                var nvhInterfaceBoxIndex = nvhChannelsConfigurationBehaviour.GetNvhInterfaceBoxIndex(channel);
                var chnTag = ChannelTag.FromNumber(channel);
                var chnIdx = channelConfiguration.GetChannelIndexFromChannelTag(chnTag);

                if ((int)chnIdx >= signals.Length)
                    continue;

                var signal = signals[(int)chnIdx];

                if (signal != null)
                {
                    chnToErrorLevel.Add(new Tuple<int, double>(nvhInterfaceBoxIndex, signal.RangeY.High));
                }
            }

            // Groups the (box, high) pairs by box. For example, box 0 with highs 0.4 and 0.9 and
            // box 1 with 0.2 gives box 0 a value of 0.9 and box 1 a value of 0.2.
            var nvhInterfaceBoxesIndexes =
                from chnErrInt in chnToErrorLevel
                group chnErrInt by chnErrInt.Item1
                    into chn
                    select new
                    {
                        ID = chn.Key,
                        ErrorLevel = chn.Select(err => err.Item2).Max()
                    };

            foreach (var c in nvhInterfaceBoxesIndexes)
            {
                channelOptions.SetVibrationSignalQuality(c.ErrorLevel, c.ID);

                if (GetWizardForm() != null)
                {
                    if (signals != null
                        && vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Count > 0
                        && vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[0] != null)
                    {
                        // Only box 0 feeds the wizard's range display, and only when a first box
                        // configuration exists.
                        if (c.ID == 0)
                        {
                            GetWizardForm().SetRangeValue(c.ErrorLevel);
                        }

                    }
                }
            }

            // The calibration wizard receives the average of its own channel's signal, when that
            // channel maps to a valid index and carries data.
            if (calibrationWizard == null)
            {
                return;
            }

            var channelIndex = vibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(calibrationWizard.Channel);

            if ((int)channelIndex < 0)
            {
                return;
            }

            var signalFromChannel = signals != null 
                ? signals[(int)channelIndex] 
                : null;

            if (signalFromChannel == null || signalFromChannel.Data == null)
            {
                return;
            }
            var averageValue = Signal.Average(signalFromChannel);
            calibrationWizard.SetVibrationSignalQuality(averageValue);
        }
        /// <summary>
        /// Wraps the block in a ChannelCapture so its signals can be applied on the UI thread
        /// through BeginInvoke. The analysis buffer is reset only for non-null blocks, while
        /// pressure invalidation runs for every block.
        /// </summary>
        private void ProcessSignalBlock(SparseArray<Signal> signals)
        {
            var capture = new ChannelCapture();
            capture.Owner = this;
            capture.Signals = signals;

            if (capture.Signals != null)
            {
                analysisBuffer.ResetPrimary();
            }

            InvalidatePressureSignals(capture.Signals);

            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(capture.ApplySignals));
            }

            if (capture.Signals != null)
            {
                var strobeChannelIndex = vibrationSettings.ChannelsConfiguration.GetStrobeChannelChannelIndex();
                // A negative strobe index means no strobe channel, and the tach controller is then
                // updated with null.
                var strobeSignal = (int)strobeChannelIndex >= 0
                    ? capture.Signals[(int)strobeChannelIndex]
                    : null;
                GetTachController().Update(strobeSignal);

                if (!interfaceManager.Capturing) // the history takes the blocks while recording (as it takes the rpm), not while idle or playing back
                {
                    return;
                }

                var channelConfiguration = vibrationSettings.ChannelsConfiguration;

                var validator = new ChannelExistsValidator(vibrationSettings);

                // Each valid vibration channel that is in range and has non-empty data is
                // concatenated into the history under its channel index.
                foreach (var channelNumber in channelConfiguration.ConfigurationBehaviour.GetValidVibrationChannels(validator))
                {
                    var channelTag = ChannelTag.FromNumber(channelNumber);
                    var channelIndex = channelConfiguration.GetChannelIndexFromChannelTag(channelTag);
                    if (capture.Signals.IndexInRange((int)channelIndex))
                    {
                        var signalFromChannel = capture.Signals[(int) channelIndex];
                        if (signalFromChannel != null
                            && signalFromChannel.Data != null
                            && signalFromChannel.Length > 0)
                        {
                            interfaceManager.SignalHistory.Concatenate(signalFromChannel, channelIndex);
                        }
                    }
                }
            }


            // Closes the buffering dialog on the UI thread once the signal range is reported above
            // zero, which also returns ShowBufferingIndicator from ShowDialog.
            if (IsHandleCreated && IsSignalRangeAboveZero() && indicatorForm != null)
            {
                if (indicatorForm.Visible)
                {
                    BeginInvoke(new MethodInvoker(indicatorForm.Close));
                }
            }
        }

        /// <summary>
        /// A change in scope connection drops the active scope and reports the connection to the
        /// vci handler as not open.
        /// </summary>
        private void OnScopeConnectionChanged(object sender, EventArgs e)
        {
            ActiveScope = null;

            if (vciHandler != null)
            {
                vciHandler.UpdateScopeConnectionOpen(false);
            }
        }

        #endregion

    }
}
