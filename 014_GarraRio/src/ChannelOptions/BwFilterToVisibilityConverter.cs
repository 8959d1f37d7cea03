/*
 * Maps a Boolean binding value to Visible when true and Collapsed otherwise; conversion back is
 * not supported.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Converts a BW filter option into the corresponding visibility.
/// </summary>
internal sealed class BwFilterToVisibilityConverter: IValueConverter
{
    /// <inheritdoc />
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // Null or non-Boolean input counts as false, so the element collapses instead of throwing.
        var bwFilter = value is Boolean && (Boolean) value;
        return bwFilter ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <inheritdoc />
    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
