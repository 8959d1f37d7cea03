/*
 * Immutable settings for one scope channel: its index, numeric range, active flag and
 * current-source flag, plus a settable RPM marker.
 */
using System;

using MelnoZa.Common;

using JetBrains.Annotations;

using Velbebex.Numerics;

namespace NoiseVibrationHarshness.DeviceConfig
{
    [PublicAPI]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public record ChannelSetUpParameters(ScopeChannelIndex ChannelIndex, NumericRange<double> Range, bool Active, bool CurrentSource)
    {
        /// <summary>
        /// Set through an object initializer because it is not a positional parameter, yet it still
        /// takes part in the record's generated equality.
        /// </summary>
        public bool RpmChannel { get; set; }

        /// <summary>
        /// Shows only the channel index, so two channels with different settings print the same.
        /// </summary>
        public override string ToString() => ChannelIndex.ToString();
    }
}
