using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public partial class AddNewVehicleDialog
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();
        // 
        // AddNewVehicleDialog
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(11F, 9F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(317, 535);
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        Margin = new Padding(4);
        Name = "AddNewVehicleDialog";
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        Text = "Add New Vehicle";
        ResumeLayout(false);
    }

    #endregion
}
