/*
 * Binds a length value to the shared StaticUnits.Length descriptor; LengthBase declares metres as
 * an SI base unit and creates Length instances from Create.
 */
using System;

namespace BrivaVik.Units
{
	public class Length : SIBaseUnit
	{
		protected override UnitBase UnitBase { get { return StaticUnits.Length ; } }
		
		public Length()
		{
		}

		public Length(double value):base(value)
		{
		}
	}
	
	[Serializable]
	sealed internal class LengthBase:SIBaseUnitBase
	{
		public LengthBase():base((char)(UnitIds.IM_011), Resources.Length,"m","m")
		{
		}
		
		public override Unit Create()
        {
        	return new Length();
        }
        public override Unit Create(double a)
        {
            return new Length(a);
        }		
	}
	
	
}
