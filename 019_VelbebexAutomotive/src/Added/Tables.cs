using System.Collections.Generic;

/// <summary>The strings the obfuscated call sites look up by number.</summary>
internal static class StringTable
{
    private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
    };

    public static string Lookup(int id) => Strings.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException("StringTable " + id);
}

/// <summary>The numbers the obfuscated call sites look up by number.</summary>
internal static class IntTable
{
    private static readonly Dictionary<int, int> Ints = new Dictionary<int, int>
    {
    };

    private static readonly Dictionary<int, double> Doubles = new Dictionary<int, double>
    {
    };

    public static int bai(int id) => Ints.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException("IntTable " + id);

    public static double bak(int id) => Doubles.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException("IntTable " + id);

    public static double bal(int id) => Doubles.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException("IntTable " + id);
}
