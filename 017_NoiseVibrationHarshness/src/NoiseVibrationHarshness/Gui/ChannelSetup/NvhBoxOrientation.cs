/*
 * Shows a borderless popup with no taskbar entry, where the user picks a sensor orientation from a
 * drop-down list and sees a matching picture. The caller passes the list and the current value,
 * and the constructor binds the list and preselects the matching entry. Each selection change
 * stores the new Orientation, updates the image and raises OrientationChanged. The button only
 * hides the form, so Show(Point) can display it again at a new position.
 */
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;

    public class NvhBoxOrientation : Form
    {
        private EventHandler? _orientationChanged;
        private SensorOrientation _orientation;

        /// <summary>
        /// The public constructor chains to the private one so the controls exist before the list
        /// is bound to them.
        /// </summary>
        public NvhBoxOrientation(List<SensorOrientationItem> orientations, SensorOrientation currentOrientation) : this()
        {
            comboBoxOrientation.DataSource = orientations;
            comboBoxOrientation.DisplayMember = nameof(SensorOrientationItem.LocalizedText);

            // FindIndex returns -1 when no item matches currentOrientation, which leaves nothing
            // selected; the selection handler then falls back to the default orientation.
            var selectedIndex = orientations.FindIndex(orientation => orientation.SensorOrientation == currentOrientation);
            comboBoxOrientation.SelectedIndex = selectedIndex;
        }

        private NvhBoxOrientation()
        {
            InitializeComponent();
            // Replaces the Apply text that InitializeComponent sets, because the button only hides
            // the form and commits nothing.
            this.buttonBoxOrientationApply.Text = Resources.NVHBoxOrientation_Close;
        }

        public event EventHandler OrientationChanged
        {
            add
            {
                // Lock-free add: the combined delegate is stored only if the field still holds the
                // value read, otherwise the loop retries, so concurrent subscribers are not lost.
                EventHandler? currentHandler = _orientationChanged;
                EventHandler? originalHandler;
                do
                {
                    originalHandler = currentHandler;
                    EventHandler? newHandler = (EventHandler?)Delegate.Combine(originalHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _orientationChanged, newHandler, originalHandler);
                }
                while (originalHandler != currentHandler);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove.
                EventHandler? currentHandler = _orientationChanged;
                EventHandler? originalHandler;
                do
                {
                    originalHandler = currentHandler;
                    EventHandler? newHandler = (EventHandler?)Delegate.Remove(originalHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _orientationChanged, newHandler, originalHandler);
                }
                while (originalHandler != currentHandler);
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public SensorOrientation Orientation
        {
            get
            {
                return _orientation;
            }
            private set
            {
                _orientation = value;
            }
        }

        /// <summary>
        /// The given location takes effect because StartPosition is Manual; Focus follows Show so
        /// the popup receives input right away.
        /// </summary>
        public void Show(System.Drawing.Point location)
        {
            this.Location = location;
            this.Show();
            this.Focus();
        }

        private void ComboBoxOrientation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxOrientation.SelectedItem is SensorOrientationItem selectedOrientation)
            {
                Orientation = selectedOrientation.SensorOrientation;
            }
            else
            {
                Orientation = default;
            }

            // The picture box is hidden when no image exists for the orientation, so no empty
            // bordered frame is shown.
            System.Drawing.Image? image = SensorOrientationItem.GetImage(Orientation);
            
            pictureBox.Image = image;
            pictureBox.Visible = image != null;

            // Reading the delegate into a local keeps a concurrent unsubscribe from turning it
            // null between the check and the call.
            EventHandler? handler = _orientationChanged;

            if (handler is null)
            {
                return;
            }

            handler(this, EventArgs.Empty);
        }

        private void ButtonSetOrientation_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tablePanel = new TableLayoutPanel();
            this.bottomControlLayout = new TableLayoutPanel();
            this.comboBoxOrientation = new ComboBox();
            this.buttonBoxOrientationApply = new Button();
            this.pictureBox = new PictureBox();
            this.layout3dLocationPanel = new Panel();
            this.tablePanel.SuspendLayout();
            this.bottomControlLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.layout3dLocationPanel.SuspendLayout();
            this.SuspendLayout();

            this.tablePanel.AutoSize = true;
            this.tablePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tablePanel.ColumnCount = 1;
            this.tablePanel.ColumnStyles.Add(new ColumnStyle());
            this.tablePanel.Controls.Add(this.pictureBox, 0, 0);
            this.tablePanel.Controls.Add(this.bottomControlLayout, 0, 1);
            this.tablePanel.Location = new System.Drawing.Point(4, 4);
            this.tablePanel.Margin = new Padding(4);
            this.tablePanel.Name = "tableLayoutPanel";
            this.tablePanel.RowCount = 2;
            this.tablePanel.RowStyles.Add(new RowStyle());
            this.tablePanel.RowStyles.Add(new RowStyle());
            this.tablePanel.Size = new System.Drawing.Size(613, 182);
            this.tablePanel.TabIndex = 0;
            
            this.bottomControlLayout.AutoSize = true;
            this.bottomControlLayout.ColumnCount = 2;
            this.bottomControlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.bottomControlLayout.ColumnStyles.Add(new ColumnStyle());
            this.bottomControlLayout.Controls.Add(this.comboBoxOrientation, 0, 0);
            this.bottomControlLayout.Controls.Add(this.buttonBoxOrientationApply, 1, 0);
            this.bottomControlLayout.Name = "layoutPanelParameterFrames";
            this.bottomControlLayout.Dock = DockStyle.Fill;
            this.bottomControlLayout.Location = new System.Drawing.Point(4, 34);
            this.bottomControlLayout.Margin = new Padding(4);
            this.bottomControlLayout.RowCount = 1;
            this.bottomControlLayout.RowStyles.Add(new RowStyle());
            this.bottomControlLayout.Size = new System.Drawing.Size(613, 133);
            this.bottomControlLayout.TabIndex = 5;
            
            this.comboBoxOrientation.Dock = DockStyle.Fill;
            this.comboBoxOrientation.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxOrientation.FormattingEnabled = true;
            this.comboBoxOrientation.Location = new System.Drawing.Point(4, 4);
            this.comboBoxOrientation.Margin = new Padding(4);
            this.comboBoxOrientation.Name = "comboBoxOrientation";
            this.comboBoxOrientation.Size = new System.Drawing.Size(328, 160);
            this.comboBoxOrientation.TabIndex = 1;
            this.comboBoxOrientation.SelectedIndexChanged += new System.EventHandler(ComboBoxOrientation_SelectedIndexChanged);
            
            this.buttonBoxOrientationApply.AutoSize = true;
            this.buttonBoxOrientationApply.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonBoxOrientationApply.Dock = DockStyle.Right;
            this.buttonBoxOrientationApply.Location = new System.Drawing.Point(614, 4);
            this.buttonBoxOrientationApply.Margin = new Padding(4);
            this.buttonBoxOrientationApply.Name = "buttonOrientationApply";
            this.buttonBoxOrientationApply.Size = new System.Drawing.Size(305, 11);
            this.buttonBoxOrientationApply.TabIndex = 1;
            this.buttonBoxOrientationApply.Text = Resources.NVHBoxOrientation_Apply;
            this.buttonBoxOrientationApply.UseVisualStyleBackColor = true;
            this.buttonBoxOrientationApply.Click += new System.EventHandler(ButtonSetOrientation_Click);
            
            this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox.Location = new System.Drawing.Point(4, 4);
            this.pictureBox.Margin = new Padding(4);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(613, 217);
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(460, 343);
            
            this.layout3dLocationPanel.AutoSize = true;
            this.layout3dLocationPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.layout3dLocationPanel.BorderStyle = BorderStyle.FixedSingle;
            this.layout3dLocationPanel.Controls.Add(this.tablePanel);
            this.layout3dLocationPanel.Location = new System.Drawing.Point(0, 0);
            this.layout3dLocationPanel.Margin = new Padding(4);
            this.layout3dLocationPanel.Name = "layout3dLocationPanel";
            this.layout3dLocationPanel.Size = new System.Drawing.Size(187, 37);
            this.layout3dLocationPanel.TabIndex = 1;
            
            this.Controls.Add(this.layout3dLocationPanel);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NvhBoxOrientation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MicOrientation";
            this.tablePanel.ResumeLayout(false);
            this.tablePanel.PerformLayout();
            this.bottomControlLayout.ResumeLayout(false);
            this.bottomControlLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.layout3dLocationPanel.ResumeLayout(false);
            this.layout3dLocationPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TableLayoutPanel tablePanel;
        private PictureBox pictureBox;
        private ComboBox comboBoxOrientation;
        private Button buttonBoxOrientationApply;
        private Panel layout3dLocationPanel;
        private TableLayoutPanel bottomControlLayout;
        private System.ComponentModel.IContainer components;
    }
}
