using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace QuavoRix.Globalization;

/// <summary>
/// Helpful globalization extensions.
/// </summary>
public static class GlobalizationHelper
{
    /// <summary>
    /// Retrieves the <see cref="EnumLocalizationTypeConverter"/> which is activated via the
    /// <see cref="TypeConverterAttribute"/> of the provided enum type.
    /// </summary>
    /// <param name="targetType">The enum type whose converter to retrieve.</param>
    /// <exception cref="ArgumentNullException"><paramref name="targetType"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException"><paramref name="targetType"/> does not represent an enum type.</exception>
    /// <exception cref="MissingTypeConverterException">
    /// <paramref name="targetType"/> is missing a <see cref="TypeConverterAttribute"/>.
    /// </exception>
    /// <exception cref="InvalidTypeConverterException">
    /// The converter type literal specified by <paramref name="targetType"/>'s <see cref="TypeConverterAttribute"/>
    /// does not represent a valid converter type.
    /// </exception>
    /// <exception cref="InvalidEnumLocalizationTypeConverterException">
    /// <paramref name="targetType"/>'s <see cref="TypeConverterAttribute"/> does not specify a valid converter type
    /// inheriting from <see cref="EnumLocalizationTypeConverter"/>.
    /// </exception>
    public static EnumLocalizationTypeConverter GetEnumLocalizationConverter(Type targetType)
    {
        // Checked before any reflection, so null fails with ArgumentNullException rather than a
        // later error.
        ArgumentNullException.ThrowIfNull(targetType);

        // Any enum type passes, and so does System.Enum itself. A class or struct fails here with
        // ArgumentException.
        if (!typeof(Enum).IsAssignableFrom(targetType))
            throw new ArgumentException("The provided type is not an enum type.");

        // Reads only the attribute declared on the enum type. A TypeConverter placed on a property
        // that uses the enum is not seen here.
        var typeConverterAttribute = targetType.GetCustomAttribute<TypeConverterAttribute>();

        if (typeConverterAttribute is null)
            throw new MissingTypeConverterException(targetType);

        // The attribute keeps only a type name, and Type.GetType returns null rather than throwing
        // when that name cannot be resolved. A name without assembly qualification resolves only
        // for types in the assembly containing this method or the core library. An attribute built
        // with typeof stores the assembly-qualified name.
        var type = Type.GetType(typeConverterAttribute.ConverterTypeName);

        if (type is null)
            throw new InvalidTypeConverterException(typeConverterAttribute);

        // Checked before activation, so a mismatched converter gets its own exception instead of
        // an InvalidCastException at the cast below.
        if (!typeof(EnumLocalizationTypeConverter).IsAssignableFrom(type))
            throw new InvalidEnumLocalizationTypeConverterException(type);

        // The converter needs a public constructor that takes the enum Type, otherwise Activator
        // throws MissingMethodException. An exception thrown inside that constructor arrives
        // wrapped in TargetInvocationException. A new converter is created on every call.
        return (EnumLocalizationTypeConverter)Activator.CreateInstance(type, targetType)!;
    }
}

/// <summary>
/// The exception that is thrown when an invalid <see cref="TypeConverterAttribute"/> is specified.
/// For example, when specified converter type literal cannot be turned into a <see cref="Type"/> instance, or when
/// the respective type does not inherit from <see cref="EnumLocalizationTypeConverter"/>.
/// </summary>
[Serializable]
[SuppressMessage("Interoperability", "CA1032:Implement standard exception constructors", Justification = "<Pending>")]
[ExcludeFromCodeCoverage]
public class InvalidEnumLocalizationTypeConverterException : Exception
{
    /// <summary>
    /// Allocates and constructs an <see cref="InvalidEnumLocalizationTypeConverterException" /> instance and populates
    /// the <see cref="Exception.Message"/> property with a default message.
    /// </summary>
    public InvalidEnumLocalizationTypeConverterException()
    {
    }

