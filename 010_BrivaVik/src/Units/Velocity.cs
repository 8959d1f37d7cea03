/*
 * Velocity values with typed arithmetic. Sums, differences and negation of velocities stay
 * velocities, while the ratio of two velocities, a product with Time and a quotient by Length
 * yield SIUnit, Length and Frequency. Overriding UnitBase and clone() makes the inherited Unit
 * operators also return Velocity.
 */
namespace BrivaVik.Units
{
    public class Velocity : SIDerivedUnit
    {
		public static Velocity operator -(Velocity u)
		{
			return new Velocity(-u.Value);
		}

		public static Velocity operator +(Velocity u0, Velocity u1)
		{
			return new Velocity(u0.Value + u1.Value);
		}

		public static Velocity operator -(Velocity u0, Velocity u1)
		{
			return new Velocity(u0.Value - u1.Value);
		}

		public static SIUnit operator /(Velocity u0, Velocity u1)
		{
			return new SIUnit(u0.Value / u1.Value);
		}

        /// <summary>
        /// The raw values multiply directly, so 3 times 2 gives a Length of 6.
        /// </summary>
        public static Length operator *(Velocity u0, Time u1)
		{
			return new Length(u0.Value * u1.Value);
		}

		public static Frequency operator /(Velocity u0, Length u1)
		{
			return new Frequency(u0.Value / u1.Value);
		}

        protected override UnitBase UnitBase
        {
            get { return StaticUnits.Velocity; }
        }

        public Velocity()
        {
        }

		public Velocity(Velocity unit) : base(unit)
		{
		}

		public Velocity(double value) : base(value)
		{
		}

		public Velocity(SIUnit.PrefixTypes st) : base(st)
		{
		}

		public Velocity(SIUnit.PrefixTypes st, double value) : base(st, value)
		{
		}

		/// <summary>
		/// Hides Unit.Clone to return the typed copy made by clone().
		/// </summary>
		public new Velocity Clone()
		{
			return (Velocity)clone();
		}

		protected override object clone()
		{
			return new Velocity(this);
		}
	}
}
