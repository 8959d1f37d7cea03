namespace BrivaVik.Units
{
	/// <summary>
	/// A unit representing electrical resistance.
	/// </summary>
	public class Resistance : SIDerivedUnit
	{
		/// <summary>
		/// Negative a value.
		/// </summary>
		/// <param name="t"/>
		/// <returns/>
		public static Resistance operator -(Resistance t)
		{
			return new Resistance(-t.Value);
		}
		
		/// <summary>
		/// The reciprocal of a Resitance is a Conductance
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public static Conductance operator ~(Resistance t)
		{
			// Reciprocal in siemens, e.g. 4 Ω gives 0.25 S. A zero resistance gives an infinite
			// conductance rather than an exception, because this is double division.
			return new Conductance(1.0 / t.Value);
		}

		public static Resistance operator +(Resistance t0, Resistance t1)
		{
			return new Resistance(t0.Value + t1.Value);
		}
		

		public static Resistance operator -(Resistance t0, Resistance t1)
		{
			return new Resistance(t0.Value - t1.Value);
		}

		public static SIUnit operator /(Resistance t0, Resistance t1)
		{
			// The ratio of two resistances has no dimension, so the result is a plain SIUnit. For
			// example, 10 Ω / 2 Ω gives 5.
			return new SIUnit(t0.Value / t1.Value);
		}
		
    public static explicit operator double(Resistance u)
    {
      return u.Value;
    }

    public static explicit operator Resistance(double value)
    {
      return new Resistance(value);
    }

    /// <summary>
    /// Gives the same result as the ~ operator.
    /// </summary>
    public static explicit operator Conductance(Resistance u)
    {
      return new Conductance(1.0 / u.Value);
    }
    
    protected override UnitBase UnitBase
		{
			get { return StaticUnits.Resistance; }
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public Resistance() {}

		/// <summary>
		/// Clone constructor
		/// </summary>
		public Resistance(Resistance unit) : base(unit){}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="value">The resistance in ohms.</param>
		public Resistance(double value) : base(value) {}
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="st"></param>
		public Resistance(SIUnit.PrefixTypes st) : base(st) {}
		public Resistance(SIUnit.PrefixTypes st, float value) : base(st, value){}

		/// <summary>Create a copy.</summary>
		/// <returns>The copy.</returns>
		public new Resistance Clone()
		{
			// This cast holds only while every override of clone() returns a Resistance.
			return (Resistance)clone();
		}

		/// <summary>Create a copy.</summary>
		/// <returns>The copy.</returns>
		protected override object clone()
		{
			return new Resistance(this);
		}
	}

	/// <summary>The base unit for <see cref="Resistance"/>.</summary>
	[System.Serializable]
	sealed class ResistanceBase : SIDerivedUnitBase
	{
		public ResistanceBase() : base('ǈ',"R","Ω","Resistance")
		{
      // The dimension is kg·m²/(s³·A²). A repeated entry stands for an exponent, so the mul list
      // is m, m, kg and the div list is s, s, s, A, A.
      mulBaseUnit = new SIBaseUnitBase[3]{  StaticUnits.Length,
                                            StaticUnits.Length,
                                            StaticUnits.Mass	};
      
			divBaseUnit = new SIBaseUnitBase[5]{  StaticUnits.Time,
                                            StaticUnits.Time,
                                            StaticUnits.Time,
                                            StaticUnits.Current,
                                            StaticUnits.Current	};
			// The prefix lists are the same array objects as the base lists, so changing an
			// element of one also changes the other.
			mulPrefUnit = mulBaseUnit;
			divPrefUnit = divBaseUnit;
		}

		public override Unit Create()
		{
			return new Resistance();
		}

		public override Unit Create(double a)
		{
			return new Resistance(a);
		}
	}
}
