/*
 * A Windows Forms control that shows a heading above four drivetrain buttons and turns each button
 * click into its own parameterless event for the host to handle. The constructor builds the
 * controls and then replaces their built-in texts with resource strings.
 */
using System.ComponentModel;

namespace NoiseVibrationHarshness.Gui;

public class SelectDrivetrain : UserControl
{
    public event Action RearWheelDriveClick;
    public event Action FrontWheelDriveClick;
    public event Action AllWheelDriveClick;
    public event Action FourWheelDriveClick;
    private IContainer components;
    private Label label2;
    private Button buttonFourWheelDrive;
    private Button buttonAllWheelDrive;
    private Button buttonFrontWheelDrive;
    private Button buttonRearWheelDrive;
    
    public SelectDrivetrain()
    {
        InitializeComponent();
        // Must run after InitializeComponent, which creates the label and buttons whose Text it
        // sets.
        ApplyTranslations();
    }
    
    /// <summary>
    /// With no subscriber the event is null, so the click is ignored instead of throwing.
    /// </summary>
    private void OnRearWheelDriveClick(object sender, EventArgs e)
    {
        if (RearWheelDriveClick == null)
        {
            return;
        }
            
        RearWheelDriveClick.Invoke();
    }
        
    private void OnFrontWheelDriveClick(object sender, EventArgs e)
    {
        if (FrontWheelDriveClick == null)
        {
            return;
        }

        FrontWheelDriveClick.Invoke();
    }
        
    private void OnAllWheelDriveClick(object sender, EventArgs e)
    {
        if (AllWheelDriveClick == null)
        {
            return;
        }
            
        AllWheelDriveClick.Invoke();
    }
        
    private void OnFourWheelDriveClick(object sender, EventArgs e)
    {
        if (FourWheelDriveClick == null)
        {
            return;
        }
            
        FourWheelDriveClick.Invoke();
    }
        
    private void ApplyTranslations()
    {
        buttonAllWheelDrive.Text = Properties.Resources.DrivetrainInformationStageView_AllWheelDrive;
        buttonRearWheelDrive.Text = Properties.Resources.DrivetrainInformationStageView_RearWheelDrive;
        buttonFrontWheelDrive.Text = Properties.Resources.DrivetrainInformationStageView_FrontWheelDrive;
        buttonFourWheelDrive.Text = Properties.Resources.DrivetrainInformationStageView_FourWheelDrive;
        label2.Text = Properties.Resources.DrivetrainInformationStageView_SelectDrivetrain;
    }
        
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
            
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays the buttons out as a two-by-two grid of 219x200 tiles: FWD at (2,30), RWD at (225,30),
    /// AWD at (2,240), 4WD at (225,240), inside a 446x447 control.
    /// </summary>
    private void InitializeComponent()
    {
        label2 = new Label();
        buttonFourWheelDrive = new Button();
        buttonAllWheelDrive = new Button();
        buttonFrontWheelDrive = new Button();
        buttonRearWheelDrive = new Button();
        SuspendLayout();
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Font = new Font("Segoe UI", 16F, FontStyle.Bold);
        label2.ImeMode = ImeMode.NoControl;
        label2.Location = new Point(0, 0);
        label2.Margin = new Padding(4, 0, 4, 0);
        label2.Name = "label2";
        label2.Size = new Size(237, 22);
        label2.TabIndex = 122;
        label2.Text = "Select drivetrain...";
        // 
        // buttonFourWheelDrive
        // 
        buttonFourWheelDrive.ImeMode = ImeMode.NoControl;
        buttonFourWheelDrive.Location = new Point(225, 240);
        buttonFourWheelDrive.Margin = new Padding(4, 4, 4, 4);
        buttonFourWheelDrive.Name = "buttonFourWheelDrive";
        buttonFourWheelDrive.Size = new Size(219, 200);
        buttonFourWheelDrive.TabIndex = 126;
        buttonFourWheelDrive.Text = "4WD (Full-Time)";
        buttonFourWheelDrive.UseVisualStyleBackColor = true;
        buttonFourWheelDrive.Click += OnFourWheelDriveClick;
        // 
        // buttonAllWheelDrive
        // 
        buttonAllWheelDrive.ImeMode = ImeMode.NoControl;
        buttonAllWheelDrive.Location = new Point(2, 240);
        buttonAllWheelDrive.Margin = new Padding(4, 4, 4, 4);
        buttonAllWheelDrive.Name = "buttonAllWheelDrive";
        buttonAllWheelDrive.Size = new Size(219, 200);
        buttonAllWheelDrive.TabIndex = 130;
        buttonAllWheelDrive.Text = "AWD (Automatic)";
        buttonAllWheelDrive.UseVisualStyleBackColor = true;
        buttonAllWheelDrive.Click += OnAllWheelDriveClick;
        // 
        // buttonFrontWheelDrive
        // 
        buttonFrontWheelDrive.ImeMode = ImeMode.NoControl;
        buttonFrontWheelDrive.Location = new Point(2, 30);
        buttonFrontWheelDrive.Margin = new Padding(4, 4, 4, 4);
        buttonFrontWheelDrive.Name = "buttonFrontWheelDrive";
        buttonFrontWheelDrive.Size = new Size(219, 200);
        buttonFrontWheelDrive.TabIndex = 165;
        buttonFrontWheelDrive.Text = "FWD";
        buttonFrontWheelDrive.UseVisualStyleBackColor = true;
        buttonFrontWheelDrive.Click += OnFrontWheelDriveClick;
        // 
        // buttonRearWheelDrive
        // 
        buttonRearWheelDrive.ImeMode = ImeMode.NoControl;
        buttonRearWheelDrive.Location = new Point(225, 30);
        buttonRearWheelDrive.Margin = new Padding(4, 4, 4, 4);
        buttonRearWheelDrive.Name = "buttonRearWheelDrive";
        buttonRearWheelDrive.Size = new Size(219, 200);
        buttonRearWheelDrive.TabIndex = 133;
        buttonRearWheelDrive.Text = "RWD";
        buttonRearWheelDrive.UseVisualStyleBackColor = true;
        buttonRearWheelDrive.Click += OnRearWheelDriveClick;
        // 
        // SelectDrivetrain
        // 
        AutoScaleDimensions = new SizeF(11F, 9F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(label2);
        Controls.Add(buttonFourWheelDrive);
        Controls.Add(buttonAllWheelDrive);
        Controls.Add(buttonFrontWheelDrive);
        Controls.Add(buttonRearWheelDrive);
        Margin = new Padding(4, 4, 4, 4);
        Name = "SelectDrivetrain";
        Size = new Size(446, 447);
        ResumeLayout(false);
        PerformLayout();
    }
}
