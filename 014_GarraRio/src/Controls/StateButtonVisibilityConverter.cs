/*
 * Shows the state button only when the first value is true and the second is not true. A value
 * count other than two, or a non-bool first value, collapses the button.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls;

internal sealed class StateButtonVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultures) =>
        values.Length != 2
            ? Visibility.Collapsed
            : (values[0] as bool?).GetValueOrDefault() == false || (values[1] as bool?).GetValueOrDefault()
                ? Visibility.Collapsed
                : Visibility.Visible;

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultures) =>
        throw new NotSupportedException();
}
