using System.Collections.Generic;
using System.Xml;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using TSWizards;

namespace NoiseVibrationHarshness.Views.PowertrainEditor
{
    /// <summary>
    /// Defines the common interface for all powertrain editors.
    /// </summary>
    public interface IPowertrainEditor
    {
        /// <summary>
        /// Gets the name of the <see cref="IPowertrainEditor"/> provider. For example: "Internal Combustion Engine" or "Electric Motor".
        /// </summary>
        string Name { get; set; }

        bool Enabled { get; set; }

        void SelectPowertrain(IPowertrain car);
        /// <summary>
        /// moveToTab lets a returned stage ask for the analyser to switch to another tab.
        /// </summary>
        IEnumerable<BaseStep> GetWizardStages(System.Action<NVHTab> moveToTab, ITachController controller);
        void LoadFromXml(XmlNode customSettingsNode);
        void SaveXml(XmlWriter writer);
        /// <summary>
        /// Counterpart to GetWizardStages for releasing the stages it handed out.
        /// </summary>
        void DisposeWizardStages();

        /// <summary>
        /// Called when the analyser environment tab is changed.
        /// </summary>
        /// <param name="oldTab">The tab that the analysis environment is moving from.</param>
        /// <param name="newTab">The tab that the analyser environment is moving toward.</param>
        void TabChanged(NVHTab oldTab, NVHTab newTab);
    }
}
