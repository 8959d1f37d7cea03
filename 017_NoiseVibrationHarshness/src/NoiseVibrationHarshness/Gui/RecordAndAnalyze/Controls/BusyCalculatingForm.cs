/*
 * A bordered panel with a large calculating label and marquee progress bar, shown or hidden by a
 * caller-supplied predicate checked on a timer tick; CloseForm stops the timer and hides it
 * whatever the predicate says.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls
{
  public class BusyCalculatingForm : UserControl
  {
    private readonly Timer fIdleTimer = new Timer();
    private Func<bool> fIdleFunction;

    private IContainer components;

    private ProgressBar progressBar1;

    private Label label1;

    public BusyCalculatingForm()
    {
      InitializeComponent();

      label1.Text = Resources.BusyCalculatingForm_Calculating;
    }

    public void SetUpTimer(Func<bool> noRequestsExistFunction)
    {
      fIdleFunction = noRequestsExistFunction;
      fIdleTimer.Tick += fIdleTimer_Tick;
      fIdleTimer.Interval = 456;
    }

    /// <summary>Stops waiting and hides the busy panel.</summary>
    public void CloseForm()
    {
      fIdleTimer.Stop();
      Visible = false;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        fIdleTimer?.Dispose();
        components?.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      progressBar1 = new ProgressBar();
      label1 = new Label();
      SuspendLayout();
      // 
      // progressBar1
      // 
      progressBar1.Location = new Point(334, 139);
      progressBar1.Margin = new Padding(4);
      progressBar1.Name = "progressBar1";
      progressBar1.Size = new Size(467, 27);
      progressBar1.Style = ProgressBarStyle.Marquee;
      progressBar1.TabIndex = 0;
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Font = new Font("Microsoft Sans Serif", 36F, FontStyle.Bold, GraphicsUnit.Point);
      label1.Location = new Point(151, 91);
      label1.Margin = new Padding(4, 0, 4, 0);
      label1.Name = "label1";
      label1.Size = new Size(508, 85);
      label1.TabIndex = 1;
      label1.Text = "Calculating";
      // 
      // BusyCalculatingForm
      // 
      AutoScaleDimensions = new SizeF(11F, 9F);
      AutoScaleMode = AutoScaleMode.Font;
      BorderStyle = BorderStyle.FixedSingle;
      Controls.Add(label1);
      Controls.Add(progressBar1);
      Margin = new Padding(4);
      MaximumSize = new Size(1145, 1110);
      MinimumSize = new Size(1145, 1110);
      Name = "WaitingForm";
      Size = new Size(1273, 322);
      ResumeLayout(false);
      PerformLayout();
    }

    private void fIdleTimer_Tick(object sender, EventArgs e)
    {
      // Stopping first means each timer start gives a single check.
      fIdleTimer.Stop();

      // A false result means requests remain, so the panel stays visible.
      bool stillBusy = fIdleFunction() == false;

      // Passing true repaints the child controls too.
      Invalidate(true);
      Visible = stillBusy;
    }

  }
}