    /// <summary>
    /// Allocates and constructs an <see cref="InvalidEnumLocalizationTypeConverterException" /> instance and populates
    /// the <see cref="Exception.Message"/> property with a message describing the reason of the exception.
    /// </summary>
    /// <param name="type">The invalid <see cref="EnumLocalizationTypeConverter"/> type specified via the corresponding
    /// enum type's <see cref="TypeConverterAttribute"/>.</param>
    public InvalidEnumLocalizationTypeConverterException(Type type)
        : this($"The enum type literal specified by the TypeConverter attribute of the enum type {type?.Name} " +
            $"does not inherit from {nameof(EnumLocalizationTypeConverter)}")
    {
    }

    /// <summary>
    /// Allocates and constructs a <see cref="InvalidEnumLocalizationTypeConverterException" /> instance and populates
    /// the <see cref="Exception.Message" /> property with the value of <paramref name="message" />.
    /// </summary>
    /// <param name="message">The message associated with the exception.</param>
    public InvalidEnumLocalizationTypeConverterException(string message) : base(message)
    {
    }

    /// <summary>
    /// Allocates and constructs a <see cref="InvalidEnumLocalizationTypeConverterException" /> instance, populates the
    /// <see cref="Exception.Message" /> property with the value of <paramref name="message" /> and populates the
    /// <see cref="Exception.InnerException" /> property with the value of <paramref name="innerException" />.
    /// </summary>
    /// <param name="message">The message associated with the exception.</param>
    /// <param name="innerException">The exception that led to the current exception.</param>
    public InvalidEnumLocalizationTypeConverterException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// The exception that is thrown when an invalid <see cref="TypeConverterAttribute"/> is specified.
/// For example, when specified converter type literal cannot be turned into a <see cref="Type"/> instance, or when
/// the respective type does not inherit from <see cref="EnumLocalizationTypeConverter"/>.
/// </summary>
[Serializable]
[SuppressMessage("Interoperability", "CA1032:Implement standard exception constructors", Justification = "<Pending>")]
[ExcludeFromCodeCoverage]
public class InvalidTypeConverterException : Exception
{
    /// <summary>
    /// Allocates and constructs an <see cref="InvalidTypeConverterException" /> instance and populates the
    /// <see cref="Exception.Message"/> property with a default message.
    /// </summary>
    public InvalidTypeConverterException()
    {
    }

    /// <summary>
    /// Allocates and constructs an <see cref="InvalidTypeConverterException" /> instance and populates the
    /// <see cref="Exception.Message"/> property with a basic error message that incorporates information about the
    /// <paramref name="converter"/>.
    /// </summary>
    /// <param name="converter">The invalid <see cref="EnumLocalizationTypeConverter"/> type specified via the
    /// corresponding enum type's <see cref="TypeConverterAttribute"/>.</param>
    public InvalidTypeConverterException(TypeConverterAttribute converter)
        : this($"The type literal {converter?.ConverterTypeName} could not be converted to an actual type instance. " +
            $"Please ensure that the converter type name is in the form "
            + "'assemblyqualifiedname, assemblyname, culture, publickeytoken'")
    {
    }

    /// <summary>
    /// Allocates and constructs a <see cref="InvalidTypeConverterException" /> instance and populates the
    /// <see cref="Exception.Message" /> property with the value of <paramref name="message" />.
    /// </summary>
    /// <param name="message">The message associated with the exception.</param>
    public InvalidTypeConverterException(string message) : base(message)
    {
    }

    /// <summary>
    /// Allocates and constructs a <see cref="InvalidTypeConverterException" /> instance, populates the
    /// <see cref="Exception.Message" /> property with the value of <paramref name="message" /> and populates the
    /// <see cref="Exception.InnerException" /> property with the value of <paramref name="innerException" />.
    /// </summary>
    /// <param name="message">The message associated with the exception.</param>
    /// <param name="innerException">The exception that led to the current exception.</param>
    public InvalidTypeConverterException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// The exception that is thrown when <see cref="ResourceNameAttribute"/> is missing from a member.
/// </summary>
[Serializable]
[SuppressMessage("Interoperability", "CA1032:Implement standard exception constructors", Justification = "<Pending>")]
[ExcludeFromCodeCoverage]
public class MissingResourceNameAttributeException : Exception
{
    /// <summary>
    /// Allocates and constructs a <see cref="MissingResourceNameAttributeException" /> instance and populates the
    /// <see cref="Exception.Message"/> property with a default message.
    /// </summary>
    public MissingResourceNameAttributeException()
    { }

