/*
 * A storage amount held as a Double and formatted through StaticUnits.Byte. Its arithmetic
 * operators return new Bytes, and an implicit conversion lets a Bytes be used where a Double is
 * expected.
 */
using System;

namespace BrivaVik.Units
{
	public class Bytes : SIDerivedUnit
	{
		public Bytes ()
		{
		}
		
		public Bytes (double value) : base (value)
		{
		}
		
		protected override UnitBase UnitBase {
			get { return StaticUnits.Byte; }
		}

		static public Bytes operator - (Bytes f)
		{
			return new Bytes (-f.Value);
		}
		
		static public Bytes operator + (Bytes f0, Bytes f1)
		{
			return new Bytes (f0.Value + f1.Value);
		}
		
		static public Bytes operator - (Bytes f0, Bytes f1)
		{
			return new Bytes (f0.Value - f1.Value);
		}
	
		static public explicit operator Bytes (Double d)
		{
			return new Bytes (d);
		}
		
		static public implicit operator Double (Bytes f)
		{
			return f.Value;
		}

		public new Bytes Clone ()
		{
			return (Bytes)clone ();
		}
		
		/// <summary>
		/// Builds the copy from the value alone, through the implicit Double conversion.
		/// </summary>
		protected override object clone ()
		{
			return new Bytes ((Double)this);
		}
	}
}
