/*
 * Recognises the four decibel unit bases (SPL, A, B, C) as sound pressure units and passes values
 * in them through unchanged to or from dB SPL at 1 kHz.
 */
using System;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP 
{
    public static class SoundPressureUnitExtensions 
    {
        public static bool IsSoundPressure(this UnitBase unit)
        {
            return unit is Decibel.DecibelSplBase || unit is Decibel.DecibelABase || unit is Decibel.DecibelBBase || unit is Decibel.DecibelCBase;
        }

        public static double ConvertToDecibelSplAt1KHz(this UnitBase unit, double value)
        {
            // No rescaling is applied for any of the four bases; every other unit throws an
            // ArgumentException naming its symbol.
            if (IsSoundPressure(unit)) return value;

            throw new ArgumentException("Unit " + unit.Symbol + " is not an acceptable unit.", "unit");
        }

        public static double ConvertFromDecibelSplAt1KHz(this UnitBase unit, double value)
        {
            if (IsSoundPressure(unit)) return value;

            throw new ArgumentException("Unit " + unit.Symbol + " is not a decibel unit.", "unit");
        }
    }
}
