// Newer library types that first-commit files of the host use and .NET Framework 4.8 lacks (no package serves them).

namespace System.Text.RegularExpressions
{
    /// <summary>Marks a regular expression made at build time (.NET 7); the patterns are made in <c>GeneratedRegexes.cs</c>.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    internal sealed class GeneratedRegexAttribute : Attribute
    {
        public GeneratedRegexAttribute(string pattern)
        {
            Pattern = pattern;
        }

        public string Pattern { get; }
    }
}

namespace System
{
    /// <summary>The string members of .NET Core that first-commit files of the host call.</summary>
    internal static class StringComparisonPolyfill
    {
        /// <summary>Replaces every <paramref name="oldValue"/> compared by <paramref name="comparisonType"/>.</summary>
        public static string Replace(this string text, string oldValue, string newValue, StringComparison comparisonType)
        {
            if (comparisonType == StringComparison.Ordinal)
            {
                return text.Replace(oldValue, newValue);
            }

            var ignoreCase = comparisonType == StringComparison.OrdinalIgnoreCase || comparisonType == StringComparison.CurrentCultureIgnoreCase || comparisonType == StringComparison.InvariantCultureIgnoreCase;
            return Text.RegularExpressions.Regex.Replace(text, Text.RegularExpressions.Regex.Escape(oldValue), (newValue ?? string.Empty).Replace("$", "$$"),
                ignoreCase ? Text.RegularExpressions.RegexOptions.IgnoreCase : Text.RegularExpressions.RegexOptions.None);
        }
    }
}
