/*
 * Quantity holding one numeric Value, tied to the StaticUnits.Volume metadata. Adding or
 * subtracting two volumes gives another Volume. Dividing one volume by another gives a plain
 * SIUnit ratio. Explicit casts convert to and from double. Unlike Voltage, the operators do not
 * check for null, so a null operand fails when its Value is read.
 */
using System;
namespace BrivaVik.Units
{
    public class Volume : SIDerivedUnit
    {
		#region Unary Operators

        public static Volume operator -(Volume t)
        {
            return new Volume(-t.Value);
        }

		#endregion Unary Operators

		#region Operators

        public static Volume operator +(Volume t0, Volume t1)
        {
            return new Volume(t0.Value + t1.Value);
        }

        public static Volume operator -(Volume t0, Volume t1)
        {
            return new Volume(t0.Value - t1.Value);
        }

		public static SIUnit operator /(Volume t0, Volume t1)
		{
            // Because both operands share the same dimension, the result is dimensionless. For
            // example, 6 divided by 2 gives an SIUnit with Value 3.
            return new SIUnit(t0.Value / t1.Value);
		}

		#endregion Operators

		#region Explicit Conversions

        public static explicit operator double(Volume u)
        {
            // This cast exposes the raw Value without any prefix or unit information.
            return u.Value;
        }

        public static explicit operator Volume(double value)
        {
            return new Volume(value);
        }

		#endregion Explicit Conversions

		#region Properties

        protected override UnitBase UnitBase
        {
            get { return StaticUnits.Volume; }
        }

		#endregion Properties

		#region Constructors

        public Volume()
        {
        }

        /// <summary>
        /// The whole source unit goes to the base constructor, not just its Value.
        /// </summary>
        public Volume(Volume unit)
            : base(unit)
        {
        }

        public Volume(double value)
            : base(value)
        {
        }

        public Volume(SIUnit.PrefixTypes st)
            : base(st)
        {
        }

        public Volume(SIUnit.PrefixTypes st, double value)
            : base(st, value)
        {
        }

		#endregion Constructors

		#region Methods

        public Volume Clone()
        {
            // The cast holds because clone always builds a new Volume from this one.
            return (Volume)this.clone();
        }

        protected override Object clone()
        {
            return new Volume(this);
        }

		#endregion Methods
	}
}
