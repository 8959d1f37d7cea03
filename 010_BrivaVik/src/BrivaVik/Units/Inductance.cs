/*
 * Models inductance as an SIDerivedUnit wrapper whose operators combine raw Values and whose
 * instances all report the shared StaticUnits.Inductance descriptor. InductanceBase records the
 * unit both as SI base dimensions and as a flux-over-current pair, and it creates instances
 * through Create.
 */
using System;

namespace BrivaVik.Units
{
	public class Inductance:SIDerivedUnit
	{		
		public static Inductance operator -(Inductance t)
		{
			return new Inductance(-t.Value);
		}
		
		public static Inductance operator +(Inductance t0, Inductance t1)
		{
			return new Inductance(t0.Value + t1.Value);
		}

		public static Inductance operator -(Inductance t0, Inductance t1)
		{
			return new Inductance(t0.Value - t1.Value);
		}
		
		/// <summary>
		/// Equal units cancel, so the ratio is a dimensionless SIUnit: 10 over 4 gives 2.5.
		/// </summary>
		public static SIUnit operator /(Inductance t0, Inductance t1)
		{
			return new SIUnit(t0.Value / t1.Value);
		}

		public static explicit operator double(Inductance u)
		{
			return u.Value;
		}
		
		public static explicit operator Inductance(double value)
		{
			return new Inductance(value);
		}
		
		protected override UnitBase UnitBase { get { return StaticUnits.Inductance  ; } }
		
		
		public Inductance():base()
		{
		}

		public Inductance(Inductance unit):base(unit)
		{}
		
		public Inductance(double value):base(value)
		{
		}
		
		public Inductance(PrefixTypes st):base(st)
		{
		}

		public Inductance(PrefixTypes st, double value):base(st,value)
		{
		}
		
		/// <summary>
		/// Goes through the virtual clone, which builds the copy with the copy constructor.
		/// </summary>
		public Inductance Clone()
		{
			return (Inductance)clone();
		}
		
		protected override object clone()
		{
			return new Inductance(this);
		}
		
	}
	
	[Serializable]
	sealed internal class InductanceBase:SIDerivedUnitBase
	{
		
		
		public InductanceBase():base((char)(UnitIds.IM_231), Resources.Inductance,"m·kg/A·s2","H")
		{
            // Mass and two lengths over two times and two currents give kg·m²/(s²·A²) in base
            // units.
            mulBaseUnit = new SIBaseUnitBase[]{StaticUnits.Mass,
                                        StaticUnits.Length,
                                        StaticUnits.Length};

            divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time,
                                                 StaticUnits.Time,
                                                 StaticUnits.Current,
                                                 StaticUnits.Current};
			// The prefixed form expresses the same unit as magnetic flux divided by current.
			divPrefUnit = new SIUnitBase[] { StaticUnits.Current};
			mulPrefUnit = new SIUnitBase[] { StaticUnits.MagneticFlux};
			
        }
		
		public override Unit Create()
        {
        	return new Inductance();
        }
        public override Unit Create(double a)
        {
            return new Inductance(a);
        }		
		
	}
}
