namespace BatteryTest
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// This class displays the results and status of upload(s).
    /// </summary>
    public class AzureUploadFeedbackForm : Form
    {
        /// <summary>
        /// List of items to be displayed. Contains timestamps for filtering.
        /// </summary>
        private readonly List<AzureUploadNotification> list = new List<AzureUploadNotification>();

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The message textbox.
        /// </summary>
        private TextBox messageTextbox;

        /// <summary>
        /// Checkbox for clearing the window on each send.
        /// </summary>
        private CheckBox clearOnEverySend;

        /// <summary>
        /// The clear button.
        /// </summary>
        private Button clearButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureUploadFeedbackForm"/> class.
        /// </summary>
        public AzureUploadFeedbackForm()
        {
            InitializeComponent();
            // Overrides the designer default of checked with the stored setting. A change here
            // raises CheckedChanged, which writes the same value back.
            clearOnEverySend.Checked = RegHelper.GetClearAzureLogOnEverySend();
        }

        /// <summary>
        /// Receives an upload notification.
        /// </summary>
        /// <param name="notification">The notification.</param>
        public void ReceiveUploadNotification(AzureUploadNotification notification)
        {
            // syncs with background threads
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                // Invoke blocks this thread until the UI thread has run the call. The re-entered
                // call then sees InvokeRequired as false and adds the item.
                this.Invoke((MethodInvoker)(() => { this.ReceiveUploadNotification(notification); }));
                return;
            }

            // Reached when no handle exists yet. If a cross-thread call is still detected, the
            // notification is dropped so the list is never touched off the UI thread.
            if (this.InvokeRequired)
            {
                return;
            }

            this.list.Add(notification);
            this.UpdateUi();
        }

        /// <summary>
        /// Updates the user interface.
        /// </summary>
        public void UpdateUi()
        {
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb))
            {
                // OrderBy is stable and GroupBy keeps first-seen order, so blocks follow each id's
                // earliest message and lines within a block are chronological. Example: id 1 at
                // t1, id 2 at t2, id 1 at t3 gives block 1 (t1, t3) then block 2 (t2).
                foreach (var group in this.list.OrderBy((x) => x.TimeCreated).GroupBy(x => x.UniqueId))
                {
                    foreach (var item in group)
                    {
                        sw.WriteLine(item.Message);
                    }

                    // Two blank lines separate one id's block from the next.
                    sw.WriteLine();
                    sw.WriteLine();
                }
            }

            // The whole text is rebuilt on every call, so the cost grows with the list.
            this.messageTextbox.Text = sb.ToString();
        }

        /// <summary>
        /// Handles the <see cref="CheckBox.CheckedChanged" /> event of the <see cref="CheckBox" /> control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void clearOnEverySend_CheckedChanged(object sender, EventArgs e)
        {
            RegHelper.SetClearAzureLogOnEverySend(this.clearOnEverySend.Checked);
        }

        /// <summary>
        /// Handles the <see cref="Control.Click" /> event of the <see cref="Button" /> control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void clearButton_Click(object sender, EventArgs e)
        {
            // Drops all history; the next UpdateUi shows an empty box.
            this.list.Clear();
            this.UpdateUi();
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.messageTextbox = new TextBox();
            this.clearOnEverySend = new CheckBox();
            this.clearButton = new Button();
            this.SuspendLayout();
            // 
            // messageTextbox
            // 
            this.messageTextbox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.messageTextbox.ForeColor = Color.Black;
            this.messageTextbox.BackColor = Color.White;
            this.messageTextbox.Font = new Font("Courier New", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.messageTextbox.Location = new Point(8, 9);
            this.messageTextbox.Multiline = true;
            this.messageTextbox.Name = "messageTextbox";
            this.messageTextbox.ReadOnly = true;
            this.messageTextbox.ScrollBars = ScrollBars.Vertical;
            this.messageTextbox.Size = new Size(457, 202);
            this.messageTextbox.TabIndex = 0;
            this.messageTextbox.WordWrap = false;
            // 
            // clearOnEverySend
            // 
            this.clearOnEverySend.AutoSize = true;
            this.clearOnEverySend.BackColor = Color.Transparent;
            this.clearOnEverySend.Checked = true;
            this.clearOnEverySend.CheckState = CheckState.Checked;
            this.clearOnEverySend.Location = new Point(13, 13);
            this.clearOnEverySend.Name = "clearOnEverySend";
            this.clearOnEverySend.Size = new Size(248, 17);
            this.clearOnEverySend.TabIndex = 1;
            this.clearOnEverySend.Text = "Clear Output For Each Window When Output Is Sent";
            this.clearOnEverySend.UseVisualStyleBackColor = false;
            this.clearOnEverySend.CheckedChanged += new System.EventHandler(this.clearOnEverySend_CheckedChanged);
            // 
            // clearButton
            // 
            this.clearButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.clearButton.Location = new Point(385, 9);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new Size(75, 23);
            this.clearButton.TabIndex = 2;
            this.clearButton.Text = "Clear Output";
            this.clearButton.UseVisualStyleBackColor = false;
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // AzureUploadFeedbackForm
            // 
            this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(473, 220);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.clearOnEverySend);
            this.Controls.Add(this.messageTextbox);
            this.Name = "AzureUploadFeedbackForm";
            this.Text = "Azure Upload Status";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
