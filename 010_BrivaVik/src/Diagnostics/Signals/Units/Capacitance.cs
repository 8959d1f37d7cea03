/*
 * Capacitance quantity wrapping a double: sums, differences and negation stay capacitances, while
 * dividing one by another gives a plain SIUnit ratio. Formatting and parsing come from the shared
 * StaticUnits.Capacitance descriptor that UnitBase returns.
 */
namespace BrivaVik.Units
{
	public class Capacitance : SIDerivedUnit
	{
		public static Capacitance operator -( Capacitance t )
		{
			return new Capacitance( -t.Value );
		}

		public static Capacitance operator +( Capacitance t0, Capacitance t1 )
		{
			return new Capacitance( t0.Value + t1.Value );
		}

		public static Capacitance operator -( Capacitance t0, Capacitance t1 )
		{
			return new Capacitance( t0.Value - t1.Value );
		}

		/// <summary>
		/// The units cancel, so the quotient is dimensionless; for example 10 farads over 2 farads
		/// gives an SIUnit of 5.
		/// </summary>
		public static SIUnit operator /( Capacitance t0, Capacitance t1 )
		{
			return new SIUnit( t0.Value / t1.Value );
		}
		
		
		public static explicit operator double( Capacitance u ) { return u.Value; }

		public static explicit operator Capacitance( double value ) { return new Capacitance( value ); }


		protected override UnitBase UnitBase { get { return StaticUnits.Capacitance; } }

		
		public Capacitance() : base() {}

		public Capacitance(Capacitance unit) : base( unit ) {}

		public Capacitance(double value) : base(value) {}
	
		public Capacitance( SIUnit.PrefixTypes st ) : base( st ) {}

		public Capacitance( SIUnit.PrefixTypes st, float value ) : base( st, value ) {}


		/// <summary>
		/// Clone goes through the overridable clone, which copies via the copy constructor.
		/// </summary>
		public Capacitance Clone() { return (Capacitance) this.clone(); }

		protected override object clone() { return new Capacitance( this ); }
	}
}
