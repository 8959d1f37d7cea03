/*
 * Exception type with the three standard constructors and no members beyond those of Exception.
 */
namespace QuavoRix;

public class InternalImplementationException : Exception
{
    public InternalImplementationException() { }

    public InternalImplementationException(string message) : base(message) { }

    public InternalImplementationException(string message, Exception innerException) : base(message, innerException) { }
}
