using System;
using System.Collections.Generic;
using BrivaVik.Ranges;

namespace Velbebex.Common.DalDefinitions
{
    /// <summary>
    /// Status codes returned by the scope drivers (0 = no error).
    /// </summary>
    public enum StandardDriverStatusCode
    {
        /// <summary>
        /// Values must match the driver's status codes; aliases share a value, so only one of them
        /// can appear as a switch case.
        /// </summary>
        Ok = 0x00,
        Success = Ok,
        NoErrors = Ok,
        VELBEBEX_OK = Ok,
        NotFound = 0x03,
        PS4000A_DEVICE_NOT_FOUND = NotFound,
        InvalidHandle = 0x0C,
        PS4000A_INVALID_PARAMETER = 0x0D,
        InvalidTimebase = 0x0E,
        InvalidVoltageRange = 0x0F,
        MissingKey = 0x2A,
        DriverMethodNotFound = 0x43,
        BandwidthNotSupported = 0x44,
        PowerSupplyNotConnected = 0x119,
        PS4000A_NEW_FW_REQUIRED = 0x11C,
        ChannelDisabled = 0x11D,
        LOG_CHANNEL_DISABLED = ChannelDisabled,
    }

    /// <summary>
    /// Input ranges of a channel; the values are the driver's range codes.
    /// </summary>
    public enum ChannelRange
    {
        /// <summary>
        /// Codes 0 to 13 are also indexes into RangeTable's arrays; renumbering them breaks
        /// GetRange and FullScale.
        /// </summary>
        Range_10mV = 0,
        Range_20mV = 1,
        Range_50mV = 2,
        Range_100mV = 3,
        Range_200mV = 4,
        Range_500mV = 5,
        Range_1V = 6,
        Range_2V = 7,
        Range_5V = 8,
        Range_10V = 9,
        Range_20V = 10,
        Range_50V = 11,
        Range_100V = 12,
        Range_200V = 13,
        PS3000_100MV = Range_100mV,
        ChannelInputRange2V = Range_2V,
        ChannelInputRange20V = Range_20V,
        ChannelInputRange50V = Range_50V,
        ChannelInputRange200V = Range_200V,
        /// <summary>
        /// 31 and 32 lie outside the table and are handled by name in RangeTable.FullScale.
        /// </summary>
        ChannelInputRange800mV = 31,
        ChannelInputRange4V = 32,
    }

    /// <summary>
    /// Input coupling of a channel.
    /// </summary>
    public enum ChannelCouplings
    {
        /// <summary>
        /// NotSet (-1) is outside the driver's AC/DC values.
        /// </summary>
        NotSet = -1,
        AC = 0,
        DC = 1,
        Dc = DC,
        DCV = DC,
        DcCoupled = DC,
        DcCoupling = DC,
    }

    /// <summary>
    /// A driver's 16-bit boolean.
    /// </summary>
    public readonly struct BOOL : IEquatable<BOOL>
    {
        /// <summary>
        /// Any nonzero short counts as true: equality, hash and ToString look only at zero versus
        /// nonzero, so stored values 1 and 2 compare equal.
        /// </summary>
        private readonly short value;

        private BOOL(short value)
        {
            this.value = value;
        }

        public static BOOL TRUE => new BOOL(1);

        public static BOOL FALSE => new BOOL(0);

        public static implicit operator BOOL(bool value) => new BOOL(value ? (short)1 : (short)0);

        public static explicit operator bool(BOOL value) => value.value != 0;

        public static bool operator ==(BOOL left, BOOL right) => (left.value != 0) == (right.value != 0);

        public static bool operator !=(BOOL left, BOOL right) => !(left == right);

        public bool Equals(BOOL other) => this == other;

        public override bool Equals(object obj) => obj is BOOL other && Equals(other);

        /// <summary>
        /// Hashes only the zero/nonzero state, keeping it consistent with ==.
        /// </summary>
        public override int GetHashCode() => value != 0 ? 1 : 0;

        public override string ToString() => value != 0 ? "TRUE" : "FALSE";
    }

