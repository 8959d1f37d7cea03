/*
 * Embeds the WPF powertrain editor in a Windows Forms control and resolves the editor, the shared
 * powertrain, settings and wizard steps from the service provider. XML load and save, and
 * selecting a car, all act on the IPowertrain resolved from services. TabChanged makes the editor
 * load pulleys on entering the setup tab and save them on leaving it. GetWizardStages subscribes
 * the gearing step to the tach controller, and DisposeWizardStages undoes that subscription.
 */
using System.ComponentModel;
using System.Xml;

using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Wizards.PowertrainEditor;

namespace NoiseVibrationHarshness.Views.PowertrainEditor;

public class PanelPowertrainEditorViewHost : UserControl, IPowertrainEditor
{
    private readonly System.ComponentModel.IContainer? components;
    private IServiceProvider services;
    private PanelPowertrainEditorView? panelPowertrainEditorView;
    private GearingStageStep? gearingStageStep;
    private System.Windows.Forms.Integration.ElementHost elementHostEditor;
    private ITachController? tachController;

    string IPowertrainEditor.Name
    {
        get => Name;
        set => Name = value;
    }

    public PanelPowertrainEditorViewHost(IServiceProvider services)
    {
        ArgumentNullException.ThrowIfNull(services);
        InitializeComponent();
        // InitializeComponent must run first because it creates elementHostEditor; the resolved
        // view becomes both the host's child and the field TabChanged later uses.
        _ = elementHostEditor.Child = panelPowertrainEditorView = services.GetRequiredService<PanelPowertrainEditorView>();                
        Dock = DockStyle.Fill;
        this.services = services;
    }

    private void InitializeComponent()
    {
        elementHostEditor = new System.Windows.Forms.Integration.ElementHost();
        SuspendLayout();
        
        elementHostEditor.Dock = DockStyle.Fill;
        elementHostEditor.Location = new Point(0, 0);
        elementHostEditor.Name = "elementHostRotationProfile";
        elementHostEditor.Size = new Size(505, 244);
        elementHostEditor.TabIndex = 0;
        Controls.Add(elementHostEditor);
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        Name = nameof(PanelPowertrainEditorViewHost);
        ResumeLayout(false);
    }

    public void LoadFromXml(XmlNode customSettingsNode)
    {
        // The search matches descendants at any depth, and only the first match is read; with no
        // match the powertrain is left unchanged.
        XmlNodeList? vs = customSettingsNode.SelectNodes(".//PowertrainEditor");
        if (vs != null)
        {
            XmlElement? xml = vs.Count > 0 ? vs[0] as XmlElement : null;
            if (xml != null)
            {
                services.GetRequiredService<IPowertrain>().ReadXml(xml, services.GetRequiredService<VibrationSettings>().TireCorrectionFactorLookup);
            }
        }            
    }

    public void SaveXml(XmlWriter writer)
    {
        services.GetRequiredService<IPowertrain>().WriteXml(writer);
    }

    public void SelectPowertrain(IPowertrain car)
    {
        // The car's data is copied into the powertrain from services, and car itself is not kept.
        services.GetRequiredService<IPowertrain>().CopyFrom(car);
    }

    public void DisposeWizardStages()
    {
        // Unsubscribing needs the controller recorded by GetWizardStages; clearing the step
        // afterwards makes later calls do nothing.
        if (tachController != null)
        {
            gearingStageStep?.UnsubscribeFromTach(tachController);
        }
        gearingStageStep = null;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        panelPowertrainEditorView = null;
        // After disposal services is null, so no method that resolves services may be called.
        services = null!;
        base.Dispose(disposing);
    }

    /// <summary>
    /// Steps are returned in wizard order: engine, drivetrain, differential, gearing, tire. Only
    /// the engine and tire steps receive moveToTab.
    /// </summary>
    public IEnumerable<TSWizards.BaseStep> GetWizardStages(Action<NVHTab> moveToTab, ITachController controller)
    {
        List<TSWizards.BaseStep> settingsPages = new();
        tachController = controller;
        EngineInformationStep engineInformationStep = services.GetRequiredService<EngineInformationStep>();
        engineInformationStep.MoveToTab += moveToTab;
        settingsPages.Add(engineInformationStep);
        settingsPages.Add(services.GetRequiredService<DrivetrainInformationStep>());
        settingsPages.Add(services.GetRequiredService<DifferentialStageView>());
        GearingStageStep gearingStep = services.GetRequiredService<GearingStageStep>();
        gearingStep.SubscribeToTach(tachController);
        gearingStageStep = gearingStep;
        settingsPages.Add(gearingStep);
        TireStageStep tireStageStep = services.GetRequiredService<TireStageStep>();
        tireStageStep.MoveToTab += moveToTab;
        settingsPages.Add(tireStageStep);
        return settingsPages;
    }

    public void TabChanged(NVHTab oldTab, NVHTab newTab)
    {
        // For example, SETUP to another tab saves pulleys, any tab to SETUP loads them, and a
        // switch between two non-setup tabs does nothing.
        if (newTab == NVHTab.SETUP)
        {
            panelPowertrainEditorView?.ActivateEnginePanels();
        }
        else if (oldTab == NVHTab.SETUP)
        {
            panelPowertrainEditorView?.DeactivateEnginePanels();
        }
    }
}
