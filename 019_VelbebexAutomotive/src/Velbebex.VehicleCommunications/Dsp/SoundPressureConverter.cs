/*
 * Converts Ta144 sensor volts to pascals (1 V gives 0.045 Pa) and pascals to dB SPL; the
 * volts-to-decibels path chains those two steps.
 */
using System;

namespace Velbebex.Automotive.DSP 
{
    public static class SoundPressureConverter 
    {
        public const double Ta144VoltsToPascals = 0.045;

        public static double ConvertTa144VoltsToPascals(double volts)
        {
            return volts / 22.222222222222222222222222222222;
        }

        public static double ConvertPascalsToTa144Volts(double pascals)
        {
            return pascals * 22.222222222222222222222222222222;
        }

        public static double ConvertTa144VoltsToDecibels(double volts)
        {
            return ConvertPascalsToDecibels(ConvertTa144VoltsToPascals(volts));
        }

        public static double ConvertPascalsToDecibels(double pascals)
        {
            // The reference is 20 µPa, so 0.045 Pa gives 20·log10(2250) ≈ 67.0 dB; zero pascals
            // give negative infinity.
            return 20.0 * Math.Log10(pascals / 20E-6);
        }
    }
}
