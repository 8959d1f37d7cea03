/*
 * Inverts a bool in both binding directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Velbebex.Windows.Controls;

[ValueConversion(typeof(bool), typeof(bool))]
public sealed class BooleanNotConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // Null or a non-bool value gives false, the same result as an input of true.
    return value is bool flag && !flag;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    return value is bool flag && !flag;
  }
}
