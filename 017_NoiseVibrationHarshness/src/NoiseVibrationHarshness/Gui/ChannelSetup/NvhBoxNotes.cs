/*
 * A borderless popup form for viewing and editing a block of notes text. The public constructor
 * loads the text, sets the close caption from resources and shows the first character count, while
 * Show(Point) places the form on screen and selects the text. Each edit updates the count label
 * and raises TextChanged with the full current text, so the owner sees every change. Escape and
 * the close button only hide the form, so it keeps its text and can be shown again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuavoRix.EventTypes;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    public class NvhBoxNotes : Form
    {
        private IContainer components;
        private Panel panel;
        private TextBox textBoxNotes;
        private TableLayoutPanel tableLayoutPanel;
        private TableLayoutPanel tableLayoutCount;
        private Label labelCount;
        private Button buttonClose;

        /// <summary>
        /// Raised after each edit with the whole current text of the box, not just the change.
        /// </summary>
        public event EventHandler<SimpleValueChangedEventArgs<string>> TextChanged;
        /// <summary>
        /// Creates the notes box
        /// </summary>
        /// <param name="notes">Text that will be displayed inside this box</param>
        public NvhBoxNotes(string notes) : this()
        {
            // Subscribers can't be attached yet, so setting the text here only updates the count.
            this.textBoxNotes.Text = notes;
            this.buttonClose.Text = Properties.Resources.NVHBoxOrientation_Close;
            // Needed when the text doesn't actually change (for example an empty start), since no
            // TextChanged then fires to set the count.
            this.UpdateCount();
        }

        /// <summary>
        /// Initializes the form
        /// </summary>
        private NvhBoxNotes()
        {
            this.InitializeComponent();
            this.textBoxNotes.KeyDown += (sender, e) =>
            {
                // Hides rather than closes, so the form survives for the next Show call.
                if (e.KeyCode == System.Windows.Forms.Keys.Escape)
                {
                    this.Hide();
                    return;
                }
                if (e.Control && e.KeyCode == System.Windows.Forms.Keys.A)
                {
                    this.textBoxNotes.SelectAll();
                }
            };
        }

        /// <summary>
        /// Shows the form as a popup window
        /// </summary>
        /// <param name="location">Point where the form must be displayed on the screen</param>
        public new void Show(Point location)
        {
            // StartPosition is Manual, so this location is used as the form's screen position.
            this.Location = location;
            this.Show();
            // Selecting everything means typing replaces the existing notes.
            this.textBoxNotes.SelectAll();
            this.Focus();
        }

        /// <summary>
        /// Updates the character count
        /// </summary>
        private void UpdateCount()
        {
            // For example, 12 characters give "(12 of 1536)".
            this.labelCount.Text = $"({this.textBoxNotes.Text.Length} of 1536)";
        }
        /// <summary>
        /// Event handler textBoxNotes - Text changed
        /// </summary>
        /// <param name="sender">Object that rised the event</param>
        /// <param name="e">Paramenters of the event</param>
        private void TextBoxNotes_TextChanged(object sender, EventArgs e)
        {
            this.UpdateCount();
            // The handler is copied to a local so an unsubscribe between the check and the call
            // can't leave a null delegate.
            EventHandler<SimpleValueChangedEventArgs<string>> eventHandler = this.TextChanged;
            if (eventHandler == null)
            {
                return;
            }
            eventHandler(this, new SimpleValueChangedEventArgs<string>(this.textBoxNotes.Text));
        }
        /// <summary>
        /// Event handler buttonClose - Click
        /// </summary>
        /// <param name="sender">Object that rised the event</param>
        /// <param name="e">Paramenters of the event</param>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The notes box fills the top row, and the count label and close button sit in a row
        /// beneath it.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel = new Panel();
            this.tableLayoutPanel = new TableLayoutPanel();
            this.textBoxNotes = new TextBox();
            this.tableLayoutCount = new TableLayoutPanel();
            this.buttonClose = new Button();
            this.labelCount = new Label();
            this.panel.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.tableLayoutCount.SuspendLayout();
            base.SuspendLayout();
            this.panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panel.BorderStyle = BorderStyle.FixedSingle;
            this.panel.Controls.Add(this.tableLayoutPanel);
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Margin = new Padding(4);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(608, 609);
            this.panel.TabIndex = 1;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.Controls.Add(this.textBoxNotes, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.tableLayoutCount, 0, 1);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new Padding(4);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 5;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 32f));
            this.tableLayoutPanel.Size = new System.Drawing.Size(610, 467);
            this.tableLayoutPanel.TabIndex = 1;
            this.textBoxNotes.Dock = DockStyle.Fill;
            this.textBoxNotes.Location = new System.Drawing.Point(4, 4);
            this.textBoxNotes.Margin = new Padding(4);
            this.textBoxNotes.MaxLength = 355;
            this.textBoxNotes.Multiline = true;
            this.textBoxNotes.Name = "textBoxNotes";
            this.textBoxNotes.ScrollBars = ScrollBars.Both;
            this.textBoxNotes.Size = new System.Drawing.Size(421, 121);
            this.textBoxNotes.TabIndex = 0;
            this.textBoxNotes.TextChanged += new EventHandler(this.TextBoxNotes_TextChanged);
            this.tableLayoutCount.AutoSize = true;
            this.tableLayoutCount.ColumnCount = 5;
            this.tableLayoutCount.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutCount.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
            this.tableLayoutCount.Controls.Add(this.buttonClose, 1, 0);
            this.tableLayoutCount.Controls.Add(this.labelCount, 0, 0);
            this.tableLayoutCount.Dock = DockStyle.Fill;
            this.tableLayoutCount.Location = new System.Drawing.Point(4, 133);
            this.tableLayoutCount.Margin = new Padding(4, 0, 4, 0);
            this.tableLayoutCount.Name = "tableLayoutCount";
            this.tableLayoutCount.RowCount = 1;
            this.tableLayoutCount.RowStyles.Add(new RowStyle());
            this.tableLayoutCount.RowStyles.Add(new RowStyle());
            this.tableLayoutCount.Size = new System.Drawing.Size(421, 165);
            this.tableLayoutCount.TabIndex = 3;
            this.buttonClose.AutoSize = true;
            this.buttonClose.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonClose.Dock = DockStyle.Fill;
            this.buttonClose.ImeMode = ImeMode.NoControl;
            this.buttonClose.Location = new System.Drawing.Point(455, 4);
            this.buttonClose.Margin = new Padding(4);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(35, 169);
            this.buttonClose.TabIndex = 5;
            this.buttonClose.Text = "✖";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.ButtonClose_Click);
            this.labelCount.AutoSize = true;
            this.labelCount.Dock = DockStyle.Fill;
            this.labelCount.ImeMode = ImeMode.NoControl;
            this.labelCount.Location = new System.Drawing.Point(4, 193);
            this.labelCount.Margin = new Padding(4, 0, 4, 0);
            this.labelCount.Name = "labelCount";
            this.labelCount.Size = new System.Drawing.Size(1, 41);
            this.labelCount.TabIndex = 2;
            this.labelCount.TextAlign = ContentAlignment.MiddleRight;
            base.AutoScaleDimensions = new System.Drawing.SizeF(11f, 9f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            base.ClientSize = new System.Drawing.Size(611, 612);
            base.ControlBox = false;
            base.Controls.Add(this.panel);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Margin = new Padding(4);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "NVHBoxNotes";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "`";
            this.panel.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.tableLayoutCount.ResumeLayout(false);
            this.tableLayoutCount.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
