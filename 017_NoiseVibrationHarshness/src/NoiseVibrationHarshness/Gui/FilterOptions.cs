/*
 * A WinForms user control for choosing one of five filter types with a strip of toggle buttons and
 * for editing low and high cutoff values. SetAdvancedOptions binds the control to a settings
 * object. It caps both cutoff fields at the hardware sensor limit, picks the button that matches
 * the stored filter flags, and clamps the stored cutoffs into range. After that, button clicks and
 * value changes write straight into the bound AdvancedOptions object, which both handlers share
 * through currentOptions. Until a settings object is bound, user edits change only the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.Settings;
using Velbebex.Automotive.DSP.FilterController;

namespace NoiseVibrationHarshness.Gui
{
    public partial class FilterOptions : System. Windows.Forms.UserControl
    {
        /// <summary>
        /// Stays null until SetAdvancedOptions runs. Every handler checks it and skips the
        /// write-back while it is null.
        /// </summary>
        private AdvancedOptions currentOptions;
        private VibrationSettings currentSettings;
        private VibrationAnalyser analyser;
        private Filter selectedFilter;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private NumericFormatUpDown upDown2;
        private NumericFormatUpDown upDown1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolStrip microStackPanel1;
        private System.Windows.Forms.ToolStripButton microButton5;
        private System.Windows.Forms.ToolStripButton microButton8;
        private System.Windows.Forms.ToolStripButton microButton9;
        private System.Windows.Forms.ToolStripButton microButton6;
        private System.Windows.Forms.ToolStripButton microButton7;

        public FilterOptions()
        {
            InitializeComponent();
            LocalizeTexts();
            // Each button's Tag holds its Filter value. SetSelectedFilter and the click handler
            // read these tags to translate between buttons and filters.
            microButton5.Tag = Filter.None;
            microButton8.Tag = Filter.LowPass;
            microButton9.Tag = Filter.HighPass;
            microButton6.Tag = Filter.BandPass;
            microButton7.Tag = Filter.BandReject;
            // Without this renderer the checked button would not stand out as the current
            // selection.
            microStackPanel1.Renderer = new CheckedButtonRenderer();
            // Runs after LocalizeTexts so that the width check measures the localized captions,
            // not the designer defaults.
            WrapButtonTexts();
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public VibrationAnalyser VibrationAnalyser
        {
            get { return analyser; }
            set { analyser = value; }
        }
        private Filter GetSelectedFilter()
        {
            return selectedFilter;
        }
        private void SetSelectedFilter(Filter value)
        {
            selectedFilter = value;
            // The Cast assumes every strip item is a ToolStripButton. That holds for the five
            // buttons added in InitializeComponent.
            foreach (var i in microStackPanel1. Items.Cast<System.Windows.Forms.ToolStripButton>())
            {
                // The unboxed nullable gives null for an untagged button, and null never matches a
                // filter, so such a button ends up unchecked.
                var stripItem = (Filter?)i.Tag;
                i.Checked = stripItem == GetSelectedFilter();
            }
        }
        public void SetAdvancedOptions(VibrationSettings settings)
        {
            // The settings argument must be non-null, because it is dereferenced here before any
            // check.
            currentOptions = settings.AdvancedOptions;
            currentSettings = settings;
            // The maximum is raised or lowered before the stored values are clamped, so the
            // clamping below uses the hardware limit rather than the designer's 20000.
            UpdateThresholdMaximum();
            SetSelectedFilter(GetFilterFromOptions(currentOptions));
            var advancedOptions = currentOptions;
            if (advancedOptions != null)
            {
                var low = (decimal)advancedOptions.LowThreshold;
                var high = (decimal)advancedOptions.HighThreshold;
                // Clamps into [Minimum, Maximum]. For example, with the range 1–20000, a stored
                // 25000 becomes 20000 and a stored 0 becomes 1. Assigning Value raises
                // ValueChanged when the value differs, so the clamped number is written back into
                // the options.
                upDown1.Value = Math.Min(upDown1.Maximum, Math.Max(upDown1.Minimum, low));
                upDown2.Value = Math.Min(upDown2.Maximum, Math.Max(upDown2.Minimum, high));
            }
            UpdateThresholdControls();
            ValidateThresholds();
        }
        /// <summary>
        /// The checks run in priority order. BandpassEnable wins over BandRejectEnable. Lowpass and
        /// highpass enabled together also count as BandPass, so options with both of those flags
        /// set show the band-pass button.
        /// </summary>
        private static Filter GetFilterFromOptions(AdvancedOptions options)
        {
            if (options == null)
                return Filter.None;

            if (options.BandpassEnable)
                return Filter.BandPass;

            if (options.BandRejectEnable)
                return Filter.BandReject;

            if (options.LowpassEnable && options.HighpassEnable)
                return Filter.BandPass;

            if (options.LowpassEnable)
                return Filter.LowPass;

            if (options.HighpassEnable)
                return Filter.HighPass;

            return Filter.None;
        }
        /// <summary>
        /// A 1x1 bitmap is used only to get a Graphics object for MeasureString.
        /// </summary>
        private void WrapButtonTexts()
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                // Wrapping is all or nothing. If the widest caption measures under 95 pixels, no
                // caption changes. Otherwise each literal "/n" marker in every caption becomes a
                // real line break.
                if (microStackPanel1.Items.OfType<System.Windows.Forms.ToolStripButton>().Select(b => graphics.MeasureString(b.Text, b.Font).Width).Max() < 95)
                    return;
                microButton5.Text = microButton5.Text?.Replace(@"/n", Environment.NewLine);
                microButton8.Text = microButton8.Text?.Replace(@"/n", Environment.NewLine);
                microButton9.Text = microButton9.Text?.Replace(@"/n", Environment.NewLine);
                microButton6.Text = microButton6.Text?.Replace(@"/n", Environment.NewLine);
                microButton7.Text = microButton7.Text?.Replace(@"/n", Environment.NewLine);
            }
        }
        /// <summary>
        /// Both cutoff fields share one maximum, taken from the sensor's frequency response.
        /// Without a hardware configuration, the designer limits stay in place.
        /// </summary>
        private void UpdateThresholdMaximum()
        {
            if (currentSettings == null)
                return;
            var hardwareConfiguration = currentSettings.NvhHardwareConfiguration;
            if (hardwareConfiguration != null)
                upDown2.Maximum = upDown1.Maximum = (decimal)hardwareConfiguration.MaximumSensorFrequencyResponseInHz;
        }
        /// <summary>
        /// The switch has no default branch, so a filter value outside these five cases leaves the
        /// fields' enabled state unchanged.
        /// </summary>
        private void UpdateThresholdControls()
        {
            switch (GetSelectedFilter())
            {
                case Filter.None:
                    upDown1.Enabled = upDown2.Enabled = false;
                    break;
                case Filter.BandReject:
                case Filter.BandPass:
                    upDown1.Enabled = upDown2.Enabled = true;
                    break;
                case Filter.LowPass:
                    upDown1.Enabled = true;
                    upDown2.Enabled = false;
                    break;
                case Filter.HighPass:
                    upDown2.Enabled = true;
                    upDown1.Enabled = false;
                    break;
            }
        }
        /// <summary>
        /// The cast to int drops any fractional part. With an increment of 5, stepping the control
        /// keeps values whole.
        /// </summary>
        private void upDown1_ValueChanged(object sender, EventArgs e)
        {
            var advancedOptions = currentOptions;
            if (advancedOptions != null)
                advancedOptions.LowThreshold = (int)upDown1.Value;
            ValidateThresholds();
        }
        /// <summary>
        /// Mirrors the low-cutoff handler, but stores the high cutoff.
        /// </summary>
        private void upDown2_ValueChanged(object sender, EventArgs e)
        {
            var advancedOptions = currentOptions;
            if (advancedOptions != null)
                advancedOptions.HighThreshold = (int)upDown2.Value;
            ValidateThresholds();
        }
        private void microStackPanel1_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
        {
            // Only the clicked button stays checked, so clicking the button that is already
            // selected keeps it selected. The filter comes from that button's Tag, and
            // SetSelectedFilter then re-syncs the checks for all buttons.
            foreach (var i in microStackPanel1.Items.Cast<System.Windows.Forms.ToolStripButton>())
            {
                i.Checked = i.Equals(e.ClickedItem);
                if (!i.Checked)
                    continue;
                if (i.Tag is Filter filter)
                    SetSelectedFilter(filter);
            }
            var advancedOptions = currentOptions;
            if (advancedOptions != null)
                advancedOptions.FilterType = GetSelectedFilter();
            // Runs after the selection changes, so the enabled fields follow the new filter.
            UpdateThresholdControls();
            ValidateThresholds();
        }
        private void LocalizeTexts()
        {
            microButton9.Text = Properties.Resources.FilterOptions_HighPass;
            microButton8.Text = Properties.Resources.FilterOptions_LowPass;
            microButton7.Text = Properties.Resources.FilterOptions_BandStop;
            microButton6.Text = Properties.Resources.FilterOptions_BandPass;
            microButton5.Text = Properties.Resources.FilterOptions_None;

            label2.Text = Properties.Resources.FilterOptions_HighCutoff;
            label1.Text = Properties.Resources.FilterOptions_LowCutoff;
            microStackPanel1.Text = Properties.Resources.FilterOptions_FilterOptions;
            groupBox1.Text = Properties.Resources.FilterOptions_Title;
            label3.Text = Properties.Resources.FilterOptions_InvalidThresholds;
        }
        /// <summary>
        /// Disposes the designer container. The child controls are disposed through base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer-generated layout. microButton5 starts out checked, so the None filter appears
        /// selected before any settings are bound. Both cutoff fields start with the range 1–20000,
        /// a value of 1 and a step of 5.
        /// </summary>
        private void InitializeComponent()
        {
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            microStackPanel1 = new System.Windows.Forms.ToolStrip();
            microButton5 = new System.Windows.Forms.ToolStripButton();
            microButton8 = new System.Windows.Forms.ToolStripButton();
            microButton9 = new System.Windows.Forms.ToolStripButton();
            microButton6 = new System.Windows.Forms.ToolStripButton();
            microButton7 = new System.Windows.Forms.ToolStripButton();
            label3 = new System.Windows.Forms.Label();
            upDown1 = new NumericFormatUpDown();
            upDown2 = new NumericFormatUpDown();
            groupBox1.SuspendLayout();
            microStackPanel1.SuspendLayout();
            ((ISupportInitialize)upDown1).BeginInit();
            ((ISupportInitialize)upDown2).BeginInit();
            SuspendLayout();
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label2.Location = new Point(240, 210);
            label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(90, 20);
            label2.TabIndex = 4;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label1.Location = new Point(93, 210);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(86, 20);
            label1.TabIndex = 3;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(microStackPanel1);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(upDown1);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(upDown2);
            groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBox1.Location = new Point(0, 0);
            groupBox1.Margin = new System.Windows.Forms.Padding(4);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new System.Windows.Forms.Padding(4);
            groupBox1.Size = new Size(440, 250);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            // 
            // microStackPanel1
            // 
            microStackPanel1.BackColor = Color.Transparent;
            microStackPanel1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            microStackPanel1.ImageScalingSize = new Size(32, 32);
            microStackPanel1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                microButton5,
                microButton8,
                microButton9,
                microButton6,
                microButton7});
            microStackPanel1.Location = new Point(4, 24);
            microStackPanel1.Name = "microStackPanel1";
            microStackPanel1.Padding = new System.Windows.Forms.Padding(5);
            microStackPanel1.Size = new Size(432, 110);
            microStackPanel1.Stretch = true;
            microStackPanel1.TabIndex = 6;
            microStackPanel1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(microStackPanel1_ItemClicked);
            // 
            // microButton5
            // 
            microButton5.BackColor = SystemColors.Control;
            microButton5.Checked = true;
            microButton5.CheckState = System.Windows.Forms.CheckState.Checked;
            microButton5.Image = Properties.Images.NoFilter;
            microButton5.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            microButton5.ImageTransparentColor = Color.Transparent;
            microButton5.Name = "microButton5";
            microButton5.Size = new Size(80, 95);
            microButton5.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // microButton8
            // 
            microButton8.Image = Properties.Images.LowPassFilter;
            microButton8.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            microButton8.ImageTransparentColor = Color.Transparent;
            microButton8.Name = "microButton8";
            microButton8.Size = new Size(84, 95);
            microButton8.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // microButton9
            // 
            microButton9.Image = Properties.Images.HighPassFilter;
            microButton9.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            microButton9.ImageTransparentColor = Color.Transparent;
            microButton9.Name = "microButton9";
            microButton9.Size = new Size(88, 95);
            microButton9.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // microButton6
            // 
            microButton6.Image = Properties.Images.BandPassFilter;
            microButton6.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            microButton6.ImageTransparentColor = Color.Transparent;
            microButton6.Name = "microButton6";
            microButton6.Size = new Size(82, 95);
            microButton6.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // microButton7
            // 
            microButton7.Image = Properties.Images.BandStopFilter;
            microButton7.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            microButton7.ImageTransparentColor = Color.Transparent;
            microButton7.Name = "microButton7";
            microButton7.Size = new Size(82, 95);
            microButton7.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.ForeColor = Color.Red;
            label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label3.Location = new Point(93, 180);
            label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label3.Name = "label3";
            label3.Size = new Size(150, 20);
            label3.TabIndex = 5;
            // 
            // upDown1
            // 
            upDown1.Increment = new decimal(new int[] { 5, 0, 0, 0 });
            upDown1.Location = new Point(93, 145);
            upDown1.Margin = new System.Windows.Forms.Padding(4);
            upDown1.Maximum = new decimal(new int[] { 20000, 0, 0, 0 });
            upDown1.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            upDown1.Name = "upDown1";
            upDown1.Size = new Size(120, 27);
            upDown1.TabIndex = 0;
            upDown1.Value = new decimal(new int[] { 1, 0, 0, 0 });
            upDown1.ValueChanged += new EventHandler(upDown1_ValueChanged);
            // 
            // upDown2
            // 
            upDown2.Increment = new decimal(new int[] { 5, 0, 0, 0 });
            upDown2.Location = new Point(240, 145);
            upDown2.Margin = new System.Windows.Forms.Padding(4);
            upDown2.Maximum = new decimal(new int[] { 20000, 0, 0, 0 });
            upDown2.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            upDown2.Name = "upDown2";
            upDown2.Size = new Size(120, 27);
            upDown2.TabIndex = 1;
            upDown2.Value = new decimal(new int[] { 1, 0, 0, 0 });
            upDown2.ValueChanged += new EventHandler(upDown2_ValueChanged);
            // 
            // FilterOptions
            // 
            AutoScaleDimensions = new SizeF(9F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(groupBox1);
            Margin = new System.Windows.Forms.Padding(4);
            Name = "FilterOptions";
            Size = new Size(440, 250);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            microStackPanel1.ResumeLayout(false);
            microStackPanel1.PerformLayout();
            ((ISupportInitialize)upDown1).EndInit();
            ((ISupportInitialize)upDown2).EndInit();
            ResumeLayout(false);
        }
        /// <summary>
        /// Fills a checked button with light blue and draws a border in the system highlight color.
        /// Unchecked buttons get the standard professional background.
        /// </summary>
        private class CheckedButtonRenderer : System.Windows.Forms.ToolStripProfessionalRenderer
        {
            protected override void OnRenderButtonBackground(System.Windows.Forms.ToolStripItemRenderEventArgs e)
            {
                if (e.Item is System.Windows.Forms.ToolStripButton button && button.Checked)
                {
                    var bounds = new Rectangle(Point.Empty, e.Item.Size);
                    using (var brush = new SolidBrush(Color.FromArgb(204, 232, 255)))
                    using (var pen = new Pen(SystemColors.Highlight))
                    {
                        e.Graphics.FillRectangle(brush, bounds);
                        // The width and height are reduced by one because DrawRectangle covers one
                        // extra pixel on the right and bottom edges, and the full size would push
                        // the border outside the item.
                        e.Graphics.DrawRectangle(pen, new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1));
                        return;
                    }
                }
                base.OnRenderButtonBackground(e);
            }
        }
    }
}
