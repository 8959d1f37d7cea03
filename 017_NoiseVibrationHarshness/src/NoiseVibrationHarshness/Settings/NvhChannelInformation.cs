/*
 * Describes one channel by its number, a microphone flag and two separate three-axis flags.
 * IsNotMicrophone and IsThreeAxisOrTriaxial are computed from these flags.
 */
using System;
using MelnoZa.Common;

namespace NoiseVibrationHarshness.Settings
{
    public class NvhChannelInformation
    {
        public ChannelTagNumber ChannelNumber { get; set; }
        public bool IsMicrophone { get; set; }
        public bool IsNotMicrophone => !IsMicrophone;
        public bool IsThreeAxis { get; set; }
        public bool IsTriAxial { get; set; }
        public bool IsThreeAxisOrTriaxial => IsThreeAxis || IsTriAxial;
 
        /// <summary>
        /// Equality compares all four stored properties and ignores the computed ones.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as NvhChannelInformation;
            if (other is null)
            {
                return false;
            }

            return IsMicrophone == other.IsMicrophone &&
                   IsTriAxial == other.IsTriAxial &&
                   IsThreeAxis == other.IsThreeAxis &&
                   ChannelNumber == other.ChannelNumber;
        }
 
        /// <summary>
        /// The hash is built from the same four properties as Equals, and all of them have public
        /// setters. Changing any of them after the object is placed in a hash-based collection
        /// changes its hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(ChannelNumber, IsMicrophone, IsThreeAxis, IsTriAxial);
    }
}
