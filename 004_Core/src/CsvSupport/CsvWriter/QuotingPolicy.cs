namespace QuavoRix.CsvSupport.CsvWriter;

public enum QuotingPolicy
{
    AlwaysUseQuotes,
    UseMinimalQuotes,
    NeverUseQuotes
}
