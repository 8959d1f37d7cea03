/*
 * A wizard-stage user control that shows fixed instructions for attaching a three-axis sensor,
 * with a picture below them. The constructor sets the text and image after InitializeComponent has
 * created the label and picture box that hold them.
 */
using System.ComponentModel;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages.Controls;

public class ThreeAxisSensorPlacementStageControl : UserControl
{
    private IContainer components;
    private Label panelMicrophonePlacement;
    private PictureBox pictureBox;

    public ThreeAxisSensorPlacementStageControl()
    {
        InitializeComponent();
        
        panelMicrophonePlacement.Text =
            Properties.Resources.ThreeAxisSensorPlacementStageControl_AttachTheThreeAxis;
        this.pictureBox.Image = Properties.Images.GetBitmap52();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        panelMicrophonePlacement = new Label();
        pictureBox = new PictureBox();
        ((ISupportInitialize)pictureBox).BeginInit();
        SuspendLayout();

        panelMicrophonePlacement.AutoSize = ConstantProvider.ith(1) != 0;
        panelMicrophonePlacement.Font = new Font(StringLookup.itb(55518), ConstantProvider.itj(4), (FontStyle)ConstantProvider.ith(1), (GraphicsUnit)ConstantProvider.ith(6), (byte)ConstantProvider.ith(0));
        panelMicrophonePlacement.ImeMode = (ImeMode)ConstantProvider.ith(0);
        panelMicrophonePlacement.Location = new Point(ConstantProvider.ith(41), ConstantProvider.ith(0));
        panelMicrophonePlacement.Name = StringLookup.itb(55393);
        panelMicrophonePlacement.Size = new Size(ConstantProvider.ith(0), ConstantProvider.ith(131));
        panelMicrophonePlacement.TabIndex = ConstantProvider.ith(433);

        pictureBox.Location = new Point(ConstantProvider.ith(0), ConstantProvider.ith(41));
        pictureBox.Name = StringLookup.itb(55444);
        pictureBox.Size = new Size(ConstantProvider.ith(475), ConstantProvider.ith(186));
        pictureBox.SizeMode = (PictureBoxSizeMode)ConstantProvider.ith(6);
        pictureBox.TabIndex = ConstantProvider.ith(135);
        pictureBox.TabStop = ConstantProvider.ith(0) != 0;

        AutoScaleDimensions = new SizeF(ConstantProvider.itj(38), ConstantProvider.itj(39));
        AutoScaleMode = (AutoScaleMode)ConstantProvider.ith(1);
        Controls.Add(pictureBox);
        Controls.Add(panelMicrophonePlacement);
        Name = StringLookup.itb(55366);
        Size = new Size(ConstantProvider.ith(475), ConstantProvider.ith(304));
        ((ISupportInitialize)pictureBox).EndInit();
        ResumeLayout(ConstantProvider.ith(0) != 0);
        PerformLayout();
    }
}
