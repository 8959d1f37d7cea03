/*
 * A wizard step that tells the user where to plug a sensor into the GarraRio. It shows an
 * instruction label, a wiring picture and a horizontal equaliser level display. When the step is
 * shown, the text and picture follow the sensor setup and channel count, and the equaliser range
 * comes from the first box configuration's voltage range. The step then raises MoveToTab with tab
 * 0. A step that is not visible passes itself over in the direction of travel, and MoveControls
 * repositions the controls on construction, layout and visibility changes.
 */
using MelnoZa.Common.Controls;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using Velbebex.Common;
using Velbebex.Numerics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TSWizards;

internal sealed class ConnectAccelerometerStep : BaseStepNoHelp, IMoveToTabNotifier
{
    #region Constructors

    /// <summary>
    /// InitializeComponent must run first, because SetDescription and MoveControls use the controls
    /// it creates.
    /// </summary>
    public ConnectAccelerometerStep(VibrationSettings settings)
    {
        _settings = settings;
        InitializeComponent();
        SetDescription();
        MoveControls();
    }

    #endregion

    #region IMoveToTabNotifier Members

    public event Action<NVHTab> MoveToTab = null!;

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        // Copying the delegate to a local means an unsubscribe between the null check and the call
        // cannot cause a null invocation.
        var handler = MoveToTab;
        if (handler == null)
            return;

