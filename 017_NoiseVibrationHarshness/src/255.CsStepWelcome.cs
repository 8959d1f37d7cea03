/*
 * A wizard welcome step that offers three choices: start new, which advances the wizard; load,
 * which closes it and runs the finished handlers; and skip, which jumps to a named target step.
 * While the step is shown, the wizard's Next button is disabled and the MoveToTab listeners
 * receive NVHTab.WelcomeStage. Leaving the step enables Next again. The finished and MoveToTab
 * handler lists live in delegate fields that are updated with compare-and-swap loops rather than
 * locks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Properties;
using Velbebex.Windows.Forms;
using TSWizards;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Vibrations;

internal sealed class WelcomeStep : BaseStepNoHelp, IMoveToTabNotifier
{
    /// <summary>
    /// Multicast list run by the load button after the wizard closes; null while no handler is
    /// added.
    /// </summary>
    private FinishedHandler finishedHandler;

    private Action<global::NoiseVibrationHarshness.Gui.NVHTab> moveToTab;
    /// <summary>
    /// Step name handed to wizard.MoveTo by the skip button; while null, skip does nothing.
    /// </summary>
    private string targetStep;

    public delegate void FinishedHandler();

    public WelcomeStep()
    {
        InitializeComponent();
        LoadTexts();
    }

    /// <summary>
    /// Takes the skip target from the given step's Name, so a null step throws
    /// NullReferenceException here.
    /// </summary>
    public WelcomeStep(BaseStep step)
        : this()
    {
        SetTargetStep(step.Name);
    }

    /// <summary>
    /// Builds the combined list from a snapshot and stores it only if the field still holds that
    /// snapshot; otherwise it retries, so concurrent adds are not lost.
    /// </summary>
    public void AddFinishedHandler(FinishedHandler handler)
    {
        FinishedHandler handler2 = finishedHandler;
        FinishedHandler handler3;
        do
        {
            handler3 = handler2;
            handler2 = global::System.Threading.Interlocked.CompareExchange(ref finishedHandler, (FinishedHandler)global::System.Delegate.Combine(handler3, handler), handler3);
        }
        while (handler2 != handler3);
    }

    /// <summary>
    /// Same retry loop as AddFinishedHandler; removing a handler that is not in the list leaves it
    /// unchanged.
    /// </summary>
    public void RemoveFinishedHandler(FinishedHandler handler)
    {
        FinishedHandler handler2 = finishedHandler;
        FinishedHandler handler3;
        do
        {
            handler3 = handler2;
            handler2 = global::System.Threading.Interlocked.CompareExchange(ref finishedHandler, (FinishedHandler)global::System.Delegate.Remove(handler3, handler), handler3);
        }
        while (handler2 != handler3);
    }

    /// <summary>
    /// Uses the same compare-and-swap loops as the finished-handler methods.
    /// </summary>
    public event Action<NVHTab> MoveToTab
    {
        add
        {
            Action<NVHTab> action = moveToTab;
            Action<NVHTab> action2;
            do
            {
                action2 = action;
                action = global::System.Threading.Interlocked.CompareExchange(ref moveToTab, (Action<NVHTab>)global::System.Delegate.Combine(action2, value), action2);
            }
            while (action != action2);
        }
        remove
        {
            Action<NVHTab> action = moveToTab;
            Action<NVHTab> action2;
            do
            {
                action2 = action;
                action = global::System.Threading.Interlocked.CompareExchange(ref moveToTab, (Action<NVHTab>)global::System.Delegate.Remove(action2, value), action2);
            }
            while (action != action2);
        }
    }

    public string GetTargetStep()
    {
        return targetStep;
    }

    public void SetTargetStep(string stepName)
    {
        targetStep = stepName;
    }

    protected override global::System.Windows.Forms.CreateParams CreateParams
    {
        get
        {
            global::System.Windows.Forms.CreateParams createParams = base.CreateParams;
            // ORs one extra bit into the base extended style; this is read when the window handle
            // is created.
            createParams.ExStyle |= 262144;
            return createParams;
        }
    }

    /// <summary>
    /// Reads the field into a local once, so a concurrent remove between the null check and the
    /// call cannot turn it null.
    /// </summary>
    public void InvokeMoveToTabEvent(NVHTab moveToTab)
    {
        Action<NVHTab> action = this.moveToTab;
        if (action != null)
        {
            action(moveToTab);
        }
    }

    /// <summary>
    /// button3 starts disabled in InitializeComponent, and this is the only shown code that changes
    /// its Enabled state.
    /// </summary>
    public void SetSkipEnabled(bool enabled)
    {
        this.ExecuteOnUiThread(delegate
        {
            this.button3.Enabled = enabled;
        });
    }

    /// <summary>
    /// Next stays off while this step shows, so moving on goes through this step's buttons; OnLeave
    /// turns it back on.
    /// </summary>
    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        BaseWizard wizard = base.Wizard;
        if (wizard != null)
        {
            wizard.NextEnabled = false;
        }
        InvokeMoveToTabEvent(NVHTab.WelcomeStage);
    }

    protected override void OnLeave(global::System.EventArgs e)
    {
        base.OnLeave(e);
        BaseWizard wizard = base.Wizard;
        if (wizard != null)
        {
            wizard.NextEnabled = true;
        }
    }

    private void button1_Click(object sender, global::System.EventArgs e)
    {
        // On a finish step, this button does nothing.
        if (!base.IsFinishStep)
        {
            BaseWizard wizard = base.Wizard;
            if (wizard != null)
            {
                wizard.MoveNext();
            }
        }
    }

    private void button2_Click(object sender, global::System.EventArgs e)
    {
        // The wizard closes before the finished handlers run, so they see it already closed.
        BaseWizard wizard = base.Wizard;
        if (wizard != null)
        {
            wizard.Close();
        }
        FinishedHandler handler = finishedHandler;
        if (handler != null)
        {
            handler();
        }
    }

    private void button3_Click(object sender, global::System.EventArgs e)
    {
        // Does nothing when no target was set through the constructor or SetTargetStep.
        if (GetTargetStep() != null)
        {
            BaseWizard wizard = base.Wizard;
            if (wizard != null)
            {
                wizard.MoveTo(GetTargetStep());
            }
        }
    }
    /// <summary>
    /// Resets texts that InitializeComponent already assigned from the same resources.
    /// </summary>
    private void LoadTexts()
    {
        this.label1.Text = Resources.WelcomeStage_Option;
        this.button1.Text = Resources.WelcomeStage_ButtonNew;
        this.button2.Text = Resources.WelcomeStage_ButtonLoad;
        this.button3.Text = Resources.WelcomeStage_ButtonSkip;
        this.StepTitle = Resources.Wizards_StepTitle;
    }


    protected override void Dispose(bool disposing)
    {
        // The components container is disposed only on explicit disposal, not from a finalizer.
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.label1 = new Label();
        this.button1 = new Button();
        this.button2 = new Button();
        this.button3 = new Button();
        base.SuspendLayout();
        this.Description.Text = "";
        this.label1.AutoSize = true;
        this.label1.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 9.75f, global::System.Drawing.FontStyle.Bold);
        this.label1.ImeMode = ImeMode.NoControl;
        this.label1.Location = new global::System.Drawing.Point(201, 46);
        this.label1.Name = "label1";
        this.label1.Size = new global::System.Drawing.Size(469, 130);
        this.label1.TabIndex = 13;
        this.label1.Text = Resources.WelcomeStage_Option;
        this.button1.ImeMode = ImeMode.NoControl;
        this.button1.Location = new global::System.Drawing.Point(111, 170);
        this.button1.Name = "button1";
        this.button1.Size = new global::System.Drawing.Size(305, 225);
        this.button1.TabIndex = 15;
        this.button1.Text = Resources.WelcomeStage_ButtonNew;
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += this.button1_Click;
        this.button2.ImeMode = ImeMode.NoControl;
        this.button2.Location = new global::System.Drawing.Point(111, 15);
        this.button2.Name = "button2";
        this.button2.Size = new global::System.Drawing.Size(305, 225);
        this.button2.TabIndex = 22;
        this.button2.Text = Resources.WelcomeStage_ButtonLoad;
        this.button2.UseVisualStyleBackColor = true;
        this.button2.Click += this.button2_Click;
        this.button3.Enabled = false;
        this.button3.ImeMode = ImeMode.NoControl;
        this.button3.Location = new global::System.Drawing.Point(111, 309);
        this.button3.Name = "button3";
        this.button3.Size = new global::System.Drawing.Size(305, 225);
        this.button3.TabIndex = 46;
        this.button3.Text = Resources.WelcomeStage_ButtonSkip;
        this.button3.UseVisualStyleBackColor = true;
        this.button3.Click += this.button3_Click;
        base.AutoScaleDimensions = new global::System.Drawing.SizeF(12f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.button3);
        base.Controls.Add(this.button2);
        base.Controls.Add(this.button1);
        base.Controls.Add(this.label1);
        base.Name = "WelcomeStep";
        base.Size = new global::System.Drawing.Size(455, 439);
        base.StepDescription = "";
        base.StepTitle = Resources.Wizards_StepTitle;
        base.Controls.SetChildIndex(this.Description, 0);
        base.Controls.SetChildIndex(this.label1, 0);
        base.Controls.SetChildIndex(this.button1, 0);
        base.Controls.SetChildIndex(this.button2, 0);
        base.Controls.SetChildIndex(this.button3, 0);
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    private global::System.ComponentModel.IContainer components;

    private global::System.Windows.Forms.Label label1;

    private global::System.Windows.Forms.Button button1;

    private global::System.Windows.Forms.Button button2;

    private global::System.Windows.Forms.Button button3;
}
