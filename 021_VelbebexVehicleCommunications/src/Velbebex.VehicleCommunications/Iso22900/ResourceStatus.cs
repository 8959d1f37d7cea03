#pragma warning disable PH2080

using System.Text;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Represents the status of a resource.
/// <para/>
/// ISO22900-2:2018 sec. 5.2.2.7.4.2
/// </summary>
public readonly struct ResourceStatus : IEquatable<ResourceStatus>
{
    /// <summary>
    /// Creates a new instance of <see cref="ResourceStatus"/>.
    /// </summary>
    /// <param name="ResourceId">See <see cref="ResourceId"/>.</param>
    /// <param name="Status">See <see cref="Status"/>.</param>
    public ResourceStatus(uint ResourceId, ResourceStatusState Status)
    {
        // The parameter names shadow the properties, so this. selects the property being set.
        this.ResourceId = ResourceId;
        this.Status = Status;
    }

    /// <summary>
    /// The ID of the resource.
    /// </summary>
    public uint ResourceId { get; init; }

    /// <summary>
    /// Status of the resource.
    /// </summary>
    public ResourceStatusState Status { get; init; }

    /// <inheritdoc/>
    public override string ToString()
    {
        var result = new StringBuilder();
        result.Append('{');
        ShouldStop(result);
        result.Append('}');
        return result.ToString();
    }

    /// <summary>
    /// Writes the fields without braces; ToString adds them, giving e.g. "{ResourceId = 5, Status =
    /// ...}", with Status printed through the enum's ToString.
    /// </summary>
    private bool ShouldStop(StringBuilder result)
    {
        result.Append($"{nameof(ResourceId)} = {this.ResourceId}");
        result.Append($", {nameof(Status)} = {this.Status}");
        return true;
    }

    /// <inheritdoc/>
    public static bool operator !=(ResourceStatus left, ResourceStatus right) => !(left == right);

    /// <inheritdoc/>
    public static bool operator ==(ResourceStatus left, ResourceStatus right) => left.Equals(right);

    /// <inheritdoc/>
    public override int GetHashCode() =>
        HashCode.Combine(this.ResourceId, this.Status);

    /// <inheritdoc/>
    public override bool Equals(object? obj) =>
        obj is ResourceStatus status && this.Equals(status);

    /// <inheritdoc/>
    public bool Equals(ResourceStatus other) =>
        EqualityComparer<uint>.Default.Equals(this.ResourceId, other.ResourceId) &&
        EqualityComparer<ResourceStatusState>.Default.Equals(this.Status, other.Status);

    /// <summary>
    /// Deconstructs this instance of <see cref="ResourceStatus"/> into its respective components.
    /// </summary>
    /// <param name="ResourceId">Exposes <see cref="ResourceId"/>.</param>
    /// <param name="Status">Exposes <see cref="Status"/>.</param>
    public void Deconstruct(out uint ResourceId, out ResourceStatusState Status)
    {
        // this. reads the property; the bare name is the out parameter, so dropping it would read
        // an unassigned out value.
        ResourceId = this.ResourceId;
        Status = this.Status;
    }
}
