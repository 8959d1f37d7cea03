/*
 * Wraps a double as an SI quantity, combines SI units by multiplication and division, and chooses
 * a metric prefix for a value's magnitude. SIPrefix builds a fixed table of prefixes once in its
 * static constructor; each entry has a log10 interval, symbols and an inverse scale. GetPrefix and
 * the Prefix property scan that table in order and return the first prefix whose interval contains
 * log10 of the magnitude. Formatting passes the value, a prefix and a prefix style to the
 * SIUnitBase behind UnitBase.
 */
using System;
using System.Numerics;
using System.Text;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace BrivaVik.Units
{
	public class SIUnit : Unit {
		/// <summary>
		/// Only two distinct values exist: none and ShortPrefix equal Short, while LongPrefix and
		/// longPrefix equal Long.
		/// </summary>
		public enum PrefixTypes {
			Short,
			Long,
			none = Short,
			ShortPrefix = Short,
			LongPrefix = Long,
			longPrefix = Long
		}

		/// <summary>
		/// Dispatches on the runtime types. When only u0 is a base unit, the operands are swapped
		/// into Multiply(derived, base). A plain SIUnit or null operand matches neither branch and
		/// throws ArgumentException.
		/// </summary>
		public static       SIUnit       operator *(SIUnit u0, SIUnit u1) {
			if (u0 is SIBaseUnit) {
				if (u1 is SIBaseUnit)
					return ((SIBaseUnit)u0) * (SIBaseUnit)u1;
				else if (u1 is SIDerivedUnit)
					return SIDerivedUnit.Multiply((SIDerivedUnit)u1, (SIBaseUnit)u0);
				else
					throw new ArgumentException("Invalid u1");
			} else if (u0 is SIDerivedUnit) {
				if (u1 is SIBaseUnit)
					return SIDerivedUnit.Multiply((SIDerivedUnit)u0, (SIBaseUnit)u1);
				else if (u1 is SIDerivedUnit)
					return SIDerivedUnit.Multiply((SIDerivedUnit)u0, (SIDerivedUnit)u1);
				else
					throw new ArgumentException("Invalid u1");
			} else {
				throw new ArgumentException("Invalid u0");
			}
		}
		/// <summary>
		/// Unlike multiplication, operand order is kept in every branch because division does not
		/// commute. Unmatched types, including null, throw ArgumentException.
		/// </summary>
		public static       SIUnit       operator /(SIUnit u0, SIUnit u1) {
			if (u0 is SIBaseUnit) {
				if (u1 is SIBaseUnit)
					return ((SIBaseUnit)u0) / (SIBaseUnit)u1;
				else if (u1 is SIDerivedUnit)
					return SIDerivedUnit.Divide((SIBaseUnit)u0, (SIDerivedUnit)u1);
				else
					throw new ArgumentException("Invalid u1");
			} else if (u0 is SIDerivedUnit) {
				if (u1 is SIBaseUnit)
					return SIDerivedUnit.Divide((SIDerivedUnit)u0, (SIBaseUnit)u1);
				else if (u1 is SIDerivedUnit)
					return SIDerivedUnit.Divide((SIDerivedUnit)u0, (SIDerivedUnit)u1);
				else
					throw new ArgumentException("Invalid u1");
			} else {
				throw new ArgumentException("Invalid u0");
			}
		}
		public static explicit operator SIUnit(double d)
		{
			return new SIUnit(d);
		}

		public static SIPrefix GetPrefix(double value) {
			// Log10(0) is negative infinity, so zero is mapped to NoPrefix before the logarithm is
			// taken.
			if (value == 0.0)
				return SIPrefix.NoPrefix;

			// The absolute value lets negative numbers get the same prefix as their magnitude.
			var log10 = (float)Math.Log10(Math.Abs(value));

			// The first match in Prefixes order wins, so that array's order decides any overlap
			// between intervals. Null is returned when no interval contains the value.
			foreach (var pre in SIPrefix.Prefixes) {
				if (pre.LogInterval.Includes(log10))
					return pre;
			}

			return null;
		}

		/// <summary>
		/// This is read by the field initializer below, so changing it affects only instances
		/// constructed afterwards.
		/// </summary>
		public static SIUnit.PrefixTypes DefaultSuffixType = SIUnit.PrefixTypes.Short;
		protected           PrefixTypes  _prefixType       = SIUnit.DefaultSuffixType;

		protected override UnitBase UnitBase { get { return StaticUnits.SIUnit; } }
		/// <summary>
		/// Applies the same search as the static GetPrefix(double), but to this instance's value.
		/// </summary>
		public virtual         SIPrefix     Prefix {
			get {
				if (_value == 0.0)
					return SIPrefix.NoPrefix;

				var log10 = (float)Math.Log10(Math.Abs(_value));

				foreach (var pre in SIPrefix.Prefixes) {
					var interval = pre.LogInterval;
					if (interval.Includes(log10))
						return pre;
				}

				return null;
			}
		}

		protected override object clone() {
			return new SIUnit(this);
		}

		public SIUnit() : base() { }
		/// <summary>
		/// Copies only _value; _prefixType takes DefaultSuffixType through its initializer.
		/// </summary>
		public SIUnit(SIUnit u) {
			this._value = u._value;
		}
		public SIUnit(double value) {
			this._value = value;
		}
		public SIUnit(PrefixTypes st) : base() {
			this._prefixType = st;
		}
		public SIUnit(PrefixTypes st, double f) : base() {
			this._prefixType = st;
			this._value      = f;
		}

		public new SIUnit Clone() {
			return (SIUnit)this.clone();
		}

		/// <summary>
		/// Always formats with Short prefixes, regardless of _prefixType. The cast requires
		/// StaticUnits.SIUnit to be an SIUnitBase, otherwise it throws InvalidCastException.
		/// </summary>
		public string ToString(string format, SIPrefix prefix)
		{
			return ((SIUnitBase)this.UnitBase).ToString(_value, format, prefix, SIUnit.PrefixTypes.Short);
		}
		public string ToString(string format, SIPrefix prefix, SIUnit.PrefixTypes prefixType)
		{
			return ((SIUnitBase)this.UnitBase).ToString(_value, format, prefix, prefixType);
		}
	}

	public class SIPrefix {
		public static readonly SIPrefix Yocto;
		public static readonly SIPrefix Zepto;
		public static readonly SIPrefix Atto;
		public static readonly SIPrefix Femto;
		public static readonly SIPrefix Velbebex;
		public static readonly SIPrefix Nano;
		public static readonly SIPrefix Micro;
		public static readonly SIPrefix Milli;
		public static readonly SIPrefix NoPrefix;
		public static readonly SIPrefix Kilo;
		public static readonly SIPrefix Mega;
		public static readonly SIPrefix Giga;
		public static readonly SIPrefix Tera;
		public static readonly SIPrefix Peta;
		public static readonly SIPrefix Exa;
		public static readonly SIPrefix Zetta;
		public static readonly SIPrefix Yotta;

		public static readonly SIPrefix[] Prefixes;

		public readonly IntervalF LogInterval;
		public readonly string ShortPrefix, LongPrefix;
		/// <summary>
		/// This is the reciprocal of the prefix factor, e.g. Kilo holds 0.001, so 4700 × 0.001 =
		/// 4.7 expressed in k.
		/// </summary>
		public readonly double InvScale;

		static       SIPrefix() {
			Yocto    = new SIPrefix(new IntervalF((char)Constants.um(33), Constants.uo(8), Constants.uo(9), (char)Constants.um(18)), "y", "y", 1e+24);
			Zepto    = new SIPrefix(new IntervalF(StringResources.GetString(11963)), "z", "z", 1e+21);
			Atto     = new SIPrefix(new IntervalF(StringResources.GetString(12147)), "a", "a", 1e+18);
			Femto    = new SIPrefix(new IntervalF(StringResources.GetString(12276)), "f", "f", 1e+15);
			Velbebex     = new SIPrefix(new IntervalF(StringResources.GetString(11388)), "p", "p", 1e+12);
			Nano     = new SIPrefix(new IntervalF(StringResources.GetString(12091)), "n", "n", 1e+09);
			Micro    = new SIPrefix(new IntervalF(StringResources.GetString(12258)), "μ", "μ", 1e+06);
			Milli    = new SIPrefix(new IntervalF(StringResources.GetString(11516)), "m", "m", 1e+03);
			NoPrefix = new SIPrefix(new IntervalF(StringResources.GetString(12042)), "", "", 1.0);

			Kilo  = new SIPrefix(new IntervalF(StringResources.GetString(11715)), "k", "k", 0.001);
			Mega  = new SIPrefix(new IntervalF(StringResources.GetString(11684)), "M", "M", 1e-06);
			Giga  = new SIPrefix(new IntervalF(StringResources.GetString(12074)), "G", "G", 1e-09);
			Tera  = new SIPrefix(new IntervalF(StringResources.GetString(11839)), "T", "T", 1e-12);
			Peta  = new SIPrefix(new IntervalF(StringResources.GetString(11606)), "P", "P", 1e-15);
			Exa   = new SIPrefix(new IntervalF(StringResources.GetString(11593)), "E", "E", 1e-18);
			Zetta = new SIPrefix(new IntervalF(StringResources.GetString(12243)), "Z", "Z", 1e-21);
			Yotta = new SIPrefix(new BrivaVik.Ranges.IntervalF((char)Constants.um(17), Constants.uo(10), Constants.uo(11), (char)Constants.um(36)), "Y", "Y", 1e-24);

			// NoPrefix sits at index 0, followed by pairs of small and large prefixes in growing
			// distance from 1. The lookups below start at index 1, so they never return NoPrefix.
			Prefixes = new SIPrefix[] { NoPrefix, Milli, Kilo, Micro, Mega, Nano, Giga, Velbebex, Tera, Femto, Peta, Atto, Exa, Zepto, Zetta, Yocto, Yotta };
		}

		public static bool IsPrefix(char ch) {
			// This compares only one-character short symbols. "μ" is a single char, so it matches
			// too.
			for (int i = 1; i < SIPrefix.Prefixes.Length; i++)
				if (SIPrefix.Prefixes[i].ShortPrefix.Length == 1 && SIPrefix.Prefixes[i].ShortPrefix[0] == ch)
					return true;

			return false;
		}
		public static bool IsPrefix(string str) {
			// Short and long symbols are identical for every entry, so either comparison finds the
			// same prefix.
			for (int i = 1; i < SIPrefix.Prefixes.Length; i++)
				if (SIPrefix.Prefixes[i].ShortPrefix == str || SIPrefix.Prefixes[i].LongPrefix == str)
					return true;

			return false;
		}
		/// <summary>
		/// Returns null rather than NoPrefix when nothing matches.
		/// </summary>
		public static SIPrefix GetPrefix(char ch) {
			for (int i = 1; i < SIPrefix.Prefixes.Length; i++)
				if (SIPrefix.Prefixes[i].ShortPrefix.Length == 1 && SIPrefix.Prefixes[i].ShortPrefix[0] == ch)
					return SIPrefix.Prefixes[i];

			return null;
		}
		public static SIPrefix GetPrefix(string str) {
			for (int i = 1; i < SIPrefix.Prefixes.Length; i++) {
				if (SIPrefix.Prefixes[i].ShortPrefix == str || SIPrefix.Prefixes[i].LongPrefix == str)
					return SIPrefix.Prefixes[i];
			}

			return null;
		}

		/// <summary>
		/// The shortSuffix and longSuffix parameters fill ShortPrefix and LongPrefix.
		/// </summary>
		public SIPrefix(IntervalF logInterval, string shortSuffix, string longSuffix, double invScale) {
			this.LogInterval = logInterval;
			this.ShortPrefix = shortSuffix;
			this.LongPrefix  = longSuffix;
			this.InvScale    = invScale;
		}
	}
}
