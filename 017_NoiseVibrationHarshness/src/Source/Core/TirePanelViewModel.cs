/*
 * Keeps the text form of a powertrain's front and rear tire sizes in sync with the tires
 * themselves. A validated size string is turned into a diameter display string, parsed into a Tire
 * and written back to the powertrain, while the powertrain's TireChanged events flow back into the
 * strings. A single-size switch copies the front tire onto the rear and keeps a backup for
 * restoring it. CorrectionFactor reads and writes the correction of whichever axle the drive type
 * drives. Dispose unhooks both event handlers.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using MelnoZa.Common.Settings;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Windows.ComponentModel.DataAnnotations;
using SettingChangedEventArgs = MelnoZa.Common.Settings.SettingChangedEventArgs;
namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor
{
	public sealed partial class TirePanelViewModel : ObservableValidator, IDisposable
	{
		/// <summary>
		/// The fields are set before the properties because assigning FrontTire and RearTire runs
		/// their change hooks, which parse the strings and write new Tire objects back through
		/// _powertrain and _vibrationSettings.
		/// </summary>
		public TirePanelViewModel(VibrationSettings vibrationSettings, IPowertrain powertrain, IOemFeatures oemFeatures)
		{
			_powertrain = powertrain;
			_transmission = powertrain.Transmission;
			_vibrationSettings = vibrationSettings;
			_rearTireBackup = powertrain.RearTire;
			_databaseEntry = oemFeatures.UseAdvancedPowertrainEditor;
			UseSingleTireSize = powertrain.FrontTire == powertrain.RearTire;

			FrontTire = powertrain.FrontTire.ToString();
			RearTire = powertrain.RearTire.ToString();
			FrontTireDiameter = FormatDiameter(FrontTire);
			RearTireDiameter = FormatDiameter(RearTire);
			// The handlers are attached only after the initial assignments, so OnTireChanged does
			// not react to the tire writes made during construction.
			powertrain.TireChanged += OnTireChanged;
			_transmission.SettingChanged += OnTransmissionSettingChanged;
		}

		#region Fields
		private static readonly char[] SplitChars = ['\\', '/'];
		private static readonly CompositeFormat TireDiameterFormat = CompositeFormat.Parse(Resources.TireDiameterFormat);
		private IPowertrain? _powertrain;
		private Transmission? _transmission;
		private VibrationSettings? _vibrationSettings;
		private bool _isDisposed;
		private readonly bool _databaseEntry;

		#region Tire Diameter
		/// <summary>
		/// Set the front tire diameter and update the <see cref="FrontTireDiameter"/>
		/// string automatically.
		/// </summary>
		[ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessageResourceType = typeof(Resources),
		ErrorMessageResourceName = nameof(Resources.FrontTireRequired))]
		[TireSize]
		string? _frontTire;
		[ObservableProperty, NotifyPropertyChangedFor(nameof(CorrectionFactor))]
		private bool _useSingleTireSize;

		/// <summary>
		/// Set the rear tire diameter and update the <see cref="RearTireDiameter"/> 
		/// string automatically.
		/// </summary>
		[ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessageResourceType = typeof(Resources),
		ErrorMessageResourceName = nameof(Resources.RearTireRequired))]
		[TireSize]
		string? _rearTire;
		/// <summary>
		/// Chooses the axle on each access: the rear tire when the drive type drives the rear
		/// wheels, otherwise the front tire.
		/// </summary>
		public double CorrectionFactor
		{
			get
			{
				return (_powertrain.Transmission.DriveType.RearWheelsAreDriven()) ? _powertrain.RearTire.TireCorrection : _powertrain.FrontTire.TireCorrection;
			}
			// Writes only when the value differs, but always raises the change notification.
			set
			{
				if (_powertrain.Transmission.DriveType.RearWheelsAreDriven())
				{
					if (_powertrain.RearTire.TireCorrection != value)
					{
						_powertrain.RearTire.TireCorrection = value;
					}
				}
				else if (_powertrain.FrontTire.TireCorrection != value)
				{
					_powertrain.FrontTire.TireCorrection = value;
				}

				OnPropertyChanged(nameof(CorrectionFactor));
			}
		}
		[ObservableProperty]
		private string _frontTireDiameter;
		[ObservableProperty]
		private string _rearTireDiameter;
		private Tire? _rearTireBackup;
		#endregion Tire Diameter
		#endregion Fields
		public bool DatabaseEntry => _databaseEntry;
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Sizes without a quote are width/aspect/rim, split on '/' or '\'. For "205/55/16", 205 ×
		/// 55 / 100 = 112.75 mm sidewall, × 2 = 225.5 mm, / 25.4 ≈ 8.878 in, + 16 = 24.878, which
		/// rounds to 24.88.
		/// </summary>
		private static string FormatDiameter(string dim)
		{
			// If it is already in decimal format it can just be returned
			if (dim.Contains('"'))
			{
				return string.Format(
				  null, TireDiameterFormat,
				  dim.Trim('"'));
			}
			var parts = dim.Split(SplitChars);
			var temp = decimal.Parse(parts[0], NumberFormatInfo.InvariantInfo) *
			decimal.Parse(parts[1], NumberFormatInfo.InvariantInfo) / 100 * 2 / 25.4m +
			decimal.Parse(parts[2], NumberFormatInfo.InvariantInfo);
			return string.Format(null, TireDiameterFormat,
			decimal.Round(temp, 2));
		}
		/// <summary>
		/// Only FrontTire and RearTire events are handled. Assigning the string re-enters the
		/// matching change hook, and the single-size flag is then recomputed from the two strings.
		/// </summary>
		private void OnTireChanged(object? sender, PowertrainChangedEventArgs e)
		{
			string name = e.PropertyName;
			if (name != nameof(_powertrain.FrontTire))
			{
				if (name != nameof(_powertrain.RearTire))
				{
					return;
				}
				RearTire = _powertrain.RearTire.ToString();
			}
			else
			{
				FrontTire = _powertrain.FrontTire.ToString();
			}
			UseSingleTireSize = FrontTire == RearTire;
		}
		/// <summary>
		/// Unquoted input such as "205/55/16" builds a Tire from width, aspect and a double rim.
		/// Quoted input is read as a plain diameter. Callers reach this only after validation has
		/// passed, so the parsing assumes well-formed text.
		/// </summary>
		private void UpdateTire(bool front, string tire)
		{
			Tire newTire;
			// Determine if is a formatted or unformatted dimension
			if (!tire.Contains('"'))
			{
				var dims = tire.Split(SplitChars);
				newTire = new(int.Parse(dims[0], NumberFormatInfo.InvariantInfo),
				  int.Parse(dims[1], NumberFormatInfo.InvariantInfo),
				  double.Parse(dims[2], NumberFormatInfo.InvariantInfo),
				  _vibrationSettings.TireCorrectionFactorLookup);
			}
			else
			{
				newTire = new(
				  double.Parse(tire.Trim('"'), NumberFormatInfo.InvariantInfo),
				  _vibrationSettings.TireCorrectionFactorLookup);
			}
			// Update using the new tire
			if (front)
				_powertrain.FrontTire = newTire;
			else
				_powertrain.RearTire = newTire;
			OnPropertyChanged(nameof(CorrectionFactor)); // Trigger Correction factor update
		}
		private void OnTransmissionSettingChanged(object? sender, SettingChangedEventArgs e)
		{
			if (e.SettingName == nameof(Transmission.DriveType)) OnPropertyChanged(nameof(CorrectionFactor)); // the driven wheels follow the drive type
		}
		/// <summary>
		/// The _isDisposed guard makes repeated calls do nothing. Clearing the references
		/// afterwards means other members must not be used after disposal.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (_isDisposed) return;
			if (disposing)
			{
				_powertrain.TireChanged -= OnTireChanged;
				_powertrain = null;
				_transmission.SettingChanged -= OnTransmissionSettingChanged;
				_transmission = null;
				_vibrationSettings = null;
			}
			_isDisposed = true;
		}
		#region Observable Code
		/// <summary>
		/// The rear tire is saved before it is overwritten, so turning the option off restores the
		/// previous rear tire rather than keeping a copy of the front one.
		/// </summary>
		partial void OnUseSingleTireSizeChanged(bool value)
		{
			if (UseSingleTireSize)
			{
				_rearTireBackup = _powertrain.RearTire;
				_powertrain.RearTire = _powertrain.FrontTire;
			}
			else
			{
				_powertrain.RearTire = _rearTireBackup;
			}
		}
		/// <summary>
		/// Returns early while FrontTire has validation errors, so invalid text never reaches
		/// FormatDiameter or UpdateTire. With a single size, copying to RearTire runs
		/// OnRearTireChanged, which updates the rear tire as well.
		/// </summary>
		partial void OnFrontTireChanged(string? value)
		{
			if (HasErrors && GetErrors(nameof(FrontTire)).Any())
				return;
			FrontTireDiameter = FormatDiameter(FrontTire);
			UpdateTire(true, value);
			if (UseSingleTireSize)
				RearTire = FrontTire;
		}
		/// <summary>
		/// Returns early on validation errors in the same way as the front tire, but makes no copy
		/// back to the front.
		/// </summary>
		partial void OnRearTireChanged(string? value)
		{
			if (HasErrors && GetErrors(nameof(RearTire)).Any())
				return;
			RearTireDiameter = FormatDiameter(RearTire);
			UpdateTire(false, value);
		}
		#endregion Observable Code
	}
}
