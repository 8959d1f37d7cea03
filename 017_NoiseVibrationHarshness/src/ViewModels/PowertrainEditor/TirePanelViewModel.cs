/*
 * Holds a tire panel's name and its front and rear tire lengths. The CommunityToolkit source
 * generators turn the partial properties into change-notifying ones and the two methods into
 * commands.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using BrivaVik.Units;
using System;
using System.ComponentModel.DataAnnotations;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor
{
    public partial class TirePanelViewModel : ObservableValidator
    {
        [ObservableProperty]
        public partial String Name { get; set; }
        [Required]
        [ObservableProperty]
        public partial Length? FrontTire { get; set; }
        [Required]
        [ObservableProperty]
        public partial Length? RearTire { get; set; }

        /// <summary>
        /// Running the command re-validates FrontTire against its Required attribute and records
        /// any error for bound controls.
        /// </summary>
        [RelayCommand(CanExecute = nameof(ValidateFrontTire))]
        public void UpdateFrontTire()
        {
            ValidateProperty(FrontTire, nameof(FrontTire));
        }
        [RelayCommand(CanExecute = nameof(ValidateRearTire))]
        public void UpdateRearTire()
        {
            ValidateProperty(RearTire, nameof(RearTire));
        }
    }
}
