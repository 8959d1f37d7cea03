/*
 * Quantity with a single numeric Value whose unit metadata comes from StaticUnits.Voltage. Every
 * operator returns a new instance and leaves its operands unchanged. The binary operators reject
 * null operands with ArgumentNullException. Multiplying by a Current gives a Power, and dividing
 * by a Current gives a Resistance. These match the results that VoltageBase reports for the same
 * operations.
 */
namespace BrivaVik.Units
{
    public class Voltage : SIDerivedUnit
    {
		#region Unary Operators

        public static Voltage operator -(Voltage v)
        {
            return new Voltage(-v.Value);
        }

		#endregion Unary Operators

		#region Operators

        public static Voltage operator +(Voltage v0, Voltage v1)
        {
            if ((v0 == null) || (v1 == null))
            {
                throw new System.ArgumentNullException();
            }

            return new Voltage(v0.Value + v1.Value);
        }

        public static Voltage operator -(Voltage v0, Voltage v1)
        {
            if ((v0 == null) || (v1 == null))
            {
                throw new System.ArgumentNullException();
            }

            return new Voltage(v0.Value - v1.Value);
        }

        public static Power operator *(Voltage u0, Current u1)
        {
            if ((u0 == null) || (u1 == null))
            {
                throw new System.ArgumentNullException();
            }

            // The product of the raw values is wrapped as Power. For example, 5 times 2 gives a
            // Power with Value 10.
            return new Power(u0.Value * u1.Value);
        }

		public static Resistance operator /(Voltage u0, Current u1)
		{
            if ((u0 == null) || (u1 == null))
            {
                throw new System.ArgumentNullException();
            }

            // The ratio is wrapped as Resistance. For example, 10 divided by 2 gives a Resistance
            // with Value 5.
            return new Resistance(u0.Value / u1.Value);
		}

		#endregion Operators

		#region Explicit Conversions

        public static explicit operator Voltage(double d)
        {
            return new Voltage(d);
        }

		#endregion Explicit Conversions

		#region Properties

        protected override UnitBase UnitBase
        {
            get { return StaticUnits.Voltage; }
        }

		#endregion Properties

		#region Constructors

        public Voltage()
        {
        }

        /// <summary>
        /// Only v.Value is handed to the base constructor.
        /// </summary>
        public Voltage(Voltage v) : base(v.Value)
        {
        }

        public Voltage(double value) : base(value)
        {
        }

        public Voltage(SIUnit.PrefixTypes st) : base(st)
        {
        }

        /// <summary>
        /// The value is a float here, while the other value constructors take a double.
        /// </summary>
        public Voltage(SIUnit.PrefixTypes st, float value) : base(st, value)
        {
        }

		#endregion Constructors

		#region Methods

        public Voltage Clone()
        {
            // The cast always succeeds because the override below always builds a Voltage through
            // the copy constructor.
            return (Voltage)this.clone();
        }

        protected override object clone()
        {
            return new Voltage(this);
        }

		#endregion Methods
	}
}
