using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using QuavoRix.Globalization;

namespace Velbebex.Windows.Markup
{
    /// <summary>
    ///   Provides access to the localized items of an <see cref="Enum" />.
    /// </summary>
    public sealed class EnumLocalizationExtension : MarkupExtension
    {
        private Type enumType;

        /// <summary>
        ///   Initializes a new instance of the <see cref="EnumLocalizationExtension" /> class.
        /// </summary>
        /// <param name="enumType">The type of the Enum-derived array to get.</param>
        public EnumLocalizationExtension(Type enumType)
        {
            ArgumentNullException.ThrowIfNull(enumType);
            EnumType = enumType;
        }

        /// <summary>
        ///   Gets the type of the Enum.
        /// </summary>
        public Type EnumType
        {
            get => enumType;
            private set
            {
                // Assigning the same type again keeps the existing converter instead of building a
                // new one.
                if (enumType != value)
                {
                    var enumTypeInner = value;
                    // A nullable enum type is accepted. Only its underlying type is checked, while
                    // the nullable type itself is stored and passed to the converter.
                    if (Nullable.GetUnderlyingType(enumTypeInner) is not null)
                        enumTypeInner = Nullable.GetUnderlyingType(enumTypeInner);

                    if (!enumTypeInner.IsEnum)
                        throw new ArgumentException("Type must for an Enum.");

                    enumType = value;
                    Converter = GlobalizationHelper.GetEnumLocalizationConverter(value);
                }
            }
        }

        /// <summary>
        ///   Gets the converter for the <see cref="Enum" />.
        /// </summary>
        public EnumLocalizationTypeConverter? Converter { get; private set; }

        /// <summary>
        ///   Provides the localized <see cref="Enum" /> values.
        /// </summary>
        /// <param name="serviceProvider">
        ///   A service provider helper that can provide services for the markup extension.
        /// </param>
        /// <returns>
        ///   An object that is set on the property where the markup extension is
        ///   provided.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var enumValues = Enum.GetValues(EnumType);

            return GetEnumMembers(enumValues);
        }

        private string ConvertToString(object value)
        {
            // When Converter is null, or the conversion returns null, the display text is an empty
            // string rather than null.
            var converterLocal = (TypeConverter?)Converter;
            var result = (string?)converterLocal?.ConvertTo(null, CultureInfo.CurrentCulture, value, typeof(string)) ??
                         string.Empty;

            return result;
        }

        private IEnumerable<EnumMember> GetEnumMembers(Array enumValues)
        {
            // This is an iterator, so nothing runs until the binding target enumerates it. The
            // exclusion check and the conversion repeat on every enumeration, using the culture
            // that is current at that moment.
            foreach (var enumValue in enumValues.OfType<Enum>())
            {
                var fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
                var attributes =
                    (ExcludeFromSelectorsAttribute[]?)fieldInfo?.GetCustomAttributes(
                        typeof(ExcludeFromSelectorsAttribute), false);

                // Members marked with ExcludeFromSelectorsAttribute are left out of the returned
                // items.
                if (attributes != null && attributes.Length > 0)
                    continue;

                yield return new EnumMember(enumValue, ConvertToString(enumValue));
            }
        }
    }
}
