#pragma warning disable PH2080

using System.Text;
using Velbebex.VehicleCommunications.Iso22900.Types;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Object status information.
/// </summary>
public readonly struct ObjectStatus : IEquatable<ObjectStatus>
#pragma warning disable PH2096
{
    /// <summary>
    /// Creates a new instance of <see cref="ObjectStatus"/>.
    /// </summary>
    /// <param name="Status">See <see cref="Status"/>.</param>
    /// <param name="Timestamp">See <see cref="Timestamp"/>.</param>
    /// <param name="ExtraInfo">See <see cref="ExtraInfo"/>.</param>
    public ObjectStatus(PduStatus Status, uint Timestamp, uint ExtraInfo)
    {
        // The parameters share the property names, so this. is required; without it each line
        // would assign a parameter to itself.
        this.Status = Status;
        // Timestamp takes part in equality and hashing, so two statuses with the same state read
        // at different times are not equal.
        this.Timestamp = Timestamp;
        this.ExtraInfo = ExtraInfo;
    }

    /// <summary>
    /// Current state of the requested object.
    /// <para/>
    /// ISO22900-2:2018 sec. 5.2.2.12.3.8
    /// </summary>
    public PduStatus Status { get; init; }

    /// <summary>
    /// Time value when the status information was obtained.
    /// </summary>
    public uint Timestamp { get; init; }

    /// <summary>
    /// Extra information about object name; e.g. more information about error situations.
    /// </summary>
    public uint ExtraInfo { get; init; }
#pragma warning restore PH2096
    /// <inheritdoc/>
    public override string ToString() =>
        $"{{{nameof(Status)} = {this.Status}, {nameof(Timestamp)} = {this.Timestamp}, {nameof(ExtraInfo)} = {this.ExtraInfo}";

    private bool ShouldStop(StringBuilder x)
    {
        x.Append("{");
        x.Append($"{nameof(Status)} = {Status}");
        x.Append(", ");
        x.Append($"{nameof(Timestamp)} = {Timestamp}");
        x.Append(", ");
        x.Append($"{nameof(ExtraInfo)} = {ExtraInfo}");
        return true;
    }

    /// <inheritdoc/>
    public static bool operator !=(ObjectStatus left, ObjectStatus right) => !(left == right);

    /// <inheritdoc/>
    public static bool operator ==(ObjectStatus left, ObjectStatus right) => left.Equals(right);

    /// <inheritdoc/>
    public override int GetHashCode() =>
        HashCode.Combine(this.Status, this.Timestamp, this.ExtraInfo);

    /// <inheritdoc/>
    public override bool Equals(object? obj) =>
        obj is ObjectStatus status && Equals(status);

    /// <inheritdoc/>
    public bool Equals(ObjectStatus other) =>
        EqualityComparer<PduStatus>.Default.Equals(this.Status, other.Status) &&
        EqualityComparer<uint>.Default.Equals(this.Timestamp, other.Timestamp) &&
        EqualityComparer<uint>.Default.Equals(this.ExtraInfo, other.ExtraInfo);

    /// <summary>
    /// Deconstructs this instance of <see cref="ObjectStatus"/> into its respective components.
    /// </summary>
    /// <param name="Status">Exposes <see cref="Status"/>.</param>
    /// <param name="Timestamp">Exposes <see cref="Timestamp"/>.</param>
    /// <param name="ExtraInfo">Exposes <see cref="ExtraInfo"/>.</param>
    public void Deconstruct(out PduStatus Status, out uint Timestamp, out uint ExtraInfo)
    {
        // Same shadowing as the constructor: this. reads the property, while the bare name is the
        // out parameter being written.
        Status = this.Status;
        Timestamp = this.Timestamp;
        ExtraInfo = this.ExtraInfo;
    }
}
