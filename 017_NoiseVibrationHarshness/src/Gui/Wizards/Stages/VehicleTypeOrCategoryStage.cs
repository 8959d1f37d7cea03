/*
 * A wizard step that lists vehicle categories and vehicle types as radio buttons, each button's
 * Tag holding the VehicleCategory or VehicleType it stands for. Whenever the step is shown or a
 * selection changes, ValidateSettings first removes every later step of this class and then, if a
 * category is checked, inserts a fresh stage for that category directly after this one, so the
 * wizard can be drilled down one category level at a time. A checked type is passed to the wizard
 * when it implements IVehicleTypeWizard. Next is enabled only while a button is checked. The step
 * then marks itself as the finish step when it is the wizard's last step.
 */
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Properties;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Collections.Generic;
using Velbebex.VehicleCommunications;
using Velbebex.Windows.Forms;
using TSWizards;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages;

public partial class VehicleTypeOrCategoryStage : BaseStepNoHelp, IMoveToTabNotifier
{
    /// <summary>
    /// Shared by every instance, so each stage inserted during the process gets a distinct step
    /// name. BigInteger means the counter cannot overflow.
    /// </summary>
    private static BigInteger s_uniqueStepIndex = 1;

    /// <summary>
    /// FirstOrDefault on this list decides which button counts as checked, and Count decides
    /// whether auto-selection applies.
    /// </summary>
    private readonly List<RadioButton> _radioButtonsOfVehicleCategoriesOrTypes = [];

    private readonly VehicleCategory _vehicleCategory;

    private readonly IVehicleCommunicationInterfaceDescriptor _vehicleCommunicationInterfaceDescriptor;

    private System.ComponentModel.IContainer? components = null;

    private Label lblSelectAnOptionFromAbove;

    public VehicleTypeOrCategoryStage(VehicleCategory vehicleCategory, IVehicleCommunicationInterfaceDescriptor selectedVehicleCommunicationInterface)
    {
        _vehicleCategory = vehicleCategory;
        _vehicleCommunicationInterfaceDescriptor = selectedVehicleCommunicationInterface;

        // Must run before UpdateStepDescription, because the label it writes to is created here.
        InitializeComponent();

        UpdateStepDescription();

        AddRadioButtonsForCategoriesAndVehicleTypes();
    }

    public event Action<NVHTab>? MoveToTab;

    public VehicleCategory VehicleCategory { get => _vehicleCategory; }
    public IVehicleCommunicationInterfaceDescriptor SelectedVehicleCommunicationInterface { get => _vehicleCommunicationInterfaceDescriptor; }

    /// <summary>
    /// Returns the current counter and then increments it, giving "VehicleTypeOrCategoryStage1",
    /// then "VehicleTypeOrCategoryStage2", and so on.
    /// </summary>
    public static string GetNewUniqueStepName() => $"{nameof(VehicleTypeOrCategoryStage)}{s_uniqueStepIndex++}";

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        MoveToTab?.Invoke(tab);
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        // The order matters: the wizard's steps are rebuilt first, so the finish-step check that
        // follows sees the updated last step.
        InvokeMoveToTabEvent(NVHTab.Setup);

        ValidateSettings();

        MoveToNextStepIfAtLeastOneVehicleConformsToSelectedVehicleCommunicationInterface();

