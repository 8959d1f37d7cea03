/*
 * One-way converter for graph frequency labels: an EngineeringNumber becomes its resource string,
 * and anything else, null included, shows the undefined-value label.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;

namespace GarraRio.Wpf.Graph;

internal sealed class FrequencyLabelConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => value is EngineeringNumber engineeringNumber ? engineeringNumber.ToResourceString() : Resources.ResXValueLabel_Undefined;

    /// <summary>
    /// Converting back always throws, so the label cannot push a value back to its source.
    /// </summary>
    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => throw new InvalidOperationException();
}
