using System;

namespace QuavoRix.Globalization;

/// <summary>
/// Specifies the resource name of a member, which allows for proper localization.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false)]
public sealed class ResourceNameAttribute : Attribute
{
    /// <summary>
    /// Stored exactly as passed. Null or empty names are not rejected here.
    /// </summary>
    private readonly string _localizationName;

    /// <summary>
    /// Allocates and constructs a <see cref="ResourceNameAttribute"/> instance and populates the
    /// <see cref="LocalizationName"/> property with the value of <paramref name="localizationName"/>.
    /// </summary>
    /// <param name="localizationName">The resource name with which the member is associated.</param>
    public ResourceNameAttribute(string localizationName)
    {
        _localizationName = localizationName;
    }

    /// <summary>
    /// The resource name.
    /// </summary>
    public string LocalizationName => _localizationName;
}
