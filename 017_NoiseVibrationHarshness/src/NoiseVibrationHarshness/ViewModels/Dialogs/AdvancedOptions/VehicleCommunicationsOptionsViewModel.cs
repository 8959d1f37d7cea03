/*
 * Holds the vehicle scan interval for an advanced options dialog as an observable property,
 * copying it from and back to the AdvancedOptions settings object resolved from the service
 * provider.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Settings;

namespace NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions
{
    internal sealed partial class VehicleCommunicationsOptionsViewModel : ObservableObject
    {
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// The toolkit generates the property body, so setting ScanInterval raises change
        /// notification for bound views.
        /// </summary>
        [ObservableProperty]
        public partial double ScanInterval { get; set; }

        public VehicleCommunicationsOptionsViewModel(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // Loading in the constructor makes the property start from the stored setting instead
            // of zero.
            LoadScanInterval();
        }

        public void SaveScanInterval()
        {
            var settings = _serviceProvider.GetRequiredService<Settings.AdvancedOptions>();

            // The current value is written as-is; no range check is applied.
            settings.VehicleScanInterval = ScanInterval;
        }

        public void LoadScanInterval()
        {
            var settings = _serviceProvider.GetRequiredService<Settings.AdvancedOptions>();

            ScanInterval = settings.VehicleScanInterval;
        }
    }
}
