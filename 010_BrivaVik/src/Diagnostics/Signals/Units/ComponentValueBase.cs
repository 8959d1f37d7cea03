/*
 * Descriptor for component values with symbol R, reading codes where one character between digit
 * runs marks the decimal point and may carry an SI prefix. Parse and TryParse join both digit runs
 * into one integer and divide by the prefix factor and the count of fraction digits. The ToString
 * overloads either pick a prefix from the decimal order of the value or take one given, then
 * append short or long unit text. Products and quotients resolve to the generic SIUnit descriptor.
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	public class ComponentValueBase : UnitBase
	{
		public ComponentValueBase() : base( 'R', "Ohm", "Ohms", "U" ) {}
	
		
		public override Unit Create() { return new ComponentValue(); }
	
		public override Unit Create( double value ) { return new ComponentValue( value ); }


		#region Parse

		/// <summary>
		/// Reads codes such as "4k7": digits on both sides are joined into 47, exp counts one
		/// fraction digit, and the result is 47 / (InvScale·10), i.e. 4.7 divided by the prefix's
		/// InvScale, the factor ToString multiplies by. An empty string yields 0.
		/// </summary>
		public override Unit Parse(string str) 
		{
			int i;
			double mag	= 0;
			double u;

			char[] s = str.ToCharArray();


			for( i = 0; i < s.Length; i += 1 )
			{
				if( ! char.IsDigit( s[ i ] ) )
					break;

				mag *= 10;
				mag += s[ i ] - '0';
			}


			u = 1;

			// A prefix letter sets the scale; any other letter leaves it at 1 and acts only as the
			// decimal point.
			if( i < s.Length && SIPrefix.IsPrefix( s[ i ] ) )
			{
				u = SIPrefix.GetPrefix( s[ i ] ).InvScale;
			}

			else if( i < s.Length && char.IsLetter( s[ i ] ) )
			{
				u = 1;
			}

			// Steps past the separator unconditionally, so a character that is neither prefix nor
			// letter is skipped here without error.
			i += 1;

			int exp = 0;

			for( ; i < s.Length; i++ )
			{
				// Only one separator is allowed: a second letter, as in "4k7k", ends in
				// ArgumentException.
				if( ! char.IsDigit( s[ i ] ) )
					throw new ArgumentException( "Invalid character at position " + i.ToString() + " in '" + str + "'.", "str" );

				mag *= 10;
				mag += s[ i ] - '0';
				exp += 1;
			}

			u *= Math.Pow( 10, exp );


			mag /= u;

			return Create( mag );
		}


		/// <summary>
		/// Same scan as Parse but in decimal arithmetic, returning false where Parse throws; u
		/// stays null on failure. A string with no separator, such as "470", skips the separator
		/// step and yields 470.
		/// </summary>
		public override bool TryParse(string str, out Unit u) 
		{
			int i;
			decimal mag	= 0;
			decimal v;

			u = null;

			char[] s = str.ToCharArray();


			for( i = 0; i < s.Length; i += 1 )
			{
				if( ! char.IsDigit( s[ i ] ) )
					break;

				mag *= 10;
				mag += s[ i ] - '0';
			}


			v = 1;

			if( i < s.Length )
			{
				if( s[ i ] == '.' )
					s[ i ] = ':';

				if( SIPrefix.IsPrefix( s[ i ] ) )
				{
					v = (decimal) SIPrefix.GetPrefix( s[ i ] ).InvScale;
				}

				else if( ! char.IsLetter( s[ i ] ) )
				{
					return false;
				}

				i += 1;
			}

			int exp = 0;

			for( ; i < s.Length; i++ )
			{
				if( ! char.IsDigit( s[ i ] ) )
					return false;

				mag *= 10;
				mag += s[ i ] - '0';
				exp += 1;
			}


			v *= (decimal) Math.Pow( 10, exp );

			u = Create( (double)( mag / v ) );

			return true;
		}

		/// <summary>
		/// Parses free text such as "3μ": plain numbers go through double.TryParse, otherwise a
		/// trailing prefix is stripped and the number divided by its InvScale; a bare prefix alone
		/// gives 1 / InvScale. Unmatched text throws ArgumentException.
		/// </summary>
		protected static double parse( string str )
		{
			double value;
			if( double.TryParse( str, out value ) )
				return value;

			str = str.TrimEnd();

			if( str.EndsWith( "μ" ) )
			{
				if( str == "μ" )
					return 1.0 / SIPrefix.Micro.InvScale;

				return double.Parse( str.Substring( 0, str.Length - "μ".Length ) ) / SIPrefix.Micro.InvScale;
			}

			// Only every other table entry from index 2 is tried, and all short prefixes are
			// checked before any long one, so the first suffix match in that order wins.
			for( int i = 2; i < SIPrefix.Prefixes.Length; i += 2 )
			{
				if( str.EndsWith( SIPrefix.Prefixes[ i ].ShortPrefix ) )
				{
					if( str == SIPrefix.Prefixes[ i ].ShortPrefix )
						return 1.0 / SIPrefix.Prefixes[ i ].InvScale;
					return double.Parse( str.Substring( 0, str.Length - SIPrefix.Prefixes[ i ].ShortPrefix.Length ) ) / SIPrefix.Prefixes[ i ].InvScale;
				}
			}

			for( int i = 2; i < SIPrefix.Prefixes.Length; i += 2 )
			{
				if( str.EndsWith( SIPrefix.Prefixes[ i ].LongPrefix ) )
				{
					if( str == SIPrefix.Prefixes[ i ].LongPrefix )
						return 1.0 / SIPrefix.Prefixes[ i ].InvScale;
					return double.Parse( str.Substring( 0, str.Length - SIPrefix.Prefixes[ i ].LongPrefix.Length ) ) / SIPrefix.Prefixes[ i ].InvScale;
				}
			}

			throw new ArgumentException( "Unit parse error." );
		}

		#endregion

		#region ToString

		public override string ToString(double value)
		{
			return ToString( value, SIUnit.PrefixTypes.ShortPrefix );
		}

		public override string ToString(double value, string format)
		{
			return ToString( value, format, SIUnit.PrefixTypes.ShortPrefix );
		}

		/// <summary>
		/// Uses the prefix whose LogInterval contains log10 of the magnitude, scales by its
		/// InvScale and formats with "F" between 1 and 10, one decimal between 10 and 100,
		/// otherwise none; exactly 1, exactly 10 and negative scaled values therefore print as
		/// whole numbers.
		/// </summary>
		public string ToString(double value, SIUnit.PrefixTypes _prefixType) 
		{
			// Zero is handled first because Log10(0) is negative infinity.
			if( value == 0 )
			{
				if( _prefixType == SIUnit.PrefixTypes.ShortPrefix )
					return	"0" + Symbol;
				else if( _prefixType == SIUnit.PrefixTypes.LongPrefix )
					return	"0" + Name;
				else
					throw new ArgumentOutOfRangeException();
			}

			else if( value == 1 && _prefixType == SIUnit.PrefixTypes.LongPrefix && NameSingular != null )
				return	"1" + NameSingular;

			// Infinity and NaN come back as bare numbers without unit text.
			if( ! double.IsInfinity( value ) && ! double.IsNaN( value ) )
			{
				float factorOrder		= (float)Math.Log10( Math.Abs( value ) );
				
				SIPrefix[] prefixes		= SIPrefix.Prefixes;

				for( int i = 0; i < prefixes.Length; i += 1 )
				{
					SIPrefix p			= prefixes[ i ];

					BrivaVik.Ranges.IntervalF	ivl	= p.LogInterval;

					if( ivl.Includes( factorOrder ) )
					{
						double v		= value * p.InvScale;

						string s;

						if( v > 1 && v < 10 )				s = v.ToString( "F" );

						else if( v > 10 && v < 100 )		s = v.ToString( "F1" );

						else								s = v.ToString( "0" );

						if( _prefixType == SIUnit.PrefixTypes.ShortPrefix )
							return	s + p.ShortPrefix + Symbol;
						else if( _prefixType == SIUnit.PrefixTypes.LongPrefix )
							return	s + p.LongPrefix + Name;
						else
							throw new ArgumentOutOfRangeException( "Unknown prefix type." );
					}
				}
			}
			else
				return value.ToString();

			//unprefixible

			throw new ArgumentOutOfRangeException();
		}

		public string ToString(double value, SIPrefix prefix) 
		{
			return	( value * prefix.InvScale ).ToString( "0.0" ) +
					prefix.ShortPrefix + 
					Symbol;
		}

		public string ToString( double value, SIPrefix prefix, SIUnit.PrefixTypes _prefixType ) 
		{
			// Under "#.#" a scaled zero prints no digits, leaving only the prefix and unit.
			if( _prefixType == SIUnit.PrefixTypes.ShortPrefix )
				return	( value * prefix.InvScale ).ToString( "#.#" ) +
						prefix.ShortPrefix + Symbol;
			else if( _prefixType == SIUnit.PrefixTypes.LongPrefix )
				return	( value * prefix.InvScale ).ToString( "#.#" ) +
						prefix.LongPrefix + Name;
			else
				throw new ArgumentOutOfRangeException( "Unknown prefix type." );
		}
	
		/// <summary>
		/// Same prefix search as the two-argument overload, but the scaled value uses the caller's
		/// format string; zero again bypasses the search.
		/// </summary>
		public string ToString(double value, string format, SIUnit.PrefixTypes _prefixType) 
		{
			if( value == 0 )
			{
				if( _prefixType == SIUnit.PrefixTypes.ShortPrefix )
					return value.ToString( format ) + Symbol;
				else if( _prefixType == SIUnit.PrefixTypes.LongPrefix )
					return value.ToString( format ) + Name;
				else
					throw new ArgumentOutOfRangeException( "Unknown prefix type." );
			}

			float factorOrder		= (float)Math.Log10( Math.Abs( value ) );

			SIPrefix[] prefixes		= SIPrefix.Prefixes;

			for( int i = 0; i < prefixes.Length; i += 1 )
			{
				SIPrefix p			= prefixes[ i ];

				BrivaVik.Ranges.IntervalF	ivl	= p.LogInterval;

				if( ivl.Includes( factorOrder ) )
				{
					if( _prefixType == SIUnit.PrefixTypes.ShortPrefix )
					{
						double v		= value * p.InvScale;
						return	v.ToString( format ) + p.ShortPrefix + Symbol;
					}
					else if( _prefixType == SIUnit.PrefixTypes.LongPrefix )
					{
						double v		= value * p.InvScale;
						return	v.ToString( format ) + p.LongPrefix + Name;
					}
					else
						throw new ArgumentOutOfRangeException( "Unknown prefix type." );
				}
			}

			throw new ArgumentOutOfRangeException();
		}

		public string ToString(double value, string format, SIPrefix prefix, SIUnit.PrefixTypes _prefixType) 
		{
			if( _prefixType == SIUnit.PrefixTypes.ShortPrefix )
			{
				return	( value * prefix.InvScale ).ToString( format ) +
						prefix.ShortPrefix + 
						Symbol;
			}
			else if( _prefixType == SIUnit.PrefixTypes.LongPrefix )
			{
				return	( value * prefix.InvScale ).ToString( format ) +
						prefix.LongPrefix + 
						Name;
			}
			else
				throw new ArgumentOutOfRangeException( "Unknown prefix type." );
		}

		#endregion

		/// <summary>
		/// Any product or quotient with this unit, whatever the other operand, is typed as the
		/// generic SIUnit.
		/// </summary>
		protected override UnitBase Multiply(UnitBase ub) 
		{
			return StaticUnits.SIUnit;
		}

		protected override UnitBase Divide(UnitBase ub) 
		{
			return StaticUnits.SIUnit;
		}
	}
}
