/*
 * Models a charge quantity as a thin SIDerivedUnit wrapper. Its arithmetic operators work on the
 * raw Value and wrap the result in a new ElectricCharge, and every instance reports the shared
 * StaticUnits.ElectricCharge descriptor as its unit. ElectricChargeBase describes that unit as the
 * product of time and current and builds instances through Create.
 */
using System;

namespace BrivaVik.Units
{
	public class ElectricCharge:SIDerivedUnit
	{		
		public static ElectricCharge operator -(ElectricCharge t)
		{
			return new ElectricCharge(-t.Value);
		}
		
		public static ElectricCharge operator +(ElectricCharge t0, ElectricCharge t1)
		{
			return new ElectricCharge(t0.Value + t1.Value);
		}

		public static ElectricCharge operator -(ElectricCharge t0, ElectricCharge t1)
		{
			return new ElectricCharge(t0.Value - t1.Value);
		}
		
		/// <summary>
		/// Dividing two charges cancels the unit, so the ratio comes back as a plain SIUnit: 6 over
		/// 2 gives 3.
		/// </summary>
		public static SIUnit operator /(ElectricCharge t0, ElectricCharge t1)
		{
			return new SIUnit(t0.Value / t1.Value);
		}

		public static explicit operator double(ElectricCharge u)
		{
			return u.Value;
		}
		
		public static explicit operator ElectricCharge(double value)
		{
			return new ElectricCharge(value);
		}
		
		protected override UnitBase UnitBase { get { return StaticUnits.ElectricCharge  ; } }
		
		
		public ElectricCharge():base()
		{
		}

		public ElectricCharge(ElectricCharge unit):base(unit)
		{}
		
		public ElectricCharge(double value):base(value)
		{
		}
		
		public ElectricCharge(PrefixTypes st):base(st)
		{
		}

		public ElectricCharge(PrefixTypes st, float value):base(st,value)
		{
		}
		
		/// <summary>
		/// Goes through the virtual clone, so the copy is made by the copy constructor below.
		/// </summary>
		public ElectricCharge Clone()
		{
			return (ElectricCharge)clone();
		}
		
		protected override object clone()
		{
			return new ElectricCharge(this);
		}
		
	}
	
	[Serializable]
	sealed internal class ElectricChargeBase:SIDerivedUnitBase
	{
		
		
		public ElectricChargeBase():base((char)(UnitIds.IM_211), Resources.ElectricCharge,"A·s","C")
		{
            // Time times current, with nothing in the divisor, gives the A·s dimension; the prefix
            // arrays reuse the same array objects.
            mulBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time,
                                                 StaticUnits.Current};
            mulPrefUnit = mulBaseUnit;
            divBaseUnit = new SIBaseUnitBase[] { };
            divPrefUnit = divBaseUnit;
        }
		
		public override Unit Create()
        {
        	return new ElectricCharge();
        }
        public override Unit Create(double a)
        {
            return new ElectricCharge(a);
        }
		
        
		
		
	}
	
	
}
