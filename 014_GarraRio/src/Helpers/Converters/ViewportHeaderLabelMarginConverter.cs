/*
 * Computes the right margin of a viewport header label from its font size and the available width;
 * the left, top and bottom sides use the zero thickness constant.
 */
using Velbebex.TimeDomainWaveform.Model.Constants;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class ViewportHeaderLabelMarginConverter : IMultiValueConverter
{
    public object Convert(
        object[] values,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        double fontSize;
        double width, marginWidth;

        // Needs at least two values, font size first and width second, both doubles; extra values
        // are ignored, and any other input returns a thickness built only from the zero constant.
        if (values.Length >= 2 && values[0] is double size)
        {
            fontSize = size;

            if (values[1] is double w)
            {
                width       = w;
                // The width divided by the major font size coefficient, minus the font size
                // divided by the abscissa offset constant, is clamped from below at the minimum
                // major margin, so a large font on a narrow width still gets that minimum.
                marginWidth = Math.Max(width / ViewportConstants.MajorFontSizeCoefficient - fontSize / GraphicsConstants.AbscissaOffsetC, ViewportConstants.MinMajorMargin);

                return new Thickness(ViewportConstants.ZeroThickness, ViewportConstants.ZeroThickness, marginWidth, ViewportConstants.ZeroThickness);
            }
        }

        return new Thickness(ViewportConstants.ZeroThickness, ViewportConstants.ZeroThickness, ViewportConstants.ZeroThickness, ViewportConstants.ZeroThickness);
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes, object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
