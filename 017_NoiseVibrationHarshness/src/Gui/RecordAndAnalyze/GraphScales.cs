/*
 * Chooses y-axis limits for signal-history, time-domain and FFT graphs from the hardware
 * microphone and accelerometer ranges. The case is picked either by unit or by a microphone flag
 * and an acceleration unit.
 */
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using Velbebex.Automotive.DSP;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze;

public static class GraphScales
{
    public static double GetYAxisThresholdValueForSignalHistory(UnitBase units)
    {
        if (units == StaticUnits.Pressure)
        {
            // 1000/20 is integer division, so the factor is exactly 50.
            return (double)NvhHardwareConfiguration.MicrophoneRangeInBar * (1000/20);
        }

        if (units == SiAccelerationBase.Instance)
        {
            // Multiplying by standard gravity, 9.80665, turns a range in g into m/s²; any other
            // unit gets the raw g value.
            return (double)NvhHardwareConfiguration.AccelerometerRangeMetersPerSecond2InG * 9.80665;
        }

        return (double)NvhHardwareConfiguration.AccelerometerRangeMetersPerSecond2InG;
    }
    
    public static double GetYAxisThresholdValueForTimeDomainGraphs(bool isMic, AccelerationUnitType gScale)
    {
        if (isMic)
        {
            return (double)NvhHardwareConfiguration.MicrophoneRangeInBar * (1000/20);
        }
        
        if (gScale.Equals(AccelerationUnitType.Ms2))
        {
            return (double)NvhHardwareConfiguration.AccelerometerRangeMetersPerSecond2InG * 9.80665;
        }
            
        return (double)NvhHardwareConfiguration.AccelerometerRangeMetersPerSecond2InG;
    }
    
    /// <summary>
    /// SI acceleration gets a floor ten times higher than any other unit.
    /// </summary>
    public static double GetFftGraphLowThreshold(UnitBase units)
    {
        if (units == SiAccelerationBase.Instance)
        {
            return 0.01;
        }

        return 0.001;
    }
}
