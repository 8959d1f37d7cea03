internal sealed partial class VehicleTypeWizard : TSWizards.BaseWizard,
    IVehicleTypeWizard
{
    /// <summary>
    /// Backing field for SelectedVehicleType. The constructor never sets it, so it keeps its
    /// default until the property is assigned.
    /// </summary>
    private Velbebex.Automotive.VehicleTypeDefinitions.General.VehicleType _defaultVehicleType;
    private readonly Velbebex.Automotive.VehicleTypeDefinitions.General.VehicleCategory _requestedVehicleCategory;
    private readonly Velbebex.VehicleCommunications.IVehicleCommunicationInterfaceDescriptor _requestedCommunicationInterface;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Stores the requested category and communication descriptor. OnLoadSteps later reads them
    /// back through GetCategory and GetCommunicationDescriptor to build the first stage.
    /// </summary>
    public VehicleTypeWizard(
        Velbebex.Automotive.VehicleTypeDefinitions.General.VehicleCategory requestedVehicleCategory,
        Velbebex.VehicleCommunications.IVehicleCommunicationInterfaceDescriptor requestedCommunicationInterface)
    {
        // InitializeComponent only applies resources to controls and does not read the readonly
        // fields, so running it before they are assigned is harmless.
        this.InitializeComponent();
        this._requestedCommunicationInterface = requestedCommunicationInterface;
        this._requestedVehicleCategory = requestedVehicleCategory;
    }

    /// <summary>
    /// Visible tells the forms designer to write this property's value into generated
    /// initialization code.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public Velbebex.Automotive.VehicleTypeDefinitions.General.VehicleType SelectedVehicleType
    {
        get => this._defaultVehicleType;
        set => this._defaultVehicleType = value;
    }

    public Velbebex.Automotive.VehicleTypeDefinitions.General.VehicleCategory GetCategory()
    {
        return this._requestedVehicleCategory;
    }

    public Velbebex.VehicleCommunications.IVehicleCommunicationInterfaceDescriptor GetCommunicationDescriptor()
    {
        return this._requestedCommunicationInterface;
    }

    protected override void OnLoadSteps(System.EventArgs e)
    {
        base.OnLoadSteps(e);

        // These assignments run after InitializeComponent and override any values it applied for
        // the same properties.
        this.ShowIcon = false;
        this.MaximizeBox = false;
        this.Text = string.Empty;

        // If either value is null, no step is added here and FirstStepName is left as the base
        // class set it.
        if (this.GetCategory() != null && this.GetCommunicationDescriptor() != null)
        {
            NoiseVibrationHarshness.Gui.Wizards.Stages.VehicleTypeOrCategoryStage defaultStage = new NoiseVibrationHarshness.Gui.Wizards.Stages.VehicleTypeOrCategoryStage(this.GetCategory(), this.GetCommunicationDescriptor());
            // The same generated name serves as the step's key in AddStep and as FirstStepName, so
            // the wizard opens on this stage.
            string newUniqueStepName = NoiseVibrationHarshness.Gui.Wizards.Stages.VehicleTypeOrCategoryStage.GetNewUniqueStepName();
            this.AddStep(newUniqueStepName, defaultStage);
            this.FirstStepName = newUniqueStepName;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The components container is only present when the designer created components, so it is
        // checked for null first.
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }
}
