using System.Collections.Generic;
using System.Linq;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Settings
{
    public partial class VibrationSettings
    {
        /// <summary>Gets whether the engine speed comes from a tachometer input (not a fixed speed the user gives).</summary>
        public bool UsingTach => TachInputType != NoiseVibrationHarshness.Tach.TachInputType.Static;

        /// <summary>Gets whether the gear meshing orders are calculated (they need the road speed, measured or calculated).</summary>
        public bool CalculateGearMeshing => AdvancedOptions.CalculateRoadSpeed;

        /// <summary>
        /// The display modes, each enabled when the configuration allows it: the combining modes (vector sum, average,
        /// peak) need an interface box with more than one axis.
        /// </summary>
        public IEnumerable<UiDisplayMode> GetAvailableDisplayModes()
        {
            bool hasMultiAxisBoxes = NvhHardwareConfiguration.NvhBoxConfigurations
                .Any(box => box.NvhBoxMode is NvhBoxMode.ThreeAxis or NvhBoxMode.TriAxial);

            foreach (UiDisplayMode mode in UiDisplayMode.GetDisplayModes())
            {
                mode.Enabled = mode.DisplayMode == DisplayMode.SingleAxis || hasMultiAxisBoxes;
                yield return mode;
            }
        }
    }
}
