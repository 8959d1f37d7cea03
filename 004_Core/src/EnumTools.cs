using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using QuavoRix.Exceptions;
using QuavoRix.Globalization;

namespace QuavoRix
{
	/// <summary>
	///	Provides extension methods relating to the <see cref="Enum"/> class.
	/// </summary>
	public static class EnumTools
	{
		/// <summary>
		/// Gets the <see cref="DescriptionAttribute.Description"/> property value of a <see cref="DescriptionAttribute"/> attached to the given <paramref name="enumValue"/>, or gets the <paramref name="enumValue"/> <see cref="object.ToString()"/> value if it is not annotated with a <see cref="DescriptionAttribute"/>.
		/// </summary>
		/// <param name="enumValue">The enum value to get the description from.</param>
		/// <remarks>
		/// In the remarks, the usage is documented within the context of an Enum called "E".
		/// <para/>
		/// The <see cref="DescriptionAttribute.Description"/> is otherwise known as a <q>Display Name</q>. To set it, you can add the following line on top of an Enum field:
		/// <code>[Description("Display Name")]</code>
		/// <para/>
		/// Of course, with this extension method, the only way to read the <see cref="DescriptionAttribute"/> is by call this extension method on an instance of the Enum.
		/// <code>E.EnumField.GetDescription(); /* "Display Name" */</code>
		/// </remarks>
		public static string GetDescription<T>(this T enumValue)
			where T : struct, IConvertible
		{
			// A non-enum struct type such as int yields an empty string, not its ToString text.
			if (typeof(T).IsEnum == false)
				return string.Empty;

			var output = enumValue.ToString();
			// GetField finds no field for a value that has no single name, such as a combined
			// flags value or an undefined number, so output stays the ToString text.
			var fieldInfo = enumValue.GetType().GetField(output!);

			if (fieldInfo is not null)
			{
				// Only the first DescriptionAttribute is used, and inherited attributes are not
				// searched.
				if (fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] descriptionAttribs)
					if (descriptionAttribs.Length > 0)
						output = descriptionAttribs[0].Description;
			}
			return output ?? string.Empty;
		}

		/// <summary>
		/// Gets a nullable instance of the given <see langword="enum"/> type <typeparamref name="T"/> whose <see cref="GetDescription{T}(T)">description</see> matches the specified <paramref name="description"/>.
		/// </summary>
		public static T? FromDescription<T>(string description)
			where T : struct, IConvertible
		{
			if (typeof(T).IsEnum == false)
				return null;

			// First throws InvalidOperationException when nothing matches, and that becomes null.
			// If several fields share a description, the one GetValues yields first wins.
			try
			{
				var firstEnum = Enum.GetValues(typeof(T))
					.Cast<T>()
					.First(e => e.GetDescription() == description);
				return firstEnum;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets a nullable instance of the given <see langword="enum"/> type <typeparamref name="T"/> whose <see cref="object.ToString()">.ToString()</see> function output matches the specified <paramref name="value"/>.
		/// </summary>
		public static T? FromString<T>(string value)
			where T : struct, IConvertible
		{
			if (typeof(T).IsEnum == false)
				return null;
			try
			{
				// Enum ToString gives one name per value, so a name that aliases another field's
				// value may never match.
				var firstEnum = Enum.GetValues(typeof(T))
					.Cast<T>()
					.First(e => e.ToString() == value);
				return firstEnum;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets a nullable instance of the given <see langword="enum"/> type <typeparamref name="T"/> whose <see cref="IConvertible.ToString(IFormatProvider?)">.ToString(<paramref name="formatProvider"/>)</see> function output matches the specified <paramref name="value"/>.
		/// </summary>
		public static T? FromString<T>(string value, IFormatProvider? formatProvider)
			where T : struct, IConvertible
		{
			if (typeof(T).IsEnum == false)
				return null;
			try
			{
				// Enum's IConvertible ToString ignores the provider, so this matches the same
				// names as FromString(value).
				var firstEnum = Enum.GetValues(typeof(T))
					.Cast<T>()
					.First(e => e.ToString(formatProvider) == value);
				return firstEnum;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		/// <summary>
		/// Converts the specified numeric value to an equivalent enumerated object.
		/// </summary>
		/// <exception cref="CastToInvalidEnumValueException">Thrown if casting the <paramref name="value"/> gives an enum that is cast as an invalid one.</exception>
		public static T CastToEnum<T>(this int value)
			where T : Enum
		{
			// IsDefined accepts only named values, so 3 is rejected for fields 1 and 2 of a flags
			// enum. IsDefined throws ArgumentException when T's underlying type is not int.
			if (value.CastsToValidEnumValue<T>())
				return (T)(object)value;

			throw new CastToInvalidEnumValueException($"Cannot cast value {value} to a {typeof(T).FullName} enum type.");
		}

		/// <summary>
		/// Determines if casting the given enum value to the given enum type is valid.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool CastsToValidEnumValue<T>(this int value)
			where T : Enum
				=> Enum.IsDefined(typeof(T), value);

		/// <summary>
		/// Gets the localized string of this enum.
		/// </summary>
		/// <returns>The localized string for the enum value, or the default enum value as a string if there is no specified resource or it is not found.</returns>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="resourceManager"/> is <see langword="null"/>.</exception>
		public static string GetLocalizedString<T>(this T enumValue, ResourceManager resourceManager, CultureInfo culture)
			where T : Enum
		{
			ArgumentNullException.ThrowIfNull(resourceManager, nameof(resourceManager));

			var attrList = enumValue.GetType()
				.GetField(enumValue.ToString())?
				.GetCustomAttributes(typeof(ResourceNameAttribute), false) as ResourceNameAttribute[];
			// Without a ResourceNameAttribute, the field name itself is the resource key.
			var attr = attrList is null || attrList.Length == 0
				? enumValue.ToString()
				: attrList[0].LocalizationName;

			// GetString gives null for a missing key, and then the field name is returned. A null
			// culture uses the current UI culture.
			return resourceManager.GetString(attr, culture) ?? enumValue.ToString();
		}

		/// <summary>
		/// Gets the <see cref="Attribute"/> of type <typeparamref name="T"/> that was applid to the Enum, or the default value for <typeparamref name="T"/> if there were no <see cref="Attribute"/> instances applied to this enum.
		/// </summary>
		public static T GetAttributeOfType<T>(this Enum value)
			where T : Attribute
			=>
				value.GetType().GetMember(value.ToString()).FirstOrDefault()?.GetCustomAttributes(typeof(T), false) is { Length: > 0 } attribs
				? (T)attribs.First()
				: default!;
	}
}
