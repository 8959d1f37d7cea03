/*
 * Binds a mass value to the shared StaticUnits.Mass descriptor; MassBase declares kilograms as an
 * SI base unit and creates Mass instances from Create.
 */
using System;

namespace BrivaVik.Units
{
	public class Mass : SIBaseUnit
	{
		protected override UnitBase UnitBase { get { return StaticUnits.Mass ; } }
		
		public Mass()
		{
		}

		public Mass(double value):base(value)
		{
		}
	}
	
	[Serializable]
	sealed internal class MassBase:SIBaseUnitBase
	{
		public MassBase():base((char)(UnitIds.IM_031), Resources.Mass,"kg","kg")
		{
		}
		
		public override Unit Create()
        {
        	return new Mass();
        }
        public override Unit Create(double a)
        {
            return new Mass(a);
        }		
	}
	
}