        SetDynamicStepTitle();
    }

    protected override void OnSystemColorsChanged(EventArgs e)
    {
        base.OnSystemColorsChanged(e);

        UpdateColorsOfRadioButtons();
    }

    private void UpdateStepDescription()
    {
        lblSelectAnOptionFromAbove.Text = Resources.VehicleTypeOrCategoryStage_SelectAnOption;
        // Default title. SetDynamicStepTitle replaces it only when the step is hosted in a
        // VehicleTypeWizard form.
        StepTitle = Resources.Wizards_StepTitle;
    }

    private void SetDynamicStepTitle()
    {
        // if this step is on a dialog (and not displayed within the main application window), then change the title
        if (this.GetParentForm() is VehicleTypeWizard)
        {
            StepTitle = Resources.VehicleTypeOrCategoryStage_OnShowStep_Vehicle_Type_Selection_Wizard;
        }
    }

    private void OnRadioButtonMouseDoubleClick(object sender, MouseEventArgs e)
    {
        // A double-click acts like pressing Next, but only when Next is enabled and this is not
        // the finish step, so it never finishes the wizard.
        if (Wizard is not null && Wizard.NextEnabled)
        {
            if (IsFinishStep == false)
            {
                Wizard.MoveNext();
            }
        }
    }

    private void SelectVehicleCategoryOrTypeIfOnlyOneRadioButtonExists()
    {
        // With exactly one option there is nothing to choose, so it is checked automatically. With
        // zero or several options, nothing changes.
        if (_radioButtonsOfVehicleCategoriesOrTypes.Count is 1)
        {
            _radioButtonsOfVehicleCategoriesOrTypes[0].Checked = true;
        }
    }

    private void UpdateColorsOfRadioButtons()
    {
        foreach (RadioButton radioButton in _radioButtonsOfVehicleCategoriesOrTypes)
        {
            // Category buttons use the tab header colours, which visually separates them from type
            // buttons.
            if (radioButton.Tag is VehicleCategory)
            {
                radioButton.BackColor = SystemColors.Control.AdjustBrightness(Statics.TabPageHeaderBackgroundColorBrightnessAdjustment);
                radioButton.ForeColor = SystemColors.ControlText.AdjustBrightness(Statics.TabPageHeaderForegroundColorBrightnessAdjustment);
            }
            else
            {
                radioButton.BackColor = SystemColors.Control.AdjustBrightness(Statics.TabPageBackgroundColorBrightnessAdjustment);
                radioButton.ForeColor = SystemColors.ControlText.AdjustBrightness(Statics.TabPageForegroundColorBrightnessAdjustment);
            }
        }
    }

    private void UpdateWidthsOfRadioButtons()
    {
        int largestWidthOfAnyRadioButton = 0;

        foreach (RadioButton radioButton in _radioButtonsOfVehicleCategoriesOrTypes)
        {
            largestWidthOfAnyRadioButton = Math.Max(largestWidthOfAnyRadioButton, radioButton.Width);
        }

        int margin = 42;
        int radioButtonListMaxWidth = this.GetClientSizeExcludingVisibleScrollbars().Width - margin - margin;

        // Example: a client width of 700 gives a max width of 616 (700 − 42 − 42) and an automatic
        // width of 513 (integer division). A largest button of 300 becomes 513; a largest button
        // of 650 is clamped to 616.
        int automaticWidthUsedForRadioButtons = radioButtonListMaxWidth * 5 / 6;

        int radioButtonListWidth = largestWidthOfAnyRadioButton;

        radioButtonListWidth = Math.Max(radioButtonListWidth, automaticWidthUsedForRadioButtons);

        // ensure the width of the radio button list never exceeds the width of the step
        radioButtonListWidth = Math.Min(radioButtonListMaxWidth, radioButtonListWidth);

        foreach (RadioButton radioButton in _radioButtonsOfVehicleCategoriesOrTypes)
        {
            // AutoSize must be off, or the control would resize itself back to fit its text.
            radioButton.AutoSize = false;
            radioButton.Size = new Size(radioButtonListWidth, radioButton.Height);
            radioButton.Left = margin;
        }
    }

    private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
    {
        RadioButton? checkedRadioButton = _radioButtonsOfVehicleCategoriesOrTypes.FirstOrDefault(a => a.Checked);

        // only react to the radio button that became checked, not to the one that became unchecked
        if (checkedRadioButton is not null && !ReferenceEquals(checkedRadioButton, sender))
        {
            return;
        }

        ValidateSettings();

        MoveToNextStepIfAtLeastOneVehicleConformsToSelectedVehicleCommunicationInterface();
    }

    private void MoveToNextStepIfAtLeastOneVehicleConformsToSelectedVehicleCommunicationInterface()
    {
        if (Wizard is not null)
        {
            // The step name array is ordered from the first step to the last, so Last() is the
            // final step.
            string[] stepNames = Wizard.GetNamesOfFirstStepThroughToLastStep();

            // get the last step in the wizard
            BaseStep lastStepInWizard = Wizard.GetStep(stepNames.Last());

            // when this is the last step, enable the Finish button
            IsFinishStep = ReferenceEquals(this, lastStepInWizard);
        }
    }

    private void ValidateSettings()
    {
        if (Wizard is not null)
        {
            RadioButton? checkedRadioButton = _radioButtonsOfVehicleCategoriesOrTypes.FirstOrDefault(a => a.Checked);
            // Next depends only on whether something is checked, whether that is a category or a
            // type.
            bool moveNext = checkedRadioButton is not null;

            VehicleType? vehicleType = null;
            VehicleCategory? vehicleCategory = null;

            // when a radio button is checked, interrogate its Tag
            if (checkedRadioButton is not null)
            {
                vehicleType = checkedRadioButton.Tag as VehicleType;
                // Only one of these two can be non-null for a given Tag. A category selection
                // leaves vehicleType null, which clears any earlier type on the wizard.
                vehicleCategory = checkedRadioButton.Tag as VehicleCategory;
            }

            // Stale stages are removed before the new one is inserted. Otherwise the new stage
            // would be removed straight away, or old stages for other categories would stay in the
            // wizard.
            RemoveSubsequentVehicleTypeOrCategoryWizardStages(Wizard);

            AddVehicleTypeOrCategoryStageIfNeeded(vehicleCategory, Wizard);

            if (Wizard is IVehicleTypeWizard vehicleTypeWizard)
            {
                vehicleTypeWizard.SelectedVehicleType = vehicleType;
            }

            Wizard.NextEnabled = moveNext;
        }
    }

    private void AddVehicleTypeOrCategoryStageIfNeeded(VehicleCategory? vehicleCategory, BaseWizard wizard)
    {
        if (vehicleCategory is not null)
        {
            VehicleTypeOrCategoryStage vehicleTypeOrCategoryStage = new(vehicleCategory, SelectedVehicleCommunicationInterface);

            string uniqueStepName = GetNewUniqueStepName();
            string currentStepName = wizard.GetStepName(this);

            // The new step is chained right after the current one, so pressing Next opens the
            // chosen category's options.
            wizard.InsertStepAfter(currentStepName, vehicleTypeOrCategoryStage, uniqueStepName);
        }
    }

    private void RemoveSubsequentVehicleTypeOrCategoryWizardStages(BaseWizard wizard)
    {
        string[] stepNames = wizard.GetNamesOfFirstStepThroughToLastStep();

        string currentStepName = wizard.GetStepName(this);

        int indexOfCurrentVehicleTypeOrCategoryStage = stepNames.IndexOf(currentStepName);

        // If this step is not registered in the wizard, nothing is removed.
        if (indexOfCurrentVehicleTypeOrCategoryStage < 0)
        {
            return;
        }

        int indexOfLastStep = stepNames.LastIndex();

        // Walks backwards over the snapshot of step names taken before any removal, so indices
        // into the array stay valid. Steps of other classes after this one are kept, and the walk
        // stops before reaching the current step.
        while (indexOfLastStep > indexOfCurrentVehicleTypeOrCategoryStage)
        {
            string name = stepNames[indexOfLastStep];

            if (wizard.GetStep(name) is VehicleTypeOrCategoryStage)
            {
                wizard.RemoveStepAndRelinkSurroundingSteps(name, true);
            }

            --indexOfLastStep;
        }
    }

    #region Form designer stuff
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lblSelectAnOptionFromAbove = new Label();
        SuspendLayout();
        // 
        // Description
        // 
        Description.Location = new Point(28, 70);
        Description.Margin = new Padding(4, 0, 4, 0);
        Description.Size = new Size(620, 40);
        Description.Text = "";
        // 
        // lblSelectAnOptionFromAbove
        // 
        lblSelectAnOptionFromAbove.AutoSize = true;
        lblSelectAnOptionFromAbove.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
        lblSelectAnOptionFromAbove.ImeMode = ImeMode.NoControl;
        lblSelectAnOptionFromAbove.Location = new Point(38, 120);
        lblSelectAnOptionFromAbove.Margin = new Padding(4, 0, 4, 0);
        lblSelectAnOptionFromAbove.Name = nameof(lblSelectAnOptionFromAbove);
        lblSelectAnOptionFromAbove.Size = new Size(250, 20);
        lblSelectAnOptionFromAbove.TabIndex = 1;
        lblSelectAnOptionFromAbove.Text = Resources.VehicleTypeOrCategoryStage_SelectAnOption;
        // 
        // VehicleTypeOrCategoryStage
        // 
        AutoScaleDimensions = new SizeF(9F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        AutoScroll = true;
        Controls.Add(lblSelectAnOptionFromAbove);
        Margin = new Padding(4, 4, 4, 4);
        Name = nameof(VehicleTypeOrCategoryStage);
        Size = new Size(700, 400);
        StepDescription = "";
        StepTitle = Resources.Wizards_StepTitle;
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(lblSelectAnOptionFromAbove, 0);
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
