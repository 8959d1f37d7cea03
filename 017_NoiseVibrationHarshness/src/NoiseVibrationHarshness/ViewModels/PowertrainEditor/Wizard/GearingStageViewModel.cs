/*
 * Connects a powertrain's transmission to a wizard step. Gear type and gear count are copied from
 * the transmission when the view model is built and whenever the transmission raises
 * TransmissionChangedLegacy. Edits flow back the other way: gear type is written to the
 * transmission, and gear count grows or trims the shared GearRatios collection. Any change to that
 * collection is passed on as a GearRatios property change.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using CommunityToolkit.Mvvm.ComponentModel;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard
{
	public partial class GearingStageViewModel : ObservableObject
	{
		private readonly Transmission transmission;

		private readonly VibrationSettings vibrationSettings;

		private readonly AdvancedOptions advancedOptions;

		[ObservableProperty]
		private bool isTransmissionGearTypeEditable = true;

		[ObservableProperty]
		private bool isGearCountEditable = true;

		[ObservableProperty]
		private int gearCount;

		[ObservableProperty]
		private bool optionalStageWarningVisible = true;

		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(IsRoadSpeedWarningVisible))]
		private TransmissionGearType transmissionGearType;

		[ObservableProperty]
		[NotifyPropertyChangedFor(nameof(IsVisible))]
		[NotifyPropertyChangedFor(nameof(IsRoadSpeedWarningVisible))]
		private TachInputType tachometerInputType;

		public bool IsRoadSpeedWarningVisible
		{
			get
			{
				// The warning can appear only for gear types whose integer value is 5 or 6. For
				// those, it shows when the tach input fails UsesVehicleCommunicationInterface;
				// otherwise it follows CalculateRoadSpeed.
				if ((int)TransmissionGearType == 5 || (int)TransmissionGearType == 6)
				{
					if (!TachometerInputType.UsesVehicleCommunicationInterface())
					{
						return true;
					}
					return advancedOptions.CalculateRoadSpeed;
				}
				return false;
			}
		}

		public bool IsVisible
		{
			get
			{
				// When DoesNotUseVehicleCommunicationInterface is false, visibility follows
				// CalculateRoadSpeed; otherwise the stage is always shown.
				if (!TachometerInputType.DoesNotUseVehicleCommunicationInterface())
				{
					return advancedOptions.CalculateRoadSpeed;
				}
				return true;
			}
		}

		public ObservableCollection<double> GearRatios => transmission.GearRatios;

		public GearingStageViewModel(IPowertrain powertrain, VibrationSettings vibrationSettings, AdvancedOptions advancedOptions)
		{
			transmission = powertrain.Transmission;
			transmission.TransmissionChangedLegacy += OnTransmissionChanged;
			this.vibrationSettings = vibrationSettings;
			this.advancedOptions = advancedOptions;
			transmission.GearRatios.CollectionChanged += OnGearRatiosChanged;
			// Both handlers run once after subscribing, so the properties start from the
			// transmission's current state. A gear count other than zero also triggers
			// OnGearCountChanged here.
			OnTransmissionChanged(this, EventArgs.Empty);
			OnGearRatiosChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		private void OnTransmissionChanged(object? sender, EventArgs e)
		{
			TransmissionGearType = transmission.GearType;
			GearCount = transmission.GearCount;
		}

		private void OnGearRatiosChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("GearRatios");
		}

		partial void OnGearCountChanged(int value)
		{
			// Missing gears get ratio 1.0 and extra gears are removed from the end. For example,
			// going from 4 to 6 appends two 1.0 entries, and going from 6 to 4 drops the last two.
			// A negative count empties the list.
			while (transmission.GearRatios.Count < value)
			{
				transmission.GearRatios.Add(1.0);
			}
			while (transmission.GearRatios.Count > value)
			{
				transmission.GearRatios.RemoveAt(transmission.GearRatios.Count - 1);
			}
		}

		partial void OnTransmissionGearTypeChanged(TransmissionGearType value)
		{
			// If this write raises TransmissionChangedLegacy, the handler assigns the same value
			// again, which the generated setter ignores.
			transmission.GearType = value;
		}
	}
}
