/*
 * Component value in ohms whose multiply and divide keep the ComponentValue type instead of moving
 * to another unit; its descriptor is StaticUnits.ComponentValue.
 */
namespace BrivaVik.Units
{
	public class ComponentValue : Unit
	{
		protected char type;

		

		public static ComponentValue operator *( ComponentValue u0, ComponentValue u1 )
		{
			return new ComponentValue( u0.Value * u1.Value );
		}

		public static ComponentValue operator /( ComponentValue u0, ComponentValue u1 )
		{
			return new ComponentValue( u0.Value / u1.Value );
		}


		public static explicit operator ComponentValue( double d ) 
		{
			return new ComponentValue( d );
		}


		protected override UnitBase UnitBase { get { return StaticUnits.ComponentValue; } }

		
		public ComponentValue() {}

		/// <summary>
		/// Copies only the stored value; Clone relies on this constructor to produce a separate
		/// instance.
		/// </summary>
		public ComponentValue(ComponentValue u) { _value = u._value; }

		public ComponentValue(double value) { _value = value; }

		public object Clone() { return new ComponentValue( this ); }
	}
}
