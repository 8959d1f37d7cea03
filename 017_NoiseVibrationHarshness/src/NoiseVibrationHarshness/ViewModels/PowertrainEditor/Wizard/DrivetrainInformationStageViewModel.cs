/*
 * Wizard stage for choosing the drive type: the generated ChangeDriveTypeCommand writes the chosen
 * value straight into the powertrain's transmission, cached at construction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;

public partial class DrivetrainInformationStageViewModel : ObservableObject
{
    private readonly Transmission transmission;

    public DrivetrainInformationStageViewModel(IPowertrain powertrain)
    {
        transmission = powertrain.Transmission;
    }

    [RelayCommand]
    private void ChangeDriveType(TransmissionDriveType newDrivetype)
    {
        transmission.DriveType = newDrivetype;
    }
}
