/*
 * Converts enum values to localized strings for WPF bindings, using the
 * EnumLocalizationTypeConverter that GlobalizationHelper returns for the value's type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QuavoRix.Globalization;

namespace Velbebex.Windows.Controls;

[ValueConversion(typeof(Enum), typeof(string))]
public class EnumLocalizationValueConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // A null value throws instead of yielding an empty string.
    ArgumentNullException.ThrowIfNull(value);

    if (value.GetType().IsAssignableTo(typeof(Enum)))
    {
      if (GlobalizationHelper.GetEnumLocalizationConverter(value.GetType()) is EnumLocalizationTypeConverter converter)
      {
        if (converter.ConvertTo(value, typeof(string)) is string result)
        {
          return result;
        }
      }
    }

    // Reached for non-enum values, or when no converter or no string result is found.
    return value?.ToString() ?? string.Empty;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // Only one-way bindings can use this converter.
    throw new NotSupportedException();
  }
}
