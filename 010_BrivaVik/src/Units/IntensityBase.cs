/*
 * Pairs an SI base unit class for luminous intensity with its descriptor. IntensityUnit is
 * declared outside any namespace, so it names BrivaVik.Units types in full, and IntensityBase
 * creates it with the cd symbol.
 */
using System;

internal sealed class IntensityUnit : BrivaVik.Units.SIBaseUnit
{
	protected override BrivaVik.Units.UnitBase UnitBase { get { return BrivaVik.Units.StaticUnits.Intensity ; } }
	
	public IntensityUnit()
	{
	}

	public IntensityUnit(double value):base(value)
	{
	}
}

namespace BrivaVik.Units
{
	[Serializable]
	sealed internal class IntensityBase:SIBaseUnitBase
	{
		public IntensityBase():base((char)(UnitIds.IM_221), Resources.Intensity,"cd","cd")
		{
		}
		
		public override Unit Create()
        {
        	return new IntensityUnit();
        }
        public override Unit Create(double a)
        {
            return new IntensityUnit(a);
        }		
	}
}
