/*
 * A wizard step that keeps the base interface-selection behaviour and, each time it is shown,
 * tells subscribers to switch to the record-and-analyze tab. Subscribers attach through the
 * MoveToTab event, whose handler list is updated without locks. The notification is raised only
 * after the base class has handled the show.
 */
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Common.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Gui;

sealed class ChannelSelectionStage : MelnoZa.Common.WizardSteps.InterfaceSelectionStage, IMoveToTabNotifier
{
    Action<NVHTab> m_MoveToTab;
    private IContainer components;

    public event Action<NVHTab> MoveToTab
    {
        // Retries until no other thread changed the handler list between the read and the swap, so
        // concurrent subscriptions are not lost.
        add { Action<NVHTab> oldHandler, assumed; oldHandler = m_MoveToTab; do { assumed = oldHandler; oldHandler = Interlocked.CompareExchange(ref m_MoveToTab, (Action<NVHTab>)Delegate.Combine(assumed, value), assumed); } while (oldHandler != assumed); }
        // Same retry loop for unsubscribing; removing a handler that was never added leaves the
        // list unchanged.
        remove { Action<NVHTab> oldHandler, assumed; oldHandler = m_MoveToTab; do { assumed = oldHandler; oldHandler = Interlocked.CompareExchange(ref m_MoveToTab, (Action<NVHTab>)Delegate.Remove(assumed, value), assumed); } while (oldHandler != assumed); }
    }

    public void InvokeMoveToTabEvent(NVHTab tabName)
    {
        // Reads the field once into a local, so a handler removed on another thread after the null
        // check cannot lead to a null invocation.
        Action<NVHTab> moveToTab = this.m_MoveToTab;
        if (moveToTab == null)
            return;
        moveToTab(tabName);
    }

    protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        this.InvokeMoveToTabEvent(NVHTab.RecordAndAnalyze);
    }

    public ChannelSelectionStage(Func<bool> aIsAp, IEnumerable<ScopeChannelIndex> knsViewChannels, Func<bool> aIsPref)
        : base(aIsAp, knsViewChannels, aIsPref)
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.SuspendLayout();
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Name = "InterfaceSelectionStage";
        this.ResumeLayout(false);
    }
}
