using Velbebex.TimeDomainWaveform.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace GarraRio.Wpf.Helpers.Converters;

internal sealed partial class VerticalScrollLocationToGradientVisibilityConverter : IMultiValueConverter
{
    /// <summary>
    ///     Shows the fade at the top of a scrolled view (parameter "Top") while it is scrolled down, and the one at its
    ///     bottom while there is more below; the values are the vertical offset and the scrollable height.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length < 2 || values[0] is not double offset || values[1] is not double scrollable)
            return Visibility.Collapsed;
        // The parameter is matched ignoring case. Any value other than "Top", null included,
        // selects the bottom fade.
        var top = string.Equals(parameter as string, "Top", StringComparison.OrdinalIgnoreCase);
        // The 0.5 tolerance ignores sub-pixel offsets. With 200 scrollable, an offset of 199.7
        // hides the bottom fade, and an offset of 0.3 hides the top fade.
        return (top ? offset > 0.5 : offset < scrollable - 0.5) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
