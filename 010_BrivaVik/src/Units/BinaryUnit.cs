/*
 * A Unit that is formatted through StaticUnits.BinaryUnit and treats its value as a UInt64 count.
 * Its * and / operators build new instances and reject null operands. Each instance also carries a
 * Short or Long prefix style.
 */
using System;

namespace BrivaVik.Units
{
	public class BinaryUnit:Unit
	{
		public BinaryUnit ()
		{
		}
		
		public BinaryUnit (BinaryUnit u)
		{
			this._value = u._value;
		}
		
		public BinaryUnit (UInt64 value)
		{
			this._value = value;
		}
		
		static public BinaryUnit operator * (BinaryUnit u0, BinaryUnit u1)
		{
			if (u0 == null)
				throw new ArgumentException ("u0 == null");
			if (u1 == null)
				throw new ArgumentException ("u1 == null");
			return new BinaryUnit ((UInt64)(u0._value * u1._value));
		}
		
		static public BinaryUnit operator / (BinaryUnit u0, BinaryUnit u1)
		{
			if (u0 == null)
				throw new ArgumentException ("u0 == null");
			if (u1 == null)
				throw new ArgumentException ("u1 == null");
			return new BinaryUnit ((UInt64)(u0._value / u1._value));
		}
		
		public enum PrefixTypes
		{
			Short,
			Long
		}
		public static BinaryUnit.PrefixTypes DefaultSuffixType;
		/// <summary>
		/// New instances take the static DefaultSuffixType, which is Short until assigned because
		/// Short is the enum's zero value.
		/// </summary>
		protected PrefixTypes _prefixType = DefaultSuffixType;
		
		public BinaryUnit (BinaryUnit.PrefixTypes st)
		{
			this._prefixType = st;
		}
		
		public BinaryUnit (BinaryUnit.PrefixTypes st, UInt64 f)
		{
			this._prefixType = st;
			this._value = f;
		}
		
		static public explicit operator BinaryUnit (UInt64 d)
		{
			return new BinaryUnit (d);
		}
		
		static public explicit operator BinaryUnit (Double d)
		{
			return new BinaryUnit ((UInt64)d);
		}

		public virtual BinaryPrefix Prefix {
			get { return GetPrefix ((UInt64)this._value); }
		}

		protected override UnitBase UnitBase {
			get { return StaticUnits.BinaryUnit; }
		}

		static public BinaryPrefix GetPrefix (Double value)
		{
			return BinaryUnit.GetPrefix ((UInt64)value);
		}

		/// <summary>
		/// Walks from Exa down and returns the largest prefix whose scale divides the value
		/// exactly. For example, 3072 = 3·1024 gives Kilo, while 1536 falls through to NoPrefix,
		/// whose scale 1 divides anything. Zero is handled first because 0 divides by every scale
		/// and would otherwise give Exa.
		/// </summary>
		static public BinaryPrefix GetPrefix (UInt64 value)
		{
			if (value == 0)
				return BinaryPrefix.NoPrefix;
			for (int i = BinaryPrefix.Prefixes.Length - 1; i >= 0; i -= 1) {
				if ((value % BinaryPrefix.Prefixes [i].Scale) == 0)
					return BinaryPrefix.Prefixes [i];
			}
			return null;
		}

		public BinaryUnit Clone ()
		{
			return (BinaryUnit)this.clone ();
		}
		protected override object clone ()
		{
			return new BinaryUnit (this);
		}
	}
}
