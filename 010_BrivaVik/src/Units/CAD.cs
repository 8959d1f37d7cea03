/*
 * A Unit value paired with a Style: CAD360, CAD720 or Decimillionth. The style defaults to CAD360
 * and is carried over by the copy constructor and Clone. It is passed along with the value to
 * CADBase's ToString overloads, which produce the text.
 */
using System;

namespace BrivaVik.Units
{
	public class CAD : Unit
	{
		protected override UnitBase UnitBase {
			get { return StaticUnits.CAD; }
		}

		public enum Style
		{
			CAD360 = 360,
			CAD720 = 720,
			Decimillionth = 10000000
		}
		
		private Style style;
		public CAD ()
		{
			this.style = Style.CAD360;
		}
		
		public CAD (Style style)
		{
			this.style = style;
		}
		
		public CAD (Double value) : base (value)
		{
			this.style = Style.CAD360;
		}
		
		public CAD (Double value, Style style) : base (value)
		{
			this.style = style;
		}
		
		public CAD (CAD unit) : base (unit)
		{
			this.style = unit.style;
		}
		
		static public explicit operator CAD (Double d)
		{
			return new CAD (d);
		}
		
		static public explicit operator Double (CAD u)
		{
			return u.Value;
		}

		public new CAD Clone ()
		{
			return new CAD (this);
		}
		
		public override string ToString ()
		{
			// Casts UnitBase to CADBase, so this relies on StaticUnits.CAD being a CADBase.
			return ((CADBase)this.UnitBase).ToString (this._value, this.style);
		}
		
		public override string ToString (string format)
		{
			return ((CADBase)this.UnitBase).ToString (this._value, this.style, format);
		}
		
		protected override object clone ()
		{
			return this.Clone ();
		}
	}
}
