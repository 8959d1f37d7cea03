/*
 * Adds SetInputRangeAndCoupling overloads to IChannel so callers can pass a ChannelRange, a RangeD
 * or a NumericRange<double> together with a coupling. Each overload passes the range and coupling
 * on to the channel's SetInputRangeAndCoupling call.
 */
using System.Runtime.CompilerServices;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Numerics;
using TorleLia;
using BrivaVik.Ranges;

namespace MelnoZa.Common
{
    public static class ChannelExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetInputRangeAndCoupling(this IChannel channel, ChannelRange inputRange, ChannelCouplings channelCoupling)
        {
            channel.SetInputRangeAndCoupling(inputRange, channelCoupling);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetInputRangeAndCoupling(this IChannel channel, RangeD inputRange, ChannelCouplings channelCouplings)
        {
            channel.SetInputRangeAndCoupling(inputRange, channelCouplings);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetInputRangeAndCoupling(this IChannel channel, NumericRange<double> inputRange, ChannelCouplings channelCouplings)
        {
            // The NumericRange<double> is turned into the BrivaVik range form with ToBrivaVikRange
            // before the call, so the channel receives the converted range.
            channel.SetInputRangeAndCoupling(inputRange.ToBrivaVikRange(), channelCouplings);
        }
    }
}
