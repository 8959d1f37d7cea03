/*
 * Two binding converters that turn values into display text. One shows an enum value as the text
 * of its DescriptionAttribute. The other makes control characters visible as escape sequences and,
 * on the way back, lets Regex.Unescape turn typed sequences back into characters.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>The description of an enum value (its [Description], else its name); other values as they are.</summary>
    internal sealed class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Enum e)
                return value;

            // For a combined flags value such as "A, B", or an undefined number such as "5",
            // GetField finds no field. The attribute is then null and the ToString text is shown.
            var field = e.GetType().GetField(e.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? e.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    /// <summary>Shows the escape sequences of a text ("\n", "\t") as typed; reads them back as the characters.</summary>
    internal sealed class EscapeCharactersConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string s ? EscapeControlCharacters(s) : value;
        }

        private static string EscapeControlCharacters(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (var c in s)
            {
                switch (c)
                {
                    // The backslash is doubled so that a literal backslash followed by n shows as
                    // \\n, and ConvertBack restores it instead of turning it into a newline.
                    case '\\': sb.Append(@"\\"); break;
                    case '\n': sb.Append(@"\n"); break;
                    case '\r': sb.Append(@"\r"); break;
                    case '\t': sb.Append(@"\t"); break;
                    default:
                        if (char.IsControl(c))
                            sb.Append(@"\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unrecognized sequence such as \q makes Regex.Unescape throw an ArgumentException.
            return value is string s ? Regex.Unescape(s) : value;
        }
    }
}
