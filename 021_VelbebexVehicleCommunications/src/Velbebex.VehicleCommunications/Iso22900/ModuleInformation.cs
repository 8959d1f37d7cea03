#pragma warning disable PH2080

using System.Text;
using Velbebex.VehicleCommunications.Iso22900.Types;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Represents information about this module type.
/// </summary>
public readonly struct ModuleInformation : IEquatable<ModuleInformation>
{
    private readonly uint _moduleTypeId;
    private readonly string _vendorModuleName;
    private readonly string _vendorAdditionalInfo;
    private readonly Guid _apiId;
    private readonly uint _cmcDotNetId;

    /// <summary>
    /// Copies the raw status record once; the struct is readonly, so these values never change
    /// after construction.
    /// </summary>
    internal ModuleInformation(PduStatusInfo rawInformation, Iso22900Api api)
    {
        // The sub-code is kept as the resource ID that ResourceConflict matches modules against;
        // ToString omits it, but Equals and GetHashCode include it.
        _cmcDotNetId = rawInformation.GetSubCode();
        _moduleTypeId = rawInformation.GetCode();
        _vendorModuleName = rawInformation.GetShortName();
        _vendorAdditionalInfo = rawInformation.GetLongName();
        // Only the API's ID is stored, not the API itself, so the same module data read through
        // two APIs compares unequal.
        _apiId = api.Id;
    }

    /// <summary>
    /// Module type ID.
    /// This ID is not unique.
    /// If there are multiple modules of the same type, each module has the same ID.
    /// <para/>
    /// ISO22900-2:2018 sec. 5.2.2.3.3.2
    /// </summary>
    public uint ModuleTypeId => _moduleTypeId;

    /// <summary>
    /// Vendor's general name for this module.
    /// <para/>
    /// ISO22900-2:2018 sec. 5.2.2.3.3.3
    /// </summary>
    public string VendorModuleName => _vendorModuleName;

    /// <summary>
    /// Vendor specific additional information.
    /// <para/>
    /// ISO22900-2:2018 sec. 5.2.2.3.3.5
    /// </summary>
    public string VendorAdditionalInfo => _vendorAdditionalInfo;

    /// <summary>
    /// ID of the API used to get this information.
    /// </summary>
    public Guid ApiId => _apiId;

    /// <summary>
    /// Returns the sub-code captured at construction; ResourceConflict uses this value to pick
    /// exactly one module.
    /// </summary>
    internal uint GetResourceId() => _cmcDotNetId;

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
    /// Writes the fields without braces so ToString can wrap them, e.g. "{ModuleTypeId = 3,
    /// VendorModuleName = ..., ...}".
    /// </summary>
    private bool ShouldStop(StringBuilder result)
    {
        result.Append($"{nameof(ModuleTypeId)} = {this.ModuleTypeId}");
        result.Append($", {nameof(VendorModuleName)} = {this.VendorModuleName}");
        result.Append($", {nameof(VendorAdditionalInfo)} = {this.VendorAdditionalInfo}");
        result.Append($", {nameof(ApiId)} = {this.ApiId}");
        return true;
    }

    /// <inheritdoc/>
    public static bool operator !=(ModuleInformation left, ModuleInformation right) => !(left == right);

    /// <inheritdoc/>
    public static bool operator ==(ModuleInformation left, ModuleInformation right) => left.Equals(right);

    /// <inheritdoc/>
    public override int GetHashCode() =>
        HashCode.Combine(this.ModuleTypeId, this._vendorModuleName,
                         this._vendorAdditionalInfo, this._apiId,
                         this._cmcDotNetId);

    /// <inheritdoc/>
    public override bool Equals(object? obj) =>
        obj is ModuleInformation information && this.Equals(information);

    /// <inheritdoc/>
    public bool Equals(ModuleInformation other) =>
        EqualityComparer<uint>.Default.Equals(_moduleTypeId, other._moduleTypeId) &&
        EqualityComparer<string>.Default.Equals(_vendorModuleName, other._vendorModuleName) &&
        EqualityComparer<string>.Default.Equals(_vendorAdditionalInfo, other._vendorAdditionalInfo) &&
        EqualityComparer<Guid>.Default.Equals(_apiId, other._apiId) &&
        EqualityComparer<uint>.Default.Equals(_cmcDotNetId, other._cmcDotNetId);
}
