/*
 * A wizard step that, each time it is shown, rebuilds its content panel with a sensor placement
 * control chosen from the configured sensor setup. A step that is not visible is skipped in the
 * direction the wizard was moving. Tab-move and finish handlers are kept in delegate fields
 * changed by compare-and-swap loops. Showing the step raises a move to the setup tab, and
 * finishing calls the finish handlers with a null sender before the base finish runs.
 */
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.Wizards.Stages.Controls;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TSWizards;

internal sealed class SensorPlacementStep : BaseStepNoHelp, IMoveToTabNotifier
{
    /// <summary>
    /// Read on every show, so changes to the sensor setup made before the step is shown pick the
    /// matching control.
    /// </summary>
    private readonly VibrationSettings _settings;
    private EventHandler _FinishWizard;
    private Action<NVHTab> _MoveToTab;
    private IContainer components;
    private Label label4;
    private Panel sensorPlacementStarter;

    public SensorPlacementStep(VibrationSettings settings)
    {
        _settings = settings;
        InitializeComponent();
        ApplyLocalizedText();
    }

    #region Public Overrides & Events...

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams cp = base.CreateParams;

            // Enable double-buffering
            cp.ExStyle |= 0x02000000; // WS_EX_COMPOSITED

            return cp;
        }
    }

    public event Action<NVHTab> MoveToTab
    {
        add
        {
            var handler = _MoveToTab;

            Action<NVHTab> prev;

            // Combines into a snapshot and stores it only if the field still holds that snapshot;
            // otherwise it retries with the newer value, so concurrent adds are not lost.
            do
            {
                prev = handler;
                Action<NVHTab> next = (Action<NVHTab>)Delegate.Combine(prev, value);
                handler = Interlocked.CompareExchange(ref _MoveToTab, next, prev);
            }
            while (handler != prev);
        }
        remove
        {
            var handler = _MoveToTab;

            Action<NVHTab> prev;

            do
            {
                prev = handler;
                // Removing a handler that is not in the list leaves it unchanged, so the exchange
                // succeeds on the first pass.
                Action<NVHTab> next = (Action<NVHTab>)Delegate.Remove(prev, value);
                handler = Interlocked.CompareExchange(ref _MoveToTab, next, prev);
            }
            while (handler != prev);
        }
    }

    public void AddFinishedHandler(EventHandler value)
    {
        var handler = this._FinishWizard;

        EventHandler prev;

        do
        {
            prev = handler;
            EventHandler next = (EventHandler)Delegate.Combine(prev, value);
            handler = Interlocked.CompareExchange(ref this._FinishWizard, next, prev);
        }
        while (handler != prev);
    }

    public void RemoveFinishedHandler(EventHandler value)
    {
        var handler = this._FinishWizard;

        EventHandler prev;

        do
        {
            prev = handler;
            EventHandler next = (EventHandler)Delegate.Remove(prev, value);
            handler = Interlocked.CompareExchange(ref this._FinishWizard, next, prev);
        }
        while (handler != prev);
    }

    public new void InvokeMoveToTabEvent(NVHTab tab)
    {
        // The local copy keeps a removal on another thread from nulling the delegate between the
        // check and the call.
        Action<NVHTab>? _MoveToTab = this._MoveToTab;
        _MoveToTab?.Invoke(tab);
    }

    protected override void OnFinish()
    {
        EventHandler? handler = this._FinishWizard;
        handler?.Invoke(null, EventArgs.Empty);

        base.OnFinish();
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        // A hidden step forwards itself: Backward moves back, any other direction moves next, and
        // the return skips the content rebuild.
        if (!IsVisible)
        {
            if (e.Direction == StepDirection.Backward)
            {
                Wizard.MoveBack();
                return;
            }

            Wizard.MoveNext();
            return;
        }

        base.OnShowStep(e);

        InvokeMoveToTabEvent(NVHTab.Setup);
        // Clearing first keeps repeated visits from stacking placement controls in the panel.
        sensorPlacementStarter.Controls.Clear();

        // Any setup other than SingleAxis gets the three-axis control, which takes no settings.
        if (_settings.NvhHardwareConfiguration.SensorSetup == SensorSetup.SingleAxis)
        {
            sensorPlacementStarter.Controls.Add(new SensorPlacementStageControl(_settings));
        }
        else
        {
            sensorPlacementStarter.Controls.Add(new ThreeAxisSensorPlacementStageControl());
        }
    }

    #endregion

    private void ApplyLocalizedText()
    {
        label4.Text = Resources.Wizards_PressNextToContinue;
        StepTitle = Resources.Wizards_StepTitle;
    }

    protected override void Dispose(bool disposing)
    {
        // Components are only released on an explicit dispose, not from a finalizer.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Each SetChildIndex call moves a control to index 0, so the last call leaves the placement
    /// panel in front.
    /// </summary>
    private void InitializeComponent()
    {
        label4 = new Label();
        sensorPlacementStarter = new Panel();
        SuspendLayout();
        // 
        // stageDescriptionLabel
        // 
        Description.Text = "";
        // 
        // label4
        // 
        label4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        label4.Font = new Font("Microsoft Sans Serif", 8.25F);
        label4.ImeMode = ImeMode.NoControl;
        label4.Location = new Point(305, 256);
        label4.Name = "label4";
        label4.Size = new Size(306, 22);
        label4.TabIndex = 5;
        label4.Text = Resources.Wizards_PressNextToContinue;
        label4.TextAlign = ContentAlignment.MiddleRight;
        // 
        // sensorPlacementStarter
        // 
        sensorPlacementStarter.AutoSize = true;
        sensorPlacementStarter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        sensorPlacementStarter.Location = new Point(197, 0);
        sensorPlacementStarter.Name = "stepContent";
        sensorPlacementStarter.Size = new Size(0, 0);
        sensorPlacementStarter.TabIndex = 27;
        // 
        // SensorPlacementStage
        //
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(sensorPlacementStarter);
        Controls.Add(label4);
        Name = "TachometerStage";
        StepDescription = "";
        // 
        // stageTitleLabel
        // 
        StepTitle = Resources.Wizards_StepTitle;
        Controls.SetChildIndex(label4, 0);
        Controls.SetChildIndex(this.Description, 0);
        Controls.SetChildIndex(sensorPlacementStarter, 0);
        ResumeLayout(false);
        PerformLayout();
    }
}
