using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TSWizards;

using NoiseVibrationHarshness.Properties;

internal sealed class EngineInformationStep : BaseStepNoHelp, IMoveToTabNotifier
{
    private IContainer components;

    private Label _promptLabel;
    private Label _description;
    private EngineEditorView _powertrainEditor;

    /// <summary>
    /// Event that is called when this tab wants the main application to move to another tab.
    /// </summary>
    public event Action<NVHTab> MoveToTab;

    /// <summary>
    /// Initializes a new instance of the <see cref="EngineInformationStep"/> class.
    /// </summary>
    /// <param name="vehicleInformation">The engine information.</param>
    public EngineInformationStep(EngineEditorViewModel vehicleInformation)
    {
        InitializeComponent();

        HandleOnLoad();
        _powertrainEditor.DataContext = vehicleInformation;
    }

    /// <summary>
    /// Raises the <see cref="E:MoveToTab" /> event to change the tab seen by the user.
    /// </summary>
    /// <param name="args"></param>
    public void InvokeMoveToTabEvent(NVHTab args)
    {
        MoveToTab?.Invoke(args);
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        InvokeMoveToTabEvent(NVHTab.Record);
    }


    private void HandleOnLoad()
    {
        // Set the prompt text
        _promptLabel.Text = Resources.EngineInformationStage_EnterVehicleEngineInformation;
        // Set Step Title Text
        StepTitle = Resources.Wizards_StepTitle;
        // Set the description text
        _description.Text = Resources.Wizards_PressNextToContinue;
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this._promptLabel = new System.Windows.Forms.Label();
        this._description = new System.Windows.Forms.Label();
        this._powertrainEditor = new EngineEditorView();
        this.SuspendLayout();
        // 
        // _promptLabel
        // 
        this._promptLabel.Location = new System.Drawing.Point(24, 0);
        this._promptLabel.Name = "_promptLabel";
        this._promptLabel.Size = new System.Drawing.Size(280, 22);
        this._promptLabel.TabIndex = 6;
        this._promptLabel.Text = "TBD - Prompt text";
        // 
        // _description
        // 
        this._description.Location = new System.Drawing.Point(24, 22);
        this._description.Name = "_description";
        this._description.Size = new System.Drawing.Size(280, 138);
        this._description.TabIndex = 5;
        // 
        // _powertrainEditor
        // 
        this._powertrainEditor.AutoSize = true;
        this._powertrainEditor.Location = new System.Drawing.Point(310, 135);
        this._powertrainEditor.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        this._powertrainEditor.Name = "_powertrainEditor";
        this._powertrainEditor.TabIndex = 1;
        this._powertrainEditor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // EngineInformationStep
        // 
        this.Controls.Add(this._powertrainEditor);
        this.Controls.Add(this._description);
        this.Controls.Add(this._promptLabel);
        this.Name = "VehicleInformationStage";
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this._promptLabel, 0);
        this.Controls.SetChildIndex(this._description, 0);
        this.Controls.SetChildIndex(this._powertrainEditor, 0);
        this.ResumeLayout(false);

    }

    #endregion
}
