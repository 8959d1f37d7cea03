using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;
using System.ComponentModel;

partial class PrintableAnalysisControl
{
  /// <summary> 
  /// Required designer variable.
  /// </summary>
  private IContainer components = null;

  private BusyCalculatingForm busyCalculatingForm;

  #region Component Designer generated code

  /// <summary> 
  /// Required method for Designer support - do not modify 
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    this.busyCalculatingForm = new BusyCalculatingForm();
    this.SuspendLayout();
    // 
    // busyCalculatingForm
    // 
    this.busyCalculatingForm.Anchor = System.Windows.Forms.AnchorStyles.None;
    this.busyCalculatingForm.BackColor = System.Drawing.Color.Transparent;
    this.busyCalculatingForm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
    this.busyCalculatingForm.Location = new System.Drawing.Point(151, 271);
    this.busyCalculatingForm.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
    this.busyCalculatingForm.MaximumSize = new System.Drawing.Size(177, 262);
    this.busyCalculatingForm.MinimumSize = new System.Drawing.Size(177, 262);
    this.busyCalculatingForm.Name = "busyCalculatingForm";
    this.busyCalculatingForm.Size = new System.Drawing.Size(177, 262);
    this.busyCalculatingForm.TabIndex = 0;
    this.busyCalculatingForm.Visible = false;
    // 
    // AnalyseSideView
    // 
    this.Controls.Add(this.busyCalculatingForm);
    this.Name = "AnalyseSideView";
    this.ResumeLayout(false);

  }

  #endregion
}
