using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Velbebex.Devices;

namespace MelnoZa.Common;

/// <summary>Converter extensions.</summary>
public static class ConverterExtensions
{
    /// <summary>
    /// Returns the collection of <see cref="IChannel"/> enumerated by the
    /// <paramref name="value"/>.
    /// </summary>
    /// <param name="value">The object.</param>
    /// <returns>An <see cref="IEnumerable{IChannel}"/>.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IReadOnlyList<IChannel> Channels(this IConverter value)
    {
        return value.Channel;
    }

    /// <summary>Returns the number of channels enumerated by the <paramref name="value"/>.</summary>
    /// <param name="value">The object.</param>
    /// <returns>Returns the number of channels enumerated by the <paramref name="value"/>.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ChannelCount(this IConverter value)
    {
        return Channels(value).Count;
    }

    /// <summary>Check if a <paramref name="channelIndex"/> is in the range of the channel indexes.</summary>
    /// <param name="value">The value.</param>
    /// <param name="channelIndex">Index of the channel.</param>
    /// <returns>If the <paramref name="channelIndex"/> is in the range of the channel index.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool ChannelIndexInRange(this IConverter value, int channelIndex)
    {
        // Valid indexes run from 0 to Count - 1. With 4 channels, 3 is in range and 4 is not, and
        // a negative index is always out of range.
        return channelIndex >= 0 && channelIndex < ChannelCount(value);
    }

    /// <summary>Determines whether this object converter implements <see cref="IDeviceSeriesSupportsIEPE"/>.</summary>
    /// <param name="value">The value.</param>
    /// <returns>
    ///   <c>true</c> if this object converter implements <see cref="IDeviceSeriesSupportsIEPE"/>; otherwise, <c>false</c>.
    /// </returns>
    public static bool HasIepeChannels(this IConverter? value)
    {
        // The type pattern fails on null, so a null converter reports no IEPE channels instead of
        // throwing.
        if (value is IDeviceSeriesSupportsIEPE ieda)
        {
            // A converter that implements the interface but lists no indexes still counts as
            // having no IEPE channels.
            return ieda.IEPEChannelIndexes.Length > 0;
        }

        return false;
    }

    /// <summary>Determines whether the specified channel index is an IEPE channel.</summary>
    /// <param name="converter">The converter.</param>
    /// <param name="channelIndex">Index of the channel.</param>
    /// <returns><c>true</c> if the channel at <paramref name="channelIndex"/> is an IEPE channel; otherwise, <c>false</c>.</returns>
    public static bool IsIepeChannel(this IConverter converter, int channelIndex)
    {
        if (converter is IDeviceSeriesSupportsIEPE ieda)
        {
            // This matches the listed index values and does no range check, so an index outside
            // the channel range gives false unless it is listed.
            return ieda.IEPEChannelIndexes.Contains(channelIndex);
        }

        return false;
    }
}
