/*
 * Multi-binding converter for the splitter width, in the opposite sense to the height converter:
 * visible splitters get the default thickness from Dimensions, hidden ones take the full bound
 * viewport width.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using GarraRio.Wpf.Helpers.Definitions;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class ViewportSplitterWidthConverter : IMultiValueConverter
{
    private readonly Dimensions _dimensions = new();

    public object Convert(
        object[] values,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Fewer than two values, a first value that is not bool or a second that is not double all
        // return the thickness.
        if (values.Length < 2) return _dimensions.SplitterThickness;

        bool splittersVisible;
        if (values[0] is bool v)
            splittersVisible = v;
        else
            return _dimensions.SplitterThickness;

        double viewportWidth;
        if (values[1] is double w)
            viewportWidth = w;
        else
            return _dimensions.SplitterThickness;

        // Example: (true, 800.0) gives the thickness; (false, 800.0) gives 800.
        return splittersVisible ? _dimensions.SplitterThickness : viewportWidth;
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
