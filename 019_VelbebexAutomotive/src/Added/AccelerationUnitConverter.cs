/*
 * Converts accelerometer voltages into g, m/s² or dB re 1 g. The scalar methods handle single
 * values, while the signal overloads send every sample through the same conversion path and then
 * set the signal's Y unit.
 */
using System;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    /// <summary>
    /// Converts accelerometer voltages to accelerations: the voltage times the sensor's volts-to-g scale gives g,
    /// from which m/s² (standard gravity) and dB re 1 g follow.
    /// </summary>
    public static class AccelerationUnitConverter
    {
        public const double StandardGravity = 9.80665;

        public static bool IsAcceleration(UnitBase unit) => unit is GForceBase or GForceDecibelBase or SiAccelerationBase;

        public static GForce ConvertVoltageToGForce(double valueInVolts, double voltageToGScale) => new GForce(valueInVolts * voltageToGScale);

        /// <summary>
        /// Units that are neither m/s² nor dB stay in g. For example, 0.5 g gives 4.903325 m/s² or
        /// about -6.02 dB, and 0 g gives negative infinity in dB.
        /// </summary>
        public static double ConvertFromAccelerationInG(UnitBase unit, double valueInG) => unit switch
        {
            SiAccelerationBase => valueInG * StandardGravity,
            GForceDecibelBase => 20.0 * Math.Log10(Math.Abs(valueInG)),
            _ => valueInG,
        };

        public static void ConvertVoltageToGForce(SignalF signal, double voltageToGScale) => Convert(signal, GForceBase.Instance, voltageToGScale);

        public static void ConvertVoltageToDecibelsGForce(SignalF signal, double voltageToGScale) => Convert(signal, GForceDecibelBase.Instance, voltageToGScale);

        public static void ConvertVoltageToSiAcceleration(SignalF signal, double voltageToGScale) => Convert(signal, SiAccelerationBase.Instance, voltageToGScale);

        private static void Convert(SignalF signal, UnitBase unit, double voltageToGScale)
        {
            float[] data = signal.Data;
            for (int i = 0; i < data.Length; i++)
            {
                // Each sample is first scaled from volts to g, then converted to the target unit.
                // For example, 0.2 V at a scale of 5 gives 1 g, or 9.80665 m/s².
                data[i] = (float)ConvertFromAccelerationInG(unit, data[i] * voltageToGScale);
            }

            // The unit is set only after every sample has been converted.
            signal.UnitY = unit;
        }
    }
}
