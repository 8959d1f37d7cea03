using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace QuavoRix.Globalization;

/// <summary>
/// The EnumLocalizationTypeConverter class provides a <see cref="TypeConverter"/> that can be used for localizing enums.
/// When converting enum values to string or values from string, the EnumLocalizationTypeConverter converter
/// gets the localized value from a resource. In typical usage for localizing the user interface all converting is performed with a specific
/// culture such as en-US or fr-CA. The end user will see values localized into that specific language.
/// </summary>
/// <remarks>
/// Enums must be annotated by <see cref="ResourceNameAttribute"/> attributes on each enum value.
/// </remarks>
public abstract class EnumLocalizationTypeConverter : EnumConverter
{
    /// <summary>
    /// Holds the localized labels that every conversion reads; it is set once by the derived
    /// converter.
    /// </summary>
    private readonly ResourceManager _rm;

    /// <summary>
    /// Derived converters supply the resource set that holds the localized labels, and the enum
    /// type that EnumConverter works on.
    /// </summary>
    protected EnumLocalizationTypeConverter
    (
        ResourceManager resourceManager,
        Type type
    ) : base(type)
    {
        _rm = resourceManager;
    }

    /// <summary>
    ///  Converts an enum value or an enum member name to its localized string.
    /// </summary>
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        // An enum value goes straight to its localized label. A string is read as an exact member
        // name, not as localized text. Every other pair goes to EnumConverter.
        if ((!(value is Enum e)) || (destinationType != typeof(string)))
        {
            if (!(value is string valueString) || (destinationType != typeof(string)))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            // GetField is case-sensitive, so "red" does not find a member named Red and ends in
            // MissingResourceNameAttributeException.
            return LabelAsLocalized(EnumType, valueString, culture);
        }

        return EnumValueAsLocalized(e, culture);
    }

    /// <summary>
    ///  Converts a localized string to an enum value, or an enum value to its localized string.
    /// </summary>
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
    {
        // Strings are matched against localized labels, which makes this the reverse of ConvertTo
        // for enum values.
        if (value is string valueString)
        {
            return ValueAsLocalized(EnumType, valueString, culture);
        }

        if (!(value is Enum enumValue))
        {
            return base.ConvertFrom(context, culture, value);
        }

        // An enum value passed in comes back as its localized string, not as an enum.
        return EnumValueAsLocalized(enumValue, culture);
    }

    private string EnumValueAsLocalized(Enum value, CultureInfo? culture)
    {
        // CurrentCulture is passed explicitly, so GetString never falls back to CurrentUICulture
        // here.
        culture ??= CultureInfo.CurrentCulture;

        // See https://docs.microsoft.com/en-us/dotnet/csharp/language-reference/operators/type-testing-and-cast
        // for info on casting to an array of a type.
        var fieldInfo = value.GetType().GetField(value.ToString());
        // A flags combination or an undefined value formats as "A, B" or "5". That names no field,
        // so it also throws MissingResourceNameAttributeException.
        var localizationAttributes = (ResourceNameAttribute[]?)fieldInfo?.GetCustomAttributes
        (
            typeof(ResourceNameAttribute),
            false
        );

        if ((localizationAttributes == null) || (localizationAttributes.Length == 0))
            throw new MissingResourceNameAttributeException(value);

        // Only the first ResourceNameAttribute is used.
        var localizationAttr = localizationAttributes[0];
        var label = localizationAttr.LocalizationName;

        var localizedString = _rm.GetString(label, culture);
        //
        // ResourceManager.GetString must be null checked because it returns:
        // The value of the resource localized for the caller's current culture settings.
        // If a match is not possible, the resource manager returns the default resource for
        // the culture REGARDLESS of that default containing a value.
        // Such as en-US if the culture is en-CA, or en (or invariant) if the culture is fr-CA.
        //
        if (localizedString == null)
            throw new MissingManifestResourceException("Localized value is null.");

        return localizedString;
    }

    private string LabelAsLocalized(Type type, string label, CultureInfo? culture)
    {
        culture ??= CultureInfo.CurrentCulture;

        var memInfo = type.GetField(label);
        var localizationAttributes = (ResourceNameAttribute[]?)memInfo?.GetCustomAttributes
        (
            typeof(ResourceNameAttribute),
            false
        );

        if ((localizationAttributes == null) || (localizationAttributes.Length == 0))
            throw new MissingResourceNameAttributeException(type);

        var localizationAttr = localizationAttributes[0];
        var localizationName = localizationAttr.LocalizationName;

        var localizedString = _rm.GetString(localizationName, culture);
        //
        // ResourceManager.GetString must be null checked because it returns:
        // The value of the resource localized for the caller's current culture settings.
        // If a match is not possible, the resource manager returns the default resource for
        // the culture REGARDLESS of that default containing a value.
        // Such as en-US if the culture is en-CA, or en (or invariant) if the culture is fr-CA.
        //
        if (localizedString == null)
            throw new MissingManifestResourceException("Localized value is null.");

        return localizedString;
    }

    private object ValueAsLocalized(Type enumType, string localizedValue, CultureInfo? culture)
    {
        culture ??= CultureInfo.CurrentCulture;
        // The first member whose label matches wins, so two members that share a label always
        // convert to the earlier one.
        var fields = enumType.GetFields();

        for (int i=0; i<fields.Length; i++) {
            var field = fields[i];
            var localizationAttributes = (ResourceNameAttribute[])field.GetCustomAttributes
                (
                    typeof(ResourceNameAttribute),
                    false
                );

            if (localizationAttributes.Length != 0)
            {
                var localizationAttr = localizationAttributes[0];
                var localizationName = localizationAttr.LocalizationName;

                // Labels compare ignoring case under the thread's current culture, not the culture
                // argument. A missing resource gives null, which never equals the input.
                if (string.Equals(_rm.GetString(localizationName, culture), localizedValue, StringComparison.CurrentCultureIgnoreCase))
                {
                    return field.GetValue(field.Name)!;
                }
            }

            // This runs for every field, even one whose attribute label did not match, so a
            // resource keyed by the bare member name also converts. This comparison is
            // culture-invariant.
            var label = _rm.GetString(field.Name, culture);
            if (string.Equals(localizedValue, label, StringComparison.InvariantCultureIgnoreCase))
            {
                return field.GetValue(field.Name)!;
            }
        }

        // Reached when no label matches in either comparison.
        throw new MissingManifestResourceException($"Converter cannot find {localizedValue}.");
    }
}

