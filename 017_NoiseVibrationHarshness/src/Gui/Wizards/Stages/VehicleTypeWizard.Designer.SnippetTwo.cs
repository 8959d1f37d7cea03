partial class VehicleTypeWizard
{
    /// <summary>
    /// Applies localized resource values to the inherited wizard controls, then to the form itself.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VehicleTypeWizard));
        this.SuspendLayout();
        // 
        // WizardTop
        // 
        resources.ApplyResources(this.WizardTop, "WizardTop");
        // 
        // Cancel
        // 
        resources.ApplyResources(this.Cancel, "Cancel");
        // 
        // Back
        // 
        resources.ApplyResources(this.Back, "Back");
        // 
        // Next
        // 
        resources.ApplyResources(this.Next, "Next");
        // 
        // PanelStep
        // 
        this.PanelStep.BackColor = System.Drawing.SystemColors.Control;
        resources.ApplyResources(this.PanelStep, "PanelStep");
        // 
        // _helpButton
        // 
        resources.ApplyResources(this._helpButton, "_helpButton");
        // 
        // VehicleTypeWizard
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.MaximizeBox = false;
        this.Name = "IxtevoWizardVehicleType";
        this.ShowIcon = false;
        this.ResumeLayout(false);
    }
}
