/*
 * Pairs a unit descriptor with a fixed format string, so printing a value goes through that
 * descriptor's ToString(value, format). FormattedUnit holds a value and formats itself, while
 * FormattedUnitBase is a descriptor that forwards formatting to the descriptor it wraps.
 */
namespace BrivaVik.Units
{
	public class FormattedUnit:Unit
	{
		protected UnitBase _unitBase;
		
		protected string format;
		
		protected override UnitBase UnitBase 
		{
			get { return _unitBase; }
		}		

		/// <summary>
		/// Copies the value, descriptor and format so that a clone prints the same way.
		/// </summary>
		protected FormattedUnit(FormattedUnit unit) : base(unit._value)
		{
			this._unitBase = unit._unitBase;
			this.format= unit.format;
		}
		
		public FormattedUnit(UnitBase unit,string format)
		{
			this._unitBase = unit;
			this.format= format;
		}
		
		public FormattedUnit(UnitBase unit, string format, double value) : base(value)
		{
			this._unitBase = unit;
			this.format= format;
		}
		
		public override string ToString()
		{
			return _unitBase.ToString(_value,format);
		}
		
		
		protected override object clone()
		{
			return new FormattedUnit(this);
		}
	}
	
	public class FormattedUnitBase:UnitBase
	{
		protected UnitBase baseToFormat;
		protected string format;
		
		public FormattedUnitBase(UnitBase unit,string format)
		{
			this.baseToFormat = unit;
			this.format= format;
		}
		
		public override string ToString()
		{
			return GetType().Name + Resources.FormattedUnit_Name + format + Resources.bracket_end;
		}
		
		/// <summary>
		/// The caller's value is printed by the wrapped descriptor using the stored format.
		/// </summary>
		public override string ToString(double value)
		{
			return baseToFormat.ToString(value,format);
		}
	}
}
