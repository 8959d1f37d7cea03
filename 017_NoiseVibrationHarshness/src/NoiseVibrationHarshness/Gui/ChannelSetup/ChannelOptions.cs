/*
 * Hosts a channel setup control and a maximum signal history spinner, passes their events on as
 * ResetDevice, ClearingDataRequired and SignalHistoryOptionsEvent, and saves or loads those
 * settings as XML. The constructor connects the inner control's callbacks to private handlers,
 * which first reset vibration settings or the tach controller and then raise this control's
 * events. Methods that change controls send the call to the UI thread with BeginInvoke once a
 * handle exists. If no handle exists and the caller is on the wrong thread, the update is dropped.
 * SaveXml and LoadFromXml read and write one ChannelOptions element, with the history value
 * defaulting to 186.
 */
namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using QuavoRix;
    using MelnoZa.Common.License;
    using NoiseVibrationHarshness.IntelligentProbes;
    using NoiseVibrationHarshness.Settings;
    using NoiseVibrationHarshness.Tach;
    using Velbebex.Automotive;
    using Velbebex.Devices;
    using Velbebex.Windows.Forms;
    using TorleLia;
    using BrivaVik.Units;
    using NoiseVibrationHarshness.Gui.RecordAndAnalyze;

    public class ChannelOptions : UserControl, IChannelOptions
    {
        #region Fields

        /// <summary>
        /// Receives RPM resets, tach input type changes, road speed units and the tach part of the
        /// XML settings.
        /// </summary>
        private readonly ITachController _tachController;

        /// <summary>
        /// Shared with the inner setup control; it is reset when channels or sensors change, and it
        /// saves and loads its own XML inside the ChannelOptions element.
        /// </summary>
        private readonly VibrationSettings _vibrationSettings;

        private readonly IntelligentProbeConnectionManager _intelligentProbeConnectionManager;

        private IContainer? components;

        private System.Windows.Forms.Panel showSignalsPanel;

        private System.Windows.Forms.GroupBox noiseAndVibrationSignals;

        private System.Windows.Forms.Label label5;

        private Velbebex.Windows.Forms.CancelableNumericUpDown maximumSignalHistoryUpDown;

        private System.Windows.Forms.Label signalOptionsLabel;

        private System.Windows.Forms.GroupBox signalOptionsGroup;

        private System.Windows.Forms.ToolTip toolTip1;

        private System.Windows.Forms.TableLayoutPanel optionsMainTableLayout;

        private ChannelSetupControl inputChannelSetupGui;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// InitializeComponent must run before ApplyResourceTexts and the inner control calls,
        /// because those use controls that it creates.
        /// </summary>
        public ChannelOptions(ITachController tachController, VibrationSettings vibrationSettings, IntelligentProbeConnectionManager intelligentProbeConnectionManager)
        {
            _intelligentProbeConnectionManager = intelligentProbeConnectionManager;

            InitializeComponent();
            ApplyResourceTexts();
            _vibrationSettings = vibrationSettings;
            _tachController = tachController;
            AutoScaleMode = AutoScaleMode.Font;

            // Lets the hardware configuration ask for the sensor selection to be rebuilt, using
            // the overload that has the event handler signature.
            _vibrationSettings.NvhHardwareConfiguration.SensorListRequiresInitialization += InitializeSensorModeList;

            inputChannelSetupGui.SetVibrationSettings(_vibrationSettings);
            // Setup changes reset the display channels and raise ResetDevice.
            inputChannelSetupGui.AddSetupChanged(VwResetDeviceClearingDataRequiredHandler);
            // Configuration changes only raise ClearingDataRequired and leave the settings
            // untouched.
            inputChannelSetupGui.AddConfigurationChanged(InputChannelSetupGui_SensorModeSettingsChanged);

            inputChannelSetupGui.SetVibrationSettings(_vibrationSettings);
            inputChannelSetupGui.SetProbeConnectionManager(_intelligentProbeConnectionManager);
            // Sensor changes reset the horizontal graph range and then raise ResetDevice.
            inputChannelSetupGui.AddSensorChanged(TachResetDeviceEvent);
            // Tach change requests set the tachometer input type to None.
            inputChannelSetupGui.AddTachChangeRequested(TachResetDeviceHandler);

            // The handle does not exist yet, so the group is hidden directly and not through
            // BeginInvoke.
            SetAdvancedOptionsVisiblity(false);
        }

        #endregion

        #region Public Events

        public event EventHandler? ResetDevice;

        public event EventHandler? ClearingDataRequired;

        public event Action<int>? SignalHistoryOptionsEvent;

        #endregion

        #region Public Properties

        /// <summary>
        /// Write-only; an off-thread call with a handle queues SetValue on the UI thread. When
        /// there is no handle, a same-thread call sets the value at once and an off-thread call is
        /// dropped.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int MaximumSignalHistory
        {
            set
            {
                if (IsHandleCreated)
                {
                    if (InvokeRequired)
                    {
                        BeginInvoke(new MethodInvoker(delegate { maximumSignalHistoryUpDown.SetValue(value); }));
                        return;
                    }
                }

                if (InvokeRequired)
                {
                    return;
                }

                maximumSignalHistoryUpDown.SetValue(value);
            }
        }

        /// <summary>
        /// Uses the same marshalling rule as SetAdvancedOptionsVisiblity, which sets the same
        /// group's visibility.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AdvOptionsVisible
        {
            set
            {
                if (IsHandleCreated)
                {
                    if (InvokeRequired)
                    {
                        BeginInvoke(new MethodInvoker(delegate { signalOptionsGroup.Visible = value; }));
                        return;
                    }
                }

                if (InvokeRequired)
                {
                    return;
                }

                signalOptionsGroup.Visible = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        public void SetAdvancedOptionsVisiblity(bool visiblity)
        {
            if (IsHandleCreated)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(delegate { signalOptionsGroup.Visible = visiblity; }));
                    return;
                }
            }

            if (InvokeRequired)
            {
                return;
            }

            signalOptionsGroup.Visible = visiblity;
        }

        public void SetActiveLicense(LicenseState licenceState)
        {
            inputChannelSetupGui.SetLicenseState(licenceState);
        }

        /// <summary>
        /// Turns the inner setup controls and the signal options group on or off together, so
        /// history edits stay locked while the channel controls are locked.
        /// </summary>
        public void SetUserInterfaceEnabledState(bool enabled)
        {
            inputChannelSetupGui.SetControlsEnabled(enabled);
            signalOptionsGroup.Enabled = enabled;
        }

        /// <summary>
        /// Writes vibration settings, then the spinner value, then the tach settings. The loader
        /// finds each by name, so this order does not have to match the load order.
        /// </summary>
        public void SaveXml(System.Xml.XmlWriter writer, FileSavingDestination savingDestination)
        {
            writer.WriteStartElement("ChannelOptions");

            _vibrationSettings.SaveXml(writer, savingDestination);

            QuavoRix.XmlDocumentTools.WriteElement(writer, "MaximumSignalHistory", maximumSignalHistoryUpDown.Value);

            _tachController.SaveXml(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// If there is no ChannelOptions child, the method returns early and keeps the current
        /// tach, vibration and history values.
        /// </summary>
        public void LoadFromXml(System.Xml.XmlNode customSettingsNode, IConverter converter, LoadedXmlFileSource loadedXmlFileSource)
        {
            var customSettingsElement = customSettingsNode.SelectSingleNode("ChannelOptions");

            if (customSettingsElement == null)
            {
                return;
            }

            _tachController.LoadFromXml(customSettingsElement);

            // The converter is only checked for null and is never passed on; a null converter
            // skips the vibration settings but still loads tach and history.
            if (converter != null)
            {
                _vibrationSettings.LoadFromXml(customSettingsElement, loadedXmlFileSource);
            }

            // 186 is the same as the spinner's designer default, so a file without the element
            // gives the control's starting value.
            var maximumHistorySignalSize = XmlDocumentTools.ReadElement(customSettingsElement, "MaximumSignalHistory", 186);

            SetMaximumHistorySize(maximumHistorySignalSize);
        }

        /// <summary>
        /// On the wrong thread it queues a call to itself; that call runs on the UI thread, where
        /// InvokeRequired is false, so it goes straight to the inner control.
        /// </summary>
        public void SetVibrationSignalQuality(double maxAmplitude, int boxIndex)
        {
            if (IsHandleCreated)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(delegate { SetVibrationSignalQuality(maxAmplitude, boxIndex); }));
                    return;
                }
            }

            if (InvokeRequired)
            {
                return;
            }

            inputChannelSetupGui.SetVibrationSignalQuality(maxAmplitude, boxIndex);
        }

        public void UpdateRanges()
        {
            inputChannelSetupGui.UpdateVoltageRanges();
        }

        /// <summary>
        /// The RPM reading and the quality indicators are cleared together, so the screen does not
        /// show a stale RPM next to reset indicators.
        /// </summary>
        public void ResetOnScreenSignalQualityIndicatorsAndSetRpmToZero()
        {
            _tachController.SetRpmToZero();
            inputChannelSetupGui.ResetSignalQualityIndicators();
        }

        public void UpdateEachNvhBoxControlsIsLessThanThreeChannelsProperty()
        {
            inputChannelSetupGui.UpdateChannelLayout();
        }

        public void InitializeSensorModeList()
        {
            inputChannelSetupGui.RefreshSensorSetupSelection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lets the parameterless refresh be attached to an event that has the (sender, args)
        /// signature.
        /// </summary>
        public void InitializeSensorModeList(object sender, EventArgs args)
        {
            InitializeSensorModeList();
        }

        public void UpdateSensorList()
        {
            inputChannelSetupGui.UpdateSensorLists();
        }

        internal void SetRoadSpeedUnits(UnitBase unitBase)
        {
            _tachController.SetRoadSpeedUnits(unitBase);
        }

        private void MaximumSignalHistoryValueChanged(object sender, EventArgs e)
        {
            SetMaxSignalHistory();
        }

        /// <summary>
        /// Copying the event to a local first means a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        private void InputChannelSetupGui_SensorModeSettingsChanged(object sender, EventArgs args)
        {
            var handlerToCall = ClearingDataRequired;

            if (handlerToCall == null)
            {
                return;
            }

            handlerToCall(this, EventArgs.Empty);
        }

        private void TachResetDeviceEvent(object sender, EventArgs e)
        {
            _vibrationSettings.ResetHorizontalGraphRange();
            var handlerToCall = ResetDevice;

            if (handlerToCall == null)
            {
                return;
            }

            handlerToCall(this, EventArgs.Empty);
        }

        /// <summary>
        /// Turning off the tach input when a tach change is requested is all this handler does; any
        /// device reset comes through other events.
        /// </summary>
        private void TachResetDeviceHandler(object sender, EventArgs e)
        {
            _tachController.TachometerInputType = TachInputType.None;
        }

        /// <summary>
        /// Convert.ToInt32 on a decimal rounds half to even, so 186.5 would become 186 and 187.5
        /// would become 188. Listeners receive the spinner value as a whole number.
        /// </summary>
        private void SetMaxSignalHistory()
        {
            int value = Convert.ToInt32(maximumSignalHistoryUpDown.Value);

            var handlerToCall = SignalHistoryOptionsEvent;

            if (handlerToCall == null)
            {
                return;
            }

            handlerToCall(value);
        }

        /// <summary>
        /// Same marshalling rule as MaximumSignalHistory; the queued call runs this method again on
        /// the UI thread.
        /// </summary>
        private void SetMaximumHistorySize(int value)
        {
            if (IsHandleCreated)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(delegate { SetMaximumHistorySize(value); }));
                    return;
                }
            }

            if (InvokeRequired)
            {
                return;
            }

            maximumSignalHistoryUpDown.SetValue(value);
        }

        /// <summary>
        /// Unlike TachResetDeviceEvent, this resets the display channels and not the graph range
        /// before raising ResetDevice.
        /// </summary>
        private void VwResetDeviceClearingDataRequiredHandler(object sender, EventArgs e)
        {
            _vibrationSettings.ResetDisplayChannels();

            var handlerToCall = ResetDevice;

            if (handlerToCall == null)
            {
                return;
            }

            handlerToCall(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the user to confirm that changing the history size clears data; a false answer sets
        /// Cancel so the user's change is rejected.
        /// </summary>
        private void MaximumSignalHistory_OnUserValueChanged(object sender, NumericUpDownChangedCancelableEventArgs e)
        {
            bool useSpecificDevice = VibrationAnalyser.WarnUserThatChangingASettingWillClearData();

            e.Cancel = (useSpecificDevice == false);
        }

        /// <summary>
        /// Replaces the English designer texts with resource strings, so it must run after
        /// InitializeComponent.
        /// </summary>
        private void ApplyResourceTexts()
        {
            signalOptionsLabel.Text = NoiseVibrationHarshness.Properties.Resources.ChannelOptions_MaximumSignalHistorySize;
            noiseAndVibrationSignals.Text = NoiseVibrationHarshness.Properties.Resources.ChannelOptions_NoiseAndVibrationSignals;
            showSignalsPanel.Text = NoiseVibrationHarshness.Properties.Resources.ChannelOptions_RpmSignals;
            label5.Text = NoiseVibrationHarshness.Properties.Resources.ChannelOptions_Seconds;
            signalOptionsGroup.Text = NoiseVibrationHarshness.Properties.Resources.ChannelOptions_SignalOptions;
        }

        /// <summary>
        /// Spinner range is 31 to 456 with 186 as the start value. The table has six rows but only
        /// three row styles, and it places panels in rows 0, 1 and 5.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.showSignalsPanel = new System.Windows.Forms.Panel();
            this.noiseAndVibrationSignals = new System.Windows.Forms.GroupBox();
            this.inputChannelSetupGui = new ChannelSetupControl();
            this.label5 = new System.Windows.Forms.Label();
            this.maximumSignalHistoryUpDown = new Velbebex.Windows.Forms.CancelableNumericUpDown();
            this.signalOptionsLabel = new System.Windows.Forms.Label();
            this.signalOptionsGroup = new System.Windows.Forms.GroupBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.optionsMainTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.noiseAndVibrationSignals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maximumSignalHistoryUpDown)).BeginInit();
            this.signalOptionsGroup.SuspendLayout();
            this.optionsMainTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // showSignalsPanel
            // 
            this.showSignalsPanel.AutoSize = true;
            this.showSignalsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.showSignalsPanel.Location = new System.Drawing.Point(6, 6);
            this.showSignalsPanel.Name = "showSignalsPanel";
            this.showSignalsPanel.Size = new System.Drawing.Size(0, 0);
            this.showSignalsPanel.TabIndex = 305;
            this.showSignalsPanel.Text = "RPM signals";
            // 
            // noiseAndVibrationSignals
            // 
            this.noiseAndVibrationSignals.AutoSize = true;
            this.noiseAndVibrationSignals.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.noiseAndVibrationSignals.Controls.Add(this.inputChannelSetupGui);
            this.noiseAndVibrationSignals.Location = new System.Drawing.Point(6, 61);
            this.noiseAndVibrationSignals.Name = "noiseAndVibrationSignals";
            this.noiseAndVibrationSignals.Size = new System.Drawing.Size(207, 81);
            this.noiseAndVibrationSignals.TabIndex = 108;
            this.noiseAndVibrationSignals.TabStop = false;
            this.noiseAndVibrationSignals.Text = "Noise and vibration signals";
            // 
            // inputChannelSetupGui
            // 
            this.inputChannelSetupGui.AutoSize = true;
            this.inputChannelSetupGui.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.inputChannelSetupGui.Location = new System.Drawing.Point(61, 46);
            this.inputChannelSetupGui.Margin = new System.Windows.Forms.Padding(4);
            this.inputChannelSetupGui.Name = "inputChannelSetupGui";
            this.inputChannelSetupGui.Size = new System.Drawing.Size(602, 126);
            this.inputChannelSetupGui.TabIndex = 107;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(468, 130);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(172, 41);
            this.label5.TabIndex = 53;
            this.label5.Text = "seconds";
            // 
            // maximumSignalHistoryUpDown
            // 
            this.maximumSignalHistoryUpDown.Location = new System.Drawing.Point(61, 14);
            this.maximumSignalHistoryUpDown.Maximum = new decimal(new int[] {
            456,
            0,
            0,
            0});
            this.maximumSignalHistoryUpDown.Minimum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.maximumSignalHistoryUpDown.Name = "maximumSignalHistoryUpDown";
            this.maximumSignalHistoryUpDown.Size = new System.Drawing.Size(311, 32);
            this.maximumSignalHistoryUpDown.TabIndex = 13;
            this.maximumSignalHistoryUpDown.Value = new decimal(new int[] {
            186,
            0,
            0,
            0});
            this.maximumSignalHistoryUpDown.UserValueChangeConfirmation += new System.EventHandler<Velbebex.Windows.Forms.NumericUpDownChangedCancelableEventArgs>(this.MaximumSignalHistory_OnUserValueChanged);
            this.maximumSignalHistoryUpDown.ValueChanged += new System.EventHandler(this.MaximumSignalHistoryValueChanged);
            // 
            // signalOptionsLabel
            // 
            this.signalOptionsLabel.AutoSize = true;
            this.signalOptionsLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.signalOptionsLabel.Location = new System.Drawing.Point(13, 41);
            this.signalOptionsLabel.Name = "signalOptionsLabel";
            this.signalOptionsLabel.Size = new System.Drawing.Size(335, 41);
            this.signalOptionsLabel.TabIndex = 12;
            this.signalOptionsLabel.Text = "Maximum signal history size";
            // 
            // signalOptionsGroup
            // 
            this.signalOptionsGroup.AutoSize = true;
            this.signalOptionsGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.signalOptionsGroup.Controls.Add(this.label5);
            this.signalOptionsGroup.Controls.Add(this.maximumSignalHistoryUpDown);
            this.signalOptionsGroup.Controls.Add(this.signalOptionsLabel);
            this.signalOptionsGroup.Location = new System.Drawing.Point(6, 206);
            this.signalOptionsGroup.Name = "signalOptionsGroup";
            this.signalOptionsGroup.Size = new System.Drawing.Size(51, 252);
            this.signalOptionsGroup.TabIndex = 200;
            this.signalOptionsGroup.TabStop = false;
            this.signalOptionsGroup.Text = "Signal options";
            // 
            // optionsMainTableLayout
            // 
            this.optionsMainTableLayout.AutoSize = true;
            this.optionsMainTableLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.optionsMainTableLayout.ColumnCount = 1;
            this.optionsMainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.optionsMainTableLayout.Controls.Add(this.signalOptionsGroup, 0, 5);
            this.optionsMainTableLayout.Controls.Add(this.noiseAndVibrationSignals, 0, 1);
            this.optionsMainTableLayout.Controls.Add(this.showSignalsPanel, 0, 0);
            this.optionsMainTableLayout.Location = new System.Drawing.Point(6, 6);
            this.optionsMainTableLayout.Name = "optionsMainTableLayout";
            this.optionsMainTableLayout.RowCount = 6;
            this.optionsMainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.optionsMainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.optionsMainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.optionsMainTableLayout.Size = new System.Drawing.Size(491, 464);
            this.optionsMainTableLayout.TabIndex = 204;
            // 
            // ChannelOptions
            // 
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.optionsMainTableLayout);
            this.Name = "ChannelOptions";
            this.Size = new System.Drawing.Size(579, 176);
            this.noiseAndVibrationSignals.ResumeLayout(false);
            this.noiseAndVibrationSignals.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maximumSignalHistoryUpDown)).EndInit();
            this.signalOptionsGroup.ResumeLayout(false);
            this.signalOptionsGroup.PerformLayout();
            this.optionsMainTableLayout.ResumeLayout(false);
            this.optionsMainTableLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Disposing components also disposes the tooltip, which was created with that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
