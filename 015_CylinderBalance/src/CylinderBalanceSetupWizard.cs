/*
 * Runs the cylinder balance setup wizard. The constructor creates the warning, voltage capture,
 * capture and cylinder balance steps, and the LoadSteps event places them into a step list at
 * table-given positions. Capture completion and the Cancel button both end in Finish. Finish stops
 * capture, sets the capture controller's wait handle and raises the completed handlers with the
 * cylinder balance step as sender. Handlers are added and removed with a lock-free
 * compare-and-swap loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using CylinderBalance;
using CylinderBalance.SetupWizard;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using MelnoZa.Common.WizardSteps;
using TSWizards;

internal sealed class CylinderBalanceWizard : BaseWizard
{
	private readonly VoltageCaptureStep _voltageCaptureStep;

	private readonly WarningStage _warningStage;

	private readonly CaptureStep _captureStep;

	private readonly CylinderBalanceStep _cylinderBalanceStep;

	private readonly ConverterController _converterController;

	private readonly double _captureDuration;

	private readonly CaptureController _captureController;

	private CompletedHandler _completed;

	private CylinderBalance.CylinderBalance _cylinderBalance;

	private IContainer components;

	public CylinderBalanceWizard(CylinderBalance.CylinderBalance cylinderBalance, ConverterController converterController, CaptureController captureController)
	{
		SetCylinderBalance(cylinderBalance);
		_converterController = converterController;
		_captureDuration = ConstantTables.GetDouble(13);
		_captureController = captureController;
		_warningStage = new WarningStage();
		_cylinderBalanceStep = new CylinderBalanceStep();
		_voltageCaptureStep = new VoltageCaptureStep(_converterController, _captureController);
		// The capture step receives the cylinder balance step and the table-given capture
		// duration.
		_captureStep = new CaptureStep(_converterController, _captureDuration, _cylinderBalanceStep, _captureController);
		InitializeComponent();
	}

	/// <summary>
	/// Builds the combined delegate and publishes it only if _completed has not changed in the
	/// meantime. Otherwise it retries with the value just read, so concurrent adds are not lost.
	/// </summary>
	public void AddCompletedHandler(CompletedHandler a)
	{
		CompletedHandler eventHandler = _completed;
		while (true)
		{
			CompletedHandler eventHandler2 = eventHandler;
			CompletedHandler value = (CompletedHandler)Delegate.Combine(eventHandler2, a);
			eventHandler = Interlocked.CompareExchange(ref _completed, value, eventHandler2);
			if ((object)eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	public void RemoveCompletedHandler(CompletedHandler a)
	{
		CompletedHandler eventHandler = _completed;
		while (true)
		{
			CompletedHandler eventHandler2 = eventHandler;
			CompletedHandler value = (CompletedHandler)Delegate.Remove(eventHandler2, a);
			eventHandler = Interlocked.CompareExchange(ref _completed, value, eventHandler2);
			if ((object)eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	public CylinderBalance.CylinderBalance GetCylinderBalance()
	{
		return _cylinderBalance;
	}

	private void SetCylinderBalance(CylinderBalance.CylinderBalance a)
	{
		_cylinderBalance = a;
	}

	/// <summary>
	/// The converter must be set before PrepareCapture runs.
	/// </summary>
	public void ApplyConverter(Velbebex.Devices.IConverter converter)
	{
		_converterController.SetConverter(converter);
		_voltageCaptureStep.PrepareCapture();
	}

	/// <summary>
	/// SetCount fills the list with null entries so the span can assign positions out of order. Any
	/// position the table indices leave unassigned stays null.
	/// </summary>
	private void OnLoadSteps(object sender, EventArgs e)
	{
		int stepCount = ConstantTables.GetInt(10);
		List<BaseStep> steps = new List<BaseStep>(stepCount);
		CollectionsMarshal.SetCount(steps, stepCount);
		Span<BaseStep> span = CollectionsMarshal.AsSpan(steps);
		span[ConstantTables.GetInt(0)] = _warningStage;
		span[ConstantTables.GetInt(1)] = _voltageCaptureStep;
		span[ConstantTables.GetInt(3)] = _cylinderBalanceStep;
		span[ConstantTables.GetInt(2)] = _captureStep;
		this.InitializeWizardSteps(steps, null);
		_captureStep.AddCompletedHandler(OnCaptureCompleted);
	}

	private void OnCaptureCompleted(object sender, EventArgs e)
	{
		Finish();
	}

	private void OnCancelClick(object sender, EventArgs e)
	{
		Finish();
	}

	/// <summary>
	/// Capture stops before the wait handle is set. The handler is copied to a local first, so a
	/// concurrent removal cannot null it between the check and the call.
	/// </summary>
	private void Finish()
	{
		_captureController.Stop();
		_captureController.SetWaitHandle();
		CompletedHandler eventHandler = _completed;
		if (eventHandler != null)
		{
			eventHandler(_cylinderBalanceStep, null);
		}
	}

	private void OnHelpClick(object sender, EventArgs e)
	{
		HellCatHelp.ShowHelp(this, StringResources.LookupString(25527));
	}

	/// <exclude/>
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
		ComponentResourceManager resources = new ComponentResourceManager(typeof(CylinderBalanceWizard));
		SuspendLayout();
		resources.ApplyResources(WizardTop, "WizardTop");
		resources.ApplyResources(Cancel, "Cancel");
		Cancel.Click += OnCancelClick;
		resources.ApplyResources(base.Back, "Back");
		resources.ApplyResources(base.Next, "Next");
		PanelStep.BackColor = System.Drawing.SystemColors.Control;
		resources.ApplyResources(PanelStep, "PanelStep");
		_helpButton.Click += OnHelpClick;
		resources.ApplyResources(this, "$this");
		base.MaximizeBox = ConstantTables.GetInt(0) != 0;
		base.MinimizeBox = ConstantTables.GetInt(0) != 0;
		base.Name = StringResources.LookupString(25160);
		base.ShowIcon = ConstantTables.GetInt(0) != 0;
		base.Title = "";
		base.LoadSteps += OnLoadSteps;
		ResumeLayout(ConstantTables.GetInt(0) != 0);
	}

	public delegate void CompletedHandler(object sender, EventArgs e);
}
