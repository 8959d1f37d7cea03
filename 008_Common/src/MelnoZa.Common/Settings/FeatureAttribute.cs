#nullable enable

namespace MelnoZa.Common.Settings;

/// <summary>
/// Declares an explicit, human-readable application identifier for a setting property.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class FeatureAttribute(string featureName) : Attribute
{
    /// <summary>
    /// Fixed at construction; one per property, also inherited by overrides.
    /// </summary>
    public string FeatureName { get; } = featureName;
}
