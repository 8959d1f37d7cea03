/*
 * Descriptor for conductance with symbol S, built as s³·A²/(m²·kg) from base units; Create returns
 * Conductance values.
 */
using System;


namespace BrivaVik.Units
{

	[Serializable]
	internal sealed class ConductanceBase : SIDerivedUnitBase
	{

		public ConductanceBase()
			:	base( 'S', "Siemens", "Siemens", "Cd" )
		{
			this.mulBaseUnit = new SIBaseUnitBase[]{
				StaticUnits.Time,
				StaticUnits.Time,
				StaticUnits.Time,
				StaticUnits.Current,
				StaticUnits.Current
			};

			this.divBaseUnit = new SIBaseUnitBase[]{
				StaticUnits.Length,
				StaticUnits.Length,
				StaticUnits.Mass
			};

			// The preferred lists reference the same arrays as the base lists, so a change to one
			// array shows in both.
			this.mulPrefUnit = this.mulBaseUnit;

			this.divPrefUnit = this.divBaseUnit;
		}
	
		
		public override Unit Create()
		{
			return new Conductance();
		}
	
		public override Unit Create(double a)
		{
			return new Conductance(a);
		}
	}
}
