/*
 * Turns a bound channel unavailable status into a message resource id via the shared status
 * converter, the text counterpart of the icon converter.
 */
using Velbebex.Common.DalDefinitions;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Services.Converters;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Converts the channel unavailable status into the corresponding message resource id.
/// </summary>
internal sealed class ChannelUnavailableStatusToIconTextIdConverter: IValueConverter
{
    /// <inheritdoc />
    public Object? Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // Null or non-status input becomes the enum's default member, so the lookup always
        // receives a status value.
        var status = (value as ChannelUnavailableStatus?).GetValueOrDefault();
        return ChannelUnavailableStatusConverter.GetMessageResourceId(status);
    }

    /// <inheritdoc />
    public Object? ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