        handler(tab);
    }

    #endregion

    #region Auto-Generated Code

    #region Methods

    public void SetEqualiserValue(double value)
    {
        _equaliser.Value = value;
    }

    public void SetEqualiserRange(NumericRange<double> range)
    {
        // The minimum is fixed at 0 whatever the range start is, so a range of -5..5 gives an
        // equaliser scale of 0..5.
        _equaliser.Min = 0;
        _equaliser.Max = range.End;
    }

    public void ResetEqualiserHistory()
    {
        _equaliser.ResetHistory();
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
        base.OnLayout(e);

        MoveControls();
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);

        if (!IsDisposed)
        {
            MoveControls();
        }
    }

    /// <summary>
    /// Positions are absolute pixels, and each later control depends on an earlier one: the picture
    /// sits 27 pixels below the first label, and the equaliser sits 54 pixels above the hint
    /// label's current top.
    /// </summary>
    private void MoveControls()
    {
        _label1.Location = new System.Drawing.Point(200, 12);
        _pictureBox2.Location = new System.Drawing.Point(200, _label1.Bottom + 27);
        _equaliser.Location = new System.Drawing.Point(_pictureBox2.Right + 157, _label2.Top - 54 - _equaliser.Height);
        // Keeps the hint label 251 pixels from the right edge and 5 from the bottom. With a
        // 800x500 client area and a 462x22 label, it lands at (87, 473).
        _label2.Location = new System.Drawing.Point(ClientSize.Width - 251 - _label2.Width, ClientSize.Height - 5 - _label2.Height);
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        if (!IsVisible)
        {
            // A direction value of 1 moves back and any other value moves forward, so a hidden
            // step is skipped in the direction the user was going.
            if ((int)e.Direction == 1)
                Wizard!.MoveBack();
            else
                Wizard!.MoveNext();
        }
        else
        {
            base.OnShowStep(e);

            var hardwareConfiguration = _settings!.NvhHardwareConfiguration;
            var hasLessThanThreeChannels = false;
            if (hardwareConfiguration.SensorSetup == SensorSetup.TriaxialAccelerometer)
            {
                // A triaxial setup on a converter with fewer than three channels is wired to A and
                // B only; otherwise it uses A, B and C.
                hasLessThanThreeChannels = _settings!.Converter.HasLessThanThreeChannels;
                _label1.Text = hasLessThanThreeChannels ? Resources.ConnectAccelerometerStage_OnShowStep_Connect_the_accelerometer_to_channels_A__and_B_of_the_GarraRio : Resources.ConnectAccelerometerStage_OnShowStep_Connect_the_accelerometer_to_channels_A__B_and_C_of_the_GarraRio;
                _pictureBox2.Image = hasLessThanThreeChannels ? AppResources.GetImage(@"Diag.FrontEnds.GarraRioConfiguration.csi_oneVelbebex_twoChannel_accelerometer.png") : AppResources.GetImage(@"Diag.FrontEnds.GarraRioConfiguration.csi_oneVelbebex_threeChannel_Accelerometer.png");
            }
            else if (hardwareConfiguration.UsesMicrophone)
            {
                _label1.Text = Resources.ConnectAccelerometerStage_OnShowStep_Connect_the_microphone_to_channel_B_of_the_GarraRio;
                _pictureBox2.Image = AppResources.GetImage(@"Diag.FrontEnds.GarraRioConfiguration.csi_oneVelbebex_mic.png");
            }
            else
            {
                // Only channel B is named here, but the picture still depends on the channel
                // count.
                hasLessThanThreeChannels = _settings!.Converter.HasLessThanThreeChannels;
                _label1.Text = Resources.ConnectAccelerometerStage_OnShowStep_Connect_the_accelerometer_to_channel_B_of_the_GarraRio;
                _pictureBox2.Image = hasLessThanThreeChannels ? AppResources.GetImage(@"Diag.FrontEnds.GarraRioConfiguration.csi_oneVelbebex_twoChannel_accelerometer.png") : AppResources.GetImage(@"Diag.FrontEnds.GarraRioConfiguration.csi_oneVelbebex_threeChannel_Accelerometer.png");
            }

            if (_settings != null)
            {
                // Only the first box configuration is read. With none, the equaliser keeps its
                // previous range.
                var boxConfig = _settings!.NvhHardwareConfiguration.NvhBoxConfigurations.FirstOrDefault();
                if (boxConfig != null)
                {
                    var range = _settings!.NvhHardwareConfiguration.NvhBoxConfigurations.First().VoltageRange.Range;
                    SetEqualiserRange(range);
                }
            }

            // Raised on every visible show, after the label and picture are set.
            InvokeMoveToTabEvent(0);
        }
    }

    private void SetDescription()
    {
        _label2.Text = Resources.Wizards_PressNextToContinue;
        StepTitle = Resources.Wizards_StepTitle;
    }

    /// <summary>
    /// Disposes the component container when disposing is true, before the base class cleans up.
    /// </summary>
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

    private void InitializeComponent()
    {
        _label1 = new Label();
        _pictureBox2 = new PictureBox();
        _label2 = new Label();
        _equaliser = new EqualiserControl();
        ((ISupportInitialize)_pictureBox2).BeginInit();
        SuspendLayout();
        Description.Text = "";
        // 
        // _label1
        // 
        _label1.AutoSize = true;
        _label1.Dock = DockStyle.None;
        _label1.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold, GraphicsUnit.Point);
        _label1.ImeMode = ImeMode.NoControl;
        _label1.Location = new System.Drawing.Point(6, 0);
        _label1.Name = "_label1";
        _label1.Size = new System.Drawing.Size(460, 131);
        _label1.TabIndex = 286;
        // 
        // _pictureBox2
        // 
        _pictureBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        _pictureBox2.Location = new System.Drawing.Point(6, 41);
        _pictureBox2.Name = "_pictureBox2";
        _pictureBox2.Size = new System.Drawing.Size(255, 463);
        _pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
        _pictureBox2.TabStop = false;
        _pictureBox2.TabIndex = 287;
        // 
        // _label2
        // 
        _label2.AutoSize = true;
        _label2.Dock = DockStyle.None;
        _label2.Font = new Font("Segoe UI", 9.75F);
        _label2.ImeMode = ImeMode.NoControl;
        _label2.Location = new System.Drawing.Point(6, 461);
        _label2.Name = "_label2";
        _label2.Size = new System.Drawing.Size(462, 22);
        _label2.TabIndex = 283;
        _label2.Text = NoiseVibrationHarshness.Properties.Resources.Wizards_PressNextToContinue;
        _label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // _equaliser
        // 
        _equaliser.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        _equaliser.Horizontal = true;
        _equaliser.Location = new System.Drawing.Point(4, 464);
        _equaliser.Margin = new Padding(4, 4, 4, 4);
        _equaliser.Name = "_equaliser";
        _equaliser.Size = new System.Drawing.Size(278, 27);
        _equaliser.TabIndex = 105;
        // 
        // ConnectAccelerometerStage
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(12F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_label1);
        Controls.Add(_label2);
        Controls.Add(_pictureBox2);
        Controls.Add(_equaliser);
        Name = "ConnectAccelerometerStage";
        StepDescription = "";
        StepTitle = "Connect Accelerometer/GarraRio";
        Controls.SetChildIndex(Description, 0);
        ((ISupportInitialize)_pictureBox2).EndInit();
        ResumeLayout(false);

    }
    #endregion

    #region Fields

    private readonly VibrationSettings _settings;

    private IContainer components;

    private Label _label1;

    private PictureBox _pictureBox2;

    private Label _label2;

    private EqualiserControl _equaliser;

    #endregion

    #endregion
}
