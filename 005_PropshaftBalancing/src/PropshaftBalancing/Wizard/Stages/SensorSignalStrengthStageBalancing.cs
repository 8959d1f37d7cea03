/*
 * A wizard step that shows where to connect the vibration sensor, specialised by the interface
 * picked in an earlier InterfaceSelectionStage. When the three-axis interface is selected, the
 * step hands navigation straight on in the same direction, so it is never shown. Otherwise, on
 * showing and whenever Converter is assigned, it rewrites the connection hint with the
 * oscilloscope channel letter for the V-tagged channel and sets the sensor image, hiding the
 * vibration signal quality label. The hint stays on the accelerometer text until a converter is
 * available.
 */
using System.ComponentModel;
using System.Globalization;
using PropshaftBalancing.Config.Interfaces;
using MelnoZa.Common;
using MelnoZa.Common.Properties;
using Velbebex.Common;
using Velbebex.Devices;
using MelnoZa.Common.WizardSteps;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages
{
    public class SensorSignalStrengthStageBalancing
        : SensorSignalStrengthStage
    {
        #region Data Members

        /// <summary>
        /// Read on every show and refresh, so the choice made in that step decides the text, the
        /// image and whether this step is skipped.
        /// </summary>
        private readonly InterfaceSelectionStage _selectionStage;
        private IConverter _converter;
        private IContainer _components;
        private TableLayoutPanel mainLayoutPanel;
        private TableLayoutPanel signalLayoutPanel;
        private TableLayoutPanel vibrationSPanel;

        #endregion

        #region Constructor

        /// <summary>
        /// The label gets a default text here; SensorHelper replaces it once a converter is set.
        /// </summary>
        public SensorSignalStrengthStageBalancing(InterfaceSelectionStage interfaceSelectionStage)
        {
            _selectionStage = interfaceSelectionStage;

            InitializeComponent();

            ConnectSensorLabel.Text = Resources.SensorSignalStrengthStageBalancing_AccelerometerSpecificLabel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting a converter refreshes the image and the channel hint right away, even when the
        /// step is not being shown.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IConverter Converter
        {
            get => _converter;
            set
            {
                _converter = value;
                SensorStrengthMonitor();
                SensorHelper();
            }
        }

        #endregion


        #region Event Handlers

        protected override void OnShowStep(ShowStepEventArgs e)
        {
            // Calling OnNext or OnBack in the same direction as the arrival passes through the
            // step, and the early return keeps the base step from showing it.
            if (_selectionStage.SelectedInterface == InterfaceSelection.ThreeAxis)
            {
                if (e.Direction == Direction.Forward)
                    OnNext();
                else
                    OnBack();
                return;
            }

            // Lets update the sensor on the label here to be consistent
            SensorHelper();

            // SensorStrengthMonitor runs after the base call, so its image and hidden quality
            // label are what remain once the base step has shown.
            base.OnShowStep(e);

            SensorStrengthMonitor();
        }

        #endregion

        #region From base class

        /// <summary>
        /// Shows on the label which oscilloscope channel the vibration sensor has to be connected to.
        /// </summary>
        private void SensorHelper()
        {
            // Without a converter there is no channel configuration to ask, so the label keeps its
            // current text.
            if (Converter is null)
                return;

            ChannelsConfigurationProvider appSetting = new(Converter);
            ChannelsConfiguration<ChannelsConfigurationBehaviour> channelConfiguration = appSetting.GetChannelsConfiguration();

            // Single-axis uses a format with a placeholder for the channel letter; every other
            // interface uses the accelerometer text.
            string formatMessage = _selectionStage.SelectedInterface == InterfaceSelection.SingleAxis
                ? Resources.SensorSignalStrengthStageBalancing_UpdateLabel_Connect_channel_Y_on_the_NVH_interface_to_channel__0__on_the_oscilloscope
                : Resources.SensorSignalStrengthStageBalancing_AccelerometerSpecificLabel;

            char getChannel = channelConfiguration.GetChannelLetterForDisplay(ChannelTag.VTag);

            ConnectSensorLabel.Text = string.Format(CultureInfo.CurrentCulture, formatMessage, getChannel);
        }

        /// <summary>
        /// Shows a graphic of the sensor for the selected interface, the VAG column stand or the noise port,
        /// and hides the vibration signal quality message.
        /// </summary>
        private void SensorStrengthMonitor()
        {
            // Any interface other than single-axis gets the noise-port picture.
            PictureBox.Image = _selectionStage.SelectedInterface == InterfaceSelection.SingleAxis
                ? AppResources.GetImage("VagColumnStandSensor")
                : AppResources.GetImage("NoisePortSensor");

            SignalQualityVibrationLabel.Visible = false;
        }

        #endregion


        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _components?.Dispose();
            }

            // ReSharper disable once MergeConditionalExpression
            base.Dispose(disposing);
        }

        /// <summary>
        /// PictureBox, the sensor labels and the equalizer are inherited from the base stage; this
        /// only re-styles them and places them in nested table panels.
        /// </summary>
        private void InitializeComponent()
        {
            _components = new Container();
            ComponentResourceManager resources = new(typeof(SensorSignalStrengthStageBalancing));
            mainLayoutPanel = new TableLayoutPanel();
            signalLayoutPanel = new TableLayoutPanel();
            vibrationSPanel = new TableLayoutPanel();
            ((ISupportInitialize)PictureBox).BeginInit();
            mainLayoutPanel.SuspendLayout();
            signalLayoutPanel.SuspendLayout();
            vibrationSPanel.SuspendLayout();
            SuspendLayout();
            // 
            // PictureBox
            // 
            resources.ApplyResources(PictureBox, "PictureBox");
            // 
            // TapSensorLabel
            // 
            resources.ApplyResources(TapSensorLabel, "TapSensorLabel");
            // 
            // SignalQualityVibrationLabel
            // 
            SignalQualityVibrationLabel.BackColor = SystemColors.Control;
            resources.ApplyResources(SignalQualityVibrationLabel, "SignalQualityVibrationLabel");
            // 
            // SignalQualityVibrationEqualizer
            // 
            resources.ApplyResources(SignalQualityVibrationEqualizer, "SignalQualityVibrationEqualizer");
            // 
            // ConnectSensorLabel
            // 
            resources.ApplyResources(ConnectSensorLabel, "ConnectSensorLabel");
            resources.ApplyResources(mainLayoutPanel, "mainLayoutPanel");
            mainLayoutPanel.Controls.Add(signalLayoutPanel, 0, 1);
            mainLayoutPanel.Controls.Add(ConnectSensorLabel, 0, 0);
            mainLayoutPanel.Name = "mainLayoutPanel";
            mainLayoutPanel.Controls.SetChildIndex(ConnectSensorLabel, 0);
            mainLayoutPanel.Controls.SetChildIndex(signalLayoutPanel, 0);
            // 
            // signalLayoutPanel
            // 
            resources.ApplyResources(signalLayoutPanel, "signalLayoutPanel");
            signalLayoutPanel.Controls.Add(vibrationSPanel, 1, 0);
            signalLayoutPanel.Controls.Add(PictureBox, 0, 0);
            signalLayoutPanel.Name = "signalLayoutPanel";
            signalLayoutPanel.Controls.SetChildIndex(PictureBox, 0);
            signalLayoutPanel.Controls.SetChildIndex(vibrationSPanel, 0);
            // 
            // vibrationSPanel
            // 
            resources.ApplyResources(vibrationSPanel, "vibrationSPanel");
            vibrationSPanel.Controls.Add(TapSensorLabel, 0, 0);
            vibrationSPanel.Controls.Add(SignalQualityVibrationLabel, 0, 2);
            vibrationSPanel.Controls.Add(SignalQualityVibrationEqualizer, 0, 1);
            vibrationSPanel.Name = "vibrationSPanel";
            // 
            // SensorSignalStrengthStageBalancing
            // 
            Name = "SensorSignalStrengthStageBalancing";
            Controls.Add(mainLayoutPanel);
            Controls.SetChildIndex(mainLayoutPanel, 0);
            Controls.SetChildIndex(Description, 0);
            ((ISupportInitialize)PictureBox).EndInit();
            mainLayoutPanel.ResumeLayout(false);
            signalLayoutPanel.ResumeLayout(false);
            vibrationSPanel.ResumeLayout(false);
            vibrationSPanel.PerformLayout();
            ResumeLayout(false);

        }

        #endregion
    }
}
