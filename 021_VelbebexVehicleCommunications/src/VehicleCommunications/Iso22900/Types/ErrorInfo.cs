/*
 * Holds one immutable error report of four values, with value equality, hashing, text, cloning and
 * deconstruction over all four; init setters let the private copy constructor assign through the
 * properties.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// The error info.
/// </summary>
public sealed class ErrorInfo : IEquatable<ErrorInfo?>
{
    /// <summary>
    /// The type of error.
    /// </summary>
    private readonly EventError _error;
    /// <summary>
    /// The timestamp when the error occurred.
    /// </summary>
    private readonly uint _timestamp;
    /// <summary>
    /// Extra information about the error.
    /// </summary>
    private readonly uint _extraInfo;
    /// <summary>
    /// Handle of the Com Primitive that triggered the error.
    /// </summary>
    private readonly uint _comPrimitiveHandle;

    [SetsRequiredMembers]
    public ErrorInfo(EventError Error, uint Timestamp, uint ExtraInfo, uint ComPrimitiveHandle)
    {
        _error = Error;
        _timestamp = Timestamp;
        _extraInfo = ExtraInfo;
        _comPrimitiveHandle = ComPrimitiveHandle;
    }

    /// <summary>
    /// The class is sealed, so this always yields typeof(ErrorInfo) and the equality check on it
    /// never separates two instances.
    /// </summary>
    private Type EqualityContract => typeof(ErrorInfo);

    public EventError Error { get => _error; init => _error = value; }
    public uint Timestamp { get => _timestamp; init => _timestamp = value; }
    public uint ExtraInfo { get => _extraInfo; init => _extraInfo = value; }
    public uint ComPrimitiveHandle { get => _comPrimitiveHandle; init => _comPrimitiveHandle = value; }

    public override string ToString()
    {
        return $"<Error:{Error}, Timestamp:{Timestamp}, ExtraInfo:{ExtraInfo}, ComPrimitiveHandle:{ComPrimitiveHandle}>";
    }
    /// <summary>
    /// Writes the members as Name = value pairs with ExtraInfo ahead of Timestamp, unlike the
    /// constructor order; the stack check throws InsufficientExecutionStackException when the stack
    /// is nearly exhausted.
    /// </summary>
    private bool PrintMembers(StringBuilder buffer)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        buffer.Append("Error = ");
        buffer.Append(Error.ToString());
        buffer.Append(", ");
        buffer.Append("ExtraInfo = ");
        buffer.Append(ExtraInfo.ToString());
        buffer.Append(", ");
        buffer.Append("Timestamp = ");
        buffer.Append(Timestamp.ToString());
        buffer.Append(", ");
        buffer.Append("ComPrimitiveHandle = ");
        buffer.Append(ComPrimitiveHandle.ToString());
        return true;
    }
    public static bool operator !=(ErrorInfo? left, ErrorInfo? right) => !(left == right);

    public static bool operator ==(ErrorInfo? left, ErrorInfo? right)
    {
        // A null left operand is equal only to a null right one, so two null references compare
        // equal without a call to Equals.
        return left is null ? right is null : left.Equals(right);
    }

    public override int GetHashCode()
    {
        // Each step multiplies the running hash by 3 and adds the next member, giving 81 times the
        // contract hash, plus 27 times the error hash, plus 9*Timestamp, 3*ExtraInfo and
        // ComPrimitiveHandle; timestamp 2, extra 1 and handle 4 contribute 18 + 3 + 4 = 25.
        return (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * 3 + EqualityComparer<EventError>.Default.GetHashCode(Error)) * 3 + EqualityComparer<uint>.Default.GetHashCode(Timestamp)) * 3 + EqualityComparer<uint>.Default.GetHashCode(ExtraInfo)) * 3 + EqualityComparer<uint>.Default.GetHashCode(ComPrimitiveHandle);
    }

    public override bool Equals(object? obj) => obj is ErrorInfo errorInfo && this.Equals(errorInfo);

    public bool Equals(ErrorInfo? other)
    {
        // The reference check short-circuits comparing an instance with itself; otherwise all four
        // members must match exactly.
        return (object)this == other || (other is not null && EqualityContract == other.EqualityContract && EqualityComparer<EventError>.Default.Equals(Error, other.Error) && EqualityComparer<uint>.Default.Equals(Timestamp, other.Timestamp) && EqualityComparer<uint>.Default.Equals(ExtraInfo, other.ExtraInfo) && EqualityComparer<uint>.Default.Equals(ComPrimitiveHandle, other.ComPrimitiveHandle));
    }

    /// <summary>
    /// Produces a separate instance with the same four values, which compares equal to the source
    /// but not by reference.
    /// </summary>
    public ErrorInfo Clone() => new ErrorInfo(this);

    private ErrorInfo(ErrorInfo original)
    {
        Error = original.Error;
        ExtraInfo = original.ExtraInfo;
        Timestamp = original.Timestamp;
        ComPrimitiveHandle = original.ComPrimitiveHandle;
    }

    public void Deconstruct(out EventError Error, out uint Timestamp, out uint ExtraInfo, out uint ComPrimitiveHandle)
    {
        Error = this.Error;
        Timestamp = this.Timestamp;
        ExtraInfo = this.ExtraInfo;
        ComPrimitiveHandle = this.ComPrimitiveHandle;
    }
}
