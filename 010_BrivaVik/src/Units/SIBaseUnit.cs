namespace BrivaVik.Units
{
	/// <summary>
	/// A base class for SI base units, includes instance operator overloads.
	/// </summary>
	public abstract class SIBaseUnit : SIUnit
	{
		/// <summary>
		/// The cross product of two SI base units.
		/// </summary>
		/// <param name="u0"></param>
		/// <param name="u1"></param>
		/// <returns>The cross product of the two units.</returns>
		public static SIUnit operator *(SIBaseUnit u0, SIBaseUnit u1)
		{
			// Looks up the derived unit whose multiplier list is both operands' bases and whose
			// divisor list is empty, then multiplies the values. For example, 2 m * 3 m gives 6 in
			// the unit for [Length, Length]. If Base is not an SIBaseUnitBase, the cast throws.
			return (SIUnit)SIDerivedUnits.Create(new SIBaseUnitBase[]{(SIBaseUnitBase)u0.Base, (SIBaseUnitBase)u1.Base}, new SIBaseUnitBase[0]).Create(u0.Value * u1.Value);
		}

		/// <summary>
		/// The quotient between the two units.
		/// </summary>
		/// <param name="u0"></param>
		/// <param name="u1"></param>
		/// <returns>The quotient between the two units.</returns>
		public static SIUnit operator /(SIBaseUnit u0, SIBaseUnit u1)
		{
			// Uses one base on each side, e.g. 6 m / 2 s gives 3 in the unit for [Length]/[Time].
			// A zero divisor gives Infinity or NaN.
			return (SIUnit)SIDerivedUnits.Create(new SIBaseUnitBase[]{(SIBaseUnitBase)u0.Base}, new SIBaseUnitBase[]{(SIBaseUnitBase)u1.Base}).Create(u0.Value / u1.Value);
		}

		/// <summary>Intializes a zero value.</summary>
		public SIBaseUnit() {}
		
		/// <summary>Copy constructor.</summary>
		public SIBaseUnit(SIBaseUnit u) : base(u) {}
		
		/// <summary>Intializes a new instance.</summary>
		/// <param name="value"></param>
		public SIBaseUnit(double value) : base(value) {}
		
		/// <summary>Intializes a new instance.</summary>
		/// <param name="st">The prefix.</param>
		public SIBaseUnit(SIUnit.PrefixTypes st) : base(st) {}
		
		/// <summary>Intializes a new instance.</summary>
		/// <param name="st">The prefix.</param>
		/// <param name="value"></param>
		public SIBaseUnit(SIUnit.PrefixTypes st, double value) : base(st, value) {}
	}

	/// <summary>The base unit base for SI base units.</summary>
	public abstract class SIBaseUnitBase : SIUnitBase, System.IComparable
	{
		public SIBaseUnitBase(char saveID, string quantity, string symbol, string name) : base(saveID, quantity, symbol, name) {}
		public SIBaseUnitBase(char saveID, string quantity, string symbol, string name, string nameSingular) : base(saveID, quantity, symbol, name, nameSingular) {}

		int System.IComparable.CompareTo(object a)
		{
			// Null and any non-SIBaseUnitBase fail this test and end in ArgumentException.
			if (a is SIBaseUnitBase)
			{
				SIBaseUnitBase ub = (SIBaseUnitBase)a;
				// Ordering uses only the Quantity string, so two bases with equal Quantity compare
				// as equal.
				return Quantity.CompareTo(ub.Quantity);
			}
			else
				throw new System.ArgumentException("System.IComparable on "+GetType().Name);
		}
		
		/// <summary>Protected method for multiplication</summary>
		/// <param name="ub"></param>
		/// <returns>the product</returns>
		protected override UnitBase Multiply(UnitBase ub)
		{
			// Returns the generic SIUnit base whatever the argument is. A typed result comes only
			// from the operators above, through SIDerivedUnits.
			return StaticUnits.SIUnit;
		}

		/// <summary>Protected method for division</summary>
		/// <param name="ub"></param>
		/// <returns>the quotient</returns>
		protected override UnitBase Divide(UnitBase ub)
		{
			return StaticUnits.SIUnit;
		}
	}
}
