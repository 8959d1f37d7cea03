/*
 * Passes a single-binding value to TriggerLocalisations.ThresholdLabelConverter and returns its
 * result, ignoring targetType, parameter and culture.
 */
using Velbebex.Helpers.Triggers;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Triggers.Properties.Converters;

internal sealed class ThresholdLabelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => TriggerLocalisations.ThresholdLabelConverter(value);

    /// <summary>
    /// Binding back is not supported, so this converter suits only one-way bindings.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
