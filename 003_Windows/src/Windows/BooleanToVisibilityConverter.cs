/*
 * Maps a bool to one of two configurable Visibility values, and maps back by comparing with
 * TrueValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velbebex.Windows.Controls;

[ValueConversion(typeof(bool), typeof(Visibility))]
public sealed class BooleanToVisibilityConverter : IValueConverter
{
  public Visibility TrueValue { get; set; } = Visibility.Visible;

  public Visibility FalseValue { get; set; } = Visibility.Collapsed;

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // The cast throws for null or a non-bool value.
    return !(bool)value ? FalseValue : TrueValue;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // Any Visibility other than TrueValue converts back to false.
    return (Visibility)value == TrueValue;
  }
}
