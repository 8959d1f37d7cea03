using System;
using System.Runtime.CompilerServices;

namespace QuavoRix;

/// <summary>
/// Provides extension methods for parsing strings as boolean values and converting strings to booleans with a default
/// fallback.
/// </summary>
/// <remarks>The BooleanTools class contains helper methods designed to simplify boolean value parsing from string
/// input, including safe conversions that avoid exceptions and support for default values. These methods are particularly
/// useful when handling user input, configuration files, or external data sources where strict boolean parsing is
/// required but error handling is important. All methods are static and intended for use as extensions on the string
/// type.</remarks>
public static class BooleanTools
{
	/// <summary>
	/// Parses a string as a boolean.
	/// </summary>
	/// <param name="value">The value to be parsed.</param>
	/// <param name="result">The result of the parsing process, defaulted to false if parsing fails.</param>
	/// <returns>
	/// The <see cref="bool" />.
	/// </returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool TryParseAsBoolean(this string value, out bool result)
	{
		// bool.TryParse accepts only "true" or "false", ignoring case and surrounding whitespace.
		// Input such as "1", "yes" or null fails and sets result to false.
		return bool.TryParse(value, out result);
	}

	/// <summary>
	/// Converts the specified string representation of a logical value to its Boolean equivalent, or returns a default
	/// value if the conversion fails.
	/// </summary>
	/// <param name="value">The string to convert. Can be "true" or "false", ignoring case; or <see langword="null"/>.</param>
	/// <param name="defaultValue">The value to return if the conversion fails.</param>
	/// <returns>
	/// A Boolean value that is equivalent to the contents of <paramref name="value"/>; otherwise, <paramref name="defaultValue"/>
	/// if <paramref name="value"/> is <see langword="null"/> or does not represent a valid Boolean value.
	/// </returns>
	public static bool ToBooleanOrDefault(this string value, bool defaultValue)
	{
		// Null, empty or unrecognized text returns defaultValue. A parsed "false" still returns
		// false even when defaultValue is true.
		return bool.TryParse(value, out bool result) ? result : defaultValue;
	}
}
