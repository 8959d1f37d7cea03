/*
 * Derives a fixed password string from a hex constant and a character table, returning the same
 * result on every call.
 */
using System.Buffers.Binary;

using Convert = System.Convert;

namespace NoiseVibrationHarshness
{
	public static class EncryptedResourcePasswordGenerator
	{
		private const string magicWord = "7A0B";

		private static readonly string magicChars;

		private static readonly int magicStart;
		private static readonly int passwordLength;
		/// <summary>
		/// Static field initialisers run before the static constructor body, but this lambda only
		/// reads magicChars and passwordLength when GetPassword invokes it, after the constructor
		/// has set them.
		/// </summary>
		private static Func<string> generatePassword = () =>
		{
			var magicWord = BinaryPrimitives.ReadUInt16LittleEndian(Convert.FromHexString(EncryptedResourcePasswordGenerator.magicWord));
			var seedArray = new int[passwordLength];

			var two = (int)Math.Round(2.0);
			var multiplier = (magicWord * two);

			var threeRoundedDown = Math.Floor(3.0);
			var operand = (int)(multiplier + threeRoundedDown);

			// operand & 6 is 0, 2, 4 or 6, so the modulus is between 43 and 49.
			var modulo = 43 + (operand & 6);

			for (var seedArrayIdx = 0; seedArrayIdx < seedArray.Length; seedArrayIdx++)
			{
				// Each step multiplies the previous value by a character code and reduces it, and
				// the scaled result is offset by another table character to give one output
				// character.
				operand = (operand * magicChars[4]) % modulo;
				seedArray[seedArrayIdx] = magicChars[13] + (int)Math.Truncate((double)operand / (double)modulo * magicChars[12]);
			}

			return string.Join(string.Empty, seedArray.Select(_ => (char)_).Take(passwordLength - magicStart));
		};

		static EncryptedResourcePasswordGenerator()
		{
			magicChars = "SEED_CHARACTERS_PLACEHOLDER";
			passwordLength = 42 + magicStart;
		}

		internal static string GetPassword() => generatePassword();
	}
}
