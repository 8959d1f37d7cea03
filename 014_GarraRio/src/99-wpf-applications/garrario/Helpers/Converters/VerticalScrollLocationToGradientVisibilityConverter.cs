using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace GarraRio.Wpf.Helpers.Converters;

internal sealed partial class VerticalScrollLocationToGradientVisibilityConverter : IMultiValueConverter
{
    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
