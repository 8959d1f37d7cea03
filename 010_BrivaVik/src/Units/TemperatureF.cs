/*
 * Fahrenheit temperature unit base with save ID 'H', whose symbol is the degree character followed
 * by "F"; it creates TemperatureF values.
 */
using System;

namespace BrivaVik.Units
{

	[Serializable]
	public class TemperatureFBase : UnitBase
	{
		public TemperatureFBase () :
			base (
				'H',
				"Temperature",
				TemperatureBase.DegreeChar + "F",
				"Fahrenheit"
		)
		{
		}
		
		public override Unit Create ()
		{
			return new TemperatureF ();
		}
		
		public override Unit Create (double value)
		{
			return new TemperatureF (value);
		}
	}
}
