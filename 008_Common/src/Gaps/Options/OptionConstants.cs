/*
 * String constants grouped into nested static classes by option area; callers pass them as keys,
 * so changing a value changes the key under which an option is saved and looked up.
 */
namespace MelnoZa.Common.Options
{
    /// <summary>
    /// The keys of the shared options (<see cref="Interfaces.ICommonOptions"/>). Where <see cref="Preferences"/>
    /// stores an option, the key is the one it saves and reads back under.
    /// </summary>
    public static class OptionConstants
    {
        public static class Diagnostics
        {
            public const string TraceToDebugOutput = "TraceToDebugOutput";
        }

        public static class MeasuredValues
        {
            public const string MeasurementSystem = "MeasurementSystem";
            public const string RoadSpeedUnit = "RoadSpeedUnit";
            public const string TemperatureUnit = "TemperatureUnit";
            public const string PressureUnit = "PressureUnit";
        }

        /// <summary>
        /// Unlike the other groups, these keys carry their class name as a prefix before the dot.
        /// </summary>
        public static class MSPickupOffset
        {
            public const string LFA = "MSPickupOffset.LFA";
            public const string LFO = "MSPickupOffset.LFO";
        }

        public static class Temporary
        {
            public const string SelectedTab = "SelectedTab";
        }

        public static class MetaData
        {
            public const string FileNumberFormat = "FileNumberFormat";
            public const string VIN = "VIN";
            public const string CFH = "CFH";
            public const string VTR = "VTR";
            public const string VTJ = "VTJ";
            /// <summary>
            /// The constant names and their keys differ here: CarMake is stored under "Make" and
            /// CarModel under "Model", so renaming a constant leaves the stored key alone.
            /// </summary>
            public const string CarMake = "Make";
            public const string CarModel = "Model";
            public const string PhoneticVIN = "PhoneticVIN";
        }

        public static class DataAcquisition
        {
            public const string RoadChannels = "RoadChannels";
            public const string MSSampleLength = "MSSampleLength";
        }
    }
}
