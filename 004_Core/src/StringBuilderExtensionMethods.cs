/*
 * Extends StringBuilder with in-place reversal of a character range or the whole content, and with
 * multi-string appends that skip null pieces. Reverse delegates to ReverseSubset over the full
 * length, and AppendLine reuses Append before adding the builder's line terminator.
 */
using System.Text;

namespace QuavoRix;

/// <summary>StringBuilder Extensions</summary>
public static class StringBuilderExtensionMethods
{
	/// <summary>Reverses subset of string</summary>
	/// <param name="startIndex">start index</param>
	/// <param name="length">reversing length</param>
	public static void ReverseSubset(this StringBuilder builder, int startIndex, int length)
	{
		ArgumentNullException.ThrowIfNull(builder);

		// startIndex may equal Length, which permits an empty range at the end.
		if (startIndex < 0 || startIndex > builder.Length)
			throw new ArgumentOutOfRangeException(nameof(startIndex), "invalid start of index");
		if (length < 0)
			throw new ArgumentOutOfRangeException(nameof(length), "invalid length");
		// Example: Length 5, startIndex 3, length 3 gives 6 > 5, so this throws.
		if (startIndex + length > builder.Length)
			throw new ArgumentOutOfRangeException(nameof(length), "invalid string length");

		if (length <= 1)
			return;

		int left = startIndex;
		int right = startIndex + length - 1;
		// Swaps from both ends toward the middle; startIndex 1, length 4 swaps 1↔4 then 2↔3, and
		// an odd middle character stays put.
		while (left < right)
		{
			char rightChar = builder[right];
			char leftChar = builder[left];
			builder[left] = rightChar;
			builder[right] = leftChar;
			++left;
			--right;
		}
	}

	/// <summary>Reverses string</summary>
	public static void Reverse(this StringBuilder builder)
	{
		ReverseSubset(builder, 0, builder.Length);
	}

	/// <summary>Append values</summary>
	public static StringBuilder Append(this StringBuilder builder, string? firstString, params string?[] additionalStrings)
	{
		if (firstString != null)
			builder.Append(firstString);
		foreach (var item in additionalStrings)
		{
			if (item != null)
				builder.Append(item);
		}

		return builder;
	}

	/// <summary>Append values and EOL</summary>
	public static StringBuilder AppendLine(this StringBuilder builder, string? firstString, params string?[] additionalStrings)
	{
		Append(builder, firstString, additionalStrings);
		builder.AppendLine();
		return builder;
	}
}
