/*
 * Runs the tyre-size step of a wizard: two tyre editor views take their data contexts from
 * sub-view-models of a TireStageViewModel, and a checkbox mirrors that model's
 * UpdateRearTireWithFrontTire flag in both directions. The viewModel field is the shared state; it
 * is set in SetupDataBindings and cleared when the control is disposed. Showing the step sets
 * IsStageVisible to true and raises MoveToTab with EngineDefinition, while Back, Next and Finish
 * set it to false again. Next is enabled only while both editors report IsValid.
 */
using System;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;
using QuavoRix;
using TSWizards;

sealed partial class TireStageStep: BaseStepNoHelp, IMoveToTabNotifier
{
    /// <summary>
    /// Raised only through InvokeMoveToTabEvent, which does nothing when no handler is attached.
    /// </summary>
    public event Action<NVHTab> MoveToTab;
    TireStageViewModel viewModel;
    
    public TireStageStep(TireStageViewModel viewModel_)
    {
        InitializeComponent();
        ClearUI();
        SetupDataBindings(viewModel_);
        // Subscribed after SetupDataBindings has set Checked, so the initial value is not written
        // back to the view model.
        myCheckBox.CheckedChanged += myCheckBox_CheckedChanged;
        rearTireEditorView.IsValidChanged += TireEditorView_IsValidChanged;
        frontTireEditorView.IsValidChanged += TireEditorView_IsValidChanged;
        // The Disposed handler detaches from the view model, so it stops calling into a disposed
        // control.
        Disposed += OnDisposed;
    }

    TireStageViewModel GetViewModel()
    {
        return viewModel;
    }

    /// <summary>
    /// Detaches the old model first, so rebinding never leaves two PropertyChanged subscriptions. A
    /// null model just clears the field and the binding source.
    /// </summary>
    void SetupDataBindings(TireStageViewModel newViewModel)
    {
        if (viewModel != null)
        {
            viewModel.PropertyChanged -= viewModel_PropertyChanged;
        }

        viewModel = newViewModel;
        viewModelBindingSource.DataSource = newViewModel;

        if (newViewModel != null)
        {
            // The chained assignment gives both properties the same flag value. For example, true
            // ticks the box and also makes the front editor read-only.
            myCheckBox.Checked = frontTireEditorView.ReadOnly = newViewModel.UpdateRearTireWithFrontTire;
            rearTireEditorView.DataContext = newViewModel.FrontTireEditorViewModel;
            frontTireEditorView.DataContext = newViewModel.RearTireEditorViewModel;
            newViewModel.PropertyChanged += viewModel_PropertyChanged;
        }
    }

    public void InvokeMoveToTabEvent(NVHTab nVHTab)
    {
        // Copying to a local means a handler removed between the null check and the call cannot
        // cause a null invocation.
        var temp = MoveToTab;
        if (temp == null)
            return;

        temp(nVHTab);
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        var viewModel = GetViewModel();
        if (viewModel != null)
            viewModel.IsStageVisible = true;

        InvokeMoveToTabEvent(NVHTab.EngineDefinition);

    }

    protected override void OnBack()
    {
        base.OnBack();

        var viewModel = GetViewModel();
        if (viewModel == null)
            return;
        viewModel.IsStageVisible = false;
    }

    protected override void OnNext()
    {
        base.OnNext();

        var viewModel = GetViewModel();
        if (viewModel == null)
            return;
        viewModel.IsStageVisible = false;
    }

    protected override void OnFinish()
    {
        base.OnFinish();

        var viewModel = GetViewModel();
        if (viewModel == null)
            return;
        viewModel.IsStageVisible = false;
    }

    void ClearUI()
    {
        _promptLabel.Text = Resources.TireStageView_EnterTheTireSize;
        noteLabel.Text = Resources.Wizards_PressNextToContinue;
        myCheckBox.Text = Resources.TireStageView_UseTheSameValueForBothTires;
        StepTitle = Resources.Wizards_StepTitle;
    }

    void myCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        var viewModel = GetViewModel();
        if (viewModel == null)
            return;
        viewModel.UpdateRearTireWithFrontTire = myCheckBox.Checked;
    }

    void TireEditorView_IsValidChanged(object sender, EventArgs e)
    {
        // the step can only be left forward with two valid tyre sizes
        if (Wizard is not null)
        {
            // If the step is not yet hosted in a wizard, no button state is changed.
            Wizard.NextEnabled = rearTireEditorView.IsValid && frontTireEditorView.IsValid;
        }
    }

    void viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (GetViewModel() == null)
            return;

        var propertyName = e.PropertyName;
        // Getting the name from a lambda keeps this comparison correct if the property is renamed.
        var updateRearTireWithFrontTireName = MemberTools<TireStageViewModel>.GetMemberName(i => i.UpdateRearTireWithFrontTire);
        if (propertyName == updateRearTireWithFrontTireName)
        {
            myCheckBox.Checked = viewModel.UpdateRearTireWithFrontTire;
            frontTireEditorView.ReadOnly = viewModel.UpdateRearTireWithFrontTire;
        }
    }
    #region dispose
    void OnDisposed(object sender, EventArgs e)
    {
        var viewModel = GetViewModel();
        if (viewModel == null)
            return;
        viewModel.PropertyChanged -= viewModel_PropertyChanged;
        this.viewModel = null;
    }

    /// <summary>
    /// Disposes the designer container, which holds the error provider and the binding source.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
                components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion dispose
}
