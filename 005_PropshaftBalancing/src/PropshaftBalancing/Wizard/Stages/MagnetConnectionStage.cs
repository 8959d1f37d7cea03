using MelnoZa.Common.WizardSteps;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Properties;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages;

/// <summary>
/// Wizard stage for instructing how to connect the magnet.
/// </summary>
public class MagnetConnectionStage : BaseStepNoHelp
{
	private readonly InterfaceSelectionStage interfaceSelectionStage;

	private IContainer components;

	private PictureBox connectionPictureBox;

	private Label adapterConnectionHelpLabel;

	private Label selectionLabel;

	private TableLayoutPanel tableAdapterPanel;

	/// <summary>
	/// Initialize an instance of the <see cref="MagnetConnectionStage"/> class.
	/// </summary>
	public MagnetConnectionStage(InterfaceSelectionStage interfaceSelectionStage)
	{
		this.interfaceSelectionStage = interfaceSelectionStage;
		InitializeComponent();
	}

	/// <summary>
	/// OnShowStep event handler.
	/// </summary>
	/// <param name="e">Event arguments supplied to ShowStep events</param>
	protected override void OnShowStep(ShowStepEventArgs e)
	{
		ArgumentNullException.ThrowIfNull(e, "e");
		// The tri-axial accelerometer needs no magnet, so this stage is skipped without being
		// shown. The wizard keeps moving in the direction it came from.
		if (interfaceSelectionStage.SelectedInterface == InterfaceSelection.TriAxialAccelerometer)
		{
			if (e.Direction == StepDirection.Forward)
			{
				OnNext();
				return;
			}
			OnBack();
			return;
		}
		// This is reached only for other interfaces, so only they get the base show behaviour.
		base.OnShowStep(e);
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
		ComponentResourceManager resources = new ComponentResourceManager(typeof(MagnetConnectionStage));
		selectionLabel = new Label();
		connectionPictureBox = new PictureBox();
		adapterConnectionHelpLabel = new Label();
		tableAdapterPanel = new TableLayoutPanel();
		((ISupportInitialize)connectionPictureBox).BeginInit();
		tableAdapterPanel.SuspendLayout();
		base.SuspendLayout();
		resources.ApplyResources(selectionLabel, "SelectionLabel");
		selectionLabel.Name = "SelectionLabel";
		resources.ApplyResources(connectionPictureBox, "InductiveConnection");
		connectionPictureBox.Image = Resources.velbebex_inductive_054;
		connectionPictureBox.Name = "InductiveConnection";
		connectionPictureBox.TabStop = false;
		resources.ApplyResources(adapterConnectionHelpLabel, "AdapterConnectionHelp");
		adapterConnectionHelpLabel.Name = "AdapterConnectionHelp";
		resources.ApplyResources(tableAdapterPanel, "TableAdapterPanel");
		tableAdapterPanel.Controls.Add(selectionLabel, 0, 0);
		tableAdapterPanel.Controls.Add(adapterConnectionHelpLabel, 0, 6);
		tableAdapterPanel.Controls.Add(connectionPictureBox, 0, 1);
		tableAdapterPanel.Name = "TableAdapterPanel";
		base.Controls.Add(tableAdapterPanel);
		base.Name = "MagnetConnectionStage";
		base.Controls.SetChildIndex(Description, 0);
		base.Controls.SetChildIndex(tableAdapterPanel, 0);
		((ISupportInitialize)connectionPictureBox).EndInit();
		tableAdapterPanel.ResumeLayout(false);
		tableAdapterPanel.PerformLayout();
		base.ResumeLayout(false);
	}
}
