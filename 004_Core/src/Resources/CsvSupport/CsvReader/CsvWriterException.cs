using System;

namespace QuavoRix.CsvSupport.CsvWriter;

/// <summary>
/// Exception. Is thrown when issues occur while working with a <see cref="CsvWriter"/>.
/// </summary>
[Serializable]
public class CsvWriterException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CsvWriterException"/> class.
    /// </summary>
    public CsvWriterException()
        : base("An exception has been encountered during the operation of a CSV reader."
        + "Please see the InnerException in order to determine the cause.")
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="CsvWriterException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    public CsvWriterException(string message)
        : base(message)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="CsvWriterException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">
    /// The exception that is the cause of the current exception. If <paramref name="innerException"/> is not
    /// <see langword="null"/>, the current exception is raised in a catch block that handles the inner exception.
    /// </param>
    public CsvWriterException(string message, Exception innerException)
        : base(message, innerException)
    { }
}
