using System;

using BrivaVik.Signals;
using BrivaVik.Units;
using BatteryTest.Batteries;
using BatteryTest.Analyser.ExtendedDrop;

namespace BatteryTest.Analyser
{
	/// <summary>
	/// Created by BatteryTestForm to hold all the input data from the user as well as
	/// passing along the voltage and current signals it captured.
	/// </summary>
	public class BatteryTestArgs
	{
		/// <summary>
		/// Holds default values for a retail battery not yet known. The battery rating is set
		/// to BatteryRatingUnit.CCA, battery type is set to the retail type and the temperature
		/// is set to 22. The reference CCA is set through a xml lookup in BatteryTestForm.
		/// </summary>
		public static BatteryTestArgs Default
		{
			get
			{
				// A new instance per call, so callers may change it freely; CaptureTime is the
				// moment of the call and ReferenceCCA comes from the cached setting.
				return new BatteryTestArgs()
				{
					BatteryRatingUnit = BatteryFixtures.GetRatingUnits()[BatteryRatingUnits.CCA],
					BatteryType = BatteryFixtures.PrimaryBattery,
					BatterySystemVoltage = SystemVoltage.V12,
					CurrentTemperature = 22,
					CurrentTemperatureIsInDegreesFahrenheit = false,
					ReferenceCCA = BatteryTestForm.GetCachedIntSetting(),
					CaptureTime = DateTime.Now,
					ExtendedDrop = false,
				};
			}
		}

		DateTime captureTime;
		/// <summary>
		/// Time the values were captured.
		/// </summary>
		public DateTime CaptureTime
		{
			get { return captureTime; }
			set { captureTime = value; }
		}

		Signal batteryVoltage;
		/// <summary>
		/// Signal containing battery voltage data.
		/// </summary>
		public Signal BatteryVoltage
		{
			get { return batteryVoltage; }
			set { batteryVoltage = value; }
		}

		Signal batteryCurrent;
		/// <summary>
		/// Signal containing battery current data.
		/// </summary>
		public Signal BatteryCurrent
		{
			get { return batteryCurrent; }
			set { batteryCurrent = value; }
		}

		/// <summary>
		/// Default does not set this, so it stays null unless assigned.
		/// </summary>
		Signal[] extraVoltage;
		/// <summary>
		/// Signal containing battery voltage from cell 2. It's assumed that the main battery voltage
		/// is always from cell 1.
		/// </summary>
		public Signal[] ExtraVoltage
		{
			get { return extraVoltage; }
			set { extraVoltage = value; }
		}

		bool extendedDrop;
		/// <summary>
		/// Indicates if the extended drop is reached if cranking time is over 20s
		/// </summary>
		public bool ExtendedDrop
		{
			get { return extendedDrop; }
			set { extendedDrop = value; }
		}

		bool currentTemperatureIsFahrenheit;
		/// <summary>
		/// Is true if the current temperature is in Fahrenheit units.
		/// </summary>
		public bool CurrentTemperatureIsInDegreesFahrenheit
		{
			get { return currentTemperatureIsFahrenheit; }
			set { currentTemperatureIsFahrenheit = value; }
		}

		/// <summary>
		/// Is true if the current temperature is in Celsius units.
		/// </summary>
		public bool CurrentTemperatureIsInDegreesCelsius
		{
			get
			{
				// The Fahrenheit flag alone decides the unit; there is no third state.
				return CurrentTemperatureIsInDegreesFahrenheit == false;
			}
		}

		/// <summary>
		/// Converts on read only; the stored value and its unit flag stay as they are.
		/// </summary>
		public double CurrentTemperatureInDegreesCelsius
		{
			get
			{
				if (CurrentTemperatureIsInDegreesFahrenheit == true)
				{
					return UnitConversion.ConvertFahrenheitToCelsius(CurrentTemperature);
				}
				else
				{
					return CurrentTemperature;
				}
			}
		}


		/// <summary>
		/// Converts on read only; the stored value and its unit flag stay as they are.
		/// </summary>
		public double CurrentTemperatureInDegreesFahrenheit
		{
			get
			{
				if (CurrentTemperatureIsInDegreesFahrenheit == true)
				{
					return CurrentTemperature;
				}
				else
				{
					return UnitConversion.ConvertCelsiusToFahrenheit(CurrentTemperature);
				}
			}
		}

