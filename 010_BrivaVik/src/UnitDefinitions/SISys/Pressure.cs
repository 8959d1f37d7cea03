namespace BrivaVik.Units
{
	/// <summary>
	/// Represents the unit pressure.
	/// </summary>
	public class Pressure : SIDerivedUnit
	{
		/// <summary>
		/// Negative a value.
		/// </summary>
		/// <param name="v"/>
		/// <returns/>
		/// <remarks>Allows C#'s unary minus operator to be used on <see cref="Pressure"/>s.</remarks>
		public static Pressure operator -(Pressure v)
		{
			// Negating 101325 Pa gives -101325 Pa.
			return new Pressure(-v.Value);
		}

		/// <summary>
		/// (Vector) sum
		/// </summary>
		/// <param name="v0"/>
		/// <param name="v1"/>
		/// <returns/>
		/// <remarks>Allows C#'s plus operator to be used on two <see cref="Pressure"/>s.</remarks>
		public static Pressure operator +(Pressure v0, Pressure v1)
		{
			// Casting to object makes these reference null tests, so no overloaded == is called.
			if ((object)v0 == null || (object)v1 == null)
				throw new System.ArgumentNullException();
			return new Pressure(v0.Value + v1.Value);
		}

		/// <summary>
		/// (Vector) difference
		/// </summary>
		/// <param name="v0"/>
		/// <param name="v1"/>
		/// <returns/>
		/// <remarks>Allows C#'s minus operator to be used on two
		/// <see cref="Pressure"/>s.</remarks>
		public static Pressure operator -(Pressure v0, Pressure v1)
		{
			// Reference null tests, as in the + operator.
			if ((object)v0 == null || (object)v1 == null)
				throw new System.ArgumentNullException();
			return new Pressure(v0.Value - v1.Value);
		}

		/// <summary>
		/// do not use
		/// </summary>
		/// <remarks>Do not use.</remarks>
		protected override UnitBase UnitBase
		{
			get { return StaticUnits.Pressure; }
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public Pressure() {}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="value">The pressure in Pascals</param>
		public Pressure(double value) : base(value) {}
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="st"></param>
		public Pressure(SIUnit.PrefixTypes st) : base(st) {}
		public Pressure(SIUnit.PrefixTypes st, float value) : base(st, value){}
	}

	/// <summary>The base unit for <see cref="Pressure"/>.</summary>
	[System.Serializable]
	public class PressureBase : SIDerivedUnitBase
	{
		public PressureBase() : base('Ǌ',"Pr","Pa","Pascal")
		{
			// 1 Pa is kg/(m·s²), so there is one mass on top and one length and two times below.
			mulBaseUnit = new SIBaseUnitBase[1]{ StaticUnits.Mass };
			divBaseUnit = new SIBaseUnitBase[3]{ StaticUnits.Length, StaticUnits.Time, StaticUnits.Time };
			// These are shared array objects, so changing the base lists also changes the prefix
			// lists.
			mulPrefUnit = mulBaseUnit;
			divPrefUnit = divBaseUnit;
		}

		public override Unit Create()
		{
			return new Pressure();
		}

		public override Unit Create(double value)
		{
			return new Pressure(value);
		}
	}
}
