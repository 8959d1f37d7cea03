/*
 * Base for units counted in binary multiples. It parses text such as "4K" or "4Ki" into a UInt64.
 * It prints a value as the count over the largest binary prefix that divides it exactly, followed
 * by the unit's symbol (Short) or name (Long).
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	public class BinaryUnitBase : UnitBase
	{
		public BinaryUnitBase ()
			: base ('+', null, null, null)
		{
			binaryUnit = null;
		}
		
		public BinaryUnitBase (BinaryUnit unit, char saveID, string quantity, string symbol,
		                       string nameSingular, string name)
			: base (saveID, quantity, symbol, nameSingular, name)
		{
			binaryUnit = unit;
		}

		public BinaryUnitBase (BinaryUnit unit, char saveID, string quantity, string symbol,
		                       string name)
			: base (saveID, quantity, symbol, name)
		{
			binaryUnit = unit;
		}
		
		protected BinaryUnitBase (char saveID, string quantity, string symbol,
		                       string nameSingular, string name)
			: base (saveID, quantity, symbol, nameSingular, name)
		{
		}
		
		protected BinaryUnitBase (char saveID, string quantity, string symbol,
		                       string name)
			: base (saveID, quantity, symbol, name)
		{
		}

		private BinaryUnit binaryUnit;

		static public UnitBase operator * (BinaryUnitBase u0, BinaryUnitBase u1)
		{
			return u0.Multiply (u1);
		}
		
		static public UnitBase operator / (BinaryUnitBase u0, BinaryUnitBase u1)
		{
			return u0.Divide (u1);
		}

		public override Unit Create ()
		{
			return new BinaryUnit ();
		}
		
		public Unit Create (UInt64 value)
		{
			return new BinaryUnit (value);
		}
		
		/// <summary>
		/// Tries a plain integer first, then three suffix passes: short form, first letter of short
		/// form, long form. "4K" matches in the first pass, giving 4·1024 = 4096. "4Ki" only
		/// matches in the third pass, where "4" is parsed and also gives 4096. A bare suffix such
		/// as "K" counts as 1·scale. Text before the suffix must parse as UInt64, or UInt64.Parse
		/// throws. A string with no known suffix raises ArgumentException.
		/// </summary>
		static protected UInt64 parse (string str)
		{
			UInt64 value;
			if (UInt64.TryParse (str, out value)) {
				return value;
			}
			
			str = str.Trim ();
			for (int i = 1; i < BinaryPrefix.Prefixes.Length; i += 1) {
				if (str.ToUpper ().EndsWith (BinaryPrefix.Prefixes [i].ShortPrefix.ToUpper ())) {
					UInt64 d = 1;
					if (str.Length > BinaryPrefix.Prefixes [i].ShortPrefix.Length)
						d = UInt64.Parse (str.Substring (0, str.Length - BinaryPrefix.Prefixes [i].ShortPrefix.Length));
					return d * BinaryPrefix.Prefixes [i].Scale;
				}
			}
			for (int i = 1; i < BinaryPrefix.Prefixes.Length; i += 1) {
				if ((str.ToUpper ().EndsWith (BinaryPrefix.Prefixes [i].ShortPrefix [0].ToString ().ToUpper ()))) {
					UInt64 d = 1;
					if (str.Length > 1)
						d = UInt64.Parse (str.Substring (0, str.Length - 1));
					return d * BinaryPrefix.Prefixes [i].Scale;
				}
			}
			for (int i = 1; i < BinaryPrefix.Prefixes.Length; i += 1) {
				if (str.ToUpper ().EndsWith (BinaryPrefix.Prefixes [i].LongPrefix.ToUpper ())) {
					UInt64 d = 1;
					if (str.Length > BinaryPrefix.Prefixes [i].LongPrefix.Length)
						d = UInt64.Parse (str.Substring (0, str.Length - BinaryPrefix.Prefixes [i].LongPrefix.Length));
					return d * BinaryPrefix.Prefixes [i].Scale;
				}
			}
			throw new ArgumentException ("Invalid string input.");
		}
		
		/// <summary>
		/// The Double is cast to UInt64, dropping any fraction, before the prefix is chosen.
		/// </summary>
		public override string ToString (Double value)
		{
			return ToString ((UInt64)value);
		}

		public override string ToString (Double value, string format)
		{
			return ToString ((UInt64)value, format);
		}

		public string ToString (UInt64 value)
		{
			return ToString (value, BinaryUnit.PrefixTypes.Short);
		}
		
		public string ToString (UInt64 value, string format)
		{
			return ToString (value, format, BinaryUnit.PrefixTypes.Short);
		}
	
		/// <summary>
		/// Zero prints as "0" plus the symbol or name; it must be caught early because zero divides
		/// by every scale. In Long style, exactly 1 uses NameSingular when it is set. Otherwise the
		/// loop picks the largest scale dividing the value, with index 0 as the catch-all. For
		/// example, 2048 in Short style is 2048/1024 = 2 with "K", then the symbol; in Long style
		/// it is 2 with "Ki", then the name.
		/// </summary>
		public string ToString (UInt64 value, BinaryUnit.PrefixTypes _prefixType)
		{
			if (value == 0) {
				switch (_prefixType) {
					case BinaryUnit.PrefixTypes.Short:
						return "0" + this.Symbol;
					case BinaryUnit.PrefixTypes.Long:
						return "0" + this.Name;
					default:
						throw new ArgumentOutOfRangeException ();
				}
			}
			if ((value == 1) && (_prefixType == BinaryUnit.PrefixTypes.Long) && (this.NameSingular != null))
				return "1" + this.NameSingular;
			for (int i = BinaryPrefix.Prefixes.Length - 1; i >= 0; i -= 1) {
				if (i == 0 || ((value % BinaryPrefix.Prefixes [i].Scale) == 0)) {
					BinaryPrefix _p = BinaryPrefix.Prefixes [i];
					UInt64 scaled = value / _p.Scale;
					string st = scaled.ToString ();
					switch (_prefixType) {
						case BinaryUnit.PrefixTypes.Short:
							return st + _p.ShortPrefix + this.Symbol;
						case BinaryUnit.PrefixTypes.Long:
							return st + _p.LongPrefix + this.Name;
						default:
							throw new ArgumentOutOfRangeException ("_prefixType");
					}
				}
			}
			throw new ArgumentOutOfRangeException ();
		}
		
		/// <summary>
		/// Chooses the prefix the same way but formats the scaled count with the numeric format
		/// string. This overload has no singular case, so a value of 1 in Long style still uses
		/// Name.
		/// </summary>
		public string ToString (UInt64 value, string format, BinaryUnit.PrefixTypes _prefixType)
		{
			if (value == 0) {
				switch (_prefixType) {
					case BinaryUnit.PrefixTypes.Short:
						return value.ToString (format) + this.Symbol;
					case BinaryUnit.PrefixTypes.Long:
						return value.ToString (format) + this.Name;
					default:
						throw new ArgumentOutOfRangeException ("_prefixType");
				}
			}
			for (int i = BinaryPrefix.Prefixes.Length - 1; i >= 0; i -= 1) {
				if (i == 0 || ((value % BinaryPrefix.Prefixes [i].Scale) == 0)) {
					BinaryPrefix _p = BinaryPrefix.Prefixes [i];
					switch (_prefixType) {
						case BinaryUnit.PrefixTypes.Short:
							return (value / _p.Scale).ToString (format) + _p.ShortPrefix + this.Symbol;
						case BinaryUnit.PrefixTypes.Long:
							return (value / _p.Scale).ToString (format) + _p.LongPrefix + this.Name;
						default:
							throw new ArgumentOutOfRangeException ("_prefixType");
					}
				}
			}
			throw new ArgumentOutOfRangeException ();
		}

		/// <summary>
		/// Ignores the other operand: any product or quotient of binary bases yields
		/// StaticUnits.BinaryUnit.
		/// </summary>
		protected override UnitBase Multiply (UnitBase ub)
		{
			return StaticUnits.BinaryUnit;
		}
		
		protected override UnitBase Divide (UnitBase ub)
		{
			return StaticUnits.BinaryUnit;
		}
	}
}
