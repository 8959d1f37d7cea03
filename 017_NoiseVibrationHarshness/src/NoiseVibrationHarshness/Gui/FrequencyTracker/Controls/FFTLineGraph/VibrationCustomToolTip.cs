/*
 * A borderless, auto-sizing form acts as a tooltip for one vibration. One Show overload fills it
 * from a Vibration's own header and text; the other fills it from bar-graph data plus a
 * caller-supplied value string. Both hide the form, set Vibration and the labels, then move, show
 * and focus it through SetTooltipLocation. UpdateMagnitude rewrites the text while the same entry
 * is shown, losing focus hides the form, and the help link opens help for the current Vibration.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelnoZa.Common;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>	Vibration custom tool tip. </summary>
	public class VibrationCustomToolTip : Form
    {
        /// <summary>
        /// Set only by the Vibration overload of Show, and passed to the help loader when the link
        /// is clicked.
        /// </summary>
        private Control parent;

        /// <summary>	Constructor. </summary>
		public VibrationCustomToolTip()
        {
            InitializeComponent();

            // Hiding on Deactivate closes the tooltip once the user clicks elsewhere;
            // SetTooltipLocation focuses the form so it can deactivate later.
            Deactivate += OnFormDeactivate;
            labelHelpFile.Click += OnLabelHelpFileClick;

            UpdateControlText();
        }

        /// <summary>	Gets the vibration. </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Vibration Vibration { get; private set; }

        /// <summary>	Shows.</summary>
		public void Show(Vibration vibration, Control control, Point point, bool autoOffset = true)
        {
            this.Hide();
            parent = control;
            labelTitle.Text = vibration.ToolTipHeader;
            labelMore.Text = vibration.ToolTipText;
            // The help link shows for every vibration except CustomVibration instances.
            labelHelpFile.Visible = (vibration is CustomVibration) == false;
            Vibration = vibration;

            if (autoOffset)
            {
                //  Offset the y to the top of the tooltip.
                point.Offset(0, -1 * (Height / 5));
            }

            SetTooltipLocation(point);
        }
        /// <summary>	Shows.</summary>
		public void Show(Point point, BarGraphData<Vibration> barGraphDataVibration, string value)
        {
            this.Hide();
            Vibration = barGraphDataVibration.Tag;

            labelTitle.Text = barGraphDataVibration.TooltipHeader ?? barGraphDataVibration.SmallCaption;
            labelHelpFile.Visible = false;
            PopulateNotesText(barGraphDataVibration.Notes, value);

            // Moves the point left by a fifth of the width; for example, Width 170 gives X minus
            // 34.
            point = new Point(point.X - Width / 5, point.Y);
            SetTooltipLocation(point);
        }
        /// <summary>	Updates the magnitude described by barGraphData, magnitudeValue.</summary>
		public void UpdateMagnitude(BarGraphData<Vibration> barGraphData, string magnitudeValue)
        {
            // Both the title text and the inner Tag must match the shown entry, so an update for
            // another bar leaves the text unchanged.
            if (
                (barGraphData.TooltipHeader ?? barGraphData.SmallCaption) == labelTitle.Text &&
                barGraphData.Tag.Tag == Vibration.Tag
                )
            {
                PopulateNotesText(barGraphData.Notes, magnitudeValue);
            }
        }

        /// <summary>	Executes the form deactivate action. </summary>
		private void OnFormDeactivate(object sender, EventArgs e)
        {
            if (Visible)
            {
                Hide();
            }
        }
        /// <summary>	Executes the label help file click action. </summary>
		private void OnLabelHelpFileClick(object o, EventArgs eventArgs)
        {
            InformationDisplayController.LoadHelpFileForGivenVibration(parent, Vibration);
        }
        /// <summary>	Populates the notes text. </summary>
		private void PopulateNotesText(string notes, string values)
        {
            // Notes, when present, follow the value after one blank line; null or whitespace notes
            // leave only the value.
            labelMore.Text = string.IsNullOrWhiteSpace(notes)
                ? values
                : values + Environment.NewLine + Environment.NewLine + notes;
        }

        /// <summary>	Sets tooltip location. </summary>
		private void SetTooltipLocation(Point point)
        {
            Location = point;
            // Focus comes after Show so the form is active and a later click elsewhere raises
            // Deactivate.
            Show();
            Focus();
        }
        
        /// <summary>	Updates the control text. </summary>
		private void UpdateControlText()
        {
            // These resource strings replace the title text that InitializeComponent sets.
            Text = Resources.VibrationCustomToolTip_Title;
            labelHelpFile.Text = Resources.VibrationCustomToolTip_Show_Click_for_more_information;
        }

        /// <summary>	Cleans up any resources being used. </summary>
		protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so the null check is required
                // here.
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private IContainer components;
        private TableLayoutPanel tableLayoutPanelMain;
        private Label labelTitle;
        private Label labelMore;
        private LinkLabel labelHelpFile;
        private Panel panelMain;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanelMain = new TableLayoutPanel();
            labelTitle = new Label();
            labelMore = new Label();
            labelHelpFile = new LinkLabel();
            panelMain = new Panel();
            tableLayoutPanelMain.SuspendLayout();
            panelMain.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            tableLayoutPanelMain.AutoSize = true;
            tableLayoutPanelMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanelMain.ColumnCount = 1;
            tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelMain.Controls.Add(labelTitle, 0, 0);
            tableLayoutPanelMain.Controls.Add(labelMore, 0, 1);
            tableLayoutPanelMain.Controls.Add(labelHelpFile, 0, 5);
            tableLayoutPanelMain.Location = new Point(1, 1);
            tableLayoutPanelMain.Margin = new Padding(1);
            tableLayoutPanelMain.MaximumSize = new Size(197, 0);
            tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            tableLayoutPanelMain.Padding = new Padding(6, 5, 6, 5);
            tableLayoutPanelMain.RowCount = 6;
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            tableLayoutPanelMain.Size = new Size(192, 228);
            tableLayoutPanelMain.TabIndex = 0;
            // 
            // labelTitle
            // 
            labelTitle.AutoSize = true;
            labelTitle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            labelTitle.Location = new Point(6, 5);
            labelTitle.Margin = new Padding(0, 1, 0, 5);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new Size(44, 22);
            labelTitle.TabIndex = 0;
            // 
            // labelMore
            // 
            labelMore.AutoSize = true;
            labelMore.Location = new Point(6, 32);
            labelMore.Margin = new Padding(0);
            labelMore.Name = "labelMore";
            labelMore.Size = new Size(0, 21);
            labelMore.TabIndex = 1;
            // 
            // labelHelpFile
            // 
            labelHelpFile.AutoSize = true;
            labelHelpFile.Location = new Point(6, 104);
            labelHelpFile.Margin = new Padding(0, 5, 0, 5);
            labelHelpFile.Name = "labelHelpFile";
            labelHelpFile.Size = new Size(0, 21);
            labelHelpFile.TabIndex = 5;
            // 
            // panelMain
            // 
            panelMain.AutoSize = true;
            panelMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(tableLayoutPanelMain);
            panelMain.Location = new Point(0, 0);
            panelMain.Margin = new Padding(0);
            panelMain.Name = "panelMain";
            panelMain.Size = new Size(196, 42);
            panelMain.TabIndex = 1;
            // 
            // VibrationCustomToolTip
            // 
            AutoScaleDimensions = new SizeF(11F, 21F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(169, 600);
            ControlBox = false;
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(4);
            Name = "VibrationCustomToolTip";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Vibration Description";
            tableLayoutPanelMain.ResumeLayout(false);
            tableLayoutPanelMain.PerformLayout();
            panelMain.ResumeLayout(false);
            panelMain.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

		#endregion
		
    }
}
