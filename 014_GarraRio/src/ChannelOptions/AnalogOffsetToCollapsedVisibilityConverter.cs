using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Converts the analog offset value into the corresponding collapsed visibility of elements.
/// </summary>
internal sealed class AnalogOffsetToCollapsedVisibilityConverter: IValueConverter
{
    /// <inheritdoc />
    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // Only a nonzero offset shows the element; null, other types and an exact 0 collapse it,
        // since the comparison has no tolerance.
        return value is EngineeringNumber engineeringNumber && engineeringNumber.Value != 0d ? Visibility.Visible : Visibility.Collapsed;
    }
}
