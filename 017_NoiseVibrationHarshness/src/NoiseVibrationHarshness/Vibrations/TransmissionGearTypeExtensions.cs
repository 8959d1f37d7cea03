/*
 * Returns the localized display name of a TransmissionGearType from the resource strings. Each of
 * the four named gear types has its own string, and any other value throws ArgumentException, so
 * callers must pass one of those four values.
 */
using System;
using System.Runtime.CompilerServices;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Vibrations;

public static class TransmissionGearTypeExtensions
{
    public static string GetLocalizedString(this TransmissionGearType gearType)
    {
        return gearType switch
        {
            TransmissionGearType.Manual => NoiseVibrationHarshness.Properties.Resources.TransmissionGearType_Manual,
            TransmissionGearType.Automatic => NoiseVibrationHarshness.Properties.Resources.TransmissionGearType_Automatic,
            TransmissionGearType.Hybrid => NoiseVibrationHarshness.Properties.Resources.TransmissionGearType_Hybrid,
            TransmissionGearType.CVT => NoiseVibrationHarshness.Properties.Resources.TransmissionGearType_CVT,
            _ => throw new ArgumentException(StringLookup.GetString(14112), StringLookup.GetString(14103)),
        };
    }
}
