namespace BrivaVik.Units
{
	/// <summary>
	/// The unit for representing pressure in bar's.
	/// </summary>
	/// <remarks>bar is measured in N/m², so it does fit.</remarks>
	public class PressureBar : Unit
	{
		public static explicit operator PressureBar(Pressure u)
		{
			// 1 bar is 1e5 Pa, so 250000 Pa gives 2.5 bar.
			return new PressureBar(u.Value * 1e-5);	
		}

		public static explicit operator Pressure(PressureBar u)
		{
			return new Pressure(u.Value * 1e5);	
		}
	
		/// <summary>
		/// Negative a value.
		/// </summary>
		/// <param name="v"/>
		/// <returns/>
		/// <remarks>Allows C#'s unary minus operator to be used on <see cref="Pressure"/>s.</remarks>
		public static PressureBar operator -(PressureBar v)
		{
			return new PressureBar(-v.Value);
		}

		/// <summary>
		/// (Vector) sum
		/// </summary>
		/// <param name="v0"/>
		/// <param name="v1"/>
		/// <returns/>
		/// <remarks>Allows C#'s plus operator to be used on two <see cref="Pressure"/>s.</remarks>
		public static PressureBar operator +(PressureBar v0, PressureBar v1)
		{
			// Casting to object makes these reference null tests, so no overloaded == is called.
			if ((object)v0 == null || (object)v1 == null)
				throw new System.ArgumentNullException();
			return new PressureBar(v0.Value + v1.Value);
		}

		/// <summary>
		/// (Vector) difference
		/// </summary>
		/// <param name="v0"/>
		/// <param name="v1"/>
		/// <returns/>
		/// <remarks>Allows C#'s minus operator to be used on two
		/// <see cref="Pressure"/>s.</remarks>
		public static PressureBar operator -(PressureBar v0, PressureBar v1)
		{
			// Reference null tests, as in the + operator.
			if ((object)v0 == null || (object)v1 == null)
				throw new System.ArgumentNullException();
			return new PressureBar(v0.Value - v1.Value);
		}

		/// <summary>
		/// do not use
		/// </summary>
		/// <remarks>Do not use.</remarks>
		protected override UnitBase UnitBase
		{
			get { return StaticUnits.PressureBar; }
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public PressureBar() {}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="value">The pressure in bar</param>
		/// <remarks>bar is measured in N/m², so it does fit.</remarks>
		public PressureBar(double value) : base(value) {}
	}

	/// <summary>
	/// Unit base for <see cref="PressureBar"/>.
	/// </summary>
	[System.Serializable]
	public class PressureBarBase : UnitBase
	{
		/// <summary>
		/// Being internal, this can only be constructed inside the assembly.
		/// </summary>
		internal PressureBarBase() : base('ǋ', "PrBar", "bar", "bar") { }

		public override Unit Create()
		{
			return new PressureBar();
		}

		public override Unit Create(double value)
		{
			return new PressureBar(value);
		}

		public override string ToString(double value)
		{
			// The format "##0.0##" shows one to three decimals. For example, 2 gives "2.0" and
			// 1.23456 gives "1.235".
			return ToString(value, "##0.0##");
		}
	}
}
