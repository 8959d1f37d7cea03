using System;

namespace BrivaVik.Units
{
	[Serializable]
	public class CADBase : UnitBase
	{
		public CADBase() : base( (char)'.', "mil", "μin", "th" ) 
		{
		}

		/// <summary>
		/// Gets the tick values of a crank angle axis: multiples of the widest step of a degree, 5, 10, 15, 30,
		/// 45, 90 and 180 degrees that gives no more than maxCount ticks in the range.
		/// </summary>
		public double[] GetNumbers( BrivaVik.Ranges.RangeD range, int maxCount )
		{
			// The first step that fits wins, so this is the finest fitting step. For a range of
			// length 100 and maxCount 12: 101 and 21 ticks fail, and step 10 gives 11.
			int[] steps = { 1, 5, 10, 15, 30, 45, 90, 180, 360 };
			// This stays 360 when no listed step fits, so the axis still gets ticks.
			int step = 360;
			for( int i = 0; i < steps.Length; i++ )
			{
				if( range.Length / steps[ i ] + 1 <= maxCount )
				{
					step = steps[ i ];
					break;
				}
			}

			var numbers = new System.Collections.Generic.List<double>();
			// Starts at the first multiple of step at or above Low. For Low -7 and step 5, that is
			// -5.
			for( double d = Math.Ceiling( range.Low / step ) * step; d <= range.High; d += step )
				numbers.Add( d );
			return numbers.ToArray();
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
