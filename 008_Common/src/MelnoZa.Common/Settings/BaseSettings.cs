using QuavoRix;
using MelnoZa.Common.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using Velbebex.Collections.Generic;

namespace MelnoZa.Common.Settings
{
	/// <summary>
	/// Encapsulates the basic properties and methods for loading and saving settings
	/// </summary>
	public abstract class BaseSettings
	{
		/// <summary>
		/// Raised before a setting is changed.
		/// </summary>
		public event EventHandler<SettingChangingEventArgs> SettingChanging;

		/// <summary>
		/// Raised after a setting is changed.
		/// </summary>
		public event EventHandler<SettingChangedEventArgs> SettingChanged;

		/// <summary>
		/// For features that are available to a parent class
		/// </summary>
		private readonly FeaturesLookup _featuresLookup;

		protected BaseSettings(FeaturesLookup featuresLookup = null)
		{
			_featuresLookup = featuresLookup;
			// SetDefaultValues is virtual and runs from the base constructor, before any derived
			// constructor body. An override, or a property setter reached here through reflection,
			// must not rely on state that body assigns.
			SetDefaultValues();
		}

        /// <summary>
        /// Gets the features lookup passed to the parent.
        /// For internal use only
        /// </summary>
        private FeaturesLookup FeaturesLookup()
        {
            return _featuresLookup;
        }

        /// <summary>
        /// This method iterates through all properties and sets the ones with a default value attribute
        /// assigned to their default value
        /// </summary>
        public virtual void SetDefaultValues()
        {
            // Only public properties with a setter are considered, taken from the runtime type so
            // derived-class settings are included. A property without DefaultValueAttribute keeps
            // whatever value it has.
            PropertyInfo[] props;

            /// collect all properties that can be written
            props = GetType().GetProperties()
                            .Where(x => x.CanWrite)
                            .ToArray();

            /// sets the value to the default value if an attribute is found
            foreach (var prop in props)
            {
                IEnumerable<DefaultValueAttribute> defaultValue;

                /// collect all default value attributes
                defaultValue = prop.GetCustomAttributes<DefaultValueAttribute>();

                /// skip the property if no defaultvalue was found
                if (defaultValue.IsNullOrEmpty()) continue;

                // Only the first attribute counts. The helper writes only when the value differs,
                // so setters are not run for values already at their default.
                SetValueFromDefaultValueAttribute(prop, defaultValue.First());
            }
        }

