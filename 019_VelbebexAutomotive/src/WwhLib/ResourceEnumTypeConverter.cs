using System;
using QuavoRix.Globalization;
using Velbebex.Automotive.Properties;

/// <summary>
/// Type converter that shows enum values as localized text from this library's resources.
/// </summary>
internal sealed class ResourceEnumTypeConverter : EnumLocalizationTypeConverter
{
    /// <summary>
    /// The enum texts are looked up in this library's resource manager for the given enum type.
    /// </summary>
    public ResourceEnumTypeConverter(Type type)
        : base(Resources.GetResourceManager(), type)
    {
    }
}
