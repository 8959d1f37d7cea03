/*
 * Exposes one tire of a powertrain, front or rear, for editing, and shows its diameter as text in
 * millimetres or inches depending on the measurement option. The view model reloads its tire from
 * the powertrain whenever the powertrain raises TireChanged. When correction factor lookup is off,
 * a tire assigned here takes over the previous tire's correction and is written back to the
 * powertrain.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using System;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor
{
	public partial class TireEditorViewModel : ObservableObject
	{
		public TireEditorViewModel(IPowertrain powertrain, VibrationSettings settings)
		{
			m_CorrectionFactors = settings.TireCorrectionFactorLookup;
			m_Powertrain = powertrain;
			m_Powertrain.TireChanged += On_TireChanged;
			// IsRearTire is still false at this point, so this first sync loads the front tire.
			On_TireChanged(this, EventArgs.Empty);
		}

		internal TireEditorViewModel(IPowertrain powertrain, VibrationSettings settings, bool isRear)
			: this(powertrain, settings)
		{
			IsRearTire = isRear;
			// Clearing the tire first means neither sync step sees two non-null tires, so the
			// front tire's correction is not copied onto the rear tire and the rear tire is not
			// written back.
			Tire = null;
			On_TireChanged(this, EventArgs.Empty);
		}

		[ObservableProperty, NotifyPropertyChangedFor(nameof(DiameterText))]
		public partial Tire Tire { get; set; }
		public bool IsRearTire { get; set; }
		public string DiameterText => GetDiameterText(Tire);

		#region Private

		private const double MILIMETER_TO_INCH_FACTOR = 1.0 / 25.4;

		private readonly TireCorrectionFactorsLookup m_CorrectionFactors;
		private readonly IPowertrain m_Powertrain;

		#endregion
		#region Static methods

		private static string GetDiameterText(Tire tire)
		{
			if (tire == null)
			{
				return String.Empty;
			}
			var diameter = tire.Diameter;
			var uom = "mm";
			if (Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().MeasurementSystemValue == MeasurementSystems.Imperial)
			{
				// For example, 660 mm becomes 25.984 in with the three-decimal format.
				diameter = diameter * MILIMETER_TO_INCH_FACTOR;
				uom = "in";
			}
			return $"{Resources.TireEditorViewModel_Diameter} {diameter:F3} {uom}";
		}

		#endregion
		#region Private methods

		private void On_TireChanged(object sender, EventArgs e)
		{
			Tire = IsRearTire ? m_Powertrain.RearTire : m_Powertrain.FrontTire;
		}

		partial void OnTireChanged(Tire oldValue, Tire newValue)
		{
			if (m_CorrectionFactors.IsEnabled)
			{
				return;
			}
			if (oldValue != null
				&& newValue != null)
			{
				newValue.TireCorrection = oldValue.TireCorrection;
				if (IsRearTire)
				{
					m_Powertrain.RearTire = newValue;
				}
				else
				{
					m_Powertrain.FrontTire = newValue;
				}
			}
		}
		#endregion
	}
}
