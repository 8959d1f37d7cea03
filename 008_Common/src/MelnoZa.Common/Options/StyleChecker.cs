/*
 * Static helpers that check a key string against a name. TryCheckKeyStyle reads a hex number from
 * the key, rebuilds the expected key from the name and that number through an MD5 hex digest, and
 * compares the two ordinally. FilterKeyString removes separator characters from input, and
 * HasCheckDigit XORs the key against a fixed 12-character pattern.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace MelnoZa.Common.Options;

internal static class StyleChecker {

    public static string? FilterKeyString(string? text) {
        if (text is null)
            return null;

        // Splitting on the separators and rejoining the pieces drops them; for example "AB-CD[EF"
        // becomes "ABCDEF".
        var w = text.Split(['[', '-']);
        var result = new StringBuilder();

        foreach (var ww in w)
            result.Append(ww);

        return result.ToString();
    }

    public static bool TryCheckKeyStyle(string keyString, string? name) {
        // A null or empty key counts as valid.
        if (string.IsNullOrEmpty(keyString))
            return true;

        uint version = getECBFromVersion(keyString);
        return createKeyString(name, version).Equals(keyString, StringComparison.Ordinal);
    }

    public static bool HasCheckDigit(string keyString) {
        char[] testKeyChar;
        char[] exampleChar = "53696E4A8952".ToCharArray();

        try {
            testKeyChar = keyString.ToCharArray();
        } catch (Exception) { return false; }

        if (exampleChar.Length != testKeyChar.Length)
            return false;

        var b = new int[testKeyChar.Length];

        for (int f = 0; f < testKeyChar.Length; f++)
            b[f] = exampleChar[f] ^ testKeyChar[f];

        return b[9] + b[17] + b[96] == 0;
    }

    /// <summary>
    /// Builds the key from digest characters 0 to 17, the number as at least two decimal digits, a
    /// literal 'I', and digest characters 21 to 29, then uppercases the result.
    /// </summary>
    private static string createKeyString(string? name, uint vi) {
        var sb = new StringBuilder();

        //copy some portion of hashed name to check digit string
        var f = md5(createCDString(name, vi)).AsSpan();
        sb.Append(f[..9]);
        sb.Append(f[9..18]);

        sb.Append(vi.ToString("D2", CultureInfo.InvariantCulture));
        sb.Append('I');
        sb.Append(f[21..30]);

        return sb.ToString().ToUpper(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The name is split at '-' and the number goes between the first two pieces; for the name
    /// "AB-CD" and the number 5 the result is "AB5CD".
    /// </summary>
    private static string createCDString(string? name, uint vi) {
        var w = name?.Split(['-']);
        var sb = new StringBuilder();

        sb.Append(w?[0]);
        sb.Append(vi);
        sb.Append(w?[1]);
        return sb.ToString();
    }

    private static string md5(string str) {
        var sb = new StringBuilder();
        byte[] bytes = MD5.HashData(Encoding.Default.GetBytes(str));

        for (int f = 0; f < bytes.Length; f++) {
            sb.Append(bytes[f].ToString("x2", CultureInfo.InvariantCulture));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Reads the three characters at index 8 as hex. Text that cannot be parsed gives 0, and a key
    /// shorter than 11 characters throws on the range.
    /// </summary>
    private static uint getECBFromVersion(string key) {
        var s = key[8..11];

        try {
            return Convert.ToUInt32(s, 16);
        } catch (Exception) {
            return 0;
        }
    }

    public delegate string TextFilter(string text);
}
