using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Velbebex.Common.Dal.Management;
using Velbebex.Common.DalDefinitions;
using Velbebex.Interfaces.DalDefinitions;

namespace Velbebex.Devices.Drivers
{
    /// <summary>
    /// A unit handle as the drivers give it (16 bits: above 0 an open unit, 0 no unit, below 0 a failed
    /// open). Passed to and from the drivers as is, also in their callbacks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DriverHandle : IEquatable<DriverHandle>
    {
        private short value;

        public DriverHandle(short value)
        {
            this.value = value;
        }

        /// <summary>No unit behind the handle (not opened, or closed).</summary>
        public bool IsClosed => value == 0;

        /// <summary>The driver failed to open the unit.</summary>
        public bool IsInvalid => value < 0;

        public short Value => value;

        /// <summary>Forgets the unit.</summary>
        public void Close()
        {
            value = 0;
        }

        public bool Equals(DriverHandle other) => value == other.value;

        public override bool Equals(object obj) => obj is DriverHandle other && Equals(other);

        public override int GetHashCode() => value;

        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
    }
}

namespace Velbebex.Common.Dal.Adc.Handles
{
    /// <summary>
    /// Names the driver behind a device.
    /// </summary>
    public abstract class DeviceHandle
    {
        public abstract string DriverName { get; }

        public abstract string KernelDriverName { get; }

        public override string ToString() => DriverName;
    }
}

namespace Velbebex.Common.Dal.Settings
{
    public enum TriggerThresholdDirection
    {
        Rising = 0,
        Falling = 1,
        FallingShared = Falling,
    }

    public enum TriggerThresholdMode
    {
        Level = 0,
        Window = 1,
    }
}

namespace Velbebex.Common.Dal.Adc
{
    /// <summary>
    /// LED layouts of the intelligent probe connectors.
    /// </summary>
    public enum ProbeLedColourConfig
    {
        Config3P2D = 0,
        Config4P3D = 1,
    }

    /// <summary>
    /// The LED colours a ps4000a unit shows for each kind of intelligent probe.
    /// </summary>
    public sealed class PS4000AProbeLeds
    {
        private readonly ProbeLedColourConfig config;

        public PS4000AProbeLeds(int config)
        {
            this.config = (ProbeLedColourConfig)config;
        }

        public enum ProbeLedPosition
        {
            First = 0,
            Second = 1,
            Third = 2,
        }

        public struct Rgb
        {
            public byte Red;
            public byte Green;
            public byte Blue;
        }

        public sealed class ProbeColour
        {
            public ProbeColour(ProbeLedPosition position, byte red, byte green, byte blue)
            {
                Position = position;
                Colour = new Rgb { Red = red, Green = green, Blue = blue };
            }

            public ProbeLedPosition Position { get; }

            public Rgb Colour { get; }
        }

        /// <summary>The probes that have LEDs.</summary>
        public IEnumerable<VelbebexConnectProbe> ProbesSupported()
        {
            yield return VelbebexConnectProbe.BncPlus;
            yield return VelbebexConnectProbe.Accelerometer;
            yield return VelbebexConnectProbe.NvhProbe;
        }

        /// <summary>The channels whose connectors have LEDs.</summary>
        public IEnumerable<Definitions.Channel> ProbeChannels(PhysicalChannelMap map) => map.Channels;

        /// <summary>The LED colours for a probe: the first LED green, the others off; three LEDs with the 4P3D layout.</summary>
        public List<ProbeColour> GetProbeColours(VelbebexConnectProbe probe)
        {
            int leds = config == ProbeLedColourConfig.Config4P3D ? 3 : 2;
            return Enumerable.Range(0, leds)
                             .Select(i => i == 0
                                          ? new ProbeColour((ProbeLedPosition)i, 0, 255, 0)
                                          : new ProbeColour((ProbeLedPosition)i, 0, 0, 0))
                             .ToList();
        }
    }
}
