using System;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>The parts of the resource ids of the actions' and measurement grid's icons and labels.</summary>
    internal static class ResourceIds
    {
        public const string IconActionLock = "Icon.Action.Lock";
        public const string IconActionUnlock = "Icon.Action.Unlock";
        public const string ActionLabelTypeButton = "Button";
        public const string ResourcePrefixActionLabel = "Actions.Callback.";
        public const string ResourcePostfixActionLabel = ".Label.";
        public const string ResourcePrefixActionImage = "Icon.Actions.Callback.";
        public const string ResourcePostfixActionImage = ".Image";
        public const string ResourcePostfixActionSmallMenuImage = ".SmallMenuImage";
        public const string EventImageResourcePrefix = "Icon.Actions.Event.";
        public const string EventImageResourcePostFix = ".Image";
        public const string ActionLabelPrefix = "Actions.Event.";
        public const string ActionLabelPostFix = ".Label";
    }

    /// <summary>The resource keys of the extended vehicle details' columns.</summary>
    internal static class Constants
    {
        public const string ExtendedVehicleDetailsExpressionSuffix = "VehicleDetails.Extended.RequiredSuffix";
        public const string ExtendedVehicleDetailsWheelBaseColumn = "VehicleDetails.Extended.WheelBase";
        public const string ExtendedVehicleDetailsCarColumn = "VehicleDetails.Extended.Car";
        public const string ExtendedVehicleDetailsDriverColumn = "VehicleDetails.Extended.Driver";
        public const string ExtendedVehicleDetailsPedalColumn = "VehicleDetails.Extended.Pedal";
        public const string ExtendedVehicleDetailsTyreComponentPressureColumn = "VehicleDetails.Extended.TyreComponentPressure";
        public const string ExtendedVehicleDetailsPsiColumn = "VehicleDetails.Extended.Psi";
        public const string ExtendedVehicleDetailsTyreSurfaceTemperatureColumn = "VehicleDetails.Extended.TyreSurfaceTemperature";
        public const string ExtendedVehicleDetailsCelsiusColumn = "VehicleDetails.Extended.Celsius";

        public static class Types
        {
            public const string Localizer = "ExtendedVehicleDetails";
        }
    }

    /// <summary>Signs shown beside numbers.</summary>
    internal static class Labels
    {
        public const string DifferenceSign = "Δ";
    }

    internal static class StringKeys
    {
        public const string Resources = "VehicleDetails";
    }

    internal static class LocalizedStringKeys
    {
        public const string Required = "VehicleDetails.RequiredSuffix";
    }

    /// <summary>The vehicle detail whose title depends on the vehicle type.</summary>
    /// <summary>The converter parameters that choose which title of a vehicle type is shown.</summary>
    internal static class VehicleTypeToTitleConverterParameter
    {
        public const string Mileage = nameof(Mileage);
        public const string RunningTime = nameof(RunningTime);
        public const string VehicleRegMark = nameof(VehicleRegMark);
    }
}

namespace GarraRio.Wpf.Constants
{
    /// <summary>Sizes of the application's layout.</summary>
    internal static class Layout
    {
        public static class Recents
        {
            public const double DefaultButtonLabelMaxHeight = 34;
        }
    }
}

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>The resource ids of the tools' labels.</summary>
    internal static class MenuIds
    {
        public const string SettingsLabel = "Toolbars.Settings.Label";
        public const string WaveformManagerLabel = "Toolbars.WaveformManager.Label";
        public const string WaveformLibraryLabel = "Toolbars.WaveformLibrary.Label";
        public const string SendFeedbackLabel = "Toolbars.SendFeedback.Label";
    }

    /// <summary>Whether the guided tests can be opened: they are a feature flag of the configuration.</summary>
    internal static class GuidedTestsFeatureHelper
    {
        public static bool ToolboxEnabled => Velbebex.Services.FeatureFlagging.FeatureFlag.IsEnabled(Velbebex.Services.FeatureFlagging.FeatureName.Guided);
    }
}

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>The resource ids of the tools panel's labels.</summary>
    internal static class ResourceIdentifiers
    {
        public const string Print = "Toolbars.Print.Label";
        public const string SaveDialog = "Toolbars.SaveDialog.Label";
        public const string NotesHeader = "Toolbars.Notes.Label";
        public const string OverlayGuides = "Toolbars.Rulers.Label";
        public const string ReferenceWaveformTitle = "Toolbars.ReferenceWaveform.Label";
    }
}