        /// <summary>
        /// Sets the value for the specified property to the value provided by the attribute.
        /// </summary>
        private bool SetValueFromDefaultValueAttribute(PropertyInfo prop, DefaultValueAttribute defaultValue)
        {
            // Returns true only when it actually wrote. A null default clears a non-null value.
            // Otherwise the default's Equals decides, and boxed primitives compare type as well as
            // value, so DefaultValue(1) on a long property never counts as equal and is written on
            // every call.
            var current = prop.GetValue(this);
            
            if (defaultValue.Value is null)
            {
                if (current is not null)
                {
                    prop.SetValue(this, null);
                    return true;
                }

                return false;
            }

            /// don't write the value if it already equals the default value
            if (!defaultValue.Value.Equals(current))
            {
                prop.SetValue(this, defaultValue.Value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the specified property to the value of its default value attribute.
        /// </summary>
        public bool SetDefaultValue<T>(T property, [CallerArgumentExpression(nameof(property))] string propertyName = "")
        {
            // propertyName is filled from the argument's source text, so callers pass the property
            // itself. SetDefaultValue(settings.Audio.Volume) yields "settings.Audio.Volume", and
            // only "Volume" is looked up on this object's runtime type. The argument's value is
            // never read. An explicitly passed empty name throws.
            ArgumentException.ThrowIfNullOrEmpty(propertyName);

            /// If multiple levels of properties were passed, copy just the last property name
            propertyName = propertyName.Split('.').Last();

            // Only public properties are found, so a non-public setting ends in the
            // ArgumentException below.
            PropertyInfo? prop = GetType().GetProperty(propertyName);
            if (prop is null)
            {
                throw new ArgumentException(@"The given path is not a valid setting for the object type.", nameof(propertyName));
            }

            if (!prop.CanWrite)
            {
                throw new InvalidOperationException(@"Cannot set a read-only property.");
            }

            var defaultValue = prop.GetCustomAttributes<DefaultValueAttribute>();
            if (defaultValue.IsNullOrEmpty())
            {
                throw new ArgumentException(@"No default value attribute was provided for the specified property.", nameof(propertyName));
            }

            return SetValueFromDefaultValueAttribute(prop, defaultValue.First());
        }

        /// <returns>True if the setting was changed or False otherwise</returns>
        public bool SetFeatureValue<T>(T property, [CallerArgumentExpression(nameof(property))] string propertyName = "")
        {
            /// Sanity check arguments
            ArgumentException.ThrowIfNullOrEmpty(propertyName);

            // Feature methods need the lookup given to the constructor. Without it they throw
            // before any name parsing.
            if (FeaturesLookup() is null)
            {
                throw new InvalidOperationException(@"You cannot call this method because no feature lookup was provided to the parent.");
            }

            /// If multiple levels of settings were passed, use just the last on (the actual setting).
            propertyName = propertyName.Split('.').Last();

            var prop = GetType().GetProperty(propertyName);
            if (prop is null)
            {
                throw new ArgumentException("Expression defines a path that isn't existing in the Settings class.", propertyName);
            }

            /// need CanWrite for anything else if nothing ever calls it
            if (!prop.CanWrite)
            {
                throw new InvalidOperationException("Cannot write to a read-only property.");
            }

            var featureValuesAttribute = prop.GetCustomAttributes<FeatureAttribute>();
            /// something missing and due to the lack of default values in feature lookups we can't proceed.
            if (featureValuesAttribute.IsNullOrEmpty())
            {
                throw new ArgumentException("Setting does not support reading feature values or the attribute is missing.", propertyName);
            }

            var feature = featureValuesAttribute.First();

            // The lookup is queried with T, the static type of the caller's argument expression.
            if (!FeaturesLookup().TryGetFeature(feature.FeatureName, out T availableFeature))
            {
                return false;
            }

            // Compared with the value the caller passed in, not with a fresh read of the property.
            // False is returned both when the feature is absent and when it already matches.
            if (availableFeature.Equals(property))
            {
                return false;
            }

            /// need to do the actual write in case the setting is different, because the set-property could contain a setter that needs to be called
            prop.SetValue(this, availableFeature);

            return true;
        }

        /// <summary>
        /// Same steps as SetFeatureValue, but restricted to enums and queried through
        /// TryGetFeatureEnum.
        /// </summary>
        public bool SetFeatureValueEnum<T>(T property, [CallerArgumentExpression(nameof(property))] string propertyName = "") where T : struct, Enum
        {
            /// Sanity check arguments
            ArgumentException.ThrowIfNullOrEmpty(propertyName);

            if (FeaturesLookup() is null)
            {
                throw new InvalidOperationException(@"You cannot call this method because no feature lookup was provided to the parent.");
            }

            /// If multiple levels of settings were passed, use just the last on (the actual setting).
            propertyName = propertyName.Split('.').Last();

            var prop = GetType().GetProperty(propertyName);
            if (prop is null)
            {
                throw new ArgumentException("Expression defines a path that isn't existing in the Settings class.", propertyName);
            }

            /// need CanWrite for anything else if nothing ever calls it
            if (!prop.CanWrite)
            {
                throw new InvalidOperationException("Cannot write to a read-only property.");
            }

            var featureValuesAttribute = prop.GetCustomAttributes<FeatureAttribute>();
            /// something missing and due to the lack of default values in feature lookups we can't proceed.
            if (featureValuesAttribute.IsNullOrEmpty())
            {
                throw new ArgumentException("Setting does not support reading feature values or the attribute is missing.", propertyName);
            }

            var feature = featureValuesAttribute.First();

            if (!FeaturesLookup().TryGetFeatureEnum(feature.FeatureName, out T availableFeature))
            {
                return false;
            }

            if (availableFeature.Equals(property))
            {
                return false;
            }

            /// need to do the actual write in case the setting is different, because the set-property could contain a setter that needs to be called
            prop.SetValue(this, availableFeature);

            return true;

        }

        /// <summary>
        /// Gets the default value set in the property attribute.
        /// </summary>
        public T GetDefaultValue<T>(T property, [CallerArgumentExpression(nameof(property))] string propertyName = "")
        {
            /// sanity check arguments
            ArgumentException.ThrowIfNullOrEmpty(propertyName);

            /// If multiple levels of settings were passed, use just the last on (the actual setting).
            propertyName = propertyName.Split('.').Last();

            /// retrieve the properties's type
            var prop = GetType().GetProperty(propertyName);
            if (prop is null)
            {
                throw new ArgumentException("Probably the given setting path does not exist in the setting.", nameof(propertyName));
            }

            /// retrieve the default value attribute of the property's type
            var attributes = prop.GetCustomAttributes<DefaultValueAttribute>();

            // The cast below unboxes, which needs the exact type. DefaultValue(0) on a double
            // property holds an int and throws InvalidCastException. A null default with a
            // value-type T throws NullReferenceException.
            if (attributes.IsNullOrEmpty())
            {
                throw new ArgumentException("no default value attribute present for the specified property.", nameof(propertyName));
            }

            /// Return the first attribute found
            return (T)attributes.First().Value!;
        }

		/// <summary>
		/// Gets the value set in the available features list.
		/// </summary>
		public T GetFeatureValue<T>(T property, [CallerArgumentExpression(nameof(property))] string propertyName = "")
		{
			// Reads only, so unlike SetFeatureValue there is no CanWrite check. A feature missing
			// from the lookup falls back to DefaultValueAttribute, so such a property needs both
			// attributes or the fallback throws ArgumentException.
			ArgumentException.ThrowIfNullOrEmpty(propertyName);

            if (FeaturesLookup() is null)
            {
                throw new InvalidOperationException(@"You cannot call this method because no feature lookup was provided to the parent.");
            }

            /// If multiple levels of settings were passed, use just the last on (the actual setting).
            propertyName = propertyName.Split('.').Last();

			var prop = GetType().GetProperty(propertyName);
			if (prop is null)
			{
				throw new ArgumentException("Expression defines a path that isn't existing in the Settings class.", propertyName);
			}

			var featureValuesAttribute = prop.GetCustomAttributes<FeatureAttribute>();
			/// something missing and due to the lack of default values in feature lookups we can't proceed.
			if (featureValuesAttribute.IsNullOrEmpty())
			{
				throw new ArgumentException("Setting does not support reading feature values or the attribute is missing.", propertyName);
			}

            if (FeaturesLookup().TryGetFeature(featureValuesAttribute.First().FeatureName, out T value))
            {
                return value;
            }

            // The already trimmed name is passed explicitly, so CallerArgumentExpression does not
            // replace it with "property".
            return GetDefaultValue(property, propertyName);
		}

		/// <summary>
		/// Enum counterpart of GetFeatureValue, queried through TryGetFeatureEnum, with the same
		/// fallback to the default value.
		/// </summary>
		public T GetFeatureValueEnum<T>(T property, [CallerArgumentExpression(nameof(property))] string propertyName = "") where T : struct, Enum
		{
            ArgumentException.ThrowIfNullOrEmpty(propertyName);

            if (FeaturesLookup() is null)
            {
                throw new InvalidOperationException(@"You cannot call this method because no feature lookup was provided to the parent.");
            }

            /// If multiple levels of settings were passed, use just the last on (the actual setting).
            propertyName = propertyName.Split('.').Last();

            var prop = GetType().GetProperty(propertyName);
            if (prop is null)
            {
                throw new ArgumentException("Expression defines a path that isn't existing in the Settings class.", propertyName);
            }

            var featureValuesAttribute = prop.GetCustomAttributes<FeatureAttribute>();
            /// something missing and due to the lack of default values in feature lookups we can't proceed.
            if (featureValuesAttribute.IsNullOrEmpty())
            {
                throw new ArgumentException("Setting does not support reading feature values or the attribute is missing.", propertyName);
            }

            if (FeaturesLookup().TryGetFeatureEnum(featureValuesAttribute.First().FeatureName, out T value))
            {
                return value;
            }

            return GetDefaultValue(property, propertyName);
        }

        /// <summary>
        /// Use this one instead of writing the xmlelement name again. That is not necessary, since this method queries
        /// the XmlElement-attribute directly.
        /// </summary>
        protected string GetXmlName<T>(T property, [CallerArgumentExpression(nameof(property))] string propertyName = "")
        {
            /// sanity check
            ArgumentException.ThrowIfNullOrEmpty(propertyName);

            // Unlike the other lookups, the name is not split on '.', so only a bare member such
            // as GetXmlName(Volume) works. GetXmlName(this.Volume) is not found and throws.
            PropertyInfo? prop = GetType().GetProperty(propertyName);
            if (prop is null)
            {
                throw new ArgumentException("The given property does not exist.", nameof(propertyName));
            }

            /// If an XmlElement attribute is present (preferred)
            var attributes = prop.GetCustomAttributes<XmlElementAttribute>();
            if (!attributes.IsNullOrEmpty())
            {
                return attributes.First().ElementName;
            }

            /// No XmlElement attribute, lookup XmlAttribute attribute
            var attributes2 = prop.GetCustomAttributes<XmlAttributeAttribute>();

            /// Sanity check, if neither is present we can't do anything
            if (attributes2.IsNullOrEmpty())
            {
                throw new ArgumentException("Neither the XmlElementAttribute nor the XmlAttributeAttribute was found, can not return any valid result.");
            }

            return attributes2.First().AttributeName;
        }

        /// <summary>
        /// Attributes have to be written while the start tag is still open, before any child
        /// content. So the attribute pass must come first, and the caller must already have written
        /// the start element. Only values that differ from their DefaultValueAttribute are written;
        /// properties without one are always written.
        /// </summary>
        protected void WriteAtypicalValuesToXml(XmlWriter writer)
        {
            WriteAtypicalPropertiesAsAttribute(writer);
            WriteAtypicalPropertiesAsElement(writer);
        }

        /// <summary>
        /// Same order as WriteAtypicalValuesToXml, but every readable property with an Xml
        /// attribute is written regardless of defaults. A property carrying both XmlAttribute and
        /// XmlElement appears once in each pass.
        /// </summary>
        protected void WriteAllValuesToXml(XmlWriter writer)
        {
            WriteAllPropertiesAsAttribute(writer);
            WriteAllPropertiesAsElement(writer);
        }

        /// <summary>
        /// For settings that are written as an XmlAttribute
        /// </summary>
        private void WriteAtypicalPropertiesAsAttribute(XmlWriter writer)
        {
            /// get all properties for this instance
            PropertyInfo[] props = GetType().GetProperties()
                                            .Where(x => x.CanRead)
                                            .ToArray();

            /// must have XmlAttribute attribute
            foreach (PropertyInfo prop in props)
            {
                /// get all default value attributes
                IEnumerable<DefaultValueAttribute> defaultValue = prop.GetCustomAttributes<DefaultValueAttribute>();

                /// proceed when a single instance was found and it has the xml-attribute attribute present
                IEnumerable<XmlAttributeAttribute> xmlAttributes = prop.GetCustomAttributes<XmlAttributeAttribute>();

                /// only write atypical values from here
                var value = prop.GetValue(this);
                // Null matches only a null default. Otherwise the current value's Equals decides,
                // so a boxed value of another type than the default counts as atypical and is
                // written.
                if (!defaultValue.IsNullOrEmpty() &&
                    ((value is null && defaultValue.First().Value is null) ||
                      (value != null && value.Equals(defaultValue.First().Value))))
                    continue;

                /// if an xml attribute is present
                if (!xmlAttributes.IsNullOrEmpty())
                {
                    /// if it's an enum, write it differently according to the expected format
                    if (value is not null && value.GetType().IsEnum)
                    {
                        // Enums take their own writer path; a null value goes to WriteAttribute.
                        writer.WriteAttributeFromEnum(xmlAttributes.First().AttributeName, (Enum)value);
                    }
                    else
                    {
                        writer.WriteAttribute(xmlAttributes.First().AttributeName, value);
                    }
                }
            }
        }

        /// <summary>
        /// For settings that are written as an XmlAttribute
        /// </summary>
        private void WriteAllPropertiesAsAttribute(XmlWriter writer)
        {
            /// get all properties for this instance
            PropertyInfo[] props = GetType().GetProperties()
                                            .Where(x => x.CanRead)
                                            .ToArray();

            /// must have XmlAttribute attribute
            foreach (PropertyInfo prop in props)
            {
                IEnumerable<XmlAttributeAttribute> xmlAttributes = prop.GetCustomAttributes<XmlAttributeAttribute>();

                var value = prop.GetValue(this);

                // The value is read before this skip, so the getter runs for every readable
                // property, including those not written.
                if (xmlAttributes.IsNullOrEmpty()) continue;

                if (value is not null && value.GetType().IsEnum)
                {
                    writer.WriteAttributeFromEnum(xmlAttributes.First().AttributeName, (Enum)value);
                }
                else
                {
                    writer.WriteAttribute(xmlAttributes.First().AttributeName, value);
                }
            }
        }

        /// <summary>
        /// For settings that are written as an XmlElement
        /// </summary>
        private void WriteAtypicalPropertiesAsElement(XmlWriter writer)
        {
            /// get all properties for this instance
            PropertyInfo[] props = GetType().GetProperties()
                                            .Where(x => x.CanRead)
                                            .ToArray();

            /// must have XmlElement attribute
            foreach (PropertyInfo prop in props)
            {
                /// get all default value attributes
                IEnumerable<DefaultValueAttribute> defaultValue = prop.GetCustomAttributes<DefaultValueAttribute>();

                /// skip the member if it has a default value
                var value = prop.GetValue(this);
                if (!defaultValue.IsNullOrEmpty() && 
                    ((value is null && defaultValue.First().Value is null) ||
                      (value != null && value.Equals(defaultValue.First().Value))))
                    continue;

                /// proceed when a single instance was found and it has the xml-element attribute present
                IEnumerable<XmlElementAttribute> xmlElements = prop.GetCustomAttributes<XmlElementAttribute>();

                if (xmlElements.IsNullOrEmpty()) continue;

                if (value is not null && value.GetType().IsEnum)
                {
                    writer.WriteElementFromEnum(xmlElements.First().ElementName, (Enum)value);
                }
                else
                {
                    writer.WriteElement(xmlElements.First().ElementName, value);
                }
            }
        }

        /// <summary>
        /// For settings that are written as an XmlElement
        /// </summary>
        private void WriteAllPropertiesAsElement(XmlWriter writer)
        {
            /// get all properties for this instance
            PropertyInfo[] props = GetType().GetProperties()
                                            .Where(x => x.CanRead)
                                            .ToArray();

            /// must have XmlElement attribute
            foreach (PropertyInfo prop in props)
            {
                IEnumerable<XmlElementAttribute> xmlElements = prop.GetCustomAttributes<XmlElementAttribute>();

                var value = prop.GetValue(this);

                if (xmlElements.IsNullOrEmpty()) continue;

                if (value is not null && value.GetType().IsEnum)
                {
                    writer.WriteElementFromEnum(xmlElements.First().ElementName, (Enum)value);
                }
                else
                {
                    writer.WriteElement(xmlElements.First().ElementName, value);
                }
            }
        }

        /// <summary>
        /// Assigns the new value and notifies the SettingChanging and SettingChanged events before and after assignment happened.
        /// </summary>
        /// <returns>True if the value was changed, otherwise false.</returns>
        protected bool ChangeSetting<T>(ref T backingField, T newValue, [CallerMemberName] string settingName = "")
        {
            /// recognize null-values
            /// return early if the new value was assigned already - no copy required!
            if (backingField is null)
            {
                // Null and Equals decide whether anything happens. Null to null is no change and
                // null to a value is a change. Otherwise backingField.Equals(newValue) decides, so
                // a reference type without its own Equals counts any other instance as a change,
                // even with equal content.
                if (newValue is not null)
                {
                    return changeSetting(ref backingField, newValue, settingName);
                }
            }
            else if (!backingField.Equals(newValue))
            {
                return changeSetting(ref backingField, newValue, settingName);
            }

            return false;

            bool changeSetting<T0>(ref T0 backingField, T0 newValue, string settingName)
            {
                /// stores the old value to be passed to the before-assignment event
                var oldValue = backingField;

                /// announce the imminent value change.
                var changingHandler = SettingChanging;
                // A SettingChanging handler that throws aborts the change. The exception leaves
                // before the assignment, so the field keeps its old value and SettingChanged is
                // not raised.
                changingHandler?.Invoke(this, new SettingChangingEventArgs(oldValue, newValue, settingName));

                /// Update the value
                backingField = newValue;

                /// announce that the value was changed.
                var changedHandler = SettingChanged;
                changedHandler?.Invoke(this, new SettingChangedEventArgs(oldValue, newValue, settingName));

                return true;
            }
        }

    }
}
