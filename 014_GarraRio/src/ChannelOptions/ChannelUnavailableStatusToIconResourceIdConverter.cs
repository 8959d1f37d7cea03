/*
 * Turns a bound channel unavailable status into an icon resource id by delegating to the shared
 * status converter; binding back is not supported.
 */
using Velbebex.Common.DalDefinitions;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services.Converters;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Converts the channel unavailable status object into the corresponding resource id.
/// </summary>
internal sealed class ChannelUnavailableStatusToIconResourceIdConverter: IValueConverter
{
    /// <inheritdoc />
    public Object? Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // Null or a value of another type falls back to the enum's default member rather than
        // throwing.
        var status = (value as ChannelUnavailableStatus?).GetValueOrDefault();
        return ChannelUnavailableStatusConverter.GetIconResourceId(status);
    }

    /// <inheritdoc />
    public Object? ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
