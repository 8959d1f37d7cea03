/*
 * A wizard-stage user control that tells the user where to attach the sensor. At construction it
 * picks microphone or accelerometer text from the hardware configuration. When the link is
 * clicked, it opens a placement popup beside the link, with an image chosen by microphone use and
 * the IEPE setting. The settings object is kept in a field, so the click handler reads its values
 * at click time rather than at construction.
 */
using NoiseVibrationHarshness.Settings;
using System.ComponentModel;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages.Controls;

public class SensorPlacementStageControl : UserControl
{
    private VibrationSettings _vibrationSettings;
    private IContainer components;
    private LinkLabel linkLabel;
    private Label labelMicrophonePlacementInfo;
    private Label panelMicrophonePlacement;

    public SensorPlacementStageControl(VibrationSettings vibrationSettings)
    {
        InitializeComponent();
        
        // This must run after InitializeComponent, because it writes to labels that method
        // creates; it also stores the settings the click handler reads later.
        DatabaseSelectionPage_Load(vibrationSettings);

        linkLabel.TabStop = ConstantProvider.ith(1) != 0;
        linkLabel.Text = Properties.Resources.SensorPlacementStageControl_ClickHere;
        
        linkLabel.LinkClicked += link_LinkClicked;
    }

    private void DatabaseSelectionPage_Load(VibrationSettings vibrationSettings)
    {
        _vibrationSettings = vibrationSettings;

        if (vibrationSettings.NvhHardwareConfiguration.UsesMicrophone)
        {
            panelMicrophonePlacement.Text =
                Properties.Resources.SensorPlacementStageControl_AttachTheMicrophone;
            labelMicrophonePlacementInfo.Text = Properties.Resources.MicrophonePlacementInfo;
        }
        else
        {
            panelMicrophonePlacement.Text =
                Properties.Resources.SensorPlacementStageControl_AttachTheAccelerometer;
            labelMicrophonePlacementInfo.Text = Properties.Resources.AccelerometerPlacementInfo;
        }
    }

    #region Link label
    private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        var point = new Point(linkLabel.Right, linkLabel.Top);
        
        using var resultsPopup = new SensorPlacementPopup();

        var usesMicrophone = _vibrationSettings.NvhHardwareConfiguration.UsesMicrophone;
        var isIepe = _vibrationSettings.IsIepe;
        
        // The image is chosen before the popup is shown, so the popup opens with the picture for
        // the current hardware and IEPE choice.
        resultsPopup.UpdateImage(usesMicrophone, isIepe);
        
        var location = labelMicrophonePlacementInfo.PointToScreen(point);

        resultsPopup.ShowAt(this, location);
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
        // Child components are released only on an explicit Dispose, not during finalization.
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        linkLabel = new LinkLabel();
        labelMicrophonePlacementInfo = new Label();
        panelMicrophonePlacement = new Label();
        SuspendLayout();

        linkLabel.AutoSize = ConstantProvider.ith(1) != 0;
        linkLabel.ImeMode = (ImeMode)ConstantProvider.ith(0);
        linkLabel.Location = new Point(ConstantProvider.ith(11), ConstantProvider.ith(73));
        linkLabel.Name = StringLookup.itb(56929);
        linkLabel.Size = new Size(ConstantProvider.ith(0), ConstantProvider.ith(131));
        linkLabel.TabIndex = ConstantProvider.ith(117);

        labelMicrophonePlacementInfo.ImeMode = (ImeMode)ConstantProvider.ith(0);
        labelMicrophonePlacementInfo.Location = new Point(ConstantProvider.ith(11), ConstantProvider.ith(170));
        labelMicrophonePlacementInfo.Name = StringLookup.itb(56906);
        labelMicrophonePlacementInfo.Size = new Size(ConstantProvider.ith(474), ConstantProvider.ith(268));
        labelMicrophonePlacementInfo.TabIndex = ConstantProvider.ith(135);

        panelMicrophonePlacement.AutoSize = ConstantProvider.ith(1) != 0;
        panelMicrophonePlacement.Font = new Font(StringLookup.itb(55805), ConstantProvider.itj(4), (FontStyle)ConstantProvider.ith(1));
        panelMicrophonePlacement.ImeMode = (ImeMode)ConstantProvider.ith(0);
        panelMicrophonePlacement.Location = new Point(ConstantProvider.ith(41), ConstantProvider.ith(0));
        panelMicrophonePlacement.Name = StringLookup.itb(56856);
        panelMicrophonePlacement.Size = new Size(ConstantProvider.ith(0), ConstantProvider.ith(131));
        panelMicrophonePlacement.TabIndex = ConstantProvider.ith(433);

        AutoScaleDimensions = new SizeF(ConstantProvider.itj(38), ConstantProvider.itj(39));
        AutoScaleMode = (AutoScaleMode)ConstantProvider.ith(1);
        Controls.Add(linkLabel);
        Controls.Add(panelMicrophonePlacement);
        Controls.Add(labelMicrophonePlacementInfo);
        Name = StringLookup.itb(56833);
        Size = new Size(ConstantProvider.ith(475), ConstantProvider.ith(304));
        ResumeLayout(ConstantProvider.ith(0) != 0);
        PerformLayout();
    }
}
