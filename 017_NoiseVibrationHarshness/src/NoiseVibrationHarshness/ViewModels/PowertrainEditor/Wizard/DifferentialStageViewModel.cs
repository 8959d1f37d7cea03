/*
 * Keeps a wizard stage's four ratio fields in two-way sync with the powertrain's transmission and
 * decides whether the stage should be active. Each edit to a ratio property is written into the
 * transmission just before the property takes the new value. When the transmission's legacy change
 * event fires, its ratios are copied back and the enabled flags are re-announced. The subscription
 * is made in the constructor and removed only by Dispose; until then the transmission holds a
 * reference to this view model and keeps updating it.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard
{
    public sealed partial class DifferentialStageViewModel : ObservableObject, IDisposable
    {
        private readonly IPowertrain powertrain;
        /// <summary>
        /// Cached once, so the event handler, Dispose and the changing hooks all act on the same
        /// transmission the subscription was made on.
        /// </summary>
        private readonly Transmission transmission;
        private readonly VibrationSettings vibrationSettings;
        private readonly AdvancedOptions advancedOptions;

        public DifferentialStageViewModel(IPowertrain powertrain, VibrationSettings vibrationSettings,
            AdvancedOptions advancedOptions)
        {
            this.powertrain = powertrain;
            transmission = powertrain.Transmission;
            this.vibrationSettings = vibrationSettings;
            this.advancedOptions = advancedOptions;
            transmission.TransmissionChangedLegacy += Transmission_TransmissionChanged;
        }

        [ObservableProperty]
        public partial double DifferentialRatio { get; set; }

        [ObservableProperty]
        public partial double TransferRatio { get; set; }

        [ObservableProperty]
        public partial double FinalDriveRatio1To4 { get; set; }

        [ObservableProperty]
        public partial double FinalDriveRatio5To6 { get; set; }

        /// <summary>
        /// Held only in this view model and never written to the transmission; changing it
        /// re-raises the three flags that depend on it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DifferentialRatioEnabled))]
        [NotifyPropertyChangedFor(nameof(FinalDriveRatiosEnabled))]
        [NotifyPropertyChangedFor(nameof(StageIsActive))]
        public partial TachInputType TachometerInputType { get; set; }

        public bool StageIsActive => FinalDriveRatiosEnabled || DifferentialRatioEnabled;

        // the differential ratio turns the engine speed into wheel speed whenever a tachometer is used
        public bool DifferentialRatioEnabled => vibrationSettings.UsingTach;

        /// <summary>
        /// Returns false when the engine's end of the car has no driven axle, whatever the
        /// tachometer setup. For example, a front engine with a drive type that drives no front
        /// wheels fails the first check, and any non-front engine with no driven rear wheels fails
        /// the second. Otherwise it needs a tachometer plus either an input type that does not use
        /// the vehicle communication interface or road-speed calculation turned on.
        /// </summary>
        public bool FinalDriveRatiosEnabled
        {
            get
            {
                if (!transmission.DriveType.FrontWheelsAreDriven() &&
                    powertrain.Engine.Position == EnginePosition.Front)
                {
                    return false;
                }

                if (!transmission.DriveType.RearWheelsAreDriven() &&
                    powertrain.Engine.Position != EnginePosition.Front)
                {
                    return false;
                }

                return vibrationSettings.UsingTach &&
                       (TachometerInputType.DoesNotUseVehicleCommunicationInterface()
                        || advancedOptions.CalculateRoadSpeed);
            }
        }

        public void Dispose()
        {
            transmission.TransmissionChangedLegacy -= Transmission_TransmissionChanged;
        }

        /// <summary>
        /// Assigning the properties runs the changing hooks, which write the same values back into
        /// the transmission. TachometerInputType is re-announced without changing so bindings
        /// re-read it, and FinalDriveRatiosEnabled depends on the drive type, which no attribute on
        /// this class tracks.
        /// </summary>
        private void Transmission_TransmissionChanged(object? sender, EventArgs args)
        {
            DifferentialRatio = transmission.DifferentialRatio;
            TransferRatio = transmission.TransferRatio;
            FinalDriveRatio1To4 = transmission.FinalDriveRatio1to4;
            FinalDriveRatio5To6 = transmission.FinalDriveRatio5to6;
            OnPropertyChanged(nameof(TachometerInputType));
            OnPropertyChanged(nameof(FinalDriveRatiosEnabled));
            OnPropertyChanged(nameof(StageIsActive));
        }

        /// <summary>
        /// The generated setter calls these hooks only when the new value differs from the stored
        /// one, and before the field is updated.
        /// </summary>
        partial void OnDifferentialRatioChanging(double value)
        {
            transmission.DifferentialRatio = value;
        }

        partial void OnTransferRatioChanging(double value)
        {
            transmission.TransferRatio = value;
        }

        partial void OnFinalDriveRatio1To4Changing(double value)
        {
            transmission.FinalDriveRatio1to4 = value;
        }

        partial void OnFinalDriveRatio5To6Changing(double value)
        {
            transmission.FinalDriveRatio5to6 = value;
        }
    }
}
