/*
 * Extension methods for strings: splitting off a trailing run of digits, null and empty checks,
 * repetition, doubling a chosen character for quote escaping, removing or end-trimming characters
 * by predicate, wrapping in delimiters, hex-pair decoding and small conversions. Some methods
 * build on others: SplitFromPositiveIntegerSuffix uses SplitAtIndex, CharAtIndexEquals uses
 * IndexValid, and EncloseInQuotes goes through DoubleUpQuotes to DoubleUpInstancesOfCharacter and
 * then Enclose. No state is shared, so calls may come in any order. Most methods throw
 * ArgumentNullException on a null string, but Repeat, Split, ToChar and HexPairsToByteArray return
 * an empty or null result instead.
 */
using Velbebex.Numerics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;


namespace QuavoRix
{
    public static class StringTools
    {
        /// <summary>
        /// Walks back from the end over characters that IsDigit accepts, splits there and parses
        /// the tail, so "item42" gives ("item", 42) and "123" gives ("", 123). Leading zeros are
        /// lost in the number: "a007" gives ("a", 7). With no trailing digits the tail is empty,
        /// TryParse fails, and the whole value comes back with a null number.
        /// </summary>
        public static (string Prefix, BigInteger? ExtractedBigInteger) SplitFromPositiveIntegerSuffix(this string value)
        {
            ArgumentNullException.ThrowIfNull(value);

            // i ends at the index of the first trailing digit, or stays at Length when the last
            // character is not a digit.
            int i = value.Length;

            while ((i >= 1) && value[i - 1].IsDigit())
            {
                i -= 1;
            }

            var (prefix, extractedBigInteger) = value.SplitAtIndex(i);

            if (BigInteger.TryParse(extractedBigInteger, out var bi))
            {
                return (prefix, bi);
            }

            return (value, null);
        }


