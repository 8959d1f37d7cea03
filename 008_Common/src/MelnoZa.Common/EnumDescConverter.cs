using System;
using System.ComponentModel;

namespace MelnoZa.Common;

/// <summary>
/// Type converted to be used with enums, which uses the Description attribute for each
/// enum value to render in the properties grid.
/// </summary>
/// <seealso cref="EnumConverter" />
public class EnumDescConverter : EnumConverter
{
    /// <summary>Initializes a new instance of the <see cref="EnumDescConverter"/> class.</summary>
    /// <param name="type">The type of the converter.</param>
    public EnumDescConverter(Type type) : base(type)
    {
    }

    /// <summary>Converts the given value object to the specified type, using the arguments.</summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
    /// <param name="culture">The culture to use.</param>
    /// <param name="value">The <see cref="object"/> to convert.</param>
    /// <param name="destinationType">The <see cref="Type"/> to convert the <paramref name="value"/> parameter to. </param>
    /// <returns>An <see cref="object"/> that represents the converted value.</returns>
    public override object? ConvertTo(
        ITypeDescriptorContext? context,
        System.Globalization.CultureInfo? culture,
        object? value, Type destinationType)
    {
        // An enum value shown as text is rendered by its Description, or by its member name if it
        // has none.
        if (value is Enum enumeration && destinationType == typeof(string))
        {
            return GetEnumDescription(enumeration);
        }

        // A string bound for string is taken as a member name of EnumType and mapped to its
        // description. Every other pair is left to EnumConverter.
        if (!(value is string stringEnum && destinationType == typeof(string)))
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }

        // A name that is not a field of EnumType gives an empty string, not the input.
        return GetEnumDescription(EnumType, stringEnum);
    }

    /// <summary>Converts the given value to the type of this converter.</summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
    /// <param name="culture">The culture to use.</param>
    /// <param name="value">The <see cref="object"/> to convert.</param>
    /// <returns>An <see cref="object"/> that represents the converted value.</returns>
    public override object? ConvertFrom(
        ITypeDescriptorContext? context,
        System.Globalization.CultureInfo? culture,
        object value)
    {
        if (value is string stringEnum)
        {
            // Text from the grid is matched by description or member name, so displayed
            // descriptions convert back to enum values.
            return GetEnumValueFromDescription(EnumType, stringEnum);
        }

        if (!(value is Enum enumeration))
        {
            return base.ConvertFrom(context, culture, value);
        }

        // An Enum passed in comes back as its description string, not as an enum value.
        return GetEnumDescription(enumeration);
    }

    /// <summary>Returns the description for the provided <see cref="Enum"/> value.</summary>
    /// <param name="e">The <see cref="Enum"/>.</param>
    /// <returns>
    /// The string representation of the <see cref="Enum"/> specified by the <paramref name="e"/>.
    /// </returns>
    private static string GetEnumDescription(Enum e)
    {
        // A value whose ToString is not a field name, such as a combined flags value "A, B" or an
        // undefined number, finds no field and renders as an empty string.
        var fi = e.GetType().GetField(e.ToString());

        if (fi is null)
        {
            return string.Empty;
        }

        var attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

        if (attributes is null || attributes.Length == 0)
        {
            return e.ToString();
        }

        // Only the first Description attribute declared directly on the field is used.
        return attributes[0].Description;
    }

    /// <summary>Returns the description for the provided <see cref="Enum"/> value.</summary>
    /// <param name="type">The enumeration type.</param>
    /// <param name="stringEnum">The string value of the enum.</param>
    /// <returns>
    /// The string representation of the <see cref="Enum"/> specified by the <paramref name="stringEnum"/>.
    /// </returns>
    private static string GetEnumDescription(Type type, string stringEnum)
    {
        var fi = type.GetField(stringEnum);

        if (fi is null)
        {
            return string.Empty;
        }

        var attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

        if (attributes is null || attributes.Length == 0)
        {
            return stringEnum;
        }

        return attributes[0].Description;
    }

    /// <summary>Gets the enum value from a description.</summary>
    /// <param name="type">The type of the enumeration.</param>
    /// <param name="description">The description.</param>
    /// <returns>Object representing the value in the enumeration.</returns>
    private static object GetEnumValueFromDescription(Type type, string description)
    {
        var fields = type.GetFields();

        // The first field whose description or name matches wins. A description equal to another
        // member's name resolves to whichever field GetFields returns first.
        for (var index = 0; index < fields.Length; index++)
        {
            var fi = fields[index];
            var attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

            if (attributes is not null && attributes.Length != 0)
            {
                if (attributes![0].Description == description)
                {
                    // Enum members are static fields, so the target argument is ignored here.
                    return fi.GetValue(fi.Name)!;
                }
            }

            if (fi.Name == description)
            {
                return fi.GetValue(fi.Name)!;
            }
        }

        // With no match, the input string is returned unchanged, so callers can get a string
        // rather than an enum value.
        return description;
    }
}
