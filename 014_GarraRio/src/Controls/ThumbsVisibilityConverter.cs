using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls;

/// <summary>
/// Shows the thumbs only when both values are bools, the first is true and the second is false.
/// </summary>
internal sealed class ThumbsVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultures)
    {
        // A null array, the wrong count or any non-bool value collapses the thumbs rather than
        // throwing.
        if (values == null || values.Length != 2 || values[0] is not bool || values[1] is not bool)
        {
            return Visibility.Collapsed;
        }

        return (bool)values[0] && !(bool)values[1]
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultures)
    {
        throw new NotSupportedException();
    }
}
