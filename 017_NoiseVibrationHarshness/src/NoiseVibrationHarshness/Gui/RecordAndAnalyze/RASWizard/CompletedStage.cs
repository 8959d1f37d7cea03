/*
 * Provides the last page of a wizard. It shows a completion label and a link that opens a help
 * file. When the page is shown, it raises MoveToTab with RecordAnalyse so that subscribers can
 * switch tabs. When the wizard finishes, it calls the registered finish handlers before the base
 * finish runs. Both handler lists are updated through compare-exchange retry loops.
 */
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.Properties;
using TSWizards;

internal sealed class CompletedStageStep : BaseStepNoHelp, IMoveToTabNotifier
{
	private EventHandler? evt_Complete;

	private Action<NVHTab>? evt_MoveToTab;

	private System.ComponentModel.IContainer? components;

	private System.Windows.Forms.Label lbl_CompletedStatus;

	private System.Windows.Forms.LinkLabel lnk_Help;

	protected override System.Windows.Forms.CreateParams CreateParams
	{
		get
		{
			System.Windows.Forms.CreateParams createParams = base.CreateParams;
			createParams.ExStyle |= 33554432;
			return createParams;
		}
	}

	public event Action<NVHTab> MoveToTab
	{
		add
		{
			Action<NVHTab>? action = evt_MoveToTab;
			Action<NVHTab>? comparand;
			do
			{
				comparand = action;
				// If another thread changed the field between the read and the swap, the exchange
				// returns that newer value and the loop retries. Combining with a null list yields
				// just value.
				action = Interlocked.CompareExchange(ref evt_MoveToTab, comparand + value, comparand);
			}
			while ((object?)action != comparand);
		}
		remove
		{
			Action<NVHTab>? action = evt_MoveToTab;
			Action<NVHTab>? comparand;
			do
			{
				comparand = action;
				// Removing the last handler leaves the field null, which the null-conditional
				// invokes tolerate.
				action = Interlocked.CompareExchange(ref evt_MoveToTab, comparand - value, comparand);
			}
			while ((object?)action != comparand);
		}
	}

	public CompletedStageStep()
	{
		InitializeComponent();
		InitResources();
	}

	/// <summary>
	/// Finish handlers use an explicit add/remove pair instead of an event, with the same retry
	/// loop as MoveToTab.
	/// </summary>
	public void AddFinishHandler(EventHandler value)
	{
		EventHandler? evt = evt_Complete;
		EventHandler? comparand;
		do
		{
			comparand = evt;
			evt = Interlocked.CompareExchange(ref evt_Complete, (EventHandler?)System.Delegate.Combine(comparand, value), comparand);
		}
		while ((object?)evt != comparand);
	}

	public void RemoveFinishHandler(EventHandler value)
	{
		EventHandler? evt = evt_Complete;
		EventHandler? comparand;
		do
		{
			comparand = evt;
			evt = Interlocked.CompareExchange(ref evt_Complete, (EventHandler?)System.Delegate.Remove(comparand, value), comparand);
		}
		while ((object?)evt != comparand);
	}

	public void InvokeMoveToTabEvent(NVHTab tab)
	{
		evt_MoveToTab?.Invoke(tab);
	}

	protected override void OnFinish()
	{
		// The sender is null, so handlers cannot identify the step from it.
		evt_Complete?.Invoke(null, EventArgs.Empty);
		base.OnFinish();
	}

	protected override void OnShowStep(ShowStepEventArgs args)
	{
		base.OnShowStep(args);
		InvokeMoveToTabEvent(NVHTab.RecordAnalyse);
	}

	private void lnk_Help_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
	{
		InformationDisplayController.LoadHelpFile(this, "RecordingStage_RecordAndAnalyzeWizard_markdown.md");
	}

	private void InitResources()
	{
		// These resource strings overwrite the designer texts, so this must run after
		// InitializeComponent.
		lnk_Help.Text = Resources.CompletedStage_ClickHereForHelp;
		lbl_CompletedStatus.Text = Resources.CompletedStage_CompletedPrompt;
		base.StepTitle = Resources.Wizards_StepTitle;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		lbl_CompletedStatus = new System.Windows.Forms.Label();
		lnk_Help = new System.Windows.Forms.LinkLabel();
		SuspendLayout();
		Description.Text = "";
		lbl_CompletedStatus.AutoSize = true;
		lbl_CompletedStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		lbl_CompletedStatus.Location = new System.Drawing.Point(204, 0);
		lbl_CompletedStatus.Name = "statusLabel";
		lbl_CompletedStatus.Size = new System.Drawing.Size(458, 41);
		lbl_CompletedStatus.TabIndex = 131;
		lbl_CompletedStatus.Text = "Analysis Completed";
		lnk_Help.AutoSize = true;
		lnk_Help.Location = new System.Drawing.Point(31, 169);
		lnk_Help.Name = "lnk_Help";
		lnk_Help.Size = new System.Drawing.Size(427, 41);
		lnk_Help.TabIndex = 157;
		lnk_Help.TabStop = true;
		lnk_Help.Text = "Click here for help on reviewing your analysis and plots!";
		lnk_Help.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(lnk_Help_LinkClicked);
		base.AutoScaleDimensions = new System.Drawing.SizeF(12f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Name = "CompletedStage";
		base.Size = new System.Drawing.Size(459, 443);
		StepDescription = "";
		StepTitle = "Analysis Completed";
		base.Controls.Add(lnk_Help);
		base.Controls.Add(lbl_CompletedStatus);
		base.Controls.SetChildIndex(Description, 0);
		base.Controls.SetChildIndex(lbl_CompletedStatus, 0);
		base.Controls.SetChildIndex(lnk_Help, 0);
		ResumeLayout(performLayout: false);
		PerformLayout();
	}
}
