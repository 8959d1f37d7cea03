/*
 * Binds a spin box to the TrialWeight of a shared Jubilee weight balance config. The constructor
 * builds the controls, copies the stored weight into the box, and then subscribes so that each
 * later edit writes back to the config. The designer limits the box to whole values from 17 to 20.
 * Two link labels open help pages.
 */
using MelnoZa.Common;
using MelnoZa.Common.WizardSteps;
using PropshaftBalancing.Config.Interfaces;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PropshaftBalancing.Wizard.Stages;

/// <summary>
/// Wizard stage for configuring Jubilee Tape weight balancing.
/// </summary>
public class JubileeWeightConfigStage : BaseStepNoHelp
{
	private readonly IJubileeWeightBalanceConfig config;

	private IContainer components;

	private Label trialWeightLabel;

	private Label trialWeightNoteLabel;

	private Label weightValueLabel;

	private NumericUpDown trialWeightUpDown;

	private LinkLabel trialWeightLinkLabel;

	private LinkLabel howToSelectWeightLinkLabel;

	private TableLayoutPanel trialWeightTable;

	private TableLayoutPanel stageTable;

	public JubileeWeightConfigStage(IJubileeWeightBalanceConfig config)
	{
		this.config = config;
		InitializeComponent();
		// This runs before the handler is attached, so loading the value does not write it back. A
		// stored weight outside 17–20 makes NumericUpDown throw ArgumentOutOfRangeException.
		trialWeightUpDown.Value = (decimal)this.config.TrialWeight;
		trialWeightUpDown.ValueChanged += OnTrialWeightValueChanged;
	}

	/// <summary>
	/// Handles trial weight changes.
	/// </summary>
	private void OnTrialWeightValueChanged(object sender, EventArgs e)
	{
		// The decimal is cast to double on each change, so 18 becomes 18.0.
		config.TrialWeight = (double)trialWeightUpDown.Value;
	}

	/// <summary>
	/// Handles help link click for weight guidance.
	/// </summary>
	private void OnTrialWeightLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		HellCatHelp.ShowHelp(this, "TrialWeightExplanation.htm");
	}

	/// <summary>
	/// Handles help link click for weight guidance.
	/// </summary>
	private void OnHowToSelectWeightLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		HellCatHelp.ShowHelp(this, "SelectingTrialWeight.htm");
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">
	/// true if managed resources should be disposed; otherwise, false.
	/// </param>
	protected override void Dispose(bool disposing)
	{
		// Designer components are released only on an explicit Dispose and not during
		// finalization.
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
		ComponentResourceManager resources = new ComponentResourceManager(typeof(JubileeWeightConfigStage));
		trialWeightLabel = new Label();
		trialWeightNoteLabel = new Label();
		weightValueLabel = new Label();
		trialWeightUpDown = new NumericUpDown();
		trialWeightLinkLabel = new LinkLabel();
		howToSelectWeightLinkLabel = new LinkLabel();
		trialWeightTable = new TableLayoutPanel();
		stageTable = new TableLayoutPanel();
		((ISupportInitialize)trialWeightUpDown).BeginInit();
		trialWeightTable.SuspendLayout();
		stageTable.SuspendLayout();
		base.SuspendLayout();
		resources.ApplyResources(trialWeightLabel, "TrialWeightLabel");
		trialWeightLabel.Name = "TrialWeightLabel";
		resources.ApplyResources(trialWeightNoteLabel, "TrialWeightNote");
		trialWeightNoteLabel.Name = "TrialWeightNote";
		resources.ApplyResources(weightValueLabel, "WeightValueLabel");
		weightValueLabel.Name = "WeightValueLabel";
		resources.ApplyResources(trialWeightUpDown, "WeightValue");
		trialWeightUpDown.Maximum = new decimal(new int[4] { 20, 0, 0, 0 });
		trialWeightUpDown.Minimum = new decimal(new int[4] { 17, 0, 0, 0 });
		trialWeightUpDown.Name = "WeightValue";
		trialWeightUpDown.Value = new decimal(new int[4] { 17, 0, 0, 0 });
		resources.ApplyResources(trialWeightLinkLabel, "TrialWeightLinkLabel");
		trialWeightLinkLabel.Name = "TrialWeightLinkLabel";
		trialWeightLinkLabel.TabStop = true;
		trialWeightLinkLabel.LinkClicked += OnTrialWeightLinkClicked;
		resources.ApplyResources(howToSelectWeightLinkLabel, "HowToSelectWeightLink");
		howToSelectWeightLinkLabel.Name = "HowToSelectWeightLink";
		howToSelectWeightLinkLabel.TabStop = true;
		howToSelectWeightLinkLabel.LinkClicked += OnHowToSelectWeightLinkClicked;
		resources.ApplyResources(trialWeightTable, "TrialWeightTable");
		trialWeightTable.Controls.Add(stageTable, 0, 1);
		trialWeightTable.Controls.Add(trialWeightNoteLabel, 0, 4);
		trialWeightTable.Controls.Add(howToSelectWeightLinkLabel, 0, 5);
		trialWeightTable.Controls.Add(trialWeightLabel, 0, 0);
		trialWeightTable.Controls.Add(trialWeightLinkLabel, 0, 6);
		trialWeightTable.Name = "TrialWeightTable";
		resources.ApplyResources(stageTable, "StageTable");
		stageTable.Controls.Add(weightValueLabel, 0, 0);
		stageTable.Controls.Add(trialWeightUpDown, 1, 0);
		stageTable.Name = "StageTable";
		base.Controls.Add(trialWeightTable);
		base.Name = "JubileeWeightConfigStage";
		base.Controls.SetChildIndex(Description, 0);
		base.Controls.SetChildIndex(trialWeightTable, 0);
		((ISupportInitialize)trialWeightUpDown).EndInit();
		trialWeightTable.ResumeLayout(false);
		trialWeightTable.PerformLayout();
		stageTable.ResumeLayout(false);
		stageTable.PerformLayout();
		base.ResumeLayout(false);
	}
}
