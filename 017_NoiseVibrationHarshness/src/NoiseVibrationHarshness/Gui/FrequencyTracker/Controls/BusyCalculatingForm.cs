using System.Drawing;
using System.Windows.Forms;
using System;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
    /// <summary>
    /// Displays a busy message to the user.
    /// </summary>
    public class BusyCalculatingForm : UserControl
    {
        /// <summary>
        /// Timer for periodic update of progress bar.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        private Func<bool> noRequestsExistForTabFunction;

        private System.ComponentModel.IContainer components;

        private ProgressBar progressBar;

        private Label busyLabel;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BusyCalculatingForm()
        {
            this.InitializeComponent();
            busyLabel.Text = NoiseVibrationHarshness.Properties.Resources.BusyCalculatingForm_Calculating;
        }

        /// <summary>
        /// Sets up the timer to call this periodically.
        /// </summary>
        /// <param name="noRequestsExistFunction">A function to call that determines if requests exist.</param>
        public void SetUpTimer(Func<bool> noRequestsExistFunction)
        {
            // This must be called before RestartTimer, which calls the function without a null
            // check.
            this.noRequestsExistForTabFunction = noRequestsExistFunction;
            // 100 ms gives about ten visibility checks per second.
            this.timer.Interval = 100;
            this.timer.Tick += this.Timer_Tick;
        }

        /// <summary>
        /// Restarts the timer while requests exist; otherwise hides this.
        /// </summary>
        internal void RestartTimer()
        {
            // Stopping first means the timer keeps running only on the path that reaches Start
            // below.
            this.timer.Stop();

            // Returns true when no requests remain. In that case the control is hidden and the
            // timer stays stopped until RestartTimer is called again.
            if (this.noRequestsExistForTabFunction())
            {
                this.Visible = false;
                this.Invalidate(invalidateChildren: true);
                return;
            }

            this.timer.Start();
        }

        /// <summary>
        /// Called when the timer is ticked.
        /// </summary>
        private void Timer_Tick(object? sender, EventArgs r)
        {
            // Stopping and restarting makes the next tick come a full interval after this handler
            // finishes. A tick never stops the timer for good; only RestartTimer does.
            this.timer.Stop();

            // Set visibility
            this.Visible = !this.noRequestsExistForTabFunction();

            // Update this and all my children
            this.Invalidate(invalidateChildren: true);

            // Start back up
            this.timer.Start();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.timer?.Dispose();
                this.components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressBar = new ProgressBar();
            this.busyLabel = new Label();
            this.SuspendLayout();
            //
            // progressBar
            //
            this.progressBar.Location = new Point(84, 130);
            this.progressBar.Margin = new Padding(4, 4, 4, 4);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(420, 28);
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 0;
            //
            // busyLabel
            //
            this.busyLabel.AutoSize = true;
            this.busyLabel.Font = new Font(FontFamily.GenericSansSerif, 12F, FontStyle.Bold);
            this.busyLabel.Location = new Point(80, 60);
            this.busyLabel.Margin = new Padding(4, 0, 4, 0);
            this.busyLabel.Name = "busyLabel";
            this.busyLabel.Size = new Size(300, 25);
            this.busyLabel.TabIndex = 1;
            this.busyLabel.Text = "busyLabel";
            //
            // BusyCalculatingForm
            //
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.busyLabel);
            this.Controls.Add(this.progressBar);
            this.Margin = new Padding(4, 4, 4, 4);
            this.MaximumSize = new Size(600, 250);
            this.MinimumSize = new Size(600, 250);
            this.Name = "BusyCalculatingForm";
            this.Size = new Size(600, 250);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
