using System;
using BrivaVik.Units;
using Velbebex.Automotive.DSP;

namespace NoiseVibrationHarshness
{
    public static partial class ExtensionMethods
    {
        /// <summary>Gets whether <paramref name="unitBase"/> measures an acceleration (g, dB re 1 g or m/s²).</summary>
        public static bool IsAcceleration(this UnitBase unitBase) => AccelerationUnitConverter.IsAcceleration(unitBase);

        /// <summary>Expresses <paramref name="valueInG"/> in <paramref name="unitBase"/>.</summary>
        public static double ConvertFromAccelerationInG(this UnitBase unitBase, double valueInG) => AccelerationUnitConverter.ConvertFromAccelerationInG(unitBase, valueInG);

        /// <summary>Expresses <paramref name="value"/>, in <paramref name="unitBase"/>, in g.</summary>
        public static double ConvertToAccelerationInG(this UnitBase unitBase, double value) => unitBase switch
        {
            SiAccelerationBase => value / AccelerationUnitConverter.StandardGravity,
            GForceDecibelBase => Math.Pow(10.0, value / 20.0),
            _ => value,
        };
    }
}
