using MelnoZa.Common;
using MelnoZa.Common.WizardSteps;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Properties;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages;

/// <summary>
/// Wizard stage for instructing how to mount the accelerometer.
/// </summary>
public class MountAccelerometerStage : BaseStepNoHelp
{
	private IContainer components;

	private PictureBox mountingPictureBox;

	private Label line2Label;

	private TableLayoutPanel tableAdapterPanel;

	private LinkLabel readMoreLinkLabel;

	private Label line1Label;

	public MountAccelerometerStage()
	{
		InitializeComponent();
	}

	public MountAccelerometerStage(IBalanceConfig config)
		: this()
	{
		// The nut-placement check runs first, so a config that implements both interfaces gets the
		// coil text and image. A config matching neither keeps the designer's text and image.
		if (config is INutPlacementBalanceConfig)
		{
			line1Label.Text = Resources.MountTheAccelerometerOutsideCoil;
			mountingPictureBox.Image = Resources.magnetic_attachment;
			return;
		}
		if (config is IJubileeWeightBalanceConfig)
		{
			line1Label.Text = Resources.MountTheAccelerometerOutsideJubileeTape;
			mountingPictureBox.Image = Resources.jubileemount;
		}
	}

	/// <summary>
	/// Setup the connection image based on the adapter selected.
	/// </summary>
	public void SetImage(Image image)
	{
		// Replaces whatever image the constructor chose from the config type.
		mountingPictureBox.Image = image;
	}

	/// <summary>
	/// OnShowStep event handler.
	/// </summary>
	/// <param name="e">Event arguments supplied to ShowStep events</param>
	protected override void OnShowStep(ShowStepEventArgs e)
	{
		base.OnShowStep(e);
		BaseWizard wizard = base.Wizard;
		// Without a hosting wizard there is no Next button to change.
		if (wizard == null)
		{
			return;
		}
		// Runs on every show, so Next is usable here even if an earlier stage disabled it.
		wizard.NextEnabled = true;
	}

	/// <summary>
	/// Handles help link click for selecting compatible wheels.
	/// </summary>
	private void OnReadMoreLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		HellCatHelp.ShowHelp(this, "SelectingCompatibleWheels.htm");
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">
	/// true if managed resources should be disposed; otherwise, false.
	/// </param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Required method for Designer support - do not modify the contents of this method
	/// with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(MountAccelerometerStage));
		line1Label = new Label();
		mountingPictureBox = new PictureBox();
		line2Label = new Label();
		tableAdapterPanel = new TableLayoutPanel();
		readMoreLinkLabel = new LinkLabel();
		((ISupportInitialize)mountingPictureBox).BeginInit();
		tableAdapterPanel.SuspendLayout();
		base.SuspendLayout();
		resources.ApplyResources(line1Label, "Line1");
		line1Label.Name = "Line1";
		resources.ApplyResources(mountingPictureBox, "LinkMounting");
		mountingPictureBox.Name = "LinkMounting";
		mountingPictureBox.TabStop = false;
		resources.ApplyResources(line2Label, "Line2");
		line2Label.Name = "Line2";
		resources.ApplyResources(tableAdapterPanel, "TableAdapterPanel");
		tableAdapterPanel.Controls.Add(readMoreLinkLabel, 0, 6);
		tableAdapterPanel.Controls.Add(mountingPictureBox, 0, 1);
		tableAdapterPanel.Controls.Add(line2Label, 0, 5);
		tableAdapterPanel.Controls.Add(line1Label, 0, 0);
		tableAdapterPanel.Name = "TableAdapterPanel";
		resources.ApplyResources(readMoreLinkLabel, "ReadMoreLinkLabel");
		readMoreLinkLabel.Name = "ReadMoreLinkLabel";
		readMoreLinkLabel.TabStop = true;
		readMoreLinkLabel.LinkClicked += OnReadMoreLinkClicked;
		base.Controls.Add(tableAdapterPanel);
		base.Name = "ConnectStage";
		base.Controls.SetChildIndex(Description, 0);
		base.Controls.SetChildIndex(tableAdapterPanel, 0);
		((ISupportInitialize)mountingPictureBox).EndInit();
		tableAdapterPanel.ResumeLayout(false);
		tableAdapterPanel.PerformLayout();
		base.ResumeLayout(false);
	}
}
