namespace BrivaVik.Units
{
	/// <summary>
	/// A unit representing electrical power.
	/// </summary>
	public class Power : SIDerivedUnit
	{
		/// <summary>
		/// Negative a value.
		/// </summary>
		/// <param name="u"/>
		/// <returns/>
		public static Power operator -(Power u)
		{
			return new Power(-u.Value);
		}
		

		public static Power operator +(Power u0, Power u1)
		{
			return new Power(u0.Value + u1.Value);
		}
		

		public static Power operator -(Power u0, Power u1)
		{
			return new Power(u0.Value - u1.Value);
		}

		/// <summary>
		/// Since P = V·I, 60 W / 12 V gives 5 A. A zero voltage gives Infinity or NaN rather than
		/// an exception.
		/// </summary>
		public static Current operator /(Power u0, Voltage u1)
		{
			return new Current(u0.Value / u1.Value);
		}

		/// <summary>
		/// 60 W / 5 A gives 12 V.
		/// </summary>
		public static Voltage operator /(Power u0, Current u1)
		{
			return new Voltage(u0.Value / u1.Value);
		}
		
    public static explicit operator double(Power u)
    {
      return u.Value;
    }

    public static explicit operator Power(double value)
    {
      return new Power(value);
    }

    
    protected override UnitBase UnitBase
		{
			get { return StaticUnits.Power; }
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public Power() {}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="value">The power in watts.</param>
		public Power(double value) : base(value) {}
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="st"></param>
		public Power(SIUnit.PrefixTypes st) : base(st) {}
		public Power(SIUnit.PrefixTypes st, float value) : base(st, value){}
	}

	/// <summary>The base unit for <see cref="Power"/>.</summary>
	[System.Serializable]
	sealed class PowerBase : SIDerivedUnitBase
	{
		public PowerBase() : base('Ǉ',"P","W","Watt")
		{
			// The dimension is kg·m²/s³. Repeated entries stand for exponents.
			mulBaseUnit = new SIBaseUnitBase[3]{ StaticUnits.Length, StaticUnits.Length, StaticUnits.Mass};
			divBaseUnit = new SIBaseUnitBase[3]{ StaticUnits.Time, StaticUnits.Time, StaticUnits.Time};
			// These are shared array objects, so changing the base lists also changes the prefix
			// lists.
			mulPrefUnit = mulBaseUnit;
			divPrefUnit = divBaseUnit;
		}

		public override Unit Create()
		{
			return new Power();
		}

		public override Unit Create(double a)
		{
			return new Power(a);
		}
	}

}
