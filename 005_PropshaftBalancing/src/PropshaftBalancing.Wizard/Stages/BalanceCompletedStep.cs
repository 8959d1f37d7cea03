/*
 * Final page of the wizard. It shows one label whose content comes from resources and disposes its
 * designer container with the step.
 */
using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;

namespace PropshaftBalancing.Wizard.Stages;

public class BalanceCompletedStep : BaseStepNoHelp
{
    private IContainer components;
    private Label _externalSupportGraphic;

    public BalanceCompletedStep()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(BalanceCompletedStep));
        _externalSupportGraphic = new Label();
        SuspendLayout();
        // 
        // ExternalSupportGraphic
        // 
        resources.ApplyResources(_externalSupportGraphic, "ExternalSupportGraphic");
        _externalSupportGraphic.Name = "ExternalSupportGraphic";
        // 
        // BalanceCopmletedStep
        // 
        Controls.Add(_externalSupportGraphic);
        Name = "BalanceCopmletedStep";
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(_externalSupportGraphic, 0);
        ResumeLayout(false);
        PerformLayout();
    }
}
