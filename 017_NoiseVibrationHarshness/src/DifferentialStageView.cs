/*
 * Wizard step that edits a differential stage view model's ratios: the designer's NumericUpDowns
 * bind to its properties through bindingSource1, and the model's enabled flags decide which label
 * and input pairs are visible. The constructor builds the controls, swaps in localized texts, then
 * attaches the model. Visibility is set when the step is shown and again on each PropertyChanged
 * for either flag. If the stage is inactive, showing the step asks the wizard to move on.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using QuavoRix;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;
using TSWizards;

internal sealed partial class DifferentialStageView : BaseStepNoHelp, IDifferentialStageView
{
    /// <summary>
    /// Model whose PropertyChanged this view subscribes to; it is cleared on disposal, after which
    /// the handlers do nothing.
    /// </summary>
    private DifferentialStageViewModel? _viewModel;

    public DifferentialStageView(DifferentialStageViewModel viewModel)
    {
        // Must run first, because the localized texts and the model binding both target controls
        // created here.
        this.InitializeComponent();
        ApplyLocalizedTexts();
        SetViewModel(viewModel);
        Disposed += OnDisposed;
    }

    private DifferentialStageViewModel? ViewModel => _viewModel;

    /// <summary>
    /// Detaches the previous model before attaching the new one, so an old model cannot keep
    /// calling into this view. The binding source then reads and writes the new model's ratio
    /// properties.
    /// </summary>
    public void SetViewModel(DifferentialStageViewModel viewModel)
    {
        // Unsubscribe existing handler if present
        if (_viewModel is not null)
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;

        _viewModel = viewModel;
        bindingSource1.DataSource = viewModel;

        if (viewModel is not null)
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    /// <summary>
    /// Passes the tachometer input type to the model; it is ignored while no model is set.
    /// </summary>
    public void OnTachInputTypeChanged(TachInputType type)
    {
        DifferentialStageViewModel? vm = ViewModel;
        if (vm is null) return;
        vm.TachometerInputType = type;
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        if (ViewModel is null) return;
        // Moving in e.Direction skips an inactive stage whether the user pressed Back or Next.
        if (!ViewModel.StageIsActive)
        {
            BaseWizard? wizard = Wizard;
            if (wizard is not null)
                wizard.MoveStep(e.Direction, null);
        }

        _differentialRatioLabel.Visible =
        _differentialRatioNumericUpDown.Visible = ViewModel.DifferentialRatioEnabled;

        _finalDriveRatioLabel.Visible =
        _1sto4thLabel.Visible =
        _5thto6thLabel.Visible =
        _finalDriveRatioNumericUpDown.Visible =
        _firstToFourthNumericUpDown.Visible = ViewModel.FinalDriveRatiosEnabled;
    }

    private void ApplyLocalizedTexts()
    {
        _promptLabel.Text = Resources.DifferentialStageView_EnterTheDifferentialRatio;
        _5thto6thLabel.Text = Resources.DifferentialStageView_GearRatioFifthToSixth;
        _next_step_pressing_label.Text = Resources.Wizards_PressNextToContinue;
        _differentialRatioLabel.Text = Resources.DifferentialStageView_DifferentialRatio;
        _1sto4thLabel.Text = Resources.DifferentialStageView_GearRatioFirstToFourth;
        _finalDriveRatioLabel.Text = Resources.DifferentialStageView_FinalDriveRatio;
        StepTitle = Resources.Wizards_StepTitle;
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (ViewModel is null)
            return;
        // Comparing against member-expression names keeps the check correct if the flag is
        // renamed.
        if (e.PropertyName == MemberTools<DifferentialStageViewModel>.GetMemberName(stv => stv.FinalDriveRatiosEnabled))
        {
            _finalDriveRatioLabel.Visible =
            _1sto4thLabel.Visible =
            _5thto6thLabel.Visible =
            _finalDriveRatioNumericUpDown.Visible =
            _firstToFourthNumericUpDown.Visible = ViewModel.FinalDriveRatiosEnabled;
            return;
        }
        if (e.PropertyName == MemberTools<DifferentialStageViewModel>.GetMemberName(stv => stv.DifferentialRatioEnabled))
        {
            Label _differentialRatioLabel = this._differentialRatioLabel;
            _differentialRatioLabel.Visible =
            this._differentialRatioNumericUpDown.Visible = ViewModel.DifferentialRatioEnabled;
        }
    }

    /// <summary>
    /// Unsubscribing stops the model from holding a reference to a disposed view.
    /// </summary>
    private void OnDisposed(object? sender, EventArgs e)
    {
        if (_viewModel is not null)
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;

        _viewModel = null;
    }
}
