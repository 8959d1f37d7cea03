/*
 * A Windows Forms dialog that shows a given error message beside an icon, with a cancel button
 * that can be hidden. Clicking that button sets Cancelled to true and closes the form, so a caller
 * can read Cancelled afterwards. The constructor builds the controls first, then fills in the text
 * and the button's visibility.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace MelnoZa
{
    public class IntelligentProbeErrorMessage : Form
    {
        private IContainer components;
        private TableLayoutPanel mainTableLayoutPanel;
        private Label errorMessageLabel;
        private Button cancelButton;
        private TableLayoutPanel buttonTableLayoutPanel;
        private TableLayoutPanel messageTableLayoutPanel;
        private PictureBox iconPictureBox;
        private TableLayoutPanel iconTableLayoutPanel;

        public IntelligentProbeErrorMessage(string errorMessage, bool showCancelButton)
        {
            InitializeComponent();
            errorMessageLabel.Text = errorMessage;
            cancelButton.Visible = showCancelButton;
            this.SizeChanged += new EventHandler(OnSizeChanged);
        }

        void OnSizeChanged(object sender, EventArgs e)
        {
            // The width cap follows the form's width, so the auto-sized label wraps long messages
            // instead of widening the dialog.
            errorMessageLabel.MaximumSize = new Size(this.Width - IntConstants.aif(26), this.Height);
        }

        bool cancelled;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Cancelled
        {
            get { return cancelled; }
            private set { cancelled = value; }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Set before Close so the flag already holds once the dialog is dismissed.
            Cancelled = true;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each panel suspends layout until every child is placed, so the controls are laid out
        /// once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IntelligentProbeErrorMessage));
            this.mainTableLayoutPanel = new TableLayoutPanel();
            this.buttonTableLayoutPanel = new TableLayoutPanel();
            this.cancelButton = new Button();
            this.errorMessageLabel = new Label();
            this.messageTableLayoutPanel = new TableLayoutPanel();
            this.iconTableLayoutPanel = new TableLayoutPanel();
            this.iconPictureBox = new PictureBox();
            this.mainTableLayoutPanel.SuspendLayout();
            this.buttonTableLayoutPanel.SuspendLayout();
            this.messageTableLayoutPanel.SuspendLayout();
            this.iconTableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mainTableLayoutPanel
            // 
            this.mainTableLayoutPanel.AutoSize = true;
            this.mainTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.mainTableLayoutPanel.ColumnCount = 1;
            this.mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.mainTableLayoutPanel.Controls.Add(this.buttonTableLayoutPanel, 0, 1);
            this.mainTableLayoutPanel.Controls.Add(this.messageTableLayoutPanel, 0, 0);
            this.mainTableLayoutPanel.Dock = DockStyle.Fill;
            this.mainTableLayoutPanel.Location = new Point(0, 0);
            this.mainTableLayoutPanel.Name = StringResources.GetString(38856);
            this.mainTableLayoutPanel.RowCount = 2;
            this.mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            this.mainTableLayoutPanel.RowStyles.Add(new RowStyle());
            this.mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, IntConstants.aih(1)));
            this.mainTableLayoutPanel.Size = new Size(IntConstants.aif(27), IntConstants.aif(28));
            this.mainTableLayoutPanel.TabIndex = 0;
            // 
            // buttonTableLayoutPanel
            // 
            this.buttonTableLayoutPanel.AutoSize = true;
            this.buttonTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonTableLayoutPanel.ColumnCount = 3;
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, IntConstants.aih(2)));
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, IntConstants.aih(2)));
            this.buttonTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, IntConstants.aih(2)));
            this.buttonTableLayoutPanel.Controls.Add(this.cancelButton, 1, 0);
            this.buttonTableLayoutPanel.Dock = DockStyle.Fill;
            this.buttonTableLayoutPanel.Location = new Point(3, IntConstants.aif(29));
            this.buttonTableLayoutPanel.Name = StringResources.GetString(37021);
            this.buttonTableLayoutPanel.RowCount = 1;
            this.buttonTableLayoutPanel.RowStyles.Add(new RowStyle());
            this.buttonTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, IntConstants.aih(3)));
            this.buttonTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, IntConstants.aih(3)));
            this.buttonTableLayoutPanel.Size = new Size(IntConstants.aif(30), IntConstants.aif(31));
            this.buttonTableLayoutPanel.TabIndex = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.AutoSize = true;
            this.cancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.cancelButton.Dock = DockStyle.Fill;
            this.cancelButton.FlatStyle = FlatStyle.System;
            this.cancelButton.Font = new Font(StringResources.GetString(37097), IntConstants.aih(4));
            this.cancelButton.Location = new Point(IntConstants.aif(32), 3);
            this.cancelButton.Name = StringResources.GetString(37162);
            this.cancelButton.Size = new Size(IntConstants.aif(33), IntConstants.aif(34));
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = StringResources.GetString(37162);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // errorMessageLabel
            // 
            this.errorMessageLabel.AutoSize = true;
            this.errorMessageLabel.Font = new Font(StringResources.GetString(37097), IntConstants.aih(4));
            this.errorMessageLabel.Location = new Point(IntConstants.aif(35), IntConstants.aif(3));
            this.errorMessageLabel.Margin = new Padding(IntConstants.aif(3));
            this.errorMessageLabel.Name = StringResources.GetString(38899);
            this.errorMessageLabel.Size = new Size(IntConstants.aif(36), IntConstants.aif(37));
            this.errorMessageLabel.TabIndex = 0;
            this.errorMessageLabel.Text = StringResources.GetString(38827);
            // 
            // messageTableLayoutPanel
            // 
            this.messageTableLayoutPanel.AutoSize = true;
            this.messageTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.messageTableLayoutPanel.ColumnCount = 2;
            this.messageTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.messageTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.messageTableLayoutPanel.Controls.Add(this.errorMessageLabel, 1, 0);
            this.messageTableLayoutPanel.Controls.Add(this.iconTableLayoutPanel, 0, 0);
            this.messageTableLayoutPanel.Dock = DockStyle.Fill;
            this.messageTableLayoutPanel.Location = new Point(3, 3);
            this.messageTableLayoutPanel.Name = StringResources.GetString(38692);
            this.messageTableLayoutPanel.RowCount = 1;
            this.messageTableLayoutPanel.RowStyles.Add(new RowStyle());
            this.messageTableLayoutPanel.Size = new Size(IntConstants.aif(30), IntConstants.aif(18));
            this.messageTableLayoutPanel.TabIndex = 3;
            // 
            // iconTableLayoutPanel
            // 
            this.iconTableLayoutPanel.AutoSize = true;
            this.iconTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.iconTableLayoutPanel.ColumnCount = 1;
            this.iconTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.iconTableLayoutPanel.Controls.Add(this.iconPictureBox, 0, 1);
            this.iconTableLayoutPanel.Dock = DockStyle.Fill;
            this.iconTableLayoutPanel.Location = new Point(3, 3);
            this.iconTableLayoutPanel.Name = StringResources.GetString(37171);
            this.iconTableLayoutPanel.RowCount = 3;
            this.iconTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, IntConstants.aih(5)));
            this.iconTableLayoutPanel.RowStyles.Add(new RowStyle());
            this.iconTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, IntConstants.aih(5)));
            this.iconTableLayoutPanel.Size = new Size(IntConstants.aif(38), IntConstants.aif(38));
            this.iconTableLayoutPanel.TabIndex = 1;
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Dock = DockStyle.Fill;
            this.iconPictureBox.Image = (Image)resources.GetObject(StringResources.GetString(36898));
            this.iconPictureBox.Location = new Point(3, 3);
            this.iconPictureBox.Name = StringResources.GetString(37059);
            this.iconPictureBox.Size = new Size(IntConstants.aif(39), IntConstants.aif(39));
            this.iconPictureBox.TabIndex = 1;
            this.iconPictureBox.TabStop = false;
            // 
            // IntelligentProbeErrorMessage
            // 
            this.AutoScaleDimensions = new SizeF(IntConstants.aih(6), IntConstants.aih(6));
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(IntConstants.aif(27), IntConstants.aif(28));
            this.ControlBox = false;
            this.Controls.Add(this.mainTableLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(IntConstants.aif(40), 0);
            this.Name = StringResources.GetString(36963);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = (FormStartPosition)IntConstants.aif(6);
            this.mainTableLayoutPanel.ResumeLayout(false);
            this.mainTableLayoutPanel.PerformLayout();
            this.buttonTableLayoutPanel.ResumeLayout(false);
            this.buttonTableLayoutPanel.PerformLayout();
            this.messageTableLayoutPanel.ResumeLayout(false);
            this.messageTableLayoutPanel.PerformLayout();
            this.iconTableLayoutPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