    /// <summary>
    /// Allocates and constructs a <see cref="MissingResourceNameAttributeException" /> instance and populates the
    /// <see cref="Exception.Message" /> property with the value of <paramref name="message" />.
    /// </summary>
    /// <param name="message">The message associated with the exception.</param>
    public MissingResourceNameAttributeException(string message) : base(message)
    { }

    /// <summary>
    /// Allocates and constructs a <see cref="MissingResourceNameAttributeException" /> instance, populates the
    /// <see cref="Exception.Message" /> property with the value of <paramref name="message" /> and populates the
    /// <see cref="Exception.InnerException" /> property with the value of <paramref name="innerException" />.
    /// </summary>
    /// <param name="message">The message associated with the exception.</param>
    /// <param name="innerException">The exception that led to the current exception.</param>
    public MissingResourceNameAttributeException(string message, Exception innerException)
        : base(message, innerException)
    { }

    /// <summary>Reports that the enum value <paramref name="value"/> has no <see cref="ResourceNameAttribute"/>.</summary>
    public MissingResourceNameAttributeException(Enum value)
        : base($"The value {value.GetType().Name}.{value} has no {nameof(ResourceNameAttribute)}.")
    { }

    /// <summary>Reports that a member of <paramref name="type"/> has no <see cref="ResourceNameAttribute"/>.</summary>
    public MissingResourceNameAttributeException(Type type)
        : base($"A member of {type.Name} has no {nameof(ResourceNameAttribute)}.")
    { }
}

/// <summary>
/// The exception that is thrown when the specified <see cref="Type"/> is missing a
/// <see cref="TypeConverterAttribute"/>.
/// </summary>
[Serializable]
[SuppressMessage("Interoperability", "CA1032:Implement standard exception constructors", Justification = "<Pending>")]
[ExcludeFromCodeCoverage]
public class MissingTypeConverterException : Exception
{
    /// <summary>
    /// Allocates and constructs a <see cref="MissingTypeConverterException" /> instance and populates the
    /// <see cref="Exception.Message"/> property with a default message.
    /// </summary>
    public MissingTypeConverterException()
    { }

    /// <summary>
    /// Allocates and constructs a <see cref="MissingTypeConverterException" /> instance and populates the
    /// <see cref="Exception.Message" /> property with a customized message with information about the specified type.
    /// </summary>
    /// <param name="type">The type that lacks a <see cref="TypeConverterAttribute"/>.</param>
    public MissingTypeConverterException(Type type)
        : this($"No TypeConverter attribute could be found on the enum type {type?.Name}! " +
            "Please ensure that the type is marked with a TypeConverter attribute.")
    { }

    /// <summary>
    /// Allocates and constructs a <see cref="MissingTypeConverterException" /> instance and populates the
    /// <see cref="Exception.Message" /> property with the value of <paramref name="message" />.
    /// </summary>
    /// <param name="message">The message associated with the exception.</param>
    public MissingTypeConverterException(string message) : base(message)
    { }

    /// <summary>
    /// Allocates and constructs a <see cref="MissingTypeConverterException" /> instance, populates the
    /// <see cref="Exception.Message" /> property with the value of <paramref name="message" /> and populates the
    /// <see cref="Exception.InnerException" /> property with the value of <paramref name="innerException" />.
    /// </summary>
    /// <param name="message">The message associated with the exception.</param>
    /// <param name="innerException">The exception that led to the current exception.</param>
    public MissingTypeConverterException(string message, Exception innerException)
        : base(message, innerException)
    { }
}
