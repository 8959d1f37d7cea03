/*
 * Describes what a features lookup behaviour exposes: read-only defaults, helper objects for
 * calibration and extra locations, feature switches and the OEM variant.
 */
using Velbebex.Devices;

namespace MelnoZa.Common.Interfaces
{
    public interface IFeaturesLookupBehaviour
    {
        IAdditionalLocationsLookup AdditionalLocationsLookup { get; }

        string DefaultAccelerometer { get; }

        double DefaultTyreCorrection { get; }

        bool IsUsingBasicDatabaseUserControl { get; }

        ICalibrationCalculation CalibrationCalculation { get; }

        bool EnableNvhWizard { get; }

        bool CalculateRoadSpeed { get; }
        OemType Variant { get; }
    }
}
