/*
 * Defines power-of-two prefixes from Kilo (2^10) to Exa (2^60), each with a one-letter short form,
 * a two-letter long form and a UInt64 scale, plus an empty NoPrefix with scale 1. The static
 * constructor builds them and lists them in ascending scale in Prefixes. The lookups start at
 * index 1, so they never return NoPrefix, and they compare case-insensitively by upper-casing both
 * sides.
 */
using System;

namespace BrivaVik.Units
{
	public class BinaryPrefix
	{
		public static readonly BinaryPrefix NoPrefix;
		public static readonly BinaryPrefix Kilo;
		public static readonly BinaryPrefix Mega;
		public static readonly BinaryPrefix Giga;
		public static readonly BinaryPrefix Tera;
		public static readonly BinaryPrefix Peta;
		public static readonly BinaryPrefix Exa;

		public static readonly BinaryPrefix[] Prefixes;

		public readonly string ShortPrefix;
		public readonly string LongPrefix;
		public readonly UInt64 Scale;

		/// <summary>
		/// Compares only the first letter of each short form, so 'k' and 'K' both give true.
		/// </summary>
		public static bool IsPrefix (char ch)
		{
			ch = ch.ToString ().ToUpper () [0];
			for (int i = 1; i < BinaryPrefix.Prefixes.Length; i += 1) {
				if (BinaryPrefix.Prefixes [i].ShortPrefix.Length > 0 &&
					BinaryPrefix.Prefixes [i].ShortPrefix.ToUpper () [0] == ch)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// The whole string must equal a short or long form, ignoring case, so "ki" and "K" match
		/// but "KiB" does not.
		/// </summary>
		public static bool IsPrefix (string str)
		{
			str = str.ToUpper ();
			for (int i = 1; i < BinaryPrefix.Prefixes.Length; i += 1) {
				if ((BinaryPrefix.Prefixes [i].ShortPrefix.ToUpper () == str) ||
					(BinaryPrefix.Prefixes [i].LongPrefix.ToUpper () == str))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Matches like IsPrefix(char) but returns the first matching prefix, or null when none
		/// matches.
		/// </summary>
		public static BinaryPrefix GetPrefix (char ch)
		{
			ch = ch.ToString ().ToUpper () [0];
			for (int i = 1; i < BinaryPrefix.Prefixes.Length; i += 1) {
				if (BinaryPrefix.Prefixes [i].ShortPrefix.Length > 0 &&
					BinaryPrefix.Prefixes [i].ShortPrefix.ToUpper () [0] == ch)
					return BinaryPrefix.Prefixes [i];
			}
			return null;
		}
		
		public static BinaryPrefix GetPrefix (string str)
		{
			str = str.ToUpper ();
			for (int i = 1; i < BinaryPrefix.Prefixes.Length; i += 1) {
				if ((BinaryPrefix.Prefixes [i].ShortPrefix.ToUpper () == str) ||
					(BinaryPrefix.Prefixes [i].LongPrefix.ToUpper () == str))
					return BinaryPrefix.Prefixes [i];
			}
			return null;
		}
		
		public BinaryPrefix (string shortSuffix, string longSuffix, UInt64 scale)
		{
			this.ShortPrefix = shortSuffix;
			this.LongPrefix = longSuffix;
			this.Scale = scale;
		}

		static BinaryPrefix ()
		{
			BinaryPrefix.NoPrefix = new BinaryPrefix (
				"",
				"",
				1);
			BinaryPrefix.Kilo = new BinaryPrefix (
				"K",
				"Ki",
				1UL << 10);
			BinaryPrefix.Mega = new BinaryPrefix (
				"M",
				"Mi",
				1UL << 20);
			BinaryPrefix.Giga = new BinaryPrefix (
				"G",
				"Gi",
				1UL << 30);
			BinaryPrefix.Tera = new BinaryPrefix (
				"T",
				"Ti",
				1UL << 40);
			BinaryPrefix.Peta = new BinaryPrefix (
				"P",
				"Pi",
				1UL << 50);
			BinaryPrefix.Exa = new BinaryPrefix (
				"E",
				"Ei",
				1UL << 60);
			// NoPrefix must stay at index 0 and scales must ascend, since lookups skip index 0 and
			// the formatters walk from the end to find the largest exact divisor.
			BinaryPrefix.Prefixes = new BinaryPrefix [] { BinaryPrefix.NoPrefix, BinaryPrefix.Kilo, BinaryPrefix.Mega,
		                                              BinaryPrefix.Giga, BinaryPrefix.Tera, BinaryPrefix.Peta,
		                                              BinaryPrefix.Exa };
		}
	}
}
