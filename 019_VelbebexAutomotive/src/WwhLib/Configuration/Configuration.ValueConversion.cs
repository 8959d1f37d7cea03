/*
 * Converts configuration text into J2534 settings: integers written in hex or decimal, CAN ID size
 * names and protocol names, and formats integers back as hex for display. Each throwing parser
 * wraps its Try counterpart and raises InvalidConfigurationException when that returns false.
 * Protocol lookup normalizes the text before consulting a static map that is built once, when the
 * class is first used.
 */
using System;
using System.Collections.Generic;
using QuavoRix;
using Velbebex.Numerics;
using Velbebex.Collections.Generic;

namespace Velbebex.Automotive
{
    using OBD.J2534;
    using Configuration.Iso15765;
    using Configuration;
    using Properties;

    /// <summary>
    /// Extension methods for J2534 configuration values.
    /// </summary>
    public static class ConfigurationValueConversion
    {

        /// <summary>
        /// TryGetProtocolId looks keys up only after removing whitespace and upper-casing, so an
        /// entry here can only ever match if its key string is already in that form.
        /// </summary>
        private static readonly IDictionary<string, J2534ProtocolId> protocolIdMap = new Dictionary<string, J2534ProtocolId>()
            .Add(default(IDictionaryExtensions.KeyAlreadyExistsAction), new[]
            {
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.J1850VPW, J2534ProtocolId.J1850Vpw),
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.J1850PWM, J2534ProtocolId.J1850Pwm),
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.ISO9141, J2534ProtocolId.Iso9141),
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.ISO14230, J2534ProtocolId.Iso14230),
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.CAN, J2534ProtocolId.Can),
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.ISO15765, J2534ProtocolId.Iso15765),

                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.SCI_A_ENGINE, J2534ProtocolId.SciAEngine),
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.SCI_A_TRANS, J2534ProtocolId.SciATrans),
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.SCI_B_ENGINE, J2534ProtocolId.SciBEngine),
                new KeyValuePair<string, J2534ProtocolId>(J2534ProtocolIdStrings.SCI_B_TRANS, J2534ProtocolId.SciBTrans),
            })
        ;

        /// <summary>
        /// Formats as uppercase hex with a 0x prefix, e.g. 2024 gives "0x7E8"; a negative int shows
        /// its two's-complement form, so -1 gives "0xFFFFFFFF".
        /// </summary>
        internal static string ToDisplayString(this int value) => $"0x{value:X}";

        internal static int ParseHexOrDecimal(this string value)
        {
            // Failure throws here instead of returning a default, so bad configuration stops
            // loading rather than becoming zero.
            if (!value.TryParseHexOrDecimal<int>(out var integerValue))
                throw new InvalidConfigurationException("Invalid integer value.");

            return integerValue;
        }

        internal static CanIdSize ParseCanIdSize(this string value)
        {
            // The message quotes the raw, untrimmed input, as the caller passed it.
            if (!value.TryParseCanIdSize(out var canIdSize))
                throw new InvalidConfigurationException("Invalid CAN ID size '" + value + "'.");

            return canIdSize;
        }

        internal static bool TryParseCanIdSize(this string value, out CanIdSize canIdSize)
        {
            // Null is treated as empty so the Trim below cannot throw; it then falls through the
            // same name checks.
            if (value is null) value = string.Empty;

            // Surrounding spaces are ignored, but inner spaces still must match a name exactly.
            value = value.Trim();

            // Comparisons are ordinal and case-insensitive, and the first matching name wins.
            if (String.Equals(value, CanIdSizeNames.ZeroSizeName, StringComparison.OrdinalIgnoreCase))
            {
                canIdSize = CanIdSize.None;
                return true;
            }

            if (String.Equals(value, CanIdSizeNames.ElevenBitName, StringComparison.OrdinalIgnoreCase))
            {
                canIdSize = CanIdSize.CanIdWith11Bits;
                return true;
            }

            if (String.Equals(value, CanIdSizeNames.TwentyNineBitName, StringComparison.OrdinalIgnoreCase))
            {
                canIdSize = CanIdSize.CanIdWith29Bits;
                return true;
            }

            if (String.Equals(value, CanIdSizeNames.MixedSizeName, StringComparison.OrdinalIgnoreCase))
            {
                canIdSize = CanIdSize.Mixed;
                return true;
            }

            // The out value must be assigned even on failure, so it gets the enum default.
            canIdSize = default;
            return false;
        }

        internal static bool TryGetProtocolId(string value, out J2534ProtocolId protocolId)
        {
            // Invariant culture keeps upper-casing the same on every machine, whatever its current
            // culture.
            value = value
                .RemoveWhitespace()
                .ToUpper(System.Globalization.CultureInfo.InvariantCulture)
            ;

            return protocolIdMap.TryGetValue(value, out protocolId);
        }
    }
}
