/*
 * Pairs a set-up with its display text and adds membership tests over set-up values, which also
 * hold for any alias that shares those values.
 */
using QuavoRix;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    public record SensorSetupItem(SensorSetup SensorSetup, string Text)
    {
        /// <summary>
        /// For Text "Box" and ThreeAxis this gives "(BoxThreeAxis)", with no separator between the
        /// two parts.
        /// </summary>
        public override string ToString() => $"({Text}{SensorSetup})";
    }
}

internal static class SensorSetupExtensions
{
    public static bool IsDefaultSetup(this SensorSetup a) => a == SensorSetup.ThreeAxisPlusSingle;

    public static bool IsInSetupPair(this SensorSetup a) => a.In(SensorSetup.BncPlus, SensorSetup.BncPlusTriaxialPlusSingle);

    public static bool IsInSetupGroup(this SensorSetup a) => a.In(SensorSetup.BncPlus, SensorSetup.BncPlusTriaxialPlusSingle, SensorSetup.BncPlusMicrophone, SensorSetup.BncPlusTriaxial, SensorSetup.TriaxialPlusBncPlusMicrophone);
}
