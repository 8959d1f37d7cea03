/*
 * Reports whether a bound value equals the converter parameter, and writes the parameter back when
 * true comes in.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Velbebex.Windows.Controls;

[ValueConversion(typeof(object), typeof(bool))]
public class BooleanComparisonConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    return (value == null) ? parameter == null : value.Equals(parameter);
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // False or a non-bool value leaves the source unchanged.
    return !(value is bool flag && flag) ? Binding.DoNothing : parameter;
  }
}
