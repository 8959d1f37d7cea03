/*
 * Maps three boolean multi-binding values to a Visibility, collapsing the target only for false,
 * true, true.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

// ReSharper disable once CheckNamespace
namespace GarraRio.Wpf.Spectrum.Options;

internal sealed class ArbitraryDbUpDownControlVisibilityConverter : IMultiValueConverter
{
    public object? Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Fewer than three values collapses; otherwise each of the first three must be a boxed
        // bool or the unboxing throws.
        return values.Length < 3
            ? (object)Visibility.Collapsed
            : (object)(!(bool)values[0] && (bool)values[1] && (bool)values[2] ? Visibility.Collapsed : Visibility.Visible);
    }

    public object[] ConvertBack(object value, Type[] targetTypes,
        object? parameter, CultureInfo culture)
    {
        // One-way only.
        throw new NotSupportedException();
    }
}
