/*
 * Formats values[0] for display with an optional format string in values[1], and parses edited
 * text back into a double for the first source only.
 */
using System.Globalization;
using System.Windows.Data;

namespace Velbebex.Windows.Controls;

public class StringFormatMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length >= 1 && values[0] != null)
        {
            object value = values[0];

            string? format;
            if (values.Length > 1 && values[1] is string and not null and { Length: > 0 })
            {
                format = (string)values[1];
            }
            else
            {
                format = "{0}";
            }

            // A bare specifier such as "N2" becomes "{0:N2}", while a string that already holds
            // "{0" is used as given.
            if (!format.Contains("{0"))
            {
                format = "{0:" + format + "}";
            }

            return string.Format(culture, format, value);
        }
        return string.Empty;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        if (value is string textString && targetTypes.Length > 0)
        {
            // Keeps only digits, '-' and decimal-separator characters, so in en-US "$1,234.50"
            // parses as 1234.5. Text that will not parse writes nothing back.
            if (double.TryParse(new string(textString.Where(c => char.IsDigit(c) || '-' == c || culture.NumberFormat.NumberDecimalSeparator.Contains(c)).ToArray()), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, culture, out double num))
            return [num, Binding.DoNothing];
        }
        return [Binding.DoNothing, Binding.DoNothing];
    }
}
