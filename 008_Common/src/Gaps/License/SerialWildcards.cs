using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelnoZa.Common.License
{
    /// <summary>
    /// Serial numbers as written in the features lists: a batch and a number ("AB123/0045" or "AB1230045"),
    /// where '*' stands for any run of characters and '?' for one character.
    /// </summary>
    internal static class SerialWildcards
    {
        /// <summary>True if <paramref name="serial"/> holds only letters, digits, separators and wildcards, and at least one letter or digit.</summary>
        internal static bool IsValidSerial(string serial)
        {
            return !string.IsNullOrWhiteSpace(serial)
                && serial.All(c => char.IsLetterOrDigit(c) || c == '*' || c == '?' || c == '/' || c == '-')
                && serial.Any(char.IsLetterOrDigit);
        }

        /// <summary>Upper case, without the '/' and '-' separators.</summary>
        internal static string NormalizeSerial(string serial)
        {
            return new string(serial.Trim().ToUpper(CultureInfo.InvariantCulture).Where(c => c != '/' && c != '-').ToArray());
        }

        internal static bool MatchWildcardSerial(string pattern, string serial)
        {
            if (serial == null)
            {
                return false;
            }
            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(NormalizeSerial(serial), regex);
        }
    }
}