namespace GarraRio.Wpf
{
    /// <summary>The side a popup opens on (its values are those of the popup relations Left and Right).</summary>
    internal enum DockType
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}

namespace GarraRio.Wpf
{
    using System.Threading.Tasks;

    /// <summary>IoC labels of the views' resolutions.</summary>
    internal static class NamedDependancy
    {
        public const string Synchronizer = "Synchronizer";
    }

    /// <summary>Whether the application runs in automotive mode (the OEM build for vehicle diagnostics).</summary>
    internal static class AutomotiveModeManager
    {
        public static bool IsAutomotive => Velbebex.Common.Types.Oem.AppFeatures.FeatureSupported("Automotive", false);
    }

    /// <summary>Scroll positions that bring a part of a scrolled view into sight.</summary>
    internal static class CommonUiHelper
    {
        /// <summary>
        ///     The vertical offset that shows the part from <paramref name="top" /> to <paramref name="bottom" />
        ///     (in content coordinates) of content <paramref name="contentHeight" /> high in a view
        ///     <paramref name="viewHeight" /> high: its top when it is taller than the view, else just enough.
        /// </summary>
        public static double GetYOffsetScrollValueBetweenWidgets(double top, double bottom, double viewHeight, double contentHeight)
        {
            var offset = bottom - top > viewHeight ? top : bottom - viewHeight;
            return System.Math.Max(0, System.Math.Min(offset, System.Math.Max(0, contentHeight - viewHeight)));
        }
    }

    /// <summary>The texts of sample counts ("10 kS").</summary>
    internal static class SamplesHelper
    {
        public static string GetSamplesString(int timeBaseIndex, int samples)
        {
            return new Velbebex.Common.Types.Engineering.EngineeringNumber(samples, Velbebex.Common.Types.Engineering.EngineeringUnit.Samples).ToString(1, true, false);
        }
    }
}

namespace GarraRio.Wpf.Controls
{
    using System.Threading.Tasks;

    /// <summary>Throws on purpose, so that the crash reporting can be tried (the crash generator toolbar of test builds).</summary>
    internal static class DebugExceptionThrower
    {
        public static void ThrowOnMain()
        {
            throw new System.InvalidOperationException("Crash generated on the main thread");
        }

        public static void ThrowOnBackground()
        {
            Task.Run(() => throw new System.InvalidOperationException("Crash generated on a background thread"));
        }
    }
}

namespace GarraRio.Wpf.Graph.Annotations
{
    /// <summary>The sides a resize handle of an annotation moves.</summary>
    [System.Flags]
    internal enum ResizeDirection
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8
    }
}

namespace GarraRio.Wpf.Viewports.Grid
{
    using System.Linq;

    /// <summary>Maps a ratio of a whole onto a length.</summary>
    internal static class ViewportSizeConverter
    {
        /// <summary>The length of <paramref name="ratio" /> (of <paramref name="fullScale" />) out of <paramref name="size" />.</summary>
        public static double Map(double fullScale, double size, double ratio) => fullScale == 0 ? 0 : size * ratio / fullScale;
    }

    /// <summary>
    ///     Whether a draggable splitter borders a viewport. Splitter k sits between row (or column) k - 1 and
    ///     row k; <c>splitterIndices</c> are the indices of the draggable ones.
    /// </summary>
    internal static class ViewportSplitterHelper
    {
        public static bool IsSplitterAbove(int row, int[] rows, int[] splitterIndices) => row > 0 && splitterIndices.Contains(row);

        public static bool IsSplitterBelow(int row, int[] rows, int[] splitterIndices) => rows.Any(r => r > row) && splitterIndices.Contains(row + 1);

        public static bool IsSplitterToLeft(int column, int[] columns, int[] splitterIndices) => IsSplitterAbove(column, columns, splitterIndices);

        public static bool IsSplitterToRight(int column, int[] columns, int[] splitterIndices) => IsSplitterBelow(column, columns, splitterIndices);
    }
}
