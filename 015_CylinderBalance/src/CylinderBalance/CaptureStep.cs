/*
 * Drives a wizard step that runs a converter capture and grades the cylinder balance analyses it
 * collects. Showing the step sets up and starts the capture through the two controllers and turns
 * Next off. Progress is the number of held results measured against five. Once five are held,
 * EvaluateResults either turns Next on or offers Try again, which clears the results and resets
 * the display. Back and Finish both stop the capture, and Finish also raises the completed
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CylinderBalance;
using CylinderBalance.Properties;
using QuavoRix;
using MelnoZa.Common.Capture;
using Velbebex.Common;
using TSWizards;

internal sealed partial class CaptureStep : BaseStep
{
    private readonly ConverterController converterController;
    /// <summary>
    /// Threshold passed to ConfigureCapture each time the step is shown.
    /// </summary>
    private readonly double thresholdAmps;
    /// <summary>
    /// Analyses gathered during a run; five of them fill the progress bar.
    /// </summary>
    private readonly List<CylinderBalanceAnalysis.AnalysisOutput> results = [];
    private readonly CaptureController captureController;
    private readonly CylinderBalanceStep wizardArguments;
    private bool capturing;
    private EventHandler completed;
    private IContainer components;
    private ProgressBar progressBar;
    private Label statusLabel;
    private Button tryAgainButton;
    private Label signalLabel;

    public CaptureStep(ConverterController testExecutor, double thresholdAmps, CylinderBalanceStep wizardArguments, CaptureController captureController)
    {
        converterController = testExecutor;
        this.thresholdAmps = thresholdAmps;
        this.captureController = captureController;
        this.wizardArguments = wizardArguments;
        InitializeComponent();
        statusLabel.Text = Resources.ResourceText122();
        signalLabel.Text = string.Empty;
    }

    /// <summary>
    /// Lock-free add: combines the handler with a snapshot of completed, then repeats the
    /// compare-exchange until no other thread has changed the field in between.
    /// </summary>
    public void AddCompletedHandler(EventHandler value)
    {
        EventHandler comparisonMethodHandler2;
        var comparisonMethodHandler = completed;
        do
        {
            comparisonMethodHandler2 = comparisonMethodHandler;
            var comparisonMethodHandler3 = (EventHandler)Delegate.Combine(comparisonMethodHandler2, value);
            comparisonMethodHandler = Interlocked.CompareExchange(ref completed, comparisonMethodHandler3, comparisonMethodHandler2);
        } while (comparisonMethodHandler != comparisonMethodHandler2);
    }

    /// <summary>
    /// Same retry loop as AddCompletedHandler, but it removes the handler instead of combining it.
    /// </summary>
    public void RemoveCompletedHandler(EventHandler value)
    {
        EventHandler comparisonMethodHandler2;
        var comparisonMethodHandler = completed;
        do
        {
            comparisonMethodHandler2 = comparisonMethodHandler;
            var comparisonMethodHandler3 = (EventHandler)Delegate.Remove(comparisonMethodHandler2, value);
            comparisonMethodHandler = Interlocked.CompareExchange(ref completed, comparisonMethodHandler3, comparisonMethodHandler2);
        } while (comparisonMethodHandler != comparisonMethodHandler2);
    }

    protected override void OnBack()
    {
        StopCapture();
        base.OnBack();
    }

    protected override void OnFinish()
    {
        // The capture is stopped before the completed handlers run, and they receive a null sender
        // and null args.
        StopCapture();
        completed?.Invoke(null, null);
        base.OnFinish();
    }

    private void OnShowStep(object arg1, ShowStepEventArgs args)
    {
        Tracer.WriteInfo("Wizard show step initiated");

        StartCapture();
        tryAgainButton.Visible = false;

        capturing = true;
        UpdateProgress();
        // Next stays off until EvaluateResults sees a passing run.
        base.Wizard.NextEnabled = false;

        signalLabel.TextAlign = ContentAlignment.MiddleLeft;
        results.Clear();
    }

    private void StartCapture()
    {
        try
        {
            // With no converter to check, nothing is stopped, registered or started.
            if (!captureController.CheckConverter)
            {
                return;
            }

            // Stopping first means the callback and threshold are set while no capture is running.
            captureController.Stop();
            captureController.SetSignalHistoryUpdateCallBack(HandleDataCaptureComplete);
            converterController.ConfigureCapture(thresholdAmps);
            captureController.Start();
        }
        catch (Exception e)
        {
            // Failures are only logged, so the step still shows as capturing.
            Tracer.WriteExceptionAsInfo(e, true);
        }
    }

    private void EvaluateResults()
    {
        // With fewer than five results the value stays below 100, so evaluation waits; this also
        // keeps Max and Min below from running on an empty list.
        if (UpdateProgress() < 100)
        {
            return;
        }

        capturing = false;

        var values = results.ToList();
        // Despite its name, this is the largest variation coefficient among the results.
        var maximumAmps = values.Select(r => r.GetMetrics().VariationCoefficient).Max();
        var minimumAmps = values.Select(r => r.GetCylinderVariation()).Min();

        // The run passes only if every coefficient is under 100 and every cylinder variation is
        // above -100; for example, a variation of -120 fails.
        if (maximumAmps < 100 && minimumAmps > -100)
        {
            base.Wizard.NextEnabled = true;
            tryAgainButton.Visible = false;
            statusLabel.Text = Resources.ResourceText123();
            signalLabel.Text = Resources.ResourceText126();
            signalLabel.TextAlign = ContentAlignment.TopCenter;
        }
        else
        {
            tryAgainButton.Visible = true;
            statusLabel.Text = Resources.ResourceText124();
            signalLabel.Text = $"{Resources.ResourceText127()} {Resources.ResourceText125()} {Resources.ResourceText87()}";
        }

        this.Refresh();
    }

    private void TryAgainButton_Click(object arg1, EventArgs args)
    {
        results.Clear();

        tryAgainButton.Visible = false;

        capturing = true;
        UpdateProgress();

        statusLabel.Text = Resources.ResourceText122();
        signalLabel.Text = string.Empty;
    }

    private int UpdateProgress()
    {
        // Integer percentage: 3 results give 3*100/5 = 60, and five give 100; the value assigned
        // to the bar is also returned.
        var valuesProcessed = results.Count * 100 / 5;

        return progressBar.Value = valuesProcessed;
    }

    private void StopCapture()
    {
        if (!captureController.CheckConverter)
        {
            return;
        }

        captureController.Stop();
        captureController.SetWaitHandle();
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
        components = new Container();
        var resources = new ComponentResourceManager(typeof(CaptureStep));
        progressBar = new ProgressBar();
        statusLabel = new Label();
        tryAgainButton = new Button();
        signalLabel = new Label();
        base.SuspendLayout();
        resources.ApplyResources(Description, "Description");
        resources.ApplyResources(progressBar, "progressBar1");
        progressBar.Name = "progressBar1";
        resources.ApplyResources(statusLabel, "statusLabel");
        statusLabel.Name = "statusLabel";
        resources.ApplyResources(tryAgainButton, "tryAgainButton");
        tryAgainButton.Name = "tryAgainButton";
        tryAgainButton.UseVisualStyleBackColor = true;
        tryAgainButton.Click += TryAgainButton_Click;
        resources.ApplyResources(signalLabel, "signalLabel");
        signalLabel.Name = "signalLabel";
        base.Controls.Add(signalLabel);
        base.Controls.Add(tryAgainButton);
        base.Controls.Add(statusLabel);
        base.Controls.Add(progressBar);
        base.Name = "z";
        resources.ApplyResources(this, "$this");

        ShowStep += OnShowStep;

        base.Controls.SetChildIndex(signalLabel, 0);
        base.Controls.SetChildIndex(progressBar, 0);
        base.Controls.SetChildIndex(statusLabel, 0);
        base.Controls.SetChildIndex(tryAgainButton, 0);
        base.Controls.SetChildIndex(Description, 0);
        base.ResumeLayout(false);
        base.StepTitle = Resources.ResourceText131();
    }
}
