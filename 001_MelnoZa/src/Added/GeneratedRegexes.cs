using System.Text.RegularExpressions;

// The regular expressions the host's [GeneratedRegex] methods stand for (the .NET 7 source generator is not there on .NET Framework).

internal static partial class DiagnosticLog
{
	private static readonly Regex rootPath = new Regex("^(([a-zA-Z]:\\\\)|(//)).*");

	private static partial Regex RootPathRegex() => rootPath;
}

internal sealed partial class ExceptionLogEntry
{
	private static readonly Regex newLine = new Regex("\r\n|\r|\n");

	private static partial Regex NewLineRegex() => newLine;
}

/// <summary>A symbol's prefix code (RFC 1951): the code and its length in bits.</summary>
internal struct PrefixCodeInfo
{
	internal int Code;
	internal int Length;
}
