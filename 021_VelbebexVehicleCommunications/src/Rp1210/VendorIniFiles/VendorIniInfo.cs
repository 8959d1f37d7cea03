/*
 * Converts raw INI text into nullable booleans, integers, debug enums and integer lists, returning
 * null for empty, unparseable or out-of-range text so callers can apply their own defaults. The
 * debug and list parsers build on ParseNullableInt.
 */
using Velbebex.VehicleCommunications.Rp1210;

internal static class ValueParser // Purpose: parsing of values read from .ini files is placed here.
{
    private static readonly char[] separators;

    internal static bool? ParseBooleanText(string input)
    {
        bool? r = null;

        if (input != string.Empty)
        {
            // Any non-empty value other than a trimmed, case-insensitive "True" yields false,
            // while an empty string yields null.
            r = string.Equals(input.Trim(), "True", StringComparison.OrdinalIgnoreCase);
        }

        return r;
    }

    internal static bool? ParseAlternateBooleanText(string input)
    {
        bool? r = null;

        if (input != string.Empty)
        {
            // This is the inverse rule: anything except "False" counts as true, so "yes" or "1"
            // gives true.
            r = !string.Equals(input.Trim(), "False", StringComparison.OrdinalIgnoreCase);
        }

        return r;
    }

    internal static int? ParseNullableInt(string input)
    {
        // Whitespace is trimmed first, so " 12 " gives 12 and "abc" gives null.
        return int.TryParse(input.Trim(), out var value) ? value : null;
    }

    internal static Rp1210DebugLevel? ParseDebugLevel(string input)
    {
        var nv = ParseNullableInt(input);

        if (nv is null)
        {
            return null;
        }

        // Only -1 through 4 are accepted, so 5 yields null.
        if (nv.Value < -1 || nv.Value > 4)
        {
            return null;
        }

        return (Rp1210DebugLevel)nv.Value;
    }

    internal static Rp1210DebugMode? ParseDebugMode(string input)
    {
        var nv = ParseNullableInt(input);

        if (nv is null)
        {
            return null;
        }

        if (nv.Value < 0 || nv.Value > 1)
        {
            return null;
        }

        return (Rp1210DebugMode)nv.Value;
    }

    internal static IReadOnlyCollection<string> SplitToReadOnly(string input)
    {
        // Empty entries are dropped, so "1,,2" gives two items.
        return input.Split(separators, StringSplitOptions.RemoveEmptyEntries).AsReadOnly();
    }

    internal static IReadOnlyCollection<int> ParseIntList(string input)
    {
        var i = SplitToReadOnly(input);
        var r = new List<int>(i.Count);

        foreach (var x in i)
        {
            var o = ParseNullableInt(x);

            // Unparseable entries are skipped, so "1,x,3" yields 1 and 3.
            if (o is null)
            {
                continue;
            }

            r.Add(o.Value);
        }

        return r.AsReadOnly();
    }

    static ValueParser()
    {
        separators = new[] { ',' };
    }
}
