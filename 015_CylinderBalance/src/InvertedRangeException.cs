using System;

/// <summary>
/// Exception thrown when the start of a range is greater than the end of the range
/// </summary>
internal sealed class InvertedRangeException : Exception
{
    /// <summary>
    /// Name of the error
    /// </summary>
    private static readonly string _name = "Invalid Range";

    /// <summary>
    /// Start of the range
    /// </summary>
    private readonly int _start;

    /// <summary>
    /// End of the range
    /// </summary>
    private readonly int _end;

    /// <summary>
    /// Initializes a new instance of the <see cref="InvertedRangeException"/> class.
    /// </summary>
    public InvertedRangeException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InvertedRangeException"/> class.
    /// </summary>
    /// <param name="message"> Error message </param>
    public InvertedRangeException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InvertedRangeException"/> class.
    /// </summary>
    /// <param name="start"> Start of the range </param>
    /// <param name="end"> End of the range </param>
    public InvertedRangeException(int start, int end)
        : base(_name)
    {
        // Only this constructor stores the bounds. The other constructors leave both at 0, and
        // Message always reports from the stored bounds, so it replaces any message that was
        // passed in.
        _end = end;
        _start = start;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InvertedRangeException"/> class.
    /// </summary>
    /// <param name="message"> Error message </param>
    /// <param name="inner"> Inner exception </param>
    public InvertedRangeException(string message, Exception inner)
        : base(message, inner)
    {
    }

    /// <summary>
    /// Gets a message that describes the current exception.
    /// </summary>
    public override string Message => _name + ": Start (" + _start + ") > End (" + _end;
}
