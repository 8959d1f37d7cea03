using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

public sealed partial class DrivetrainPanelViewModel
{
    /// <summary>
    /// Enables the ratios the orders need for the drivetrain and the tachometer: the differential ratio whenever a
    /// tachometer gives the engine speed, the transfer ratio for four and all wheel drive, and the final drive
    /// ratio for driven rear wheels when the road speed is not read from the vehicle.
    /// </summary>
    private void DetermineRatios()
    {
        if (transmission is null)
            return;

        var tachInputType = tachController?.TachometerInputType ?? vibrationSettings.TachInputType;
        DifferentialRatioEnabled = vibrationSettings.UsingTach;
        TransferRatioEnabled = DrivetrainType is TransmissionDriveType.FourWheelDrive or TransmissionDriveType.AllWheelDrive;
        FinalDriveRatioRequired = DrivetrainType.RearWheelsAreDriven()
            && (tachInputType.DoesNotUseVehicleCommunicationInterface() || advancedOptions.CalculateRoadSpeed);
    }
}
