using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Drivers;
using Velbebex.Interfaces.DalDefinitions;

namespace Velbebex.Common.Dal
{
    /// <summary>
    /// Called by a driver when a block capture has completed.
    /// </summary>
    public delegate void ChannelConfig(DriverHandle handle, StandardDriverStatusCode status, IntPtr parameter);

    /// <summary>
    /// Called by a driver to hand over captured values (streaming, or values read asynchronously).
    /// </summary>
    public delegate void DataReadyCallback(DriverHandle handle, int sampleCount, uint startIndex, short overflow,
                                           uint triggerAt, short triggered, short autoStop, IntPtr parameter);

    /// <summary>
    /// Scope models, as the drivers report them in their variant information.
    /// </summary>
    public enum DeviceVariant
    {
        Unknown = 0,
        PS3002,
        PS3004,
        PS3005,
        PS3006,
        PS3426_10ET,
        PS3824A_TEST,
        PS4223,
        PS4224,
        PS4226,
        PS4227,
        PS4262,
        PS4423,
        PS4424,
        PS4225,
        PS4425,
        PS4225A,
        PS4425A,
        PS4824,
    }

    /// <summary>
    /// Families of scope models.
    /// </summary>
    public static class DeviceVariantExtensions
    {
        /// <summary>Two-channel model with intelligent probe connectors.</summary>
        public static bool IsPiBow(this DeviceVariant variant) => variant == DeviceVariant.PS4225A;

        /// <summary>Four-channel model with intelligent probe connectors.</summary>
        public static bool IsComet(this DeviceVariant variant) => variant == DeviceVariant.PS4425A;

        /// <summary>Gives the model named by a driver's variant information ("4425A"), or Unknown.</summary>
        internal static DeviceVariant FromVariantInfo(string variantInfo)
        {
            string model = (variantInfo ?? string.Empty).Trim().Split(' ')[0];
            return Enum.TryParse("PS" + model, true, out DeviceVariant variant) ? variant : DeviceVariant.Unknown;
        }
    }

    /// <summary>
    /// Thrown when a driver reports a model this library does not know.
    /// </summary>
    public class VariantNotSupportedException : NotSupportedException
    {
        public VariantNotSupportedException(string variant, string message) : base(message)
        {
            Variant = variant;
        }

        public string Variant { get; }
    }

    /// <summary>
    /// The licence the ps4000a unit stores for the NVH feature (driver fix number and values).
    /// </summary>
    public static class PS4000ALicense
    {
        /// <summary>Fix number of the NVH licence.</summary>
        public const uint NvhLicenseNameBuffer = 0x4E5648;

        /// <summary>Value that asks for the licence state (answer 0 = enabled).</summary>
        public const ushort NvhLicenseNameBufferLength = 0xFFFF;

        /// <summary>Value that disables the licence.</summary>
        public const ushort NvhLicenseBufferDisable = 0;
    }
}

namespace Velbebex.Common.Dal.Management
{
    /// <summary>
    /// The physical channels of a model.
    /// </summary>
    public sealed class PhysicalChannelMap
    {
        public PhysicalChannelMap(int channelCount)
        {
            Channels = Enumerable.Range(0, channelCount).Select(i => (Definitions.Channel)i).ToArray();
        }

        public IReadOnlyList<Definitions.Channel> Channels { get; }
    }

    /// <summary>
    /// What is known of a model.
    /// </summary>
    public sealed class DeviceInfo
    {
        public DeviceInfo(DeviceSeries series, string model, DeviceVariant variant, PhysicalChannelMap channelMap)
        {
            Series = series;
            Model = model;
            Variant = variant;
            ChannelMap = channelMap;
        }

        public DeviceSeries Series { get; }

        public string Model { get; }

        public DeviceVariant Variant { get; }

        public PhysicalChannelMap ChannelMap { get; }
    }

    /// <summary>
    /// Looks up models.
    /// </summary>
    public static class Manager
    {
        /// <summary>Gives the series, model name and channels of a model.</summary>
        public static DeviceInfo GetDeviceInfo(DeviceVariant variant)
        {
            string name = variant.ToString();
            if (variant == DeviceVariant.Unknown || !name.StartsWith("PS", StringComparison.Ordinal))
                throw new VariantNotSupportedException(name, "Variant[" + name + "] not supported");

            string model = name.Substring(2).Replace('_', '/');
            DeviceSeries series = model[0] == '3' ? DeviceSeries.PS3000
                : variant >= DeviceVariant.PS4225 ? DeviceSeries.PS4000A : DeviceSeries.PS4000;
            int channels = model[1] >= '1' && model[1] <= '8' ? model[1] - '0' : 2;
            return new DeviceInfo(series, model, variant, new PhysicalChannelMap(channels));
        }
    }
}
