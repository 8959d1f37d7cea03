/*
 * Descriptor for capacitance with symbol F, listing its SI dimensions s⁴·A²/(m²·kg) as base units
 * and charge over voltage as the preferred derived form; Create builds Capacitance values.
 */
using System;


namespace BrivaVik.Units
{

	[Serializable]
	internal sealed class CapacitanceBase : SIDerivedUnitBase
	{

		public CapacitanceBase()
			:	base( 'F', "Farad", "Farads", "C" )
		{
			this.mulBaseUnit = new SIBaseUnitBase[]{
				StaticUnits.Time,
				StaticUnits.Time,
				StaticUnits.Time,
				StaticUnits.Time,
				StaticUnits.Current,
				StaticUnits.Current
			};

			// Preferred derived form: one charge divided by one voltage.
			this.mulPrefUnit = new SIUnitBase[]{
				StaticUnits.ElectricCharge
			};

			this.divPrefUnit = new SIUnitBase[]{
				StaticUnits.Voltage
			};

			this.divBaseUnit = new SIBaseUnitBase[]{
				StaticUnits.Length,
				StaticUnits.Length,
				StaticUnits.Mass
			};
		}
		
		public override Unit Create()
		{
			return new Capacitance();
		}
	
		public override Unit Create(double a)
		{
			return new Capacitance(a);
		}
	}
}
