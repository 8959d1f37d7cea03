/*
 * Compares DisplayChannel objects by value, using the display name, the channel number and the
 * enabled flag. Equals settles the same-reference and null cases first. GetHashCode XORs the
 * hashes of the same three properties, so entries that are equal also hash equally.
 */
using System.Collections.Generic;

namespace NoiseVibrationHarshness.Settings
{
    public class DisplayChannelNameAndNumberComparer : IEqualityComparer<DisplayChannel>
    {
        public bool Equals(DisplayChannel x, DisplayChannel y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            return x.ChannelNameForDisplay == y.ChannelNameForDisplay && x.ChannelNumber == y.ChannelNumber && x.ChannelEnabled == y.ChannelEnabled;
        }

        public int GetHashCode(DisplayChannel obj)
        {
            // A null argument fails the pattern match and hashes to 0.
            if (!(obj is DisplayChannel displayChannel))
            {
                return 0;
            }

            // ChannelNameForDisplay must not be null, because its GetHashCode is called directly.
            int hashName = displayChannel.ChannelNameForDisplay.GetHashCode();
            int hashChannelNumber = displayChannel.ChannelNumber.GetHashCode();
            int hashChannelEnabled = displayChannel.ChannelEnabled.GetHashCode();

            return hashName ^ hashChannelNumber ^ hashChannelEnabled;
        }
    }
}
