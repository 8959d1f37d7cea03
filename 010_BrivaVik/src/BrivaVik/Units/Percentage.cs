/*
 * Stores a percentage as a fraction in _value and converts to percent only through ValueInPercent.
 * An optional format string, copied by Clone, chooses which UnitBase.ToString overload prints the
 * value.
 */
using Velbebex;

namespace BrivaVik.Units
{
	public class Percentage : Unit
	{		
		protected override UnitBase UnitBase { get { return StaticUnits.Percentage; } }
		
		public double ValueInPercent {
			get {
				return _value * 100;
			}
			// Setting 25 stores 0.25; the field is written only when the new fraction differs.
			set {
				if (_value != value / 100) {
					_value = value / 100;
				}
			}
		}
		
		public Percentage():base()
		{
		}

		public Percentage(double value):base(value)
		{
		}
		
		public Percentage(Percentage unit): base(unit)
		{
			format = unit.format;
		}
		
		public Percentage Clone()
		{
			return new Percentage(this);
		}

		public override string ToString()
		{
			if(format == null)
				return UnitBase.ToString(_value);
			
			return UnitBase.ToString(_value,format);
		}
		
		protected override object clone()
		{
			return Clone();
		}
		
		#region Custom attributes		

		private string format;
		
		public static explicit operator Percentage(double d)
		{
			return new Percentage(d);
		}

		/// <summary>
		/// Sets only the format and leaves the value from the parameterless constructor.
		/// </summary>
		public static Percentage FromFormat(string format)
		{
			return new Percentage{format = format};
		}
		
		#endregion
	}
	
}