		SystemVoltage batterySystemVoltage;
		/// <summary>
		/// The nominal voltage of the battery. Used for a temperature compensation of CCA.
		/// </summary>
		public SystemVoltage BatterySystemVoltage
		{
			get { return batterySystemVoltage; }
			set { batterySystemVoltage = value; }
		}

		Batteries.Battery batteryType;
		/// <summary>
		/// Specifies the type of battery, such as retail, AGM or EFB. Used for a temperature
		/// compensation of CCA.
		/// </summary>
		public Batteries.Battery BatteryType
		{
			get { return batteryType; }
			set { batteryType = value; }
		}

		double currentTemperature;
		/// <summary>
		/// The current temperature in or near the battery. Set by the BatteryTestForm.
		/// </summary>
		public double CurrentTemperature
		{
			get { return currentTemperature; }
			set { currentTemperature = value; }
		}

		int referenceCCA;
		/// <summary>
		/// CCA rating of the battery. Set by the BatteryTestForm, either to an inputted value,
		/// a calculated value or one from the database.
		/// </summary>
		public int ReferenceCCA
		{
			get { return referenceCCA; }
			set { referenceCCA = value; }
		}

		BatteryRatingUnits batteryRatingUnit;
		/// <summary>
		/// Specifies if the reference CCA is in CCA units, MCA units or is calculated from
		/// an Ah rating.
		/// </summary>
		public BatteryRatingUnits BatteryRatingUnit
		{
			get { return batteryRatingUnit; }
			set { batteryRatingUnit = value; }
		}

		/// <summary>
		/// Changes the units of the temperature from Celsius to Fahrenheit or the other way around
		/// depending on the value that is set to changeToDegreesFahrenheit.
		/// </summary>
		/// <param name="changeToDegreesFahrenheit">If true then the units will change from Celsius to degrees
		/// Fahrenheit and vice versa.</param>
		/// <returns>Return true if they change is actually made. If it is already in the wanted units
		/// it will return false.</returns>
		public bool ChangeUnitsOfCurrentTemperature(bool changeToDegreesFahrenheit)
		{
			// Calling twice with the same argument converts once; the second call returns false.
			// Repeated round trips may drift slightly in floating point.
			if (changeToDegreesFahrenheit == true)
			{
				if (CurrentTemperatureIsInDegreesCelsius == true)
				{
					CurrentTemperatureIsInDegreesFahrenheit = true;
					CurrentTemperature = UnitConversion.ConvertCelsiusToFahrenheit(CurrentTemperature);
					return true;
				}
			}
			else
			{
				if (CurrentTemperatureIsInDegreesFahrenheit == true)
				{
					CurrentTemperatureIsInDegreesFahrenheit = false;
					CurrentTemperature = UnitConversion.ConvertFahrenheitToCelsius(CurrentTemperature);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// signalS and signal are the same object, so unwrapping and truncation act on the caller's
		/// signal. Everything from the first sample equal to 0x2B to the end is passed to
		/// TruncateRight; with no such sample nothing is truncated.
		/// </summary>
		private static SignalF ToSignalF(Signal signal)
		{
		  if (signal is SignalS)
		  {
				var signalS = (SignalS)signal;
				signalS.UnwrapC();

				var start = 0;
				for (; start < signal.Length; ++start)
				{
					if (signalS.Data[start] == 0x2B) // '+'
					{
						signal.TruncateRight(signalS.Length - start);
						break;
					}
				}
		  }

			return SignalF.Convert(signal);
		}

		/// <summary>
		/// As ToSignalF, then inverts the signal when the midpoint of its Y range is negative, e.g.
		/// a range of -10 to 2 has midpoint -4 and is inverted. The check uses the range, not the
		/// data.
		/// </summary>
		private static SignalF ToSignalFAbs(Signal signal)
		{
		  if (signal is SignalS)
		  {
				var signalS = (SignalS)signal;
				signalS.UnwrapC();

				var start = 0;
				for (; start < signal.Length; ++start)
				{
					if (signalS.Data[start] == 0x2B) // '+'
					{
						signal.TruncateRight(signalS.Length - start);
						break;
					}
				}

				if (((signalS.RangeY.Low + signalS.RangeY.High) / 2) < 0)
					signal.Invert();
		  }

			return SignalF.Convert(signal);
		}
	}
}
