/*
 * Maps the program's own drivetrain and pulley enums onto the ATFX export enums through one
 * overloaded static Convert method per source type. Each overload is a switch expression with one
 * arm per known member and a throwing default arm, so a value outside the listed members stops the
 * export instead of producing a wrong ATFX field. The engine-configuration and drive-type
 * overloads return a nullable result, because their "None" and "UnDefined" members have no ATFX
 * equivalent.
 */
using NoiseVibrationHarshness.VehicleDetails;

using AtfxTools;

using AtfxEnums = AtfxTools.AtfxEnums;

namespace NoiseVibrationHarshness.AtfxExport
{
    public static class AtfxValueConversion
    {
        /// <summary>
        /// Every listed gear type has a matching ATFX transmission type, so the result is never
        /// null. An integer cast to the enum that matches no member reaches the default arm and
        /// throws an AtfxException whose message is the parameter name.
        /// </summary>
        public static AtfxEnums.TransmissionType Convert(NoiseVibrationHarshness.Vibrations.TransmissionGearType value) =>
           value switch
           {
               NoiseVibrationHarshness.Vibrations.TransmissionGearType.Automatic => AtfxEnums.TransmissionType.Automatic,
               NoiseVibrationHarshness.Vibrations.TransmissionGearType.Manual => AtfxEnums.TransmissionType.Manual,
               NoiseVibrationHarshness.Vibrations.TransmissionGearType.CVT => AtfxEnums.TransmissionType.CVT,
               NoiseVibrationHarshness.Vibrations.TransmissionGearType.Hybrid => AtfxEnums.TransmissionType.Hybrid,
               _ => throw new AtfxException(nameof(value)),
           };

        /// <summary>
        /// None maps to null rather than to an ATFX member, so callers must handle a missing engine
        /// configuration.
        /// </summary>
        public static AtfxEnums.EngineConfiguration? Convert(NoiseVibrationHarshness.Vibrations.EngineConfiguration value) =>
            value switch
            {
                NoiseVibrationHarshness.Vibrations.EngineConfiguration.None => null,
                NoiseVibrationHarshness.Vibrations.EngineConfiguration.Inline => AtfxEnums.EngineConfiguration.Inline,
                NoiseVibrationHarshness.Vibrations.EngineConfiguration.VConfiguration => AtfxEnums.EngineConfiguration.VConfiguration,
                NoiseVibrationHarshness.Vibrations.EngineConfiguration.Flat => AtfxEnums.EngineConfiguration.Flat,
                _ => throw new AtfxException(nameof(value)),
            };


        /// <summary>
        /// Only the Speed and Diameter members are accepted; any other value throws.
        /// </summary>
        public static AtfxEnums.PulleyRatioType Convert(NoiseVibrationHarshness.VehicleDetails.PulleyValuesMeasurementType value) =>
            value switch
            {
                PulleyValuesMeasurementType.Speed => AtfxEnums.PulleyRatioType.Speed,
                PulleyValuesMeasurementType.Diameter => AtfxEnums.PulleyRatioType.Diameter,
                _ => throw new AtfxException(nameof(value)),
            };

        /// <summary>
        /// UnDefined deliberately yields null, so a missing drive type is left empty instead of
        /// being treated as an error.
        /// </summary>
        public static AtfxEnums.DriveTrainType? Convert(NoiseVibrationHarshness.Vibrations.TransmissionDriveType value) =>
            value switch
            {
                Vibrations.TransmissionDriveType.FrontWheelDrive => AtfxEnums.DriveTrainType.FrontWheelDrive,
                Vibrations.TransmissionDriveType.RearWheelDrive => AtfxEnums.DriveTrainType.RearWheelDrive,
                Vibrations.TransmissionDriveType.FourWheelDrive => AtfxEnums.DriveTrainType.FourWheelDrive,
                Vibrations.TransmissionDriveType.AllWheelDrive => AtfxEnums.DriveTrainType.AllWheelDrive,
                Vibrations.TransmissionDriveType.UnDefined => null,
                _ => throw new AtfxException(nameof(value))
            };
    }
}
