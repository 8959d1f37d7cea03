/*
 * Electric current as an SI base quantity, linked to StaticUnits.Current; sums and differences
 * stay currents, and current times voltage produces Power.
 */
using System;


namespace BrivaVik.Units
{
	public class Current : SIBaseUnit
	{
		//	operators

		public static Current operator -( Current c )
		{
			return new Current( -c.Value );
		}

		public static Current operator +( Current c0, Current c1 )
		{
			// Both operands are checked before Value is read, so a null side raises
			// ArgumentNullException rather than NullReferenceException.
			if( c0 is null || c1 is null )
				throw new ArgumentNullException();

			return new Current( c0.Value + c1.Value );
		}

		public static Current operator -( Current c0, Current c1 )
		{
			if( c0 is null || c1 is null )
				throw new ArgumentNullException();

			return new Current( c0.Value - c1.Value );
		}

		/// <summary>
		/// P = I·V, e.g. 2 times 12 gives a Power of 24.
		/// </summary>
		public static Power operator *( Current u0, Voltage u1 )
		{
			if( u0 is null || u1 is null )
				throw new ArgumentNullException();
			
			return new Power( u0.Value * u1.Value );
		}


		public static explicit operator Current( double d ) 
		{
			return new Current( d );
		}
		

		protected override UnitBase UnitBase { get { return StaticUnits.Current; } }

		
		public Current() {}

		/// <summary>
		/// Clone uses this copy constructor through the overridden clone.
		/// </summary>
		public Current(Current u) : base( u.Value ) {}

		public Current(double value) : base(value) {}
	
		public Current( SIUnit.PrefixTypes st ) : base( st ) {}

		public Current( SIUnit.PrefixTypes st, float value ) : base( st, value ) {}


		public Current Clone() { return (Current) this.clone(); }

		protected override object clone() { return new Current( this ); }
	}
}
