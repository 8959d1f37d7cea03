/*
 * Edits the graph settings held in a shared AdvancedOptions object: the maximum frequency of
 * interest and its unit, the SPL weighting, the accelerometer units and the harmonic marker count.
 * SetAdvancedOptions binds the options and the wider vibration settings. ResetFilterValues then
 * fills the controls from an options object. Each control's change handler writes its new value
 * straight back into the bound options. Changing the maximum frequency also refreshes two red
 * warning labels that compare it with the sensor's or the loaded file's frequency limit.
 */
using System;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Settings;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velbebex.Windows.Forms;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui
{
    public class GraphOptions : UserControl
    {
        /// <summary>
        /// Bound options that every change handler writes into; while null, all handlers but the
        /// maximum-frequency one return without writing.
        /// </summary>
        private AdvancedOptions _advancedOptions;

        /// <summary>
        /// Supplies the file-loading limit and the hardware sensor limit that
        /// UpdateFrequencyVisibleLabels compares against.
        /// </summary>
        private VibrationSettings _vibrationSettings;

        private VibrationAnalyser _vibrationAnalyser;

        private IContainer components = null;
        private ComboBox splComboBox;
        private Label splLabel;
        private Label maxFrequencyLabel;
        private NumericUpDown maxFrequencyNumericUpDown;
        private Label frequencyLabel;
        private ComboBox frequencyComboBox;
        private CancelableComboBox accelUnitsComboBox;
        private GroupBox groupBox3;
        private Label accelerometerLabel;
        private Label harmonicMarkerCountLabel;
        private NumericUpDown maxHarmonicNumericUpDown;
        private Label maxFrequencyResponseLimitedBySensorLabel;
        private Label limitedByFileResponseLabel;

        /// <summary>
        /// These map enum values to localized display strings. The combo boxes hold only the
        /// strings, and the handlers turn them back into enum values with FindKey.
        /// </summary>
        private readonly EnumToResourceString _splList = EnumToResourceString.AutoGenerate(Properties.Resources.ResourceManager, typeof (SPLWeighting));
        private readonly EnumToResourceString _unitList = EnumToResourceString.AutoGenerate(Properties.Resources.ResourceManager, typeof (AccelerationUnitType));

        public GraphOptions()
        {
            InitializeComponent();
            UpdateLocalisation();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public VibrationAnalyser VibrationAnalyser
        {
            get { return _vibrationAnalyser; }
            set { _vibrationAnalyser = value; }
        }

        /// <summary>
        /// Call this before ResetFilterValues or any user edit, because
        /// UpdateFrequencyVisibleLabels reads both fields set here.
        /// </summary>
        public void SetAdvancedOptions(VibrationSettings settings)
        {
            _advancedOptions = settings.AdvancedOptions;
            _vibrationSettings = settings;

            UpdateFrequencyVisibleLabels();
        }


        /// <summary>
        /// Setting control values in UpdateWindow raises the change handlers, which write into the
        /// bound _advancedOptions rather than into the argument.
        /// </summary>
        public void ResetFilterValues(AdvancedOptions advancedOptions)
        {
            UpdateWindow(advancedOptions);
            UpdateFrequencyVisibleLabels();
        }

        /// <summary>
        /// The selection is chosen by matching the current unit's symbol string against the listed
        /// symbols.
        /// </summary>
        private void BuildFrequencyRangeList(AdvancedOptions options)
        {
            frequencyComboBox.Items.Clear();

            foreach (UnitBase unit in FrequencyUnitFactory.GetUnits())
            {
                frequencyComboBox.Items.Add(unit.Symbol);
            }

            frequencyComboBox.SelectedItem = options.MaxFrequencyOfInterest.Units.Symbol;
        }

        /// <summary>
        /// Names are sorted so the list follows the localized text, not the enum order; the
        /// selection is found by the same localized string.
        /// </summary>
        private void BuildSPLList(AdvancedOptions options)
        {
            splComboBox.Items.Clear();
            List<string> names = _splList.GetNames().ToList();
            names.Sort();
            splComboBox.Items.AddRange(names.Cast<object>().ToArray());
            splComboBox.SelectedItem = _splList.GetResource(options.SplWeighting);
        }

        private void BuildAccelerometerUnitList(AdvancedOptions options)
        {
            accelUnitsComboBox.Items.Clear();
            List<string> names = _unitList.GetNames().ToList();
            names.Sort();
            accelUnitsComboBox.Items.AddRange(names.Cast<object>().ToArray());


            accelUnitsComboBox.SelectedItem = _unitList.GetResource(options.AccelerationUnitType);
        }

        /// <summary>
        /// The frequency is clamped only from above, so 25000 becomes 20000. The harmonic count is
        /// clamped on both sides, so 0 becomes 1 and 30 becomes 20.
        /// </summary>
        private void UpdateWindow(AdvancedOptions options)
        {
            maxFrequencyNumericUpDown.Value = Math.Min(options.MaxFrequencyOfInterest.Frequency, maxFrequencyNumericUpDown.Maximum);


            BuildAccelerometerUnitList(options);
            BuildSPLList(options);
            BuildFrequencyRangeList(options);
            maxHarmonicNumericUpDown.Value = Math.Min(Math.Max(options.HarmonicMarkerCount, maxHarmonicNumericUpDown.Minimum), maxHarmonicNumericUpDown.Maximum);
        }

        /// <summary>
        /// At most one warning label is visible. If the file's limit exists and exceeds the sensor
        /// maximum, the file label shows when that limit is below the frequency of interest.
        /// Otherwise the sensor label shows when the sensor maximum is below it. Example: sensor
        /// 5000 Hz, no file limit, frequency of interest 6000 gives the sensor label. Sensor 5000,
        /// file 8000, interest 10000 gives the file label.
        /// </summary>
        private void UpdateFrequencyVisibleLabels()
        {
            Tracer.WriteInfo("GraphOption : SensorFrequencyVisibleLabel.Visible : Start value = ");
            if (_vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit != null && _vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit.Value > _vibrationSettings.NvhHardwareConfiguration.MaximumSensorFrequencyResponseInHz)
            {
                limitedByFileResponseLabel.Visible = _vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit.Value < _advancedOptions.MaxFrequencyOfInterest.Frequency;
                maxFrequencyResponseLimitedBySensorLabel.Visible = false;
                Tracer.WriteInfo("GraphOption : SensorFrequencyVisibleLabel.Visible : End value = ", "", limitedByFileResponseLabel.Visible);
            }
            else
            {
                maxFrequencyResponseLimitedBySensorLabel.Visible = _vibrationSettings.NvhHardwareConfiguration.MaximumSensorFrequencyResponseInHz < _advancedOptions.MaxFrequencyOfInterest.Frequency;
                limitedByFileResponseLabel.Visible = false;
                Tracer.WriteInfo("GraphOption : SensorFrequencyVisibleLabel.Visible : End value = ", "", maxFrequencyResponseLimitedBySensorLabel.Visible);
            }
        }

        /// <summary>
        /// Only the unit changes; the stored number is kept as is, so 1000 stays 1000 under the new
        /// unit without conversion.
        /// </summary>
        private void frequencyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string unit = frequencyComboBox.SelectedItem == null ? null : frequencyComboBox.SelectedItem.ToString();
            AdvancedOptions advancedOptions = _advancedOptions;
            if (advancedOptions == null)
            {
                return;
            }
            advancedOptions.MaxFrequencyOfInterest = new FrequencyValue(_advancedOptions.MaxFrequencyOfInterest.Frequency, FrequencyUnitFactory.Create(unit));
        }

        private void maxFrequencyNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            AdvancedOptions advancedOptions = _advancedOptions;
            if (advancedOptions != null)
            {
                // The spinner value is cast to int and keeps the unit already stored, so this and
                // the unit combo box edit separate halves of the same FrequencyValue.
                advancedOptions.MaxFrequencyOfInterest = new FrequencyValue((int) maxFrequencyNumericUpDown.Value, _advancedOptions.MaxFrequencyOfInterest.Units);
            }
            UpdateFrequencyVisibleLabels();
        }

        private void splComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            AdvancedOptions advancedOptions = _advancedOptions;
            if (advancedOptions == null)
            {
                return;
            }
            // The selected item is a localized name, so FindKey is needed to recover the
            // SPLWeighting value.
            advancedOptions.SplWeighting = (SPLWeighting) _splList.FindKey((string) splComboBox.SelectedItem);
        }

        private void accelUnitsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            AdvancedOptions advancedOptions = _advancedOptions;
            if (advancedOptions == null)
            {
                return;
            }
            // The accelerometer unit is recovered in the same way, through FindKey on _unitList.
            advancedOptions.AccelerationUnitType = (AccelerationUnitType) _unitList.FindKey((string) accelUnitsComboBox.SelectedItem);
        }

        private void maxHarmonicNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            AdvancedOptions advancedOptions = _advancedOptions;
            if (advancedOptions == null)
            {
                return;
            }
            // The spinner limits this to the range 1 to 20.
            advancedOptions.HarmonicMarkerCount = (int) maxHarmonicNumericUpDown.Value;
        }

        /// <summary>
        /// Runs from the constructor after InitializeComponent, since the labels must exist before
        /// their text is set.
        /// </summary>
        private void UpdateLocalisation()
        {
            maxFrequencyResponseLimitedBySensorLabel.Text = Properties.Resources.GraphOptions_FrequencyRangeLimitedBySensor;
            limitedByFileResponseLabel.Text = Properties.Resources.GraphOptions_FrequencyRangeLimitedByFile;
            accelerometerLabel.Text = Properties.Resources.GraphOptions_AccelerometerUnits;
            frequencyLabel.Text = Properties.Resources.GraphOptions_FrequencyUnits;
            groupBox3.Text = Properties.Resources.GraphOptions_Title;
            splLabel.Text = Properties.Resources.GraphOptions_SPLWeighting;
            maxFrequencyLabel.Text = Properties.Resources.GraphOptions_MaximumFrequencyOfInterest;
            harmonicMarkerCountLabel.Text = Properties.Resources.GraphOptions_HarmonicMarkerCount;
        }

        /// <summary>
        /// Releases the designer component container before the base control disposes its child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls in one docked group box. The spinners are limited to 100–20000 in
        /// steps of 100 and 1–20. The two red warning labels start hidden until
        /// UpdateFrequencyVisibleLabels runs.
        /// </summary>
        private void InitializeComponent()
        {
            splComboBox = new ComboBox();
            splLabel = new Label();
            maxFrequencyLabel = new Label();
            maxFrequencyNumericUpDown = new NumericUpDown();
            frequencyLabel = new Label();
            frequencyComboBox = new ComboBox();
            accelUnitsComboBox = new CancelableComboBox();
            groupBox3 = new GroupBox();
            limitedByFileResponseLabel = new Label();
            maxFrequencyResponseLimitedBySensorLabel = new Label();
            harmonicMarkerCountLabel = new Label();
            maxHarmonicNumericUpDown = new NumericUpDown();
            accelerometerLabel = new Label();
            ((ISupportInitialize) maxFrequencyNumericUpDown).BeginInit();
            groupBox3.SuspendLayout();
            ((ISupportInitialize) maxHarmonicNumericUpDown).BeginInit();
            SuspendLayout();
            // 
            // splComboBox
            // 
            splComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            splComboBox.FormattingEnabled = true;
            splComboBox.Location = new Point(12, 144);
            splComboBox.Margin = new Padding(4, 4, 4, 4);
            splComboBox.Name = "splComboBox";
            splComboBox.Size = new Size(180, 24);
            splComboBox.TabIndex = 5;
            splComboBox.SelectedIndexChanged += new EventHandler(splComboBox_SelectedIndexChanged);
            // 
            // splLabel
            // 
            splLabel.AutoSize = true;
            splLabel.ImeMode = ImeMode.NoControl;
            splLabel.Location = new Point(8, 124);
            splLabel.Margin = new Padding(4, 0, 4, 0);
            splLabel.Name = "splLabel";
            splLabel.Size = new Size(97, 17);
            splLabel.TabIndex = 4;
            // 
            // maxFrequencyLabel
            // 
            maxFrequencyLabel.AutoSize = true;
            maxFrequencyLabel.ImeMode = ImeMode.NoControl;
            maxFrequencyLabel.Location = new Point(8, 20);
            maxFrequencyLabel.Margin = new Padding(4, 0, 4, 0);
            maxFrequencyLabel.Name = "maxFrequencyLabel";
            maxFrequencyLabel.Size = new Size(196, 17);
            maxFrequencyLabel.TabIndex = 0;
            // 
            // maxFrequencyNumericUpDown
            // 
            maxFrequencyNumericUpDown.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            maxFrequencyNumericUpDown.Location = new Point(12, 40);
            maxFrequencyNumericUpDown.Margin = new Padding(4, 4, 4, 4);
            maxFrequencyNumericUpDown.Maximum = new decimal(new int[] { 20000, 0, 0, 0 });
            maxFrequencyNumericUpDown.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
            maxFrequencyNumericUpDown.Name = "maxFrequencyNumericUpDown";
            maxFrequencyNumericUpDown.Size = new Size(160, 22);
            maxFrequencyNumericUpDown.TabIndex = 1;
            maxFrequencyNumericUpDown.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            maxFrequencyNumericUpDown.ValueChanged += new EventHandler(maxFrequencyNumericUpDown_ValueChanged);
            // 
            // frequencyLabel
            // 
            frequencyLabel.AutoSize = true;
            frequencyLabel.ImeMode = ImeMode.NoControl;
            frequencyLabel.Location = new Point(10, 72);
            frequencyLabel.Margin = new Padding(4, 0, 4, 0);
            frequencyLabel.Name = "frequencyLabel";
            frequencyLabel.Size = new Size(110, 17);
            frequencyLabel.TabIndex = 2;
            // 
            // frequencyComboBox
            // 
            frequencyComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            frequencyComboBox.FormattingEnabled = true;
            frequencyComboBox.Location = new Point(12, 92);
            frequencyComboBox.Margin = new Padding(4, 4, 4, 4);
            frequencyComboBox.Name = "frequencyComboBox";
            frequencyComboBox.Size = new Size(160, 24);
            frequencyComboBox.TabIndex = 3;
            frequencyComboBox.SelectedIndexChanged += new EventHandler(frequencyComboBox_SelectedIndexChanged);
            // 
            // accelUnitsComboBox
            // 
            accelUnitsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            accelUnitsComboBox.FormattingEnabled = true;
            accelUnitsComboBox.Location = new Point(232, 144);
            accelUnitsComboBox.Margin = new Padding(4, 4, 4, 4);
            accelUnitsComboBox.Name = "accelUnitsComboBox";
            accelUnitsComboBox.Size = new Size(200, 24);
            accelUnitsComboBox.TabIndex = 11;
            accelUnitsComboBox.SelectedIndexChanged += new EventHandler(accelUnitsComboBox_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(limitedByFileResponseLabel);
            groupBox3.Controls.Add(maxFrequencyResponseLimitedBySensorLabel);
            groupBox3.Controls.Add(harmonicMarkerCountLabel);
            groupBox3.Controls.Add(maxHarmonicNumericUpDown);
            groupBox3.Controls.Add(accelerometerLabel);
            groupBox3.Controls.Add(accelUnitsComboBox);
            groupBox3.Controls.Add(frequencyComboBox);
            groupBox3.Controls.Add(frequencyLabel);
            groupBox3.Controls.Add(maxFrequencyNumericUpDown);
            groupBox3.Controls.Add(maxFrequencyLabel);
            groupBox3.Controls.Add(splLabel);
            groupBox3.Controls.Add(splComboBox);
            groupBox3.Dock = DockStyle.Fill;
            groupBox3.Location = new Point(0, 0);
            groupBox3.Margin = new Padding(4, 4, 4, 4);
            groupBox3.Name = "groupBox3";
            groupBox3.Padding = new Padding(4, 4, 4, 4);
            groupBox3.Size = new Size(460, 180);
            groupBox3.TabIndex = 0;
            groupBox3.TabStop = false;
            // 
            // limitedByFileResponseLabel
            // 
            limitedByFileResponseLabel.BackColor = SystemColors.Window;
            limitedByFileResponseLabel.ForeColor = Color.Red;
            limitedByFileResponseLabel.ImeMode = ImeMode.NoControl;
            limitedByFileResponseLabel.Location = new Point(232, 20);
            limitedByFileResponseLabel.Margin = new Padding(4, 0, 4, 0);
            limitedByFileResponseLabel.Name = "limitedByFileResponseLabel";
            limitedByFileResponseLabel.Size = new Size(220, 17);
            limitedByFileResponseLabel.TabIndex = 6;
            limitedByFileResponseLabel.Visible = false;
            // 
            // maxFrequencyResponseLimitedBySensorLabel
            // 
            maxFrequencyResponseLimitedBySensorLabel.BackColor = SystemColors.Window;
            maxFrequencyResponseLimitedBySensorLabel.ForeColor = Color.Red;
            maxFrequencyResponseLimitedBySensorLabel.ImeMode = ImeMode.NoControl;
            maxFrequencyResponseLimitedBySensorLabel.Location = new Point(228, 40);
            maxFrequencyResponseLimitedBySensorLabel.Margin = new Padding(4, 0, 4, 0);
            maxFrequencyResponseLimitedBySensorLabel.Name = "maxFrequencyResponseLimitedBySensorLabel";
            maxFrequencyResponseLimitedBySensorLabel.Size = new Size(220, 17);
            maxFrequencyResponseLimitedBySensorLabel.TabIndex = 7;
            maxFrequencyResponseLimitedBySensorLabel.Visible = false;
            // 
            // harmonicMarkerCountLabel
            // 
            harmonicMarkerCountLabel.AutoSize = true;
            harmonicMarkerCountLabel.Location = new Point(228, 72);
            harmonicMarkerCountLabel.Margin = new Padding(4, 0, 4, 0);
            harmonicMarkerCountLabel.Name = "harmonicMarkerCountLabel";
            harmonicMarkerCountLabel.Size = new Size(143, 17);
            harmonicMarkerCountLabel.TabIndex = 8;
            // 
            // maxHarmonicNumericUpDown
            // 
            maxHarmonicNumericUpDown.Location = new Point(232, 92);
            maxHarmonicNumericUpDown.Margin = new Padding(4, 4, 4, 4);
            maxHarmonicNumericUpDown.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            maxHarmonicNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            maxHarmonicNumericUpDown.Name = "maxHarmonicNumericUpDown";
            maxHarmonicNumericUpDown.Size = new Size(160, 22);
            maxHarmonicNumericUpDown.TabIndex = 9;
            maxHarmonicNumericUpDown.Value = new decimal(new int[] { 5, 0, 0, 0 });
            maxHarmonicNumericUpDown.ValueChanged += new EventHandler(maxHarmonicNumericUpDown_ValueChanged);
            // 
            // accelerometerLabel
            // 
            accelerometerLabel.AutoSize = true;
            accelerometerLabel.ImeMode = ImeMode.NoControl;
            accelerometerLabel.Location = new Point(228, 124);
            accelerometerLabel.Margin = new Padding(4, 0, 4, 0);
            accelerometerLabel.Name = "accelerometerLabel";
            accelerometerLabel.Size = new Size(133, 17);
            accelerometerLabel.TabIndex = 10;
            // 
            // GraphOptions
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox3);
            Margin = new Padding(4, 4, 4, 4);
            Name = "GraphOptions";
            Size = new Size(460, 180);
            ((ISupportInitialize) maxFrequencyNumericUpDown).EndInit();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            ((ISupportInitialize) maxHarmonicNumericUpDown).EndInit();
            ResumeLayout(false);
        }
    }
}
