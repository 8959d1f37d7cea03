/*
 * Conductance quantity whose sums, differences, negation and division by a dimensionless SIUnit
 * stay conductances; a ratio of two conductances is a plain SIUnit, and the reciprocal gives a
 * Resistance.
 */
namespace BrivaVik.Units
{
	public class Conductance : SIDerivedUnit
	{
		public static Conductance operator -( Conductance c )
		{
			return new Conductance( -c.Value );
		}

		/// <summary>
		/// Reciprocal as Resistance, e.g. 0.5 gives 2; a zero value gives infinity under double
		/// division.
		/// </summary>
		public static Resistance operator ~( Conductance c )
		{
			return new Resistance( 1 / c.Value );
		}

		public static Conductance operator +( Conductance c0, Conductance c1 )
		{
			return new Conductance( c0.Value + c1.Value );
		}

		public static Conductance operator -( Conductance c0, Conductance c1 )
		{
			return new Conductance( c0.Value - c1.Value );
		}

		public static SIUnit operator /( Conductance c0, Conductance c1 )
		{
			return new SIUnit( c0.Value / c1.Value );
		}

		/// <summary>
		/// Scales by a dimensionless factor, e.g. 6 over 3 gives a conductance of 2.
		/// </summary>
		public static Conductance operator /( Conductance r, SIUnit u )
		{
			return new Conductance( r.Value / u.Value );
		}


		public static explicit operator double( Conductance u ) { return u.Value; }

		public static explicit operator Conductance( double value ) { return new Conductance( value ); }

		//	electric resistance
		public static explicit operator Resistance( Conductance u ) { return new Resistance( 1 / u.Value ); }


		/// <summary>
		/// Links every instance to the shared StaticUnits.Conductance descriptor.
		/// </summary>
		protected override UnitBase UnitBase { get { return StaticUnits.Conductance; } }

		
		public Conductance() : base() {}
		
		public Conductance(double value) : base( value ) {}
	
		public Conductance( SIUnit.PrefixTypes st ) : base( st ) {}

		public Conductance( SIUnit.PrefixTypes st, float value ) : base( st, value ) {}
	}
}
