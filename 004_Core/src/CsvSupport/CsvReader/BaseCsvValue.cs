namespace QuavoRix.CsvSupport.CsvReader;

/// <summary>
/// Base class to represent a CSV value.
/// </summary>
public abstract class BaseCsvValue
{
    /// <summary>
    /// Constructs a <see cref="BaseCsvValue"/> instance.
    /// </summary>
    protected BaseCsvValue()
    { }
}
