/*
 * Returns fixed Y-axis threshold values for the graphs, chosen from the unit or acceleration unit
 * type. The methods are independent static lookups with no shared state.
 */
using NoiseVibrationHarshness.AnalyserUnit;
using Velbebex.Automotive.DSP;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui
{
    public static class GraphScales
    {
        public static double GetYAxisThresholdValueForSignalHistory(UnitBase units)
        {
            // Cases are checked in order, and any unit that matches neither falls through to the
            // final default.
            if (units == StaticUnits.Pressure)
            return -30;
            if (units == SiAccelerationBase.Instance)
            return 32;
            return 25;
        }

        public static double GetYAxisThresholdValueForTimeDomainGraphs(bool isMic, AccelerationUnitType gScale)
        {
            // The microphone case is checked first, so gScale is ignored whenever isMic is true.
            if (isMic)
            return -30;
            if (gScale.Equals(AccelerationUnitType.G))
            return 32;
            return 25;
        }

        public static double GetFftGraphLowThreshold(UnitBase units)
        {
            if (units == SiAccelerationBase.Instance)
            return 84;
            return 85;
        }
    }
}
