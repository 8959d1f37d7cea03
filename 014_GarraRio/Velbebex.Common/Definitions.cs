using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// Definitions of the scope the converters and option views name: trigger, timebase, resolution, probe,
// channel, glyph and dock enums, with the resource ids their converters show.

namespace Velbebex.Interfaces.Triggers
{
    public enum TriggerType
    {
        None,
        Simple,
        Advanced,
        Window,
        Pulse,
        Interval,
        Logic,
        Digital,
        Runt,
        DropOut,
        WindowDropOut
    }

    public enum TriggerMode
    {
        None,
        Auto,
        Repeat,
        Single,
        Rapid,
        ETS
    }

    public enum ReactiveTriggerThresholdDirection
    {
        Rising,
        Falling,
        RisingOrFalling,
        Above,
        Below,
        Inside,
        Outside,
        Enter,
        Exit,
        EnterOrExit
    }
}

namespace Velbebex.Helpers.Triggers
{
    using Velbebex.Interfaces.Triggers;

    /// <summary>The resource ids of the trigger settings (titles, labels and images).</summary>
    public static class TriggerExtensions
    {
        public static string ToResourceString(this TriggerMode mode) => "Trigger.Mode." + mode;

        public static string ToResourceString(this TriggerType type) => "Trigger.Type." + type;

        public static string ToResourceString(this ReactiveTriggerThresholdDirection direction) => "Trigger.Direction." + direction;

        public static string ToTriggerToolbarDirectionImage(this ReactiveTriggerThresholdDirection direction) => "TriggerDirection" + direction;
    }

    /// <summary>What the trigger-property converters show for a trigger value (an id, or the value's text when it has none).</summary>
    public static class TriggerLocalisations
    {
        public static object DirectionLabelConverter(object value) => value is ReactiveTriggerThresholdDirection d ? d.ToResourceString() : "Trigger.Direction";

        public static object PulseTimeLabelConverter(object value) => value is TriggerType t && t == TriggerType.Interval ? "Trigger.Interval.Time" : "Trigger.Pulse.Width";

        public static object ThresholdLabelConverter(object value) => value is TriggerType t && (t == TriggerType.Window || t == TriggerType.WindowDropOut) ? "Trigger.Window.Thresholds" : "Trigger.Threshold";

        public static object TriggerDirectionToImageIdConverter(object value) => value is ReactiveTriggerThresholdDirection d ? d.ToTriggerToolbarDirectionImage() : "TriggerDirectionRising";

        public static object TriggerTypeToImageIdConverter(object value) => "TriggerType" + (value is TriggerType t ? t : TriggerType.None);

        public static object TriggerTypeToTitleIdConverter(object value) => (value is TriggerType t ? t : TriggerType.None).ToResourceString();
    }
}

namespace Velbebex.Interfaces.Timebase
{
    /// <summary>Whether the timebase is set by sample interval or by sample rate.</summary>
    public enum SampleMode
    {
        SampleInterval,
        SampleRate
    }
}

namespace Velbebex.Common.DalDefinitions.Definitions
{
    /// <summary>The hardware resolutions of the scope.</summary>
    public enum Resolution
    {
        Bits8 = 8,
        Bits10 = 10,
        Bits12 = 12,
        Bits14 = 14,
        Bits15 = 15,
        Bits16 = 16
    }

    public static class ResolutionExtensions
    {
        public static string ToResourceString(this Resolution resolution) => $"{(int)resolution} bits";
    }
}

namespace Velbebex.Common.DalDefinitions
{
    /// <summary>Why a channel cannot be used.</summary>
    public enum ChannelUnavailableStatus
    {
        Available,
        ResolutionTooHigh,
        SampleRateTooHigh,
        PowerLimited,
        UsedBySignalGenerator,
        NotFitted
    }
}

namespace Velbebex.Services.Converters
{
    using Velbebex.Common.DalDefinitions;

    public static class ChannelUnavailableStatusConverter
    {
        public static string GetIconResourceId(ChannelUnavailableStatus status) => status == ChannelUnavailableStatus.Available ? string.Empty : "ChannelUnavailable";

        public static string GetMessageResourceId(ChannelUnavailableStatus status) => status == ChannelUnavailableStatus.Available ? string.Empty : "ChannelUnavailable." + status;
    }

    /// <summary>The text of a channel's resolution enhancement ("+2 bits"), empty without one.</summary>
    public static class ChannelResEnhancementConverter
    {
        public static string Convert(int effectiveBits, int enhancedBits)
        {
            var extra = enhancedBits - effectiveBits;
            return extra > 0 ? $"+{extra} bits" : string.Empty;
        }
    }

    /// <summary>The text of a channel's resolution in bits, with its enhancement; the unit from the given resource.</summary>
    public static class ChannelResolutionConverter
    {
        public static string Convert(bool useEngineeringUnit, int effectiveBits, int enhancedBits, string unit)
        {
            var bits = Math.Max(effectiveBits, enhancedBits);
            return useEngineeringUnit ? $"{bits} {unit}" : bits.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}

namespace Velbebex.GarraRio.Reactive.Channels
{
    /// <summary>The resolution of a channel: what the hardware gives and what enhancement makes of it.</summary>
    public sealed class ChannelResolution
    {
        public ChannelResolution(int effectiveBits, int enhancedBits)
        {
            EffectiveBits = effectiveBits;
            EnhancedBits = enhancedBits;
        }

