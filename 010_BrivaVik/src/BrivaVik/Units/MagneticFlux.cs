/*
 * Models magnetic flux as an SIDerivedUnit wrapper. Its operators combine raw Values and wrap the
 * result, and every instance reports the shared StaticUnits.MagneticFlux descriptor.
 * MagneticFluxBase records the unit both in SI base dimensions and as volt times second, and it
 * creates instances through Create.
 */
using System;

namespace BrivaVik.Units
{
	public class MagneticFlux:SIDerivedUnit
	{		
		public static MagneticFlux operator -(MagneticFlux t)
		{
			return new MagneticFlux(-t.Value);
		}
		
		public static MagneticFlux operator +(MagneticFlux t0, MagneticFlux t1)
		{
			return new MagneticFlux(t0.Value + t1.Value);
		}

		public static MagneticFlux operator -(MagneticFlux t0, MagneticFlux t1)
		{
			return new MagneticFlux(t0.Value - t1.Value);
		}
		
		/// <summary>
		/// Equal units cancel into a dimensionless SIUnit: 9 over 3 gives 3.
		/// </summary>
		public static SIUnit operator /(MagneticFlux t0, MagneticFlux t1)
		{
			return new SIUnit(t0.Value / t1.Value);
		}

		public static explicit operator double(MagneticFlux u)
		{
			return u.Value;
		}
		
		public static explicit operator MagneticFlux(double value)
		{
			return new MagneticFlux(value);
		}
		
		protected override UnitBase UnitBase { get { return StaticUnits.MagneticFlux  ; } }
		
		
		public MagneticFlux():base()
		{
		}

		public MagneticFlux(MagneticFlux unit):base(unit)
		{}
		
		public MagneticFlux(double value):base(value)
		{
		}
		
		public MagneticFlux(PrefixTypes st):base(st)
		{
		}

		public MagneticFlux(PrefixTypes st, double value):base(st,value)
		{
		}
		
		/// <summary>
		/// Copies through the virtual clone, which calls the copy constructor.
		/// </summary>
		public MagneticFlux Clone()
		{
			return (MagneticFlux)clone();
		}
		
		protected override object clone()
		{
			return new MagneticFlux(this);
		}
		
	}
	
	[Serializable]
	sealed internal class MagneticFluxBase:SIDerivedUnitBase
	{
		
		
		public MagneticFluxBase():base((char)(UnitIds.IM_241), Resources.MagneticFlux,"m·kg/A·s2","Vs")
		{
            // Mass and two lengths over two times and one current give kg·m²/(s²·A).
            mulBaseUnit = new SIBaseUnitBase[]{StaticUnits.Mass,
                                        StaticUnits.Length,
                                        StaticUnits.Length};

            divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time,
                                                 StaticUnits.Time,
                                                 StaticUnits.Current};

            // Volt times second with an empty divisor is the prefixed form, matching the Vs
            // symbol.
            divPrefUnit = new SIUnitBase[] { };
			mulPrefUnit = new SIUnitBase[] { StaticUnits.Voltage,StaticUnits.Time};
			
        }
		
		public override Unit Create()
        {
        	return new MagneticFlux();
        }
        public override Unit Create(double a)
        {
            return new MagneticFlux(a);
        }		
		
	}
}
