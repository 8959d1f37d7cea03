namespace QuavoRix.CsvSupport.CsvWriter;

/// <summary>
/// Aliases share their target's value, so a switch cannot list both names as cases.
/// </summary>
public enum QuotingPolicy
{
    AlwaysUseQuotes,
    UseMinimalQuotes,
    NeverUseQuotes,

    /// <summary>The name <see cref="CsvWriter"/> uses for <see cref="NeverUseQuotes"/>.</summary>
    DontUseQuotes = NeverUseQuotes,

    /// <summary>The name <see cref="CsvWriter"/> uses for <see cref="UseMinimalQuotes"/>: quote a value only when it holds a separator, quote or white space.</summary>
    EvaluateAndProcessSpacesOnWrite = UseMinimalQuotes
}