/// <summary>
/// Value holds the enum value and LocalizedName its label. ToString, equality, hashing, copying and
/// deconstruction are written out by hand.
/// </summary>
public record EnumMember(object Value, string LocalizedName)
{
    /// <summary>
    /// Yields, for example, "EnumMember { Value = Red, LocalizedName = Rouge }".
    /// </summary>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("EnumMember { ");

        if (PrintMembers(builder))
            builder.Append(' ');

        builder.Append('}');
        
        return builder.ToString();
    }

    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack when
        // printing recurses deeply through nested values.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

        builder.Append(nameof(Value));
        builder.Append(" = ");
        builder.Append(Value);
        builder.Append(", ");

        builder.Append(nameof(LocalizedName));
        builder.Append(" = ");
        builder.Append((object?) LocalizedName);

        return true;
    }

    /// <summary>
    /// Must combine the same members that Equals compares. A member added to one but not the other
    /// breaks dictionary and set lookups.
    /// </summary>
    public override int GetHashCode() => ((EqualityContract.GetHashCode() * -1521134295) + System.Collections.Generic.EqualityComparer<object>.Default.GetHashCode(Value)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(LocalizedName);

    /// <summary>
    /// Because of EqualityContract, an instance of a derived record never equals a plain
    /// EnumMember, even when both members match.
    /// </summary>
    public virtual bool Equals(EnumMember? other) => (ReferenceEquals(this, other)) || ((other is not null) && (EqualityContract == other.EqualityContract) && (System.Collections.Generic.EqualityComparer<object>.Default.Equals(Value,other.Value)) && (System.Collections.Generic.EqualityComparer<string>.Default.Equals(LocalizedName,other.LocalizedName)));

    /// <summary>
    /// Used by with-expressions; copies both members.
    /// </summary>
    protected EnumMember(EnumMember original)
    {
        Value=original.Value;
        LocalizedName=original.LocalizedName;
    }

    /// <summary>
    /// The out parameters come in the same order as the positional parameters.
    /// </summary>
    public void Deconstruct(out object Value, out string LocalizedName)
    {
        Value = this.Value;
        LocalizedName = this.LocalizedName;
    }
}