        public int EffectiveBits { get; }

        public int EnhancedBits { get; }
    }
}

namespace Velbebex.GarraRio.Reactive.SerialDecoding.Table
{
    public enum AvailableFontOptions
    {
        Smallest,
        Small,
        Medium,
        Big,
        Largest
    }
}

namespace Velbebex.GarraRio.Reactive.DataSources
{
    /// <summary>An option of a data source whose value can change.</summary>
    public interface IDataSourceOption<out T>
    {
        T CurrentValue { get; }
    }

    /// <summary>The options of a data source (a channel) a decoder reads.</summary>
    public interface IDataSourceOptionsSet
    {
        IDataSourceOption<string> NameOption { get; }
    }
}

namespace Velbebex.Interfaces.Probes
{
    /// <summary>The kinds of probe in the probe library.</summary>
    public enum HardwareGroup
    {
        Voltage,
        Current,
        Pressure,
        Temperature,
        Ignition,
        Custom
    }
}

namespace Velbebex.Helpers.Probes
{
    using Velbebex.Interfaces.Probes;

    public static class HardwareGroupLocalizations
    {
        public static string ToResourceString(HardwareGroup group) => "Probes.Group." + group;

        public static string ToImageResourceString(HardwareGroup group) => "ProbeGroup" + group;
    }
}

namespace Velbebex.Helpers.Measurements
{
    /// <summary>The image and title ids of a measurement lozenge's style.</summary>
    public static class MeasurementsLocalisations
    {
        public static object LozengeStyleToImageIdConverter(object value) => "Lozenge" + (value?.ToString() ?? "Default");

        public static object LozengeStyleToTitleIdConverter(object value) => "Measurements.Lozenge." + (value?.ToString() ?? "Default");
    }
}

namespace Velbebex.Helpers.SerialDecoding
{
    public static class SerialDecodingLocalisations
    {
        /// <summary>The image of a decoder by its protocol's name.</summary>
        public static string GetImageResourceID(string decoderName) => "Decoder" + (decoderName ?? string.Empty).Replace(" ", string.Empty);
    }
}

namespace Velbebex.Common.Types.Platform
{
    /// <summary>The process the application runs in.</summary>
    public static class HostOS
    {
        public static Architecture ProcessArchitecture => RuntimeInformation.ProcessArchitecture;
    }
}

namespace Velbebex.Measurements.Resources
{
    /// <summary>The names of the measurement texts (used through nameof).</summary>
    public static class MeasurementResources
    {
        public static string Automatic => "Automatic";
    }
}

namespace Velbebex.Common.Types.DalDefinitions
{
    /// <summary>When a waveform was captured.</summary>
    public readonly struct Timestamp
    {
        public Timestamp(DateTime time)
        {
            Time = time;
        }

        public DateTime Time { get; }
    }
}

namespace Velbebex.Common.ExtensionMethods
{
    using Velbebex.Common.Types.DalDefinitions;

    public static class TimestampExtensions
    {
        public static string ConvertToString(this Timestamp timestamp) => timestamp.Time == default ? null : timestamp.Time.ToString("HH:mm:ss.fff", System.Globalization.CultureInfo.CurrentCulture);
    }
}

namespace Velbebex.Services.WaveformNavigator
{
    using Velbebex.Common.Types.Drawing;

    /// <summary>The pixel size of a navigator thumbnail by its size name.</summary>
    public static class ThumbnailSizeToVelbebexSizeConverter
    {
        public static Size Convert(Velbebex.Common.Types.WaveformNavigator.ThumbnailSize thumbnailSize) => Convert(thumbnailSize.ToString());

        public static Size Convert(string thumbnailSizeName)
        {
            switch (thumbnailSizeName)
            {
                case "Small":
                    return new Size(80, 45);
                case "Large":
                    return new Size(240, 135);
                default:
                    return new Size(160, 90);
            }
        }
    }

    public static class DateTimeToWaveformTimestampStringConverter
    {
        public static string ConvertToShortFormat(DateTime time) => time.ToString("HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
    }
}

namespace Velbebex.TimeDomainWaveform.Model.Constants
{
    /// <summary>Sizes of the viewport header labels.</summary>
    public static class ViewportConstants
    {
        public const double MajorFontSizeCoefficient = 40.0;
        public const double MinMajorMargin = 4.0;
        public const double ZeroThickness = 0.0;
    }

    public static class GraphicsConstants
    {
        /// <summary>How far the abscissa labels stand off, in font sizes.</summary>
        public const double AbscissaOffsetC = 2.0;
    }
}

namespace Velbebex.ViewModels.Messengers
{
    /// <summary>IoC labels of the services resolved by controls.</summary>
    public static class Names
    {
        public const string PopupService = "PopupService";
    }
}

namespace GarraRio.Wpf.Controls.Resources
{
    /// <summary>IoC labels naming the owner of a resolution.</summary>
    internal static class VelbebexPropertyName
    {
        public const string Full = "GarraRio.Wpf";
    }
}
