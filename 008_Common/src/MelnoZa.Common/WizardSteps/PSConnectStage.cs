/*
 * Wizard step that checks whether a connected converter has a valid license for the named feature,
 * then shows a found or not-found state. OnShowStep repeats the check each time the step appears.
 * AssignResults then updates the labels, colour, progress bar and the wizard's Next button. Next
 * is enabled only when detection succeeds. When the user goes back through a step whose license is
 * not invalid, the step skips itself by moving back again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Velbebex.Devices;
using System.Windows.Forms;
using Velbebex.Common;
using Velbebex.Windows.Forms;
using TSWizards;
using Control = System.Windows.Forms.Control;
using MelnoZa.Common.License;
using MelnoZa.Common.Security;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common.WizardSteps;

public partial class PSConnectStage : BaseStepNoHelp
{
    private readonly string featureName;
    private IConverter converter;

    #region Constructors

    public PSConnectStage(string plugInName)
    {
        // The null check runs before InitializeComponent, so a missing name fails before any
        // controls are built.
        ArgumentNullException.ThrowIfNull(plugInName, nameof(plugInName));
        this.InitializeComponent();
        this.converter = null;
        this.featureName = plugInName;
    }

    public PSConnectStage(IConverter converter, string plugInName) : this(plugInName)
    {
        this.Converter = converter;
    }

    #endregion Constructors

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        Tracer.WriteInfo(Strings.Wizards, "this IS visible");
        // With no converter, or one that is not connected, the step shows the not-found state and
        // Next stays disabled.
        if (converter is not null && converter.IsConnected)
        {
            const bool detected = true;
            // Check wether a feature is licensed or not.
            Licensing licensing = new Licensing(converter, () => AppResources.GetString(AppStrings.SettingsData), FeaturesLookup.GetInstance(), false);
            // An invalid license is handled first, so it blocks Next whichever way the user is
            // moving.
            if (licensing.GetLicenseState(featureName) == LicenseState.LicenseInvalid)
            {
                this.AssignResults(false);
            }
            else if (e.Direction == Direction.Back)
            {
                // When moving backwards past a step that passes the check, the step hands control
                // straight back instead of stopping the user here.
                Wizard?.MoveBack();
            }
            else
            {
                this.AssignResults(detected);
            }
        }
        else
        {
            this.AssignResults(false);
        }
    }

    protected override void OnNext()
    {
        // On the finish step, Next does not reach the base handler.
        if (!this.IsFinishStep)
        {
            base.OnNext();
        }
    }

    /// <summary>
    /// Success shows green found text, hides the marquee bar and enables Next. Failure shows red
    /// text and keeps the marquee running. The changes run through ExecuteOnUiThread, so this can
    /// be called from any thread.
    /// </summary>
    private void AssignResults(bool detected)
    {
        this.ExecuteOnUiThread(() =>
        {
            this.SearchingLabel.Text = detected
                ? Resources.GarraRioFound
                : Resources.GarraRioNotDetected;

            string searchingMessage = detected
                ? Resources.SearchingForGarraRioSuccess
                : Resources.SearchingForGarraRioProgress;

            // Wizard can be null when the step is not hosted, so only the labels are updated.
            if (Wizard != null)
            {
                Wizard.NextEnabled = detected;
            }

            Color color = detected ? Color.Green : Color.Red;
            this.SearchingLabel.ForeColor = color;
            this.SearchingProgressLabel.Text = searchingMessage;
            this.SearchingProgressBar.Visible = !detected;
        });
    }

    #region Component Designer generated code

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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PSConnectStage));
        this.Title = new System.Windows.Forms.Label();
        this.SearchingLabel = new System.Windows.Forms.Label();
        this.pictureBox1 = new System.Windows.Forms.PictureBox();
        this.SearchingProgressBar = new System.Windows.Forms.ProgressBar();
        this.SearchingProgressLabel = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
        this.SuspendLayout();
        // 
        // Description
        // 
        resources.ApplyResources(this.Description, "Description");
        // 
        // Title
        // 
        resources.ApplyResources(this.Title, "Title");
        this.Title.Name = "Title";
        // 
        // SearchingLabel
        // 
        resources.ApplyResources(this.SearchingLabel, "SearchingLabel");
        this.SearchingLabel.ForeColor = System.Drawing.Color.Red;
        this.SearchingLabel.Name = "SearchingLabel";
        // 
        // pictureBox1
        // 
        this.pictureBox1.Image = AppResources.GetImage(AppStrings.SearchRobot);
        resources.ApplyResources(this.pictureBox1, "pictureBox1");
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.TabStop = false;
        this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
        // 
        // SearchingProgressBar
        // 
        resources.ApplyResources(this.SearchingProgressBar, "SearchingProgressBar");
        this.SearchingProgressBar.MarqueeAnimationSpeed = 50;
        this.SearchingProgressBar.Name = "SearchingProgressBar";
        this.SearchingProgressBar.Style = ProgressBarStyle.Marquee;
        // 
        // SearchingProgressLabel
        // 
        resources.ApplyResources(this.SearchingProgressLabel, "SearchingProgressLabel");
        this.SearchingProgressLabel.Name = "SearchingProgressLabel";
        // 
        // PSConnectStage
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.SearchingProgressLabel);
        this.Controls.Add(this.SearchingProgressBar);
        this.Controls.Add(this.pictureBox1);
        this.Controls.Add(this.Title);
        this.Controls.Add(this.SearchingLabel);
        this.Name = "PSConnectStage";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.SearchingLabel, 0);
        this.Controls.SetChildIndex(this.Title, 0);
        this.Controls.SetChildIndex(this.pictureBox1, 0);
        this.Controls.SetChildIndex(this.SearchingProgressBar, 0);
        this.Controls.SetChildIndex(this.SearchingProgressLabel, 0);
        this.Controls.SetChildIndex(this.Description, 0);
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private IContainer components;
    private Label Title;
    private Label SearchingLabel;
    private PictureBox pictureBox1;
    private ProgressBar SearchingProgressBar;
    private Label SearchingProgressLabel;

    #endregion

}
