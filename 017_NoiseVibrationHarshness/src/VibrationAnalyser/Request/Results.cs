/*
 * Holds a set of vibration result sets and the frequency unit they are expressed in, both fixed at
 * construction. The private setters are called only from the constructor, so the getters return
 * exactly what was passed in, null included.
 */
using System.Collections.Generic;
using NoiseVibrationHarshness.AnalyserUnit;

internal sealed class ResultsContext
{
    private IEnumerable<VibrationResultSet> allResults;
    private BrivaVik.Units.UnitBase frequencyUnit;

    internal ResultsContext(IEnumerable<VibrationResultSet> currentResults, BrivaVik.Units.UnitBase freqUnit)
    {
        SetResults(currentResults);
        SetMeasurementUnit(freqUnit);
    }

    internal IEnumerable<VibrationResultSet> GetResults()
    {
        return allResults;
    }

    private void SetResults(IEnumerable<VibrationResultSet> currentResults)
    {
        allResults = currentResults;
    }

    internal BrivaVik.Units.UnitBase GetMeasurementUnit()
    {
        return frequencyUnit;
    }

    private void SetMeasurementUnit(BrivaVik.Units.UnitBase freqUnit)
    {
        frequencyUnit = freqUnit;
    }
}
