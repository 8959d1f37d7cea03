/*
 * Defines the contract for an input channel that is both a trigger source and a probe source. A
 * channel lists its selectable voltage ranges, holds its current range and can be enabled. Range
 * and coupling are always set together in one call. ChannelExtensions adds an overload that takes
 * a NumericRange<double>, converts it with ToBrivaVikRange and forwards it, so implementers write
 * only the interface's two overloads.
 */
using System.Runtime.CompilerServices;
using TorleLia;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Triggers;
using Velbebex.Numerics;
using BrivaVik.Ranges;
using ChannelCouplings = Velbebex.Common.DalDefinitions.ChannelCouplings;

namespace Velbebex.Devices {
    public interface IChannel : ITriggerSource, Probes.IProbeSource {
        /// <summary>Available Ranges (V)</summary>
        RangeD[] AvailableRanges { get; }

        /// <summary>Input Range (V)</summary>
        RangeD Range { get; set; }

        /// <summary> Enabled Channel </summary>
        bool Enabled { get; set; }

        /// <summary>Включить-Enabled</summary>
        void Enable();

        /// <inheritdoc cref="IAmplitudeChannelSettings.SetInputRangeAndCoupling(Velbebex.Common.DalDefinitions.ChannelRange,Velbebex.Common.DalDefinitions.ChannelCouplings)"/>
        void SetInputRangeAndCoupling(ChannelRange channelRange, ChannelCouplings coupling);

        /// <summary>Установить Диапазон входа-Input Range (V)</summary>
        void SetInputRangeAndCoupling(RangeD range, ChannelCouplings coupling);

    }

    public static class ChannelExtensions {
        /// <summary>Установить Диапазон входа-Input Range</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetInputRangeAndCoupling(this IChannel channel, NumericRange<double> inputRange, ChannelCouplings channelCouplings)
            => channel.SetInputRangeAndCoupling(inputRange.ToBrivaVikRange(), channelCouplings);
    }
}
