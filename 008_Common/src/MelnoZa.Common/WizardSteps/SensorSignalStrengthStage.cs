/*
 * Wizard step that shows vibration signal quality as a horizontal equaliser bar.
 * UpdateSignalQualityRange sets the bar's scale from zero up to range.High.
 * SetVibrationSignalQuality moves the bar, and protected accessors expose the controls to derived
 * steps.
 */
using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common.Controls;
using Velbebex.Common;
using Velbebex.Windows.Forms;
using BrivaVik.Ranges;

namespace MelnoZa.Common.WizardSteps;

public class SensorSignalStrengthStage : BaseStepNoHelp
{
    private IContainer components;
    private Label Title;
    private PictureBox pictureBox1;
    private Label tapSensorLabel;
    private Label signalQualityVibrationLabel;
    private EqualiserControl signalQualityVibrationEqualizer;
    private Label connectSensorLabel;

    public SensorSignalStrengthStage()
    {
        this.InitializeComponent();
    }

    protected PictureBox PictureBox => pictureBox1;
    protected Label TapSensorLabel => tapSensorLabel;
    protected Label ConnectSensorLabel => connectSensorLabel;
    protected Label SignalQualityVibrationLabel => signalQualityVibrationLabel;
    protected EqualiserControl SignalQualityVibrationEqualizer => signalQualityVibrationEqualizer;

    public void SetVibrationSignalQuality(double minSignal, double maxSignal)
    {
        // The bar shows maxSignal. A value that arrives while the step is hidden is discarded, not
        // stored for later.
        this.ExecuteOnUiThread(() =>
        {
            if (this.IsVisible)
            {
                this.SignalQualityVibrationEqualizer.Value = maxSignal;
            }
        });
    }

    public void UpdateSignalQualityRange(RangeD range)
    {
        // A null range leaves the existing Min and Max unchanged.
        if (range is not null)
        {
            this.SignalQualityVibrationEqualizer.Min = 0;
            this.SignalQualityVibrationEqualizer.Max = range.High;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.components?.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SensorSignalStrengthStage));
        this.Title = new Label();
        this.pictureBox1 = new PictureBox();
        this.tapSensorLabel = new Label();
        this.signalQualityVibrationLabel = new Label();
        this.signalQualityVibrationEqualizer = new MelnoZa.Common.Controls.EqualiserControl();
        this.connectSensorLabel = new Label();
        ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
        this.SuspendLayout();
        // 
        // Description
        // 
        resources.ApplyResources(this.Description, "Description");
        // 
        // pictureBox1
        // 
        resources.ApplyResources(this.PictureBox, "pictureBox1");
        this.PictureBox.Name = "pictureBox1";
        this.PictureBox.TabStop = false;
        // 
        // Title
        // 
        resources.ApplyResources(this.TapSensorLabel, "Title");
        this.TapSensorLabel.Name = "Title";
        // 
        // label1
        // 
        resources.ApplyResources(this.SignalQualityVibrationLabel, "label1");
        this.SignalQualityVibrationLabel.Name = "label1";
        // 
        // equaliser1
        // 
        this.SignalQualityVibrationEqualizer.Horizontal = true;
        resources.ApplyResources(this.SignalQualityVibrationEqualizer, "equaliser1");
        this.SignalQualityVibrationEqualizer.Name = "equaliser1";
        // 
        // label2
        // 
        resources.ApplyResources(this.ConnectSensorLabel, "label2");
        this.ConnectSensorLabel.Name = "label2";
        // 
        // label3
        // 
        resources.ApplyResources(this.Title, "label3");
        this.Title.Name = "label3";
        // 
        // SensorSignalStrengthStage
        // 
        this.Controls.Add(this.Title);
        this.Controls.Add(this.ConnectSensorLabel);
        this.Controls.Add(this.SignalQualityVibrationLabel);
        this.Controls.Add(this.SignalQualityVibrationEqualizer);
        this.Controls.Add(this.TapSensorLabel);
        this.Controls.Add(this.PictureBox);
        this.Name = "SensorSignalStrengthStage";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.PictureBox, 0);
        this.Controls.SetChildIndex(this.TapSensorLabel, 0);
        this.Controls.SetChildIndex(this.SignalQualityVibrationEqualizer, 0);
        this.Controls.SetChildIndex(this.SignalQualityVibrationLabel, 0);
        this.Controls.SetChildIndex(this.ConnectSensorLabel, 0);
        this.Controls.SetChildIndex(this.Title, 0);
        this.Controls.SetChildIndex(this.Description, 0);
        ((System.ComponentModel.ISupportInitialize)this.PictureBox).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
