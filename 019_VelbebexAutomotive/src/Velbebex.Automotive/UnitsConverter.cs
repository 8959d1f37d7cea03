/*
 * Converts sensor voltages into values in a requested Y unit, for both microphones and
 * accelerometers. The two scalar helpers handle time-domain and frequency-domain readings. Scale
 * converts a whole signal: it clones it, applies the SPL weighting or acceleration conversion
 * matched by the unit's type, and invalidates the clone. Decibel unit types map to the None, A, B
 * and C weightings in both Scale and GetSplWeightingfromUnit.
 */
#region Using

using BrivaVik.Signals;
using BrivaVik.Units;

#endregion

namespace Velbebex.Automotive.DSP
{
    public static class UnitsConverter
    {
        public const double FftEnergyLossFactor = 0.7074; // empirically measured value for amplitude of a FFT peak caused by an FFT spill
   
        /// <summary>
        /// A microphone reading goes through the pascal converter and ignores calibrationValue. Any
        /// other reading becomes g using calibrationValue. Only an SiAccelerationBase Y unit is
        /// then multiplied by 1000, so 0.002 becomes 2.
        /// </summary>
        public static double ConvertVoltageToTimeDomainSensorValue(bool isMicrophone, UnitBase unitY,
            double valueInVolts, double calibrationValue)
        {
            double value = isMicrophone ? SoundPressureConverter.ConvertTa144VoltsToPascals(valueInVolts) : AccelerationUnitConverter.ConvertVoltageToGForce(valueInVolts, calibrationValue).Value;

            if (unitY is SiAccelerationBase)
                value *= 1000;

            return value;
        }
      
        /// <summary>
        ///     Converts from the passed in unit of value to the sensor value, which is or convertible to Newtons or Decibels
        /// </summary>
        public static double ConvertVoltageToFrequencyDomainSensorValue(bool isMic, UnitBase unitY,
            double valueInVolts, double calibrationValue, double frequencyScaleXForSoundPressureWeighting)
        {
            // Both branches halve their result. The microphone branch gets its weighting from the
            // Y unit, so a non-decibel unit throws NotSupportedException here.
            if (isMic) //Microphone    
            {
                SPLWeighting splWeighting = GetSplWeightingfromUnit(unitY);
                return SoundPressureWeightings.ApplyWeighting(valueInVolts, frequencyScaleXForSoundPressureWeighting, splWeighting) * 0.5d;
            }

            //Accelerometer

            GForce gForce = AccelerationUnitConverter.ConvertVoltageToGForce(valueInVolts, calibrationValue);
            return AccelerationUnitConverter.ConvertFromAccelerationInG(unitY, gForce.Value) * 0.5d;
        }

        /// <summary>
        /// Scale the signal based on a unit.
        /// </summary>
        /// <param name="unitBase"> Unit of measurement</param>
        public static SignalF Scale(SIUnitBase unitBase, SoundPressureWeightings splWeightings, SignalF signalToScale, double voltageToGScale)
        {
            // All conversions below act on the clone. A unit type matching none of the branches
            // returns the clone without any conversion.
            SignalF signalnew = signalToScale.Clone();
            if(unitBase is Decibel.DecibelSplBase)
                splWeightings.ApplyWeighting(signalnew, SPLWeighting.None);
            else if (unitBase is Decibel.DecibelABase)
                splWeightings.ApplyWeighting(signalnew, SPLWeighting.A);
            else if (unitBase is Decibel.DecibelBBase)
                splWeightings.ApplyWeighting(signalnew, SPLWeighting.B);
            else if (unitBase is Decibel.DecibelCBase)
                splWeightings.ApplyWeighting(signalnew, SPLWeighting.C);
            else if (unitBase is GForceBase)
                AccelerationUnitConverter.ConvertVoltageToGForce(signalnew, voltageToGScale);
            else if (unitBase is GForceDecibelBase)
                AccelerationUnitConverter.ConvertVoltageToDecibelsGForce(signalnew, voltageToGScale);
            else if (unitBase is SiAccelerationBase)
                AccelerationUnitConverter.ConvertVoltageToSiAcceleration(signalnew, voltageToGScale);
            // Called on every path, including when no unit type matched.
            signalnew.Invalidate();
            return signalnew;
        }

        /// <summary>
        /// Only the four decibel base types are mapped; any other unit throws
        /// NotSupportedException.
        /// </summary>
        private static SPLWeighting GetSplWeightingfromUnit(UnitBase a)
        {
            if (a is Decibel.DecibelSplBase)
                return SPLWeighting.None;
            if (a is Decibel.DecibelABase)
                return SPLWeighting.A;
            if (a is Decibel.DecibelBBase)
                return SPLWeighting.B;
            if (a is Decibel.DecibelCBase)
                return SPLWeighting.C;
            throw new System.NotSupportedException();
        }
    }
}
