using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace QuavoRix
{
	/// <summary>
	/// Provides extension methods for the <see cref="char"/> structure which do not exist on the native structure.
	/// </summary>
	public static class CharTools
	{
		/// <summary>
		/// Determines whether the given value is a digit character (i.e. '0' to '9').
		/// </summary>
		/// <remarks>
		/// If you need to work with when <paramref name="value"/> is a digit character, but not any other digit character in other writing systems, consider using the <see cref="IsNot0To9"/> method instead.
		/// </remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsDigit(this char value)
			=> char.IsDigit(value);

		/// <summary>
		/// Determines whether the <paramref name="value"/> is not a digit character (i.e. '0' to '9').
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNot0To9(this char value)
			=> value.IsDigit() == false;

		/// <summary>
		/// Determines whether the given value is a hexadecimal digit character (i.e. '0' to '9', 'A' to 'F', or 'a' to 'f').
		/// </summary>
		/// <remarks>
		/// This internally uses <see cref="IsDigit"/>, <see cref="IsUppercaseAToF"/>, and <see cref="IsLowercaseAToF"/>.
		/// </remarks>
		public static bool IsHexDigit(this char value)
			=> value.IsDigit()
			|| value.IsUppercaseAToF()
			|| value.IsLowercaseAToF();

		/// <summary>
		/// Determines whether the <paramref name="value"/> is an uppercase 'A' to 'F' character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsUppercaseAToF(this char value)
			=> ('A' <= value) && (value <= 'F');

		/// <summary>
		/// Determines whether the <paramref name="value"/> is a lowercase 'a' to 'f' character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsLowercaseAToF(this char value)
			=> ('a' <= value) && (value <= 'f');
		/// <summary>
		/// Determines whether the given value is either an uppercase ('A' to 'F') or lowercase ('a' to 'f') character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsAToF(this char value)
			=> value.IsUppercaseAToF()
			|| value.IsLowercaseAToF();

		/// <summary>
		/// Determines whether the given value is either a digit character ('0' to '9') or an uppercase ('A' to 'F') character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsUppercaseHexDigit(this char value)
			=> value.IsDigit()
			|| value.IsUppercaseAToF();

		/// <summary>
		/// Determines whether the given value is either a digit character ('0' to '9') or a lowercase ('a' to 'f') character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsLowercaseHexDigit(this char value)
			=> value.IsDigit()
			|| value.IsLowercaseAToF();

		/// <summary>
		/// Converts a character to its hexadecimal value (if valid).
		/// </summary>
		/// <returns>
		/// The hexadecimal value (between 0 and 15, inclusively) representing <paramref name="value"/> if it is a hexadecimal character, or -1 if <paramref name="value"/> is not a hexadecimal character.
		/// </returns>
		public static int HexValue(this char value)
		{
			// IsWithinRange is used instead of IsDigit because char.IsDigit also accepts decimal
			// digits of other scripts. Their code minus '0' would fall outside 0..9. For example,
			// '7' gives 7.
			if (value.IsWithinRange('0', '9'))
				return (value - '0') + 0;

			// 'C' - 'A' is 2, plus 10 is 12.
			if (value.IsUppercaseAToF())
				return (value - 'A') + 10;

			// Lowercase maps the same as uppercase, so 'f' gives 15 just as 'F' does.
			if (value.IsLowercaseAToF())
				return (value - 'a') + 10;

			// Every other character gives -1, including digits of other scripts.
			return -1;
		}

		/// <summary>
		/// Parses the value as an <see cref="int"/>.
		/// </summary>
		/// <exception cref="FormatException">
		/// Thrown if <paramref name="value"/> is not a decimal character ('0' through '9').
		/// </exception>
		public static int ParseAsInt32(this char value)
		{
			// Only the ASCII digits '0' to '9' are accepted, for the same reason as in HexValue.
			// '4' gives 4.
			if (value.IsWithinRange('0', '9'))
				return (value - '0') + 0;
			// Any other character throws, including digits of other scripts that char.IsDigit
			// would accept.
			throw new FormatException($"Cannot parse '{value}' as an Int32 number.");
		}

		/// <summary>
		/// Determines if the given character is within the ASCII range.
		/// </summary>
		/// <remarks>The value is within the ASCII range when its value is between 0 and 127, inclusively.</remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsAscii(this char value)
			=> value <= 0x7F;

		/// <summary>
		/// Determines whether the given <see cref="char"/> is a control character (i.e. non-writable character).
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsControlCharacter(this char value)
			=> char.IsControl(value);

		/// <summary>
		/// Determines whether the given <see cref="char"/> is a high-surrogate character.
		/// </summary>
		/// <remarks>
		/// See: <see href="https://www.unicode.org/versions/Unicode13.0.0/ch03.pdf"/>
		/// </remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsHighSurrogate(this char value)
			=> char.IsHighSurrogate(value);

		/// <summary>
		/// Determines whether the given character is categorized as a Unicode letter.
		/// </summary>
		/// <remarks>
		/// See: <see href="https://www.unicode.org/versions/Unicode13.0.0/ch12.pdf"/>
		/// </remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsLetter(this char value)
			=> char.IsLetter(value);

		/// <summary>
		/// Determines whether the <paramref name="value"/> is a lowercase 'a' to 'z' character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsLowercaseAToZ(this char value)
			=> ('a' <= value) && (value <= 'z');

		/// <summary>
		/// Determines whether the <paramref name="value"/> is an uppercase 'A' to 'Z' character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsUppercaseAToZ(this char value)
			=> ('A' <= value) && (value <= 'Z');

		/// <summary>
		/// Determines whether the given value is either a lowercase ('a' to 'z') or an uppercase ('A' to 'Z') character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsAToZ(this char value)
			=> value.IsLowercaseAToZ()
			|| value.IsUppercaseAToZ();
		/// <summary>
		/// Determines whether the given value is neither a lowercase ('a' to 'z') nor an uppercase ('A' to 'Z') character.
		/// </summary>
		public static bool IsNotAToZ(this char value)
			=> value.IsNotLowercaseAToZ()
			&& value.IsNotUppercaseAToZ();
		/// <summary>
		/// Determines whether the value is not a lowercase ('a' to 'z') character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNotLowercaseAToZ(this char value)
			=> (value < 'a') || (value > 'z');
		/// <summary>
		/// Determines whether the value is not a uppercase ('A' to 'Z') character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNotUppercaseAToZ(this char value)
			=> (value < 'A') || (value > 'Z');

		/// <summary>
		/// Gets the 0-based index of where this character stands in the english alphabet if it is an uppercase or lowercase letter, or -1 if it is in any other case.
		/// </summary>
		public static int ZeroBasedLetterIndex(this char value)
		{
			// Case is lost: 'C' and 'c' both give 2.
			if (value.IsUppercaseAToZ())
				return (value - 'A') + 0;

			// 'z' gives 25, the highest result.
			if (value.IsLowercaseAToZ())
				return (value - 'a') + 0;

			// Letters outside 'A'..'Z' and 'a'..'z', such as accented ones, give -1.
			return -1;
		}
		/// <summary>
		/// Gets the 1-based index of where this character stands in the english alphabet if it is an uppercase or lowercase letter, or -1 if it is in any other case.
		/// </summary>
		public static int OneBasedLetterIndex(this char value)
		{
			// 'A' gives 1 and 'z' gives 26.
			if (value.IsUppercaseAToZ())
				return (value - 'A') + 1;

			if (value.IsLowercaseAToZ())
				return (value - 'a') + 1;

			// -1 is also the result for every non-letter, so it cannot be confused with a valid
			// index, which is never below 1.
			return -1;
		}

		/// <summary>
		/// Determines whether the given <see cref="char"/> is either a letter or a digit.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsLetterOrDigit(this char value)
			=> char.IsLetterOrDigit(value);

		/// <summary>
		/// Determines whether the given character is categorized as a Unicode <em>lowercase</em> letter.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsLower(this char value)
			=> char.IsLower(value);

		/// <summary>
		/// Determines whether the given <see cref="char"/> is a low-surrogate character.
		/// </summary>
		/// <remarks>
		/// See: <see href="https://www.unicode.org/versions/Unicode13.0.0/ch03.pdf"/>
		/// </remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsLowSurrogate(this char value)
			=> char.IsLowSurrogate(value);

		/// <summary>
		/// Determines whether the given character is categorized as a number.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsNumber(this char value)
			=> char.IsNumber(value);

		/// <summary>
		/// Determines whether the given <see cref="char"/> is categirozed as punctuation.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsPunctuation(this char value)
			=> char.IsPunctuation(value);

		/// <summary>
		/// Determines whether the given character is categorized as a separator character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsSeparator(this char value)
			=> char.IsSeparator(value);

		/// <summary>
		/// Determines whether the given character is a surrogate character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsSurrogate(this char value)
			=> char.IsSurrogate(value);

		/// <summary>
		/// Determines whether the given character is categorized as a symbol character.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsSymbol(this char value)
			=> char.IsSymbol(value);

		/// <summary>
		/// Determines whether the given character is categorized as a Unicode <em>uppercase</em> letter.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsUpper(this char value)
			=> char.IsUpper(value);

		/// <summary>
		/// Determines whether the given character is categorized as white space.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsWhiteSpace(this char value)
			=> char.IsWhiteSpace(value);

		/// <summary>
		/// Repeats the character the specified number of times in order to construct a string.
		/// </summary>
		/// <param name="value">The character to repeat.</param>
		/// <param name="count">The number of times to interate the character.</param>
		/// <returns>The string containing <paramref name="value"/> for <paramref name="count"/> times.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string Repeat(this char value, int count)
			=> new(value, count);

		/// <summary>
		/// Converts the value of a Unicode character to its uppercase equivalent using specified culture-specific formatting information.
		/// </summary>
		/// <param name="c">A Unicode character.</param>
		/// <param name="culture">An object that supplies culture-specific uppercasing rules.</param>
		/// <returns>The uppercase equivalent of <paramref name="c"/>, or the unchanged value of <paramref name="c"/>, if <paramref name="c"/> is already uppercase or not alphabetic.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static char ToUpper(this char c, CultureInfo culture)
			=> char.ToUpper(c, culture);
		/// <summary>
		/// Converts the value of a Unicode character to its uppercase equivalent using the casing rules of the current culture.
		/// </summary>
		/// <param name="c">A Unicode character.</param>
		/// <returns>The uppercase equivalent of <paramref name="c"/>, or the unchanged value of <paramref name="c"/>, if <paramref name="c"/> is already uppercase or not alphabetic.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static char ToUpper(this char c)
			=> char.ToUpper(c, CultureInfo.CurrentCulture);

		/// <summary>
		/// Converts the value of a Unicode character to its uppercase equivalent using the casing rules of the invariant culture.
		/// </summary>
		/// <param name="c">A Unicode character.</param>
		/// <returns>The uppercase equivalent of the <paramref name="c"/> parameter, or the unchanged value of <paramref name="c"/>, if <paramref name="c"/> is already uppercase or not alphabetic.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static char ToUpperInvariant(this char c)
			=> char.ToUpperInvariant(c);

		/// <summary>
		/// Converts the value of a Unicode character to its lowercase equivalent using specified culture-specific formatting information.
		/// </summary>
		/// <param name="c">A Unicode character.</param>
		/// <param name="culture">An object that supplies culture-specific casing rules.</param>
		/// <returns>The lowercase equivalent of <paramref name="c"/>, or the unchanged value of <paramref name="c"/>, if <paramref name="c"/> already lowercase or not alphabetic.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static char ToLower(this char c, CultureInfo culture)
			=> char.ToLower(c, culture);
		/// <summary>
		/// Converts the value of a Unicode character to its lowercase equivalent using the casing rules of the current culture.
		/// </summary>
		/// <param name="c">A Unicode character.</param>
		/// <returns>The lowercase equivalent of <paramref name="c"/>, or the unchanged value of <paramref name="c"/>, if <paramref name="c"/> is already lowercase or not alphabetic.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static char ToLower(this char c)
			=> char.ToLower(c, CultureInfo.CurrentCulture);

		/// <summary>
		/// Converts the value of a Unicode character to its lowercase equivalent using the casing rules of the invariant culture.
		/// </summary>
		/// <param name="c">A Unicode character.</param>
		/// <returns>The lowercase equivalent of the <paramref name="c"/> parameter, or the unchanged value of <paramref name="c"/>, if <paramref name="c"/> is already lowercase or not alphabetic.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static char ToLowerInvariant(this char c)
			=> char.ToLowerInvariant(c);

		/// <summary>
		/// Gets the uppercase letter of the english alphabet from its 0-based index.
		/// </summary>
		/// <param name="value">The index.</param>
		/// <returns>The uppercase character at <paramref name="value"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public static char UppercaseLetterFromZeroBasedIndex(this int value)
		{
			// Accepts only 0 to 25, the range ZeroBasedLetterIndex returns for a letter.
			ArgumentOutOfRangeException.ThrowIfLessThan(value, 0, nameof(value));
			ArgumentOutOfRangeException.ThrowIfGreaterThan(value, 25, nameof(value));
			// 0 gives 'A', 3 gives 'D' and 25 gives 'Z'. The checks above keep the cast from
			// producing a character beyond 'Z'.
			return (char)('A' + value);
		}
		/// <summary>
		/// Gets the uppercase letter of the english alphabet from its 1-based index.
		/// </summary>
		/// <param name="value">The index.</param>
		/// <returns>The uppercase character at <paramref name="value"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public static char UppercaseLetterFromOneBasedIndex(this int value)
		{
			// Accepts only 1 to 26, matching OneBasedLetterIndex.
			ArgumentOutOfRangeException.ThrowIfLessThan(value, 1, nameof(value));
			ArgumentOutOfRangeException.ThrowIfGreaterThan(value, 26, nameof(value));
			// 1 gives 'A' and 26 gives 'Z'.
			return (char)('A' + (value - 1));
		}
		/// <summary>
		/// Gets the lowercase letter of the english alphabet from its 0-based index.
		/// </summary>
		/// <param name="value">The index.</param>
		/// <returns>The lowercase character at <paramref name="value"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public static char LowercaseLetterFromZeroBasedIndex(this int value)
		{
			// Accepts only 0 to 25.
			ArgumentOutOfRangeException.ThrowIfLessThan(value, 0, nameof(value));
			ArgumentOutOfRangeException.ThrowIfGreaterThan(value, 25, nameof(value));
			// 0 gives 'a' and 25 gives 'z'.
			return (char)('a' + value);
		}
		/// <summary>
		/// Gets the lowercase letter of the english alphabet from its 1-based index.
		/// </summary>
		/// <param name="value">The index.</param>
		/// <returns>The lowercase character at <paramref name="value"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public static char LowercaseLetterFromOneBasedIndex(this int value)
		{
			// Accepts only 1 to 26.
			ArgumentOutOfRangeException.ThrowIfLessThan(value, 1, nameof(value));
			ArgumentOutOfRangeException.ThrowIfGreaterThan(value, 26, nameof(value));
			// 1 gives 'a' and 26 gives 'z'.
			return (char)('a' + (value - 1));
		}

		/// <summary>
		/// Gets the decimal digit representing <paramref name="value"/> if <paramref name="value"/> is between 0 and 9 (which is represented by its ASCII number range 48 to 57, inclusively).
		/// </summary>
		/// <param name="value">The value from 0 to 9, inclusively.</param>
		/// <returns>A character decimal digit.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		///	<paramref name="value"/> is less than 0 or greater than 9.
		/// </exception>
		public static char ToDigit(this int value)
		{
			// Accepts only 0 to 9. Larger values would yield ':' and the characters after it.
			ArgumentOutOfRangeException.ThrowIfLessThan(value, 0, nameof(value));
			ArgumentOutOfRangeException.ThrowIfGreaterThan(value, 9, nameof(value));
			// '0' is code 48, so 7 gives code 55, which is '7'.
			return (char)('0' + value);
		}

		/// <summary>
		/// Determines if the given character is contained within a range of characters, inclusively.
		/// </summary>
		/// <param name="value">The value to check if it is contained within the range.</param>
		/// <param name="inclusiveLowerBound">The lowerbound inclusive bound.</param>
		/// <param name="inclusiveUpperBound">The upperbound inclusive bound.</param>
		/// <returns>
		///	<strong><c>true</c></strong> if <paramref name="value"/> is between <paramref name="inclusiveLowerBound"/> and <paramref name="inclusiveUpperBound"/> (inclusively), or <strong><c>false</c></strong> if it is not contained within the range.
		/// </returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsWithinRange(this char value, char inclusiveLowerBound, char inclusiveUpperBound)
			=> (value >= inclusiveLowerBound)
			&& (value <= inclusiveUpperBound);
	}
}
