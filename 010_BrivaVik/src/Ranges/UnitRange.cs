/*
 * Pairs a numeric range from RangeD with a UnitBase so both bounds print in that unit.
 * Constructors take bounds from numbers, another IRange or another UnitRange, and both ToString
 * overloads wrap the two formatted bounds as "[low,high]".
 */
using BrivaVik.Units;
using BrivaVik.Ranges;

namespace BrivaVik.Ranges
{
	public class UnitRange : RangeD
	{
		protected UnitBase unit;
		public UnitBase Unit {
			get{ return this.unit; }
			set{
				// Assigning null falls back to StaticUnits.Unit, so this setter never stores null.
				if(value == null) this.unit = StaticUnits.Unit;
				else this.unit = value;
			}
		}
		
		public UnitRange() {
			this.unit = StaticUnits.Unit;
		}
		
		public UnitRange(UnitBase unit) {
			this.unit = unit;
		}
		
		public UnitRange(Unit unit) {
			this.unit = unit.Base;
		}

		/// <summary>
		/// this.low and this.high will have unit type UnitRange.Unit.
		/// </summary>
		public UnitRange(double low, double high) {
			this.unit = StaticUnits.Unit;
			this.low = low;
			this.high = high;
		}
		
		/// <summary>
		/// Chains to the (low, high) constructor, which first sets the default unit; the body then
		/// replaces it with the given one.
		/// </summary>
		public UnitRange(UnitBase unit, double low, double high):this(low, high) {
			this.unit = unit;
		}
		
		public UnitRange(UnitBase unit, IRange r):this(r.Low, r.High) {
			this.unit = unit;
		}
		
		public UnitRange(UnitRange r):this(r.low, r.high) {
			this.unit = r.unit;
		}
        
		public override string ToString()
		{
			return string.Concat('[', unit.ToString(low), ',', unit.ToString(high), ']');
		}

        public string ToString(string format)
		{
			return string.Concat('[', unit.ToString(low, format), ',', unit.ToString(high, format), ']');
		}
    }
}
