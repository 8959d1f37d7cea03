using System;

namespace BrivaVik.Units
{
	[Serializable]
	public class CADBase : UnitBase
	{
		public CADBase() : base( (char)'.', "mil", "μin", "th" ) 
		{
		}

		public override string ToString( double value )
		{
			return this.ToString( value, CAD.Style.Decimillionth );
		}

		public override string ToString( double value, string format )
		{
			return this.ToString( value, CAD.Style.Decimillionth, format );
		}

		public string ToString(double value, CAD.Style style)
		{
			if( value == (int) style )
				return value.ToString() + Symbol;

			return	( value % (int) style ).ToString() + Symbol;
		}

		public string ToString(double value, CAD.Style style, string format)
		{
			if( value == (int) style )
				return value.ToString( format ) + Symbol;

			return	( value % (int) style ).ToString( format ) + Symbol;
		}
	}	
}
