/*
 * Shows a modal warning dialog that asks whether one OBD-II PID should replace another during an
 * import, and returns the user's choice as a ConflictDialogResponse. The static ShowDialog builds
 * the form from a PidImportConflict. Setting Conflict rebuilds a list of text items describing the
 * existing PID and the incoming PID. The message picture box paints that list itself, wrapping
 * each item and then resizing the form to fit the text. When the form is shown, the icon panel
 * shrinks to the system warning icon's size. Each answer button stores its response and closes the
 * form, and ShowDialog then returns that response.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.Properties;
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    /// <summary>
    /// Dialog for asking user on how to resolve PID confilict.
    /// </summary>
    public class PidImportConflictResolutionDialog : Form
    {
        /// <summary>
        /// User's response.
        /// </summary>
        private ConflictDialogResponse m_ConflictDialogResponse;

        /// <summary>
        /// Conifict to solve.
        /// </summary>
        private PidImportConflict m_Conflict;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Text to be displayed.
        /// </summary>
        private readonly System.Collections.Generic.List<ResolutionDialogTextItem> m_Items = new System.Collections.Generic.List<ResolutionDialogTextItem>();

        /// <summary>
        /// Code-Gen mutable variable 'm_BottomPanel'.
        /// </summary>
        private System.Windows.Forms.Panel m_BottomPanel;
        /// <summary>
        /// Code-Gen mutable variable 'm_IconPanel'.
        /// </summary>
        private System.Windows.Forms.Panel m_IconPanel;
        /// <summary>
        /// Code-Gen mutable variable 'm_IconPictureBox'.
        /// </summary>
        private System.Windows.Forms.PictureBox m_IconPictureBox;
        /// <summary>
        /// Code-Gen mutable variable 'm_MessagePictureBox'.
        /// </summary>
        private System.Windows.Forms.PictureBox m_MessagePictureBox;
        /// <summary>
        /// Code-Gen mutable variable 'm_YesToAllButton'.
        /// </summary>
        private System.Windows.Forms.Button m_YesToAllButton;
        /// <summary>
        /// Code-Gen mutable variable 'm_NoToAllButton'.
        /// </summary>
        private System.Windows.Forms.Button m_NoToAllButton;
        /// <summary>
        /// Code-Gen mutable variable 'm_YesButton'.
        /// </summary>
        private System.Windows.Forms.Button m_YesButton;
        /// <summary>
        /// Code-Gen mutable variable 'm_NoButton'.
        /// </summary>
        private System.Windows.Forms.Button m_NoButton;
        /// <summary>
        /// Code-Gen mutable variable 'm_CancelButton'.
        /// </summary>
        private System.Windows.Forms.Button m_CancelButton;
        /// <summary>
        /// Code-Gen mutator property 'Conflict'.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PidImportConflict Conflict
        {
            get => m_Conflict;
            private set
            {
                m_Conflict = value;
                // Rebuilding here keeps m_Items in step with the conflict. The setter is private,
                // so it only runs from the constructor, before InitializeComponent has created any
                // controls.
                UpdateTextItems();
            }
        }

        /// <summary>
        /// Shows the dialog and returns the the user's response.
        /// </summary>
        /// <param name="conflict">Conflict to solve.</param>
        /// <returns>User's response.</returns>
        public static ConflictDialogResponse ShowDialog(PidImportConflict conflict)
        {
            // The using declaration disposes the form once ShowDialog returns. The response field
            // is read from the object after it is closed but before it is disposed.
            using var dialog = new PidImportConflictResolutionDialog(conflict);
            dialog.ShowDialog();
            // If the form is closed with Cancel, Esc or the title bar, no handler sets the field,
            // so the default value of ConflictDialogResponse is returned.
            return dialog.m_ConflictDialogResponse;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="conflict">Conflict to solve.</param>
        public PidImportConflictResolutionDialog(PidImportConflict conflict)
        {
            // Conflict is set before the controls exist, so UpdateTextItems only fills m_Items and
            // its null check skips the Invalidate call. A null conflict throws inside
            // UpdateTextItems.
            Conflict = conflict;
            InitializeComponent();
            // This must run after InitializeComponent, so that the localized resource strings
            // replace the placeholder texts the designer assigned.
            UpdateUi();
        }

        /// <summary>
        /// Updates UI considering current culture.
        /// </summary>
        private void UpdateUi()
        {
            Text = Resources.PidImportConflictResolutionDialog_Title;

            m_YesToAllButton.Text = Resources.PidImportConflictResolutionDialog_YesToAll;
            m_NoToAllButton.Text = Resources.PidImportConflictResolutionDialog_NoToAll;
            m_YesButton.Text = Resources.PidImportConflictResolutionDialog_Yes;
            m_NoButton.Text = Resources.PidImportConflictResolutionDialog_No;
            m_CancelButton.Text = Resources.PidImportConflictResolutionDialog_Cancel;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            m_BottomPanel = new System.Windows.Forms.Panel();
            m_IconPanel = new System.Windows.Forms.Panel();
            m_IconPictureBox = new System.Windows.Forms.PictureBox();
            m_MessagePictureBox = new System.Windows.Forms.PictureBox();
            m_YesToAllButton = new System.Windows.Forms.Button();
            m_NoToAllButton = new System.Windows.Forms.Button();
            m_YesButton = new System.Windows.Forms.Button();
            m_NoButton = new System.Windows.Forms.Button();
            m_CancelButton = new System.Windows.Forms.Button();
            m_BottomPanel.SuspendLayout();
            m_IconPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_IconPictureBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)m_MessagePictureBox).BeginInit();
            SuspendLayout();
            // 
            // bottomPanel
            // 
            m_BottomPanel.Controls.Add(m_YesToAllButton);
            m_BottomPanel.Controls.Add(m_NoToAllButton);
            m_BottomPanel.Controls.Add(m_YesButton);
            m_BottomPanel.Controls.Add(m_NoButton);
            m_BottomPanel.Controls.Add(m_CancelButton);
            m_BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            m_BottomPanel.Location = new System.Drawing.Point(0, 543);
            m_BottomPanel.Margin = new System.Windows.Forms.Padding(4);
            m_BottomPanel.Name = "bottomPanel";
            m_BottomPanel.Size = new System.Drawing.Size(582, 44);
            m_BottomPanel.TabIndex = 0;
            // 
            // iconPanel
            // 
            m_IconPanel.BackColor = System.Drawing.SystemColors.Window;
            m_IconPanel.Controls.Add(m_IconPictureBox);
            m_IconPanel.Dock = System.Windows.Forms.DockStyle.Left;
            m_IconPanel.Location = new System.Drawing.Point(0, 0);
            m_IconPanel.Margin = new System.Windows.Forms.Padding(4);
            m_IconPanel.Name = "iconPanel";
            m_IconPanel.Size = new System.Drawing.Size(266, 543);
            m_IconPanel.TabIndex = 1;
            m_IconPanel.Resize += new System.EventHandler(IconPanel_Resize);
            // 
            // iconPictureBox
            // 
            m_IconPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            m_IconPictureBox.Location = new System.Drawing.Point(24, 581);
            m_IconPictureBox.Margin = new System.Windows.Forms.Padding(4);
            m_IconPictureBox.Name = "iconPictureBox";
            m_IconPictureBox.Size = new System.Drawing.Size(438, 307);
            m_IconPictureBox.TabIndex = 0;
            m_IconPictureBox.TabStop = false;
            m_IconPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(IconPictureBox_Paint);
            m_IconPictureBox.Resize += new System.EventHandler(IconPictureBox_Resize);
            // 
            // messagePictureBox
            // 
            m_MessagePictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            m_MessagePictureBox.Location = new System.Drawing.Point(266, 0);
            m_MessagePictureBox.Margin = new System.Windows.Forms.Padding(4);
            m_MessagePictureBox.Name = "messagePictureBox";
            m_MessagePictureBox.Size = new System.Drawing.Size(586, 543);
            m_MessagePictureBox.TabIndex = 2;
            m_MessagePictureBox.TabStop = false;
            m_MessagePictureBox.Paint += new System.Windows.Forms.PaintEventHandler(MessagePictureBox_Paint);
            // 
            // yesToAllButton
            // 
            m_YesToAllButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            m_YesToAllButton.Location = new System.Drawing.Point(187, 159);
            m_YesToAllButton.Margin = new System.Windows.Forms.Padding(4);
            m_YesToAllButton.Name = "yesToAllButton";
            m_YesToAllButton.Size = new System.Drawing.Size(17, 153);
            m_YesToAllButton.TabIndex = 0;
            m_YesToAllButton.Text = "Yes to all";
            m_YesToAllButton.UseVisualStyleBackColor = true;
            m_YesToAllButton.Click += new System.EventHandler(YesToAllButton_Click);
            // 
            // noToAllButton
            // 
            m_NoToAllButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            m_NoToAllButton.Location = new System.Drawing.Point(453, 159);
            m_NoToAllButton.Margin = new System.Windows.Forms.Padding(4);
            m_NoToAllButton.Name = "noToAllButton";
            m_NoToAllButton.Size = new System.Drawing.Size(17, 153);
            m_NoToAllButton.TabIndex = 1;
            m_NoToAllButton.Text = "No to all";
            m_NoToAllButton.UseVisualStyleBackColor = true;
            m_NoToAllButton.Click += new System.EventHandler(NoToAllButton_Click);
            // 
            // yesButton
            // 
            m_YesButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            m_YesButton.Location = new System.Drawing.Point(583, 159);
            m_YesButton.Margin = new System.Windows.Forms.Padding(4);
            m_YesButton.Name = "yesButton";
            m_YesButton.Size = new System.Drawing.Size(17, 153);
            m_YesButton.TabIndex = 2;
            m_YesButton.Text = "Yes";
            m_YesButton.UseVisualStyleBackColor = true;
            m_YesButton.Click += new System.EventHandler(YesButton_Click);
            // 
            // noButton
            // 
            m_NoButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            m_NoButton.Location = new System.Drawing.Point(584, 159);
            m_NoButton.Margin = new System.Windows.Forms.Padding(4);
            m_NoButton.Name = "noButton";
            m_NoButton.Size = new System.Drawing.Size(17, 153);
            m_NoButton.TabIndex = 3;
            m_NoButton.Text = "No";
            m_NoButton.UseVisualStyleBackColor = true;
            m_NoButton.Click += new System.EventHandler(NoButton_Click);
            // 
            // cancelButton
            // 
            m_CancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            m_CancelButton.Location = new System.Drawing.Point(585, 159);
            m_CancelButton.Margin = new System.Windows.Forms.Padding(4);
            m_CancelButton.Name = "cancelButton";
            m_CancelButton.Size = new System.Drawing.Size(17, 153);
            m_CancelButton.TabIndex = 4;
            m_CancelButton.Text = "Cancel";
            m_CancelButton.UseVisualStyleBackColor = true;
            // 
            // PidImportConflictResolutionDialog
            // 
            AcceptButton = m_YesButton;
            AutoScaleDimensions = new System.Drawing.SizeF(11F, 23F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = m_CancelButton;
            ClientSize = new System.Drawing.Size(582, 587);
            Controls.Add(m_MessagePictureBox);
            Controls.Add(m_IconPanel);
            Controls.Add(m_BottomPanel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Margin = new System.Windows.Forms.Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PidImportConflictResolutionDialog";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Title";
            Load += new System.EventHandler(PidImportConflictResolutionDialog_Load);
            Shown += new System.EventHandler(PidImportConflictResolutionDialog_Shown);
            m_BottomPanel.ResumeLayout(false);
            m_IconPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)m_IconPictureBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)m_MessagePictureBox).EndInit();
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Handle paint event of icon's picture box.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event parameters.</param>
        private void IconPictureBox_Paint(object sender, PaintEventArgs e)
        {
            // The fill uses the same window color as the icon panel's background. The warning icon
            // is then drawn at the box's top-left corner, and the box is sized to that icon.
            using var brush = new SolidBrush(SystemColors.Window);
            var rect = new Rectangle(new Point(0, 0), m_IconPictureBox.ClientSize);
            e.Graphics.FillRectangle(brush, rect);
            e.Graphics.DrawIcon(SystemIcons.Warning, 0, 0);
        }

        /// <summary>
        /// Handle shown event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event parameters.</param>
        private void PidImportConflictResolutionDialog_Shown(object sender, EventArgs e)
        {
            // If this changes the box's size, it raises IconPictureBox_Resize, which calls
            // CalculateMessagePosition. The explicit call below covers the case where the size is
            // already equal.
            m_IconPictureBox.ClientSize = SystemIcons.Warning.Size;
            // Focus is set once the form is visible. Yes is also the AcceptButton, so Enter
            // chooses it too.
            m_YesButton.Focus();
            CalculateMessagePosition();
        }

        /// <summary>
        /// Handle icon panel resizing.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event parameters.</param>
        private void IconPanel_Resize(object sender, EventArgs e)
        {
            // This also runs when CalculateMessagePosition itself changes the panel width.
            CalculateMessagePosition();
        }

        /// <summary>
        /// Calculates the new message position.
        /// </summary>
        private void CalculateMessagePosition()
        {
            // Setting the box size and panel width can raise the resize handlers, which call this
            // method again. The nested call assigns the same values, and WinForms raises Resize
            // only when a size actually changes, so the re-entry stops there.
            m_IconPictureBox.Size = SystemIcons.Warning.Size;
            m_IconPictureBox.Top = 0;
            m_IconPictureBox.Left = 0;
            // The panel becomes exactly as wide as the icon, instead of its designer width of 266.
            // Because the message box is docked Fill, narrowing the panel widens the message area
            // by the same amount.
            m_IconPanel.Width = m_IconPictureBox.Right;
            m_IconPictureBox.Invalidate();
        }

        /// <summary>
        /// Handle icon's picture box resizing.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event parameters.</param>
        private void IconPictureBox_Resize(object sender, EventArgs e)
        {
            CalculateMessagePosition();
        }

        /// <summary>
        /// Handle load event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event parameters.</param>
        private void PidImportConflictResolutionDialog_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handle paint event of message's picture box.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event parameters.</param>
        private void MessagePictureBox_Paint(object sender, PaintEventArgs e)
        {
            // The whole client area is cleared to the window color before the text is drawn over
            // it.
            using var brush = new SolidBrush(SystemColors.Window);
            var rect = new Rectangle(new Point(0, 0), m_MessagePictureBox.ClientSize);
            e.Graphics.FillRectangle(brush, rect);

            using var boldFont = new Font(Font, FontStyle.Bold);
            using var brushForeColor = new SolidBrush(SystemColors.ControlText);
            // xOffset also serves as the vertical margin: drawing starts 60 px down, and the same
            // 60 px is added below the last item when the height is computed.
            const int xOffset = 60;
            var yPos = (float)xOffset;
            foreach (var item in m_Items)
            {
                const float scrollbarMargin = 42;
                // Each item is wrapped to the box width less 42 px and starts 60 px from the left
                // edge.
                var width = m_MessagePictureBox.ClientSize.Width - scrollbarMargin;
                const float baseXOffset = 60;
                var x = baseXOffset;
                yPos += item.GapAbove;
                var font = item.Bold ? boldFont : Font;
                // Measuring with an unbounded height returns the wrapped text's height, so yPos
                // moves just below each item.
                var size = e.Graphics.MeasureString(item.Text, font, new SizeF(width, float.MaxValue));
                e.Graphics.DrawString(item.Text, font, brushForeColor, new RectangleF(x, yPos, size.Width, size.Height));
                yPos += size.Height;
            }

            // Worked example: the 11 items have gaps of 0, 20, four times 20, 50 and four times
            // 20, which total 230. If each item fits on one 23 px line, yPos reaches 60 + 230 +
            // 253 = 543. The preferred height is then 603, and the client height becomes 603 + 44
            // = 647.
            var preferredHeight = (int)Math.Ceiling(yPos + xOffset);
            var mySize = ClientSize;
            // Changing ClientSize inside Paint resizes the docked message box, which repaints it.
            // That repaint computes the same height, so the size settles after one more pass.
            ClientSize = new Size(mySize.Width, preferredHeight + m_BottomPanel.Height);
        }

        /// <summary>
        /// Updates asked text items.
        /// </summary>
        private void UpdateTextItems()
        {
            // Clearing first means a repeated call replaces the items rather than appending
            // duplicates.
            m_Items.Clear();

            // Any location other than Library takes the capturing-list branch, both here and for
            // the heading below.
            if (Conflict.ExistingPidsLocation == ExistingPidsLocation.Library)
            {
                AddTextItem(Resources.PidImportConflictResolutionDialog_WouldYouLikeToReplaceInLibrary, false, 0);
            }
            else
            {
                AddTextItem(Resources.PidImportConflictResolutionDialog_WouldYouLikeToReplaceInCapturingList, false, 0);
            }

            if (Conflict.ExistingPidsLocation == ExistingPidsLocation.Library)
            {
                AddTextItem(Resources.PidImportConflictResolutionDialog_CurrentlyInYourLibrary, true, 20);
            }
            else
            {
                AddTextItem(Resources.PidImportConflictResolutionDialog_CurrentlyInYourCapturingList, true, 20);
            }

            // The bold heading and the four detail lines of the existing PID are followed by a
            // larger 50 px gap before the heading and details of the incoming PID.
            AddObdiiTextItem(Conflict.PidToPossiblyReplace);
            AddTextItem(Resources.PidImportConflictResolutionDialog_ReplacementPid, true, 50);
            AddObdiiTextItem(Conflict.PidToPossiblyImport);
            // The null-conditional skips the repaint during construction, when the picture box has
            // not been created yet.
            m_MessagePictureBox?.Invalidate();
        }

        /// <summary>
        /// Adds a weaning dialog item to text items.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="bold">Whether text needs to be displayed as bold.</param>
        /// <param name="gapAbove">Gap above item.</param>
        private void AddTextItem(string text, bool bold, int gapAbove)
        {
            var textItem = new ResolutionDialogTextItem(text, bold, gapAbove);
            m_Items.Add(textItem);
        }

        /// <summary>
        /// Adds information from PID to text items.
        /// </summary>
        /// <param name="pid">OBDII PID.</param>
        private void AddObdiiTextItem(ObdiiCustom pid)
        {
            // Each detail line is a resource label immediately followed by the PID's value,
            // non-bold with a 20 px gap. A null Units makes the last line throw.
            AddTextItem($"{Resources.PidImportConflictResolutionDialog_PID}{pid.Pid}", false, 20);
            AddTextItem($"{Resources.PidImportConflictResolutionDialog_Description}{pid.Name}", false, 20);
            AddTextItem($"{Resources.PidImportConflictResolutionDialog_Formula}{pid.Formula}", false, 20);
            AddTextItem($"{Resources.PidImportConflictResolutionDialog__Units}{pid.Units.Symbol}", false, 20);
        }

        /// <summary>
        /// Each answer handler stores its response and calls Close, which ends the modal ShowDialog
        /// call. Cancel has no handler and closes through its DialogResult instead.
        /// </summary>
        private void YesToAllButton_Click(object sender, EventArgs e)
        {
            m_ConflictDialogResponse = ConflictDialogResponse.YesToAll;
            Close();
        }
        private void NoToAllButton_Click(object sender, EventArgs e)
        {
            m_ConflictDialogResponse = ConflictDialogResponse.NoToAll;
            Close();
        }

        private void YesButton_Click(object sender, EventArgs e)
        {
            m_ConflictDialogResponse = ConflictDialogResponse.Yes;
            Close();
        }

        private void NoButton_Click(object sender, EventArgs e)
        {
            m_ConflictDialogResponse = ConflictDialogResponse.No;
            Close();
        }
    }
}
