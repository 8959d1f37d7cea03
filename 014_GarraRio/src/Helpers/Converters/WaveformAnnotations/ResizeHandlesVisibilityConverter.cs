/*
 * Decides whether an annotation's resize handles are visible from three bound values: a bool, a
 * double amplitude and a second bool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters.WaveformAnnotations;

internal sealed class ResizeHandlesVisibilityConverter : IMultiValueConverter
{
    public object Convert(
        object[] values,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Null or empty values throw instead of hiding the handles.
        if (values is null || values.Length == 0) throw new ArgumentException(@"Values cannot be null, or an empty collection.");

        return IsVisible(values) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();

    /// <summary>
    /// Any count other than three, or a second value that is not a double, hides the handles even
    /// when the first value is false.
    /// </summary>
    private static bool IsVisible(IReadOnlyList<object> values)
    {
        const double amplitudeMinimum = 0.0001;

        if (values.Count == 3 && values[1] is double d)
        {
            switch (values[0])
            {
                // When the first value is true, the amplitude magnitude must reach 0.0001 and the
                // third value must be true; the (bool) cast throws InvalidCastException on a
                // non-bool there. Example: (true, -0.0002, true) is visible, (true, 0.00005, true)
                // is not.
                case true when Math.Abs(d) >= amplitudeMinimum && (bool) values[2]:
                // A false first value shows the handles without reading the third value.
                case false:
                    return true;
            }
        }

        return false;
    }
}
