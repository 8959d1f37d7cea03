/*
 * Hosts an ECU data configuration view inside an NvhSetupWizard step and, depending on the view
 * model's selections, inserts or removes follow-up vehicle-selection steps. When the step is
 * shown, it passes itself over in the travel direction unless the tachometer input is Vci; for Vci
 * it raises MoveToTab instead. Validating the step inserts a PduVehicleSelectionStage or a
 * VehicleTypeOrCategoryStage after it, and going back removes such steps. The view model is
 * resolved from the service provider and is disposed with the control.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.Wizards.Stages;
using NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.Views.Tachometer.Wizard;

/// <summary>
/// Wizard step that hosts the EcuDataConfigurationView inside a BaseStepNoHelp.
/// </summary>
public class EcuConfigurationStageView : BaseStepNoHelp, IMoveToTabNotifier
{
    private readonly IServiceProvider _serviceProvider;
    private EcuConfigurationStageViewModel? _dataContext;
    private IContainer? components;
    private Label _promptLabel = default!;
    private BindingSource _bindingSource = default!;
    private System.Windows.Forms.Integration.ElementHost _elementHost = default!;

    public EcuConfigurationStageView(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        InitializeComponent();
        // This must run after InitializeComponent, because the DataContext setter writes to
        // _bindingSource, which is created there.
        DataContext = serviceProvider.GetRequiredService<EcuConfigurationStageViewModel>();
        _promptLabel.Text = Properties.Resources.EcuConfigurationStageView_Prompt;
    }

    public event Action<NVHTab>? MoveToTab;
    public event EventHandler? StageComplete;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public EcuConfigurationStageViewModel? DataContext
    {
        get => _dataContext;
        // With no view model, the binding source gets the type instead, so bindings keep a schema
        // rather than a null source.
        set { _dataContext = value; _bindingSource.DataSource = value ?? (object)typeof(EcuConfigurationStageViewModel); }
    }

    public void InvokeMoveToTabEvent(NVHTab tab) => MoveToTab?.Invoke(tab);

    protected override void OnValidateStep(CancelEventArgs e)
    {
        // The follow-up step is inserted before base validation runs, so it is already linked in
        // when the wizard advances.
        AddFollowingSteps();
        base.OnValidateStep(e);
    }

    protected override void OnBack()
    {
        // Inserted vehicle steps are cleared on Back, so a later forward pass rebuilds them from
        // the current selections.
        if (Wizard is NvhSetupWizard setupWizard)
            RemoveAddedSteps(setupWizard);
        base.OnBack();
    }

    protected override void OnNext()
    {
        // Handlers run before the wizard moves on.
        StageComplete?.Invoke(this, EventArgs.Empty);
        base.OnNext();
    }

    protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        if (DataContext is not null)
        {
            // For any input other than Vci, the wizard moves on in e.Direction, so the step is
            // skipped both forward and backward. The hosted view below is still created.
            if (DataContext.TachometerInputType != TachInputType.Vci)
            {
                Wizard?.MoveStep(e.Direction);
            }
            else
            {
                InvokeMoveToTabEvent(NVHTab.ECUConfigurationWizard);
            }
        }

        // A fresh view is resolved each time the step is shown and is marked as running in the
        // wizard before it is hosted.
        EcuDataConfigurationView vw = _serviceProvider.GetRequiredService<EcuDataConfigurationView>();
        ((NoiseVibrationHarshness.ViewModels.Tachometer.EcuDataConfigurationViewModel)vw.DataContext!).RunningInWizard = true;
        _elementHost.Child = vw;
    }

    private void AddFollowingSteps()
    {
        if (DataContext is null) return;
        if (DataContext.SelectedVci is null) return;
        if (Wizard is not NvhSetupWizard wiz) return;

        string stepName = Wizard.GetStepName(this);
        if (string.IsNullOrEmpty(stepName)) return;

        // Without a vehicle type there is nothing to select, so earlier inserted steps are removed
        // and none is added.
        if (!DataContext.VehicleTypeSelected) { RemoveAddedSteps(wiz); return; }

        if (DataContext.DpduInterfaceSelected)
        {
            // Checking NextStep keeps repeated validation from inserting a duplicate step.
            if (Wizard.GetStep(NextStep) is PduVehicleSelectionStage) return;
            PduVehicleSelectionStage pduStage = new(_serviceProvider);
            wiz.InsertStepAfter(stepName, pduStage, VehicleTypeOrCategoryStage.GetNewUniqueStepName());
            return;
        }

        if (Wizard.GetStep(NextStep) is VehicleTypeOrCategoryStage) return;
        if (wiz.GetVehicleTypes() is null) return;
        VehicleTypeOrCategoryStage vehicleStage = new(wiz.GetVehicleTypes(), DataContext.SelectedVci);
        wiz.InsertStepAfter(stepName, vehicleStage, VehicleTypeOrCategoryStage.GetNewUniqueStepName());
    }

    private void RemoveAddedSteps(NvhSetupWizard setupWizard)
    {
        if (Wizard is null) throw new InvalidOperationException("Wizard is null.");
        // The names are read into an array before the loop, so removing steps does not disturb the
        // iteration. Steps of either type are removed wherever they sit in the wizard.
        string[] names = Wizard.GetNamesOfFirstStepThroughToLastStep();
        for (int x = 0; x < names.Length; x++)
        {
            var stepName = names[x];
            var step = Wizard.GetStep(stepName);
            bool stepAdded = step is VehicleTypeOrCategoryStage ||
                            step is PduVehicleSelectionStage;
            if (stepAdded)
            {
                setupWizard.RemoveStepAndRelinkSurroundingSteps(stepName, true);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DataContext?.Dispose();
            // Setting DataContext to null also points the binding source back at the type.
            DataContext = null;
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Designer

    /// <summary>
    /// The prompt label sits at the top, 26 px tall, with the element host directly below it at
    /// y=26.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        _promptLabel = new Label();
        _elementHost = new System.Windows.Forms.Integration.ElementHost();
        _bindingSource = new BindingSource(components); ((ISupportInitialize)_bindingSource).BeginInit(); SuspendLayout();
        Description.Size = new System.Drawing.Size(536, 31);
        Name = "EcuConfigurationStageView"; Size = new System.Drawing.Size(540, 650);
        Controls.Add(_elementHost); Controls.Add(_promptLabel);
        _promptLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)(0));
        _promptLabel.Location = new System.Drawing.Point(8, 0);
        _promptLabel.Name = "_promptLabel"; _promptLabel.Size = new System.Drawing.Size(532, 26);
        _promptLabel.TabIndex = 5; _promptLabel.Text = "ECU Setup";
        _promptLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        _elementHost.Location = new System.Drawing.Point(8, 26);
        _elementHost.Name = "azo"; _elementHost.Size = new System.Drawing.Size(524, 620); _elementHost.TabIndex = 4;
        _bindingSource.DataSource = typeof(EcuConfigurationStageViewModel);
        Controls.SetChildIndex(_promptLabel, 0);
        Controls.SetChildIndex(_elementHost, 0);
        Controls.SetChildIndex(Description, 0);
        ((ISupportInitialize)_bindingSource).EndInit();
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ResumeLayout(false);
    }

    #endregion
}