    /// <summary>
    /// Information a driver gives about itself and the unit.
    /// </summary>
    public enum InfoType
    {
        DriverVersion = 0,
        UsbVersion = 1,
        HardwareVersion = 2,
        VariantInfo = 3,
        BatchAndSerial = 4,
        CalibrationDate = 5,
    }

    /// <summary>
    /// Down-sampling of the ps4000 driver.
    /// </summary>
    public enum SignalKind
    {
        None = 0,
        Aggregate = 1,
    }

    /// <summary>
    /// Down-sampling of the ps4000a driver.
    /// </summary>
    public enum DownSamplingMode
    {
        None = 0,
        Aggregate = 1,
    }

    /// <summary>
    /// Probe set on a ps4000 channel.
    /// </summary>
    public enum TimebaseIndex
    {
        None = 0,
        BuiltIn = 7,
    }

    /// <summary>
    /// Driver enumerations shared by the scope series.
    /// </summary>
    public static class Definitions
    {
        /// <summary>Channels as the ps3000 and ps4000 drivers number them.</summary>
        public enum Channel
        {
            A = 0,
            ChannelA = A,
            B = 1,
            ChannelB = B,
            C = 2,
            ChannelC = C,
            D = 3,
            ChannelD = D,
            Ext = 4,
            ExtTrigger = Ext,
            Aux = 5,
        }

        /// <summary>Channels as the ps4000a driver numbers them.</summary>
        public enum PS4000A_Channel
        {
            A = 0,
            B = 1,
            C = 2,
            D = 3,
            E = 4,
            F = 5,
            G = 6,
            H = 7,
            External = 8,
            Aux = 9,
        }

        /// <summary>Trigger sources, numbered as <see cref="Channel"/>.</summary>
        public enum TriggerSource
        {
            ChannelA = 0,
            ChannelB = 1,
            ChannelC = 2,
            ChannelD = 3,
            TriggerExternal = 4,
            TriggerAux = 5,
        }

        public enum ThresholdDirection
        {
            Above = 0,
            Below = 1,
            Rising = 2,
            Falling = 3,
            RisingOrFalling = 4,
            /// <summary>
            /// None shares Rising's value (2), so passing None selects a rising edge.
            /// </summary>
            None = Rising,
        }

        public enum TriggerState
        {
            DontCare = 0,
            True = 1,
            TriggerConditionTrue = True,
            False = 2,
        }

        public enum ReportedTimeUnits
        {
            FemtoSeconds = 0,
            PicoSeconds = 1,
            NanoSeconds = 2,
            MicroSeconds = 3,
            MilliSeconds = 4,
            Seconds = 5,
            /// <summary>
            /// MinutesSeconds has the same value as Seconds.
            /// </summary>
            MinutesSeconds = Seconds,
        }

        /// <summary>Gives the ps4000a number of a channel.</summary>
        public static PS4000A_Channel TranslateToPS4000AChannel(Channel channel)
        {
            // A to D share numbers 0 to 3 in both enums; Ext (4) becomes External (8) and Aux (5)
            // becomes Aux (9).
            switch (channel)
            {
                case Channel.Ext:
                    return PS4000A_Channel.External;
                case Channel.Aux:
                    return PS4000A_Channel.Aux;
                default:
                    return (PS4000A_Channel)channel;
            }
        }

        /// <summary>Gives the ps4000a number of a trigger source.</summary>
        public static TriggerSource TranslateToPS4000AChannel(TriggerSource source)
        {
            // TriggerExternal (4) comes back as TriggerSource 8 and TriggerAux (5) as 9, values
            // with no name in TriggerSource.
            return (TriggerSource)TranslateToPS4000AChannel((Channel)source);
        }
    }

    /// <summary>
    /// A set of trigger conditions that must all hold (AND) for the trigger to fire.
    /// </summary>
    public sealed class TriggerConditionBlock
    {
        private readonly List<TriggerCondition> conditions = new List<TriggerCondition>();

        /// <summary>
        /// Returns a copy; changing the array does not change the block.
        /// </summary>
        public TriggerCondition[] TriggerConditions => conditions.ToArray();

