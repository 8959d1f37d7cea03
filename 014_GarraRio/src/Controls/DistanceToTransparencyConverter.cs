using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Controls;

/// <summary>
/// Converts a given distance value to a color with alpha channel
/// </summary>
/// <remarks>The provided color might have a small persistent alpha component which is corrected by this converted</remarks>
internal sealed class DistanceToTransparencyConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Both a double parameter and a Color value are required; otherwise the input is returned
        // unchanged.
        if(parameter is not double maximumDistance)
        {
            return value;
        }

        if(value is not Color color)
        {
            return value;
        }

        // Distances of 300 or more give full opacity, e.g. 150 gives alpha 0.5. The source color's
        // own alpha is dropped and only its RGB is kept.
        var actualDistance = Math.Min(maximumDistance, 300);
        var normalizedDistance = (float)actualDistance / 300;

        var newColor = new Color
        {
            R = color.R,
            G = color.G,
            B = color.B,
            ScA = normalizedDistance
        };

        return newColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
