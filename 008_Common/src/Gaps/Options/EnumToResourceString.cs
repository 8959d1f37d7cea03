using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Velbebex.Common
{
    /// <summary>
    /// The display texts of an enum's members: the resource "Type_Member" when a resource manager holds it,
    /// else the member's Description attribute, else its name.
    /// </summary>
    public sealed class EnumToResourceString
    {
        private readonly List<KeyValuePair<Enum, string>> texts;

        private EnumToResourceString(List<KeyValuePair<Enum, string>> texts)
        {
            this.texts = texts;
        }

        public static EnumToResourceString AutoGenerate(Type enumType)
        {
            return AutoGenerate(null, enumType);
        }

        public static EnumToResourceString AutoGenerate(ResourceManager resourceManager, Type enumType)
        {
            var texts = new List<KeyValuePair<Enum, string>>();
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                string text = resourceManager?.GetString(enumType.Name + "_" + field.Name)
                    ?? field.GetCustomAttribute<DescriptionAttribute>()?.Description
                    ?? field.Name;
                texts.Add(new KeyValuePair<Enum, string>((Enum)field.GetValue(null), text));
            }
            return new EnumToResourceString(texts);
        }

        public string[] GetNames()
        {
            return texts.Select(t => t.Value).ToArray();
        }

        public string GetResource(Enum value)
        {
            return texts.FirstOrDefault(t => t.Key.Equals(value)).Value;
        }

        /// <summary>The member whose text is <paramref name="text"/>, or null.</summary>
        public object FindKey(string text)
        {
            return texts.FirstOrDefault(t => t.Value == text).Key;
        }
    }
}