        public void Add(Definitions.TriggerSource source, Definitions.TriggerState condition)
        {
            conditions.Add(new TriggerCondition { Source = source, Condition = condition });
        }

        /// <summary>
        /// Sequential with Pack = 1 for the driver; both fields are int-based enums, so each entry
        /// is 8 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct TriggerCondition
        {
            public Definitions.TriggerSource Source;
            public Definitions.TriggerState Condition;
        }
    }

    /// <summary>
    /// The input ranges by range code.
    /// </summary>
    public static class RangeTable
    {
        /// <summary>
        /// Parallel to fullScale: index i is range code i and fullScale[i] is its full scale in
        /// volts.
        /// </summary>
        private static readonly ChannelRange[] standard =
        {
            ChannelRange.Range_10mV, ChannelRange.Range_20mV, ChannelRange.Range_50mV, ChannelRange.Range_100mV,
            ChannelRange.Range_200mV, ChannelRange.Range_500mV, ChannelRange.Range_1V, ChannelRange.Range_2V,
            ChannelRange.Range_5V, ChannelRange.Range_10V, ChannelRange.Range_20V, ChannelRange.Range_50V,
            ChannelRange.Range_100V, ChannelRange.Range_200V,
        };

        private static readonly double[] fullScale = { 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1, 2, 5, 10, 20, 50, 100, 200 };

        /// <summary>Offset of the ranges behind a built-in sensor (range code = standard code + offset).</summary>
        public const int SensorRangeOffset = 18;

        /// <summary>Gives the input range (V) of a range code.</summary>
        public static RangeD GetRange(ChannelRange range)
        {
            double volts = FullScale(range);
            // FullScale gives 0 for codes it does not know, turned into an exception here.
            if (volts <= 0)
                throw new ArgumentOutOfRangeException(nameof(range), range, "Unknown input range");
            // Symmetric about zero, e.g. Range_2V gives -2 V to 2 V.
            return new RangeD(-volts, volts);
        }

        /// <summary>Gives the smallest standard range that includes the given range.</summary>
        public static ChannelRange FindIncludingRange(RangeD range)
        {
            // Only the larger magnitude counts, e.g. -3 V to 1 V needs 3 V and gives Range_5V.
            double needed = Math.Max(Math.Abs(range.Low), Math.Abs(range.High));
            for (int i = 0; i < fullScale.Length; i++)
            {
                // The 1e-9 relative slack lets a value a hair above a full scale (2.000000001 V)
                // still select that range; anything over 200 V gets Range_200V.
                if (fullScale[i] >= needed * (1 - 1e-9))
                    return standard[i];
            }
            return standard[standard.Length - 1];
        }

        /// <summary>Gives the standard range that matches the given range best.</summary>
        public static ChannelRange FindChannelRange(RangeD range)
        {
            // Closest on a log scale: 3 V is 1.5 times 2 V but 1.67 times below 5 V, so Range_2V
            // wins; ties keep the lower range.
            double needed = Math.Max(Math.Abs(range.Low), Math.Abs(range.High));
            int best = 0;
            for (int i = 1; i < fullScale.Length; i++)
            {
                if (Math.Abs(Math.Log(fullScale[i] / needed)) < Math.Abs(Math.Log(fullScale[best] / needed)))
                    best = i;
            }
            return standard[best];
        }

        private static double FullScale(ChannelRange range)
        {
            int code = (int)range;
            if (code >= 0 && code < fullScale.Length)
                return fullScale[code];
            // Sensor codes run from 18 to 30 (18 + 14 - 1 is exclusive), so 31 is left to
            // ChannelInputRange800mV.
            if (code >= SensorRangeOffset && code < SensorRangeOffset + fullScale.Length - 1)
                return fullScale[code - SensorRangeOffset];
            if (range == ChannelRange.ChannelInputRange800mV)
                return 0.8;
            if (range == ChannelRange.ChannelInputRange4V)
                return 4;
            return 0;
        }
    }
}