        /// <summary>
        /// Clamps index instead of throwing: zero or less puts everything in the suffix, Length or
        /// more puts everything in the prefix. Otherwise the prefix holds the characters before
        /// index, so ("abcd", 1) gives ("a", "bcd").
        /// </summary>
        public static (string Prefix, string Suffix) SplitAtIndex(this string value, int index)
        {
            ArgumentNullException.ThrowIfNull(value);

            if (index <= 0)
            {
                return (string.Empty, value);
            }

            if (index >= value.Length)
            {
                return (value, string.Empty);
            }

            return (value[..index], value[index..]);
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNotNullOrWhiteSpace(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsEmpty(this string value)
        {
            // Uses string equality, so a null value returns false here and true from IsNotEmpty.
            return (value == string.Empty);
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNotEmpty(this string value)
        {
            return (value != string.Empty);
        }



        /// <summary>
        /// A null or empty value, or a count of zero or less, gives an empty string; a count of one
        /// returns the same instance without copying.
        /// </summary>
        public static string Repeat(this string value, int count)
        {
            if ((count <= 0) || value.IsNullOrEmpty())
            {
                return string.Empty;
            }

            if (count == 1)
            {
                return value;
            }

            // Capacity is the exact final length, so the builder never has to grow.
            var stringBuilder = new StringBuilder(value.Length * count);

            for (int n = 1; n <= count; n += 1)
            {
                stringBuilder.Append(value);
            }

            return stringBuilder.ToString();
        }


        /// <summary>
        /// Makes two passes: the first counts matches so the output array can be sized exactly, and
        /// the second copies each character, writing matches twice. For "a'b" with a single quote
        /// the count is 1, the array has 4 slots, and the result is "a''b". With no matches the
        /// original instance is returned.
        /// </summary>
        public static string DoubleUpInstancesOfCharacter(this string value, char c)
        {
            ArgumentNullException.ThrowIfNull(value);

            int numberOfQuotes = 0;

            for (int i = 0; i < value.Length; i += 1)
            {
                if (value[i] == c)
                {
                    numberOfQuotes += 1;
                }
            }

            if (numberOfQuotes == 0)
            {
                return value;
            }

            char[] characters = new char[value.Length + numberOfQuotes];

            int p = 0;

            for (int i = 0; i < value.Length; i += 1)
            {
                char character = value[i];

                if (character == c)
                {
                    // The extra copy is written first; the regular copy after the if block
                    // completes the pair.
                    characters[p] = character;

                    p += 1;
                }

                characters[p] = character;

                p += 1;
            }

            return new string(characters);
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string DoubleUpQuotes(this string value)
        {
            return value.DoubleUpInstancesOfCharacter('\"');
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string DoubleUpSingleQuotes(this string value)
        {
            return value.DoubleUpInstancesOfCharacter('\'');
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IndexValid(this string value, int index)
        {
            ArgumentNullException.ThrowIfNull(value);

            // Throws on a null string rather than returning false.
            return ((index >= 0) && (index < value.Length));
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int LastIndex(this string value)
        {
            ArgumentNullException.ThrowIfNull(value);

            // Returns -1 for an empty string, which IndexValid would reject.
            return value.Length - 1;
        }



        /// <summary>
        /// Removes every character char.IsWhiteSpace accepts anywhere in the string, not only at
        /// the ends.
        /// </summary>
        public static string RemoveWhitespace(this string value)
        {
            ArgumentNullException.ThrowIfNull(value);

            var outString = new StringBuilder(value.Length);

            for (int i = 0; i < value.Length; i += 1)
            {
                var character = value[i];

                if (!char.IsWhiteSpace(character))
                {
                    outString.Append(character);
                }
            }

            return outString.ToString();
        }



        public static string RemoveChar(this string value, char charToRemove)
        {
            ArgumentNullException.ThrowIfNull(value);

            var outString = new StringBuilder(value.Length);

            for (int i = 0; i < value.Length; i += 1)
            {
                var character = value[i];

                if (character != charToRemove)
                {
                    outString.Append(character);
                }
            }

            return outString.ToString();
        }



        public static string RemoveAllWhere(this string value, Func<char, bool> removeWhereTrueFunction)
        {
            ArgumentNullException.ThrowIfNull(value);
            ArgumentNullException.ThrowIfNull(removeWhereTrueFunction);

            var outString = new StringBuilder(value.Length);

            for (int i = 0; i < value.Length; i += 1)
            {
                var character = value[i];

                if (removeWhereTrueFunction(character) == false)
                {
                    outString.Append(character);
                }
            }

            return outString.ToString();
        }



        /// <summary>
        /// The predicate gets the character, the whole original string and the character's index,
        /// so it can inspect neighbours; indexes refer to the input, not to the output being built.
        /// </summary>
        public static string RemoveAllWhere(this string value, Func<char, string, int, bool> removeWhereTrueFunction)
        {
            ArgumentNullException.ThrowIfNull(value);
            ArgumentNullException.ThrowIfNull(removeWhereTrueFunction);

            var outString = new StringBuilder(value.Length);

            for (int i = 0; i < value.Length; i += 1)
            {
                var character = value[i];

                if (removeWhereTrueFunction(character, value, i) == false)
                {
                    outString.Append(character);
                }
            }

            return outString.ToString();
        }



        /// <summary>
        /// Scans from the end and stops at the first character the predicate keeps, so interior
        /// matches survive and the predicate is not called on characters before that point. With a
        /// whitespace predicate, "ab  " stops at index 1 and returns "ab".
        /// </summary>
        public static string TrimEnd(this string value, Func<char, string, int, bool> removeWhereTrueFunction)
        {
            ArgumentNullException.ThrowIfNull(value);
            ArgumentNullException.ThrowIfNull(removeWhereTrueFunction);

            int 
                indexOfFirstNotRemovableChar = -1;

            for (int i = value.Length - 1; i >= 0; i -= 1)
            {
                var character = value[i];

                if (removeWhereTrueFunction(character, value, i) == false)
                {
                    // If every character is removable the index stays -1, and the range 0..0 below
                    // yields an empty string.
                    indexOfFirstNotRemovableChar = i;
                    break;
                }
            }

            return value[0..(indexOfFirstNotRemovableChar + 1)];
        }



        public static string TrimEnd(this string value, Func<char, bool> removeWhereTrueFunction)
        {
            ArgumentNullException.ThrowIfNull(value);
            ArgumentNullException.ThrowIfNull(removeWhereTrueFunction);

            int
                indexOfFirstNotRemovableChar = -1;

            for (int i = value.Length - 1; i >= 0; i -= 1)
            {
                var character = value[i];

                if (removeWhereTrueFunction(character) == false)
                {
                    indexOfFirstNotRemovableChar = i;
                    break;
                }
            }

            return value[0..(indexOfFirstNotRemovableChar + 1)];
        }



        /// <summary>
        /// An index out of range returns false instead of throwing.
        /// </summary>
        public static bool CharAtIndexEquals(this string value, int index, char c)
        {
            ArgumentNullException.ThrowIfNull(value);

            return (
                (value.IndexValid(index)) &&
                (value[index] == c)
            );
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string Enclose(this string value, string addThisPrefix, string addThisSuffix)
        {
            return addThisPrefix + value + addThisSuffix;
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string Enclose(this string value, char addThisPrefix, char addThisSuffix)
        {
            // The char operands concatenate with the string rather than adding numerically because
            // value is a string; a null value yields just the two delimiters.
            return (
                addThisPrefix + value + addThisSuffix
            );
        }

        #region InQuotes


        /// <summary>
        /// Doubling runs before enclosing, so only embedded quotes are doubled: ab"c with doubling
        /// gives "ab""c". When doubling is requested a null value throws, while without it a null
        /// value gives two quote marks.
        /// </summary>
        public static string EncloseInQuotes(this string value, bool doubleUpQuotes = false)
        {
            var s = value;

            if (doubleUpQuotes)
            {
                s = s.DoubleUpQuotes();
            }

            s = s.Enclose('\"', '\"');

            return s;
        }



        /// <summary>
        /// Same as EncloseInQuotes, but with single quotes as the doubled character and the
        /// delimiters.
        /// </summary>
        public static string EncloseInSingleQuotes(this string value, bool doubleUpQuotes = false)
        {
            var s = value;

            if (doubleUpQuotes)
            {
                s = s.DoubleUpSingleQuotes();
            }

            s = s.Enclose('\'', '\'');

            return s;
        }

        #endregion



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string Concatenate(this string[] value)
        {
            return string.Concat(value);
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string Concatenate(this IEnumerable<string> value)
        {
            // ToArray enumerates the sequence once before string.Concat joins the elements.
            return string.Concat(value.ToArray());
        }



        #region Modern


        /// <summary>
        /// Returns null for a null string, an odd length, or any character CharTools.HexValue
        /// reports as -1. Each pair forms one byte, the first character's value times 16 plus the
        /// second's, so values 1 and 15 give byte 31.
        /// </summary>
        [Obsolete("Use Convert.FromHexString() in .NET 5+")]
        public static byte[] HexPairsToByteArray(this string value)
        {
            if ((value is null) || value.Length.IsOddInteger())
            {
                return null;
            }

            byte[] combinedBytes = new byte[value.Length / 2];

            // i advances two characters per pair while j advances one output byte.
            for (int i = 0, j = 0; i < value.Length; i += 2, j += 1)
            {
                var hv1 = CharTools.HexValue(value[i]);

                switch (hv1)
                {
                    case -1:
                        {
                            return null;
                        }
                }

                var hv2 = CharTools.HexValue(value[i + 1]);

                switch (hv2)
                {
                    case -1:
                        {
                            return null;
                        }
                }

                int combinedHexValue = (hv1 * 16) + hv2;

                combinedBytes[j] = (byte)combinedHexValue;
            }

            return combinedBytes;
        }



        #endregion



        #region Old



        /// <summary>
        /// A null value gives an empty array instead of throwing. Null separators are passed on as
        /// a null array, which string.Split treats as splitting on whitespace.
        /// </summary>
        public static string[] Split(this string value, IEnumerable<string> separators, StringSplitOptions options)
        {
            if (value is null)
            {
                return [];
            }

            string[] separatorsReal = null;

            if (separators is not null)
            {
                separatorsReal = separators.ToArray();
            }

            return value.Split(separatorsReal, options);
        }



        #endregion



        public static char ToChar(this string value)
        {
            // Returns the first character, or '\0' for a null or empty string.
            return (value?.Any() == true) ? value[0] : '\0';
        }



        /// <summary>
        /// The index must lie in [0, Length), so an empty source always throws. The character array
        /// is a copy, so the source string is left as it was.
        /// </summary>
        public static string ReplaceCharAtIndex(this string source, int index, char replacement)
        {
            ArgumentNullException.ThrowIfNull(source);

            ArgumentOutOfRangeException.ThrowIfLessThan(index, 0, nameof(index));
            ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, source.Length, nameof(index));

            var chars = source.ToCharArray();

            chars[index] = replacement;

            return new string(chars);
        }



        /// <summary>
        /// The whole sequence is read into an array before the string is built.
        /// </summary>
        public static string AsString(this IEnumerable<char> characters)
        {
            return new string(characters.ToArray());
        }
    }
}
