namespace BrivaVik.Units
{
	/// <summary>
	/// The unit for representing pressure in psi's.
	/// </summary>
	/// <remarks>psi is measured in N/m², so it does fit.</remarks>
	public class PressurePsi : Unit
	{
		public static explicit operator PressurePsi(Pressure u)
		{
			// 1 psi is 6894.757293168 Pa, so 68947.57293168 Pa gives 10 psi.
			return new PressurePsi(u.Value / 6894.757293168);	
		}
	
		public static explicit operator Pressure(PressurePsi u)
		{
			return new Pressure(u.Value * 6894.757293168);	
		}

		public static explicit operator PressurePsi(PressureBar u)
		{
			// Converts through pascals. The inner cast runs first, so 1 bar becomes 100000 Pa and
			// then about 14.504 psi.
			return (PressurePsi)(Pressure)u;	
		}

		public static explicit operator PressureBar(PressurePsi u)
		{
			// Converts through pascals in the same way, e.g. 14.504 psi gives about 1 bar.
			return (PressureBar)(Pressure)u;	
		}
	
		/// <summary>
		/// Negative a value.
		/// </summary>
		/// <param name="v"/>
		/// <returns/>
		/// <remarks>Allows C#'s unary minus operator to be used on <see cref="Pressure"/>s.</remarks>
		public static PressurePsi operator -(PressurePsi v)
		{
			return new PressurePsi(-v.Value);
		}

		/// <summary>
		/// (Vector) sum
		/// </summary>
		/// <param name="v0"/>
		/// <param name="v1"/>
		/// <returns/>
		/// <remarks>Allows C#'s plus operator to be used on two <see cref="Pressure"/>s.</remarks>
		public static PressurePsi operator +(PressurePsi v0, PressurePsi v1)
		{
			// Casting to object makes these reference null tests, so no overloaded == is called.
			if ((object)v0 == null || (object)v1 == null)
				throw new System.ArgumentNullException();
			return new PressurePsi(v0.Value + v1.Value);
		}

		/// <summary>
		/// (Vector) difference
		/// </summary>
		/// <param name="v0"/>
		/// <param name="v1"/>
		/// <returns/>
		/// <remarks>Allows C#'s minus operator to be used on two
		/// <see cref="Pressure"/>s.</remarks>
		public static PressurePsi operator -(PressurePsi v0, PressurePsi v1)
		{
			if ((object)v0 == null || (object)v1 == null)
				throw new System.ArgumentNullException();
			return new PressurePsi(v0.Value - v1.Value);
		}

		/// <summary>
		/// do not use
		/// </summary>
		/// <remarks>Do not use.</remarks>
		protected override UnitBase UnitBase
		{
			get { return StaticUnits.PressurePsi; }
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public PressurePsi() {}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="value">The pressure in psi</param>
		/// <remarks>psi is measured in N/m², so it does fit.</remarks>
		public PressurePsi(double value) : base(value) {}
	}
		
	/// <summary>
	/// Unit base for <see cref="PressurePsi"/>.
	/// </summary>
	[System.Serializable]
	public class PressurePsiBase : UnitBase
	{
		internal PressurePsiBase() : base('ǌ', "PrPsi", "psi", "psi") { }

		public override Unit Create()
		{
			return new PressurePsi();
		}

		public override Unit Create(double value)
		{
			return new PressurePsi(value);
		}

		public override string ToString(double value)
		{
			// Uses the same format as bar, e.g. 14.5 gives "14.5".
			return ToString(value, "##0.0##");
		}
	}
}
