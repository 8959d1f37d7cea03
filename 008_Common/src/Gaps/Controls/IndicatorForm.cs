using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelnoZa.Common
{
    /// <summary>
    /// A small progress window shown while a capture or a long operation runs: a message, an optional
    /// sub-message, a progress bar (percent, or marquee) and a Cancel button that raises <see cref="Cancel"/>.
    /// </summary>
    public class IndicatorForm : Form
    {
        private readonly Label messageLabel;
        private readonly Label subMessageLabel;
        private readonly ProgressBar progressBar;
        private readonly Button cancelButton;
        private bool keepHidden;
        private double progress;

        public IndicatorForm()
        {
            SuspendLayout();
            messageLabel = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft };
            subMessageLabel = new Label { Dock = DockStyle.Top, Height = 18, TextAlign = ContentAlignment.MiddleLeft };
            progressBar = new ProgressBar { Dock = DockStyle.Fill, Minimum = 0, Maximum = 100 };
            cancelButton = new Button { Dock = DockStyle.Right, Width = 75, Text = MelnoZa.Common.Properties.Resources.Caption_Cancel ?? "Cancel" };
            cancelButton.Click += OnCancelClick;
            Controls.Add(progressBar);
            Controls.Add(cancelButton);
            Controls.Add(subMessageLabel);
            Controls.Add(messageLabel);
            Padding = new Padding(8, 4, 8, 8);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(340, 80);
            ResumeLayout(false);
        }

        /// <summary>Raised when the user presses Cancel.</summary>
        public event EventHandler Cancel;

        /// <summary>When true (the default) the window closes after <see cref="Cancel"/> is raised.</summary>
        public bool CloseOnCancel { get; set; } = true;

        public string Message
        {
            get { return messageLabel.Text; }
            set { messageLabel.Text = value; }
        }

        public string SubMessage
        {
            get { return subMessageLabel.Text; }
            set { subMessageLabel.Text = value; }
        }

        /// <summary>The progress in percent (0 to 100).</summary>
        public double Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                progressBar.Value = (int)Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
            }
        }

        public ProgressBarStyle Style
        {
            get { return progressBar.Style; }
            set { progressBar.Style = value; }
        }

        public ProgressBarStyle ProgressStyle
        {
            get { return Style; }
            set { Style = value; }
        }

        /// <summary>The window is never shown (the operation runs without a progress window).</summary>
        public void KeepHidden()
        {
            keepHidden = true;
            Visible = false;
        }

        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value && !keepHidden);
        }

        /// <summary>
        /// Disposed while its ShowDialog still runs (the plug-ins close and dispose it from a handler of the dialog), it is
        /// only closed: Mono's modal loop ends on a closed form that keeps its handle, and a disposed one keeps the loop
        /// running, with the disposed form as the owner of every menu opened after it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Modal)
            {
                Close();
                return;
            }
            base.Dispose(disposing);
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            Cancel?.Invoke(this, EventArgs.Empty);
            if (CloseOnCancel)
            {
                Close();
            }
        }
    }
}
